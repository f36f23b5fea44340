using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace CommonLibrary.Protocol.XML
{
    /// <summary>
    /// XmlSerializableBase abstract class which implements the IXmlSerializable interface.
    /// Other classes can inherit from this class so that the Xml read/write/serialization
    /// code does not need to be reimplemented but is available in a base class.
    /// </summary>
    public abstract class XmlSerializableBase : IXmlSerializable
    {
        /// <summary>
        /// Every trace message in this class starts with this name, so the log shows which class a
        /// call came from.
        /// </summary>
        private const string className = "XmlSerializableBase";

        // The default delimiter for elements in an array of elements.
        private const char DEFAULT_DELIMITER = ',';

        /// <summary>
        /// ReadXml(reader) stops at the end tag with this name. Each subclass sets it to its own
        /// element name, and it starts as the class name.
        /// </summary>
        protected string ReadXmlEndElementName { get; set; }
        public Debugging.TraceEvents Trace { get; set; }
        /// <summary>
        /// The separator the ...ArrayToString helpers put between items. It defaults to a comma.
        /// </summary>
        public char Delimiter { get; set; }
        
        /// <summary>
        /// The constructor for XMLSerializableBase which sets up property defaults.
        /// </summary>
        public XmlSerializableBase()
        {
            string methodName = "::XmlSerializableBase";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            // GetSchema, ReadXml and the helpers read Trace.Verbose, so Trace must be set before
            // any of them runs.
            Trace = new Debugging.TraceEvents();
            ReadXmlEndElementName = className;
            Delimiter = DEFAULT_DELIMITER;
        }

        /// <summary>
        /// The reader must already sit on the start element to be read. Its name and namespace
        /// become the root the serializer expects, so a type can be read from an element whose name
        /// differs from its XmlRoot. The XmlSerializer is built once per type, root name and
        /// namespace and then reused.
        /// </summary>
        public static object DeserializeObject(XmlReader reader, Type type)
        {
            string methodName = "::DeserializeObject";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            XmlRootAttribute xmlRootAttribute = new XmlRootAttribute();
            xmlRootAttribute.ElementName = reader.Name;
            xmlRootAttribute.Namespace = reader.NamespaceURI;
            XmlAttributes xmlAttributes = new XmlAttributes();
            xmlAttributes.XmlRoot = xmlRootAttribute;
            XmlAttributeOverrides xmlOverrides = new XmlAttributeOverrides();
            xmlOverrides.Add(type, xmlAttributes);

            XmlSerializer dser = GetCachedSerializer(type, xmlOverrides, xmlRootAttribute.ElementName, xmlRootAttribute.Namespace);
            return dser.Deserialize(reader);
        }

        private static readonly Dictionary<string, XmlSerializer> serializerCache = new Dictionary<string, XmlSerializer>();

        private static XmlSerializer GetCachedSerializer(Type type, XmlAttributeOverrides xmlOverrides, string rootName, string rootNamespace)
        {
            string key = type.AssemblyQualifiedName + "|" + rootName + "|" + (rootNamespace == null ? "-" : "+" + rootNamespace);
            lock (serializerCache)
            {
                XmlSerializer serializer;
                if (!serializerCache.TryGetValue(key, out serializer))
                {
                    serializer = new XmlSerializer(type, xmlOverrides);
                    serializerCache.Add(key, serializer);
                }
                return serializer;
            }
        }

        /// <summary>
        /// The root element gets rootElementName and no namespace from the override. The ns
        /// argument only supplies the prefixes the serializer writes.
        /// </summary>
        public static void SerializeObject(XmlWriter xmlWriter, object obj, Type type, string rootElementName, XmlSerializerNamespaces ns)
        {
            string methodName = "::SerializeObject";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            XmlRootAttribute xmlRootAttribute = new XmlRootAttribute();
            xmlRootAttribute.ElementName = rootElementName;
            XmlAttributes xmlAttributes = new XmlAttributes();
            xmlAttributes.XmlRoot = xmlRootAttribute;
            XmlAttributeOverrides xmlOverrides = new XmlAttributeOverrides();
            xmlOverrides.Add(type, xmlAttributes);

            XmlSerializer dser = GetCachedSerializer(type, xmlOverrides, rootElementName, null);
            dser.Serialize(xmlWriter, obj, ns);
        }

        /// <summary>
        /// This method is used to write out the configuration data in XML style format using
        /// different nested XML elements with data as element attribute values or text strings inside
        /// two XML start and end tags.
        /// </summary>
        public abstract void WriteXml(XmlWriter writer);

        /// <summary>
        /// This method is used to parse the XML elements to private class properties such that
        /// this data can be presented to outside websites or applications through these properties.
        /// </summary>
        /// <param name="reader">A valid XmlReader pointing to an XML element.</param>
        protected abstract void ParseXml(XmlReader reader);

        #region IXmlSerializable Members

        /// <summary>
        /// IXmlSerializable allows null here when no schema is provided.
        /// </summary>
        public XmlSchema GetSchema()
        {
            string methodName = "::GetSchema";
            Debugging.TRACE_EVENT(Trace.Verbose, (int)Trace.Verbose, className + methodName);

            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            string methodName = "::ReadXml";
            Debugging.TRACE_EVENT(Trace.Verbose, (int)Trace.Verbose, className + methodName);

            // Passes the subclass's end element name, so each type stops reading at its own
            // closing tag.
            ReadXml(reader, ReadXmlEndElementName);
        }

        /// <summary>
        /// XmlSerializer expects the whole element to be read, so the end tag, or the self-closing
        /// tag, that ReadXml(reader) stops on is read past here. The ParseXml methods that call
        /// ReadXml(reader) for a child element read on from that end tag themselves.
        /// </summary>
        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            ReadXml(reader);
            if (reader.NodeType == XmlNodeType.EndElement || reader.IsEmptyElement)
            {
                reader.Read();
            }
        }

        /// <summary>
        /// This virtual method is used to parse the XML elements to private class properties such that
        /// this data can be presented to outside websites or applications through these properties.
        /// </summary>
        public virtual void ReadXml(XmlReader reader, string endElementName)
        {
            string methodName = "::ReadXml";
            Debugging.TRACE_EVENT(Trace.Verbose, (int)Trace.Verbose, className + methodName);

            try
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Information, "namespace: " + reader.NamespaceURI);
                // MoveToContent skips the declaration and whitespace. The first Read then moves
                // past the outer element, so the outer element itself is never handed to ParseXml.
                reader.MoveToContent();
                if (reader.IsEmptyElement)
                {
                    return;
                }
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        // Every start element below the outer one reaches ParseXml, nested ones
                        // included. End tags with other names are passed over.
                        ParseXml(reader);
                    }
                    else if (reader.NodeType == XmlNodeType.EndElement)
                    {
                        // Compares the qualified name, prefix included. The loop ends at the first
                        // end tag with this name, even if a nested element shares it.
                        if (reader.Name == endElementName)
                        {
                            break;
                        }
                    }
                }
            }
            catch (System.Xml.XmlException xee)
            {
                // A reader left in the error state by malformed XML reads no further, so the
                // exception goes to the caller rather than a partly read object. Otherwise the
                // reader continues from its current node. The do-while examines that node before
                // it advances.
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, xee.ToString());
                if (reader.ReadState == ReadState.Error)
                {
                    throw;
                }
                try
                {
                    do
                    {
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            ParseXml(reader);
                        }
                        else if (reader.NodeType == XmlNodeType.EndElement)
                        {
                            if (reader.Name == endElementName)
                            {
                                break;
                            }
                        }
                    }
                    while (reader.Read());
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, xee.ToString());
                    throw ex;
                }
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, ex.ToString());
                throw ex;
            }
        }

        #endregion

        /// <summary>
        /// This method is used to retrieve the text from the element for processing
        /// by subclasses that inhierit this base Xml class.  The reader is an iterator
        /// that points to where one is in the reading process.  The idea is that one
        /// XML element is parsed per call to ParseXml().
        /// </summary>
        /// <param name="reader">An XmlReader object that points to the read element location in the iterator.</param>
        /// <returns>An XML text string holding the XML element text.</returns>
        protected string GetXmlText(XmlReader reader)
        {
            // Advances the reader onto the element's first child and returns its value only if
            // that child is plain text. It returns empty for a null reader, for a self-closing
            // element, or when the first child is CDATA, whitespace or a comment. The reader is
            // left on the child, and the ReadXml loop reads on from there.
            string methodName = "::GetXmlText";
            Debugging.TRACE_EVENT(Trace.Verbose, (int)Trace.Verbose, className + methodName);

            if (reader == null)
            {
                return string.Empty;
            }
            if (reader.IsEmptyElement)
            {
                return string.Empty;
            }
            reader.Read();
            if (reader.NodeType != XmlNodeType.Text)
            {
                return string.Empty;
            }
            return reader.Value;
        }

        /// <summary>
        /// This method is used to write an XML element given a writer, a local name, an attribute name
        /// and a text.  The local name is the XML element name and the text is written as the value
        /// of the attribute on that element.
        /// </summary>
        /// <param name="writer">The valid XmlWriter object.</param>
        /// <param name="localName">The element name as to be written as an XML start and end tag.</param>
        /// <param name="attributeName">The name of the attribute to be written on the element.</param>
        /// <param name="text">The value of the attribute.</param>
        protected void WriteAttribute(XmlWriter writer, string localName, string attributeName, string text)
        {
            string methodName = "::WriteAttribute";
            Debugging.TRACE_EVENT(Trace.Verbose, (int)Trace.Verbose, className + methodName);

            // Produces <localName attributeName="text"/> with no element text.
            writer.WriteStartElement(localName);
            writer.WriteAttributeString(attributeName, text);
            writer.WriteEndElement();
        }

        /// <summary>
        /// This method is used to write XML code given a writer, a local name, and a text.
        /// The local name is the outer XML element start name (i.e. the first tag of
        /// a pair of tags).  The text comes from the container classes that include
        /// this object: it is the data value.
        /// </summary>
        /// <param name="writer">The valid XmlWriter object.</param>
        /// <param name="localName">The element name as to be written as an XML start and end tag.</param>
        /// <param name="text">The value of the element text to be written inside the start and end tags.</param>
        protected void WriteString(XmlWriter writer, string localName, string text)
        {
            string methodName = "::WriteString";
            Debugging.TRACE_EVENT(Trace.Verbose, (int)Trace.Verbose, className + methodName);

            // The XmlWriter escapes the text, so markup characters in the value stay data.
            writer.WriteStartElement(localName);
            writer.WriteString(text);
            writer.WriteEndElement();
        }

        /// <summary>
        /// This method is used to write the array values out in an XML text string.
        /// </summary>
        /// <param name="array">The array of string values.</param>
        protected string StringArrayToString(ReadOnlyCollection<string> array)
        {
            string methodName = "::StringArrayToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            // A null list gives "[]", the same result as an empty list.
            if (array == null)
            {
                return "[]";
            }

            string convertedArray = "[";
            foreach (string a in array)
            {
                convertedArray += a + Delimiter;
            }
            // Removes the trailing delimiter. A length above 1 means at least one item was added.
            // Example: {"a","b"} builds "[a,b," and returns "[a,b]". A single empty string builds
            // "[," and also ends as "[]".
            if (convertedArray.Length > 1)
            {
                convertedArray = convertedArray.Substring(0, convertedArray.Length - 1);
            }
            return convertedArray + "]";
        }

        /// <summary>
        /// This method is used to write the string list out in an XML text string.
        /// </summary>
        /// <param name="array">The array of string values.</param>
        protected string StringArrayToString(List<string> array)
        {
            string methodName = "::StringArrayToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            if (array == null)
            {
                return "[]";
            }

            string convertedArray = "[";
            foreach (string a in array)
            {
                convertedArray += a + Delimiter;
            }
            // Same trimming as the ReadOnlyCollection overload. Example: {"x"} gives "[x]".
            if (convertedArray.Length > 1)
            {
                convertedArray = convertedArray.Substring(0, convertedArray.Length - 1);
            }
            return convertedArray + "]";
        }

        /// <summary>
        /// Returns a string of values separated by commas presented between
        /// square brackets [].
        /// </summary>
        /// <typeparam name="T">The object in the array.</typeparam>
        /// <param name="array">The source array</param>
        protected string ObjectArrayToString<T>(ReadOnlyCollection<T> array)
        {
            string methodName = "::ObjectArrayToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            if (array == null)
            {
                return "[]";
            }

            string convertedArray = "[";
            foreach (var a in array)
            {
                // Each item is wrapped in braces, e.g. "[{x},{y}]". A null item throws on
                // ToString.
                convertedArray += "{" + a.ToString() + "}" + Delimiter;
            }
            if (convertedArray.Length > 1)
            {
                convertedArray = convertedArray.Substring(0, convertedArray.Length - 1);
            }
            return convertedArray + "]";
        }

        /// <summary>
        /// Returns a string of values separated by commas presented between
        /// square brackets [].
        /// </summary>
        /// <typeparam name="T">The object in the array.</typeparam>
        /// <param name="array">The source array</param>
        protected string ObjectArrayToString<T>(T[] array)
        {
            string methodName = "::ObjectArrayToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            if (array == null)
            {
                return "[]";
            }

            string convertedArray = "[";
            foreach (var a in array)
            {
                // Same brace wrapping as above. A null element throws NullReferenceException.
                convertedArray += "{" + a.ToString() + "}" + Delimiter;
            }
            if (convertedArray.Length > 1)
            {
                convertedArray = convertedArray.Substring(0, convertedArray.Length - 1);
            }
            return convertedArray + "]";
        }

        /// <summary>
        /// Returns a string of values separated by commas presented between
        /// square brackets [].
        /// </summary>
        /// <typeparam name="T">The object in the array.</typeparam>
        /// <param name="array">The source array</param>
        protected string ArrayToString<T>(ReadOnlyCollection<T> array)
        {
            string methodName = "::ArrayToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            if (array == null)
            {
                return "[]";
            }

            string convertedArray = "[";
            foreach (var a in array)
            {
                // Items are written bare, e.g. {1,2} gives "[1,2]". A null item throws.
                convertedArray += a.ToString() + Delimiter;
            }
            if (convertedArray.Length > 1)
            {
                convertedArray = convertedArray.Substring(0, convertedArray.Length - 1);
            }
            return convertedArray + "]";
        }

        /// <summary>
        /// Returns a string of values separated by commas presented between
        /// square brackets [].
        /// </summary>
        /// <typeparam name="T">The object in the array.</typeparam>
        /// <param name="array">The source array</param>
        protected string ArrayToString<T>(T[] array)
        {
            string methodName = "::ArrayToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            if (array == null)
            {
                return "[]";
            }

            string convertedArray = "[";
            foreach (var a in array)
            {
                // Same format as the collection overload.
                convertedArray += a.ToString() + Delimiter;
            }
            if (convertedArray.Length > 1)
            {
                convertedArray = convertedArray.Substring(0, convertedArray.Length - 1);
            }
            return convertedArray + "]";
        }
    }
}
