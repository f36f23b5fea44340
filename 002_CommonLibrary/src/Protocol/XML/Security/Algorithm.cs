using CommonLibrary.Protocol.JSON;
using System;
using System.Collections;
using System.Diagnostics;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace CommonLibrary.Protocol.XML.Security
{
    /// <summary>
    /// Xml class used to hold an algorithm that can appear in the DigestMethod
    /// element or the SignatureMethod element or the CanonicalizationMethod element.
    /// </summary>
    public class Algorithm : JsonSerializableBase
    {
        /// <summary>
        /// The attribute name that holds the algorithm URI. It is also the key used in ToHashtable
        /// and the child element name ParseXml recognises.
        /// </summary>
        protected const string XML_Algorithm = "Algorithm";
        private const string className = "Algorithm";

        /// <summary>
        /// A required attribute that defines the Uri of the algorithm used.
        /// </summary>
        [XmlAttribute(XML_Algorithm)]
        public string Attribute { get; set; }

        /// <summary>
        /// The constructor to set default values for properties.
        /// </summary>
        public Algorithm()
        {
            string methodName = "::Algorithm";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            initializeProperties();
        }

        /// <summary>
        /// This method is used to parse the XML element and stores the data internally.
        /// </summary>
        /// <param name="reader">The valid XmlReader connected to an XML element.</param>
        /// <param name="endElementName">The end name of the XML element as a string.</param>
        public override void ReadXml(XmlReader reader, string endElementName)
        {
            string methodName = "::ReadXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            // Reads only the Algorithm attribute of the current element and does not move the
            // reader. The base loop is therefore not run, and ParseXml is not reached through this
            // path.
            Attribute = reader.GetAttribute(XML_Algorithm);
        }

        /// <summary>
        /// This method is used to write the Algorithm data found internally to an XML element.
        /// </summary>
        /// <param name="writer">The valid XmlWriter to be used for writing the XML element.</param>
        public override void WriteXml(XmlWriter writer)
        {
            string methodName = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            // Writes only the attribute, then closes an element this method did not open. The
            // caller must call WriteStartElement first, as the subclasses do.
            writer.WriteAttributeString(XML_Algorithm, Attribute);
            writer.WriteEndElement();
        }

        /// <summary>
        /// This method is used to test this class for equality with another object
        /// that presumably is of this type.  The object is cast into this type and
        /// passed to a static equality method that evaluates the operation. That
        /// method evaluates all properties in this object against the other object
        /// and determines equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            string methodName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            if (obj == null)
            {
                return false;
            }

            Algorithm algorithm = obj as Algorithm;
            if (algorithm == null)
            {
                return false;
            }
            return equals(this, algorithm);
        }

        /// <summary>
        /// This method is used to test this class for equality with another
        /// object that presumably is of this type.  This routine just calls
        /// the static equality method.
        /// </summary>
        /// <param name="value">The other Algorithm object.</param>
        public virtual bool Equals(Algorithm value)
        {
            string methodName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            if (value == null)
            {
                return false;
            }
            return equals(this, value);
        }

        /// <summary>
        /// This method is used to return a new hashcode.
        /// </summary>
        public override int GetHashCode()
        {
            string methodName = "::GetHashCode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            return Attribute == null ? 0 : Attribute.GetHashCode();
        }

        /// <summary>
        /// This method is used to compare compare properties that are loaded with data
        /// in the passed in object with the non-empty properties in this object.
        /// </summary>
        /// <param name="algorithm"></param>
        public bool IsSimilar(Algorithm algorithm)
        {
            string methodName = "::IsSimilar";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            if (algorithm == null)
            {
                return false;
            }
            // An empty or null Attribute on this side matches anything, so the test is not
            // symmetric. Example: "" is similar to "x", but "x" is not similar to "".
            if (!string.IsNullOrEmpty(Attribute) && Attribute != algorithm.Attribute)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// This method is used to parse out properties from the given XML element
        /// that are decendants of the XML element referred to by the reader element.
        /// </summary>
        /// <param name="reader">The XmlReader object pointing to the XML element to parse internally.</param>
        protected override void ParseXml(XmlReader reader)
        {
            string methodName = "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            switch (reader.Name)
            {
                case XML_Algorithm:
                    // Handles a child element named Algorithm and takes its text, unlike ReadXml,
                    // which reads the attribute.
                    Attribute = GetXmlText(reader);
                    break;
                default:
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + methodName + ": " + reader.Name);
                    break;
            }
        }

        /// <summary>
        /// This method is used to convert the data in the properties to a hashtable.
        /// </summary>
        /// <param name="hashtable">The hashtable to receive the data from the properties.</param>
        protected override void ToHashtable(Hashtable hashtable)
        {
            string methodName = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            // Hashtable.Add throws ArgumentException if the table already holds this key.
            hashtable.Add(XML_Algorithm, Attribute);
        }

        /// <summary>
        /// This method is used to convert the data in the hashtable into properties.
        /// </summary>
        /// <param name="entry">The hashtable entry containing the data to insert into properties.</param>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            string methodName = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            string key = (string)entry.Key;
            switch (key)
            {
                case XML_Algorithm:
                    // The cast throws InvalidCastException for a non-string value. A null value is
                    // accepted.
                    Attribute = (string)entry.Value;
                    break;
                default:
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + methodName + ": " + key);
                    break;
            }
        }

        private void initializeProperties()
        {
            string methodName = "::initializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            // Attribute starts empty rather than null, so an unset instance is similar to any
            // Algorithm.
            ReadXmlEndElementName = XML_Algorithm;
            Attribute = string.Empty;
        }

        private bool equals(Algorithm a, Algorithm b)
        {
            string methodName = "::equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            if (a == null && b == null)
            {
                return true;
            }
            if (a == null || b == null)
            {
                return false;
            }
            // Ordinal, case-sensitive comparison. Null and empty are different values here.
            if (a.Attribute != b.Attribute)
            {
                return false;
            }
            return true;
        }
    }
}
