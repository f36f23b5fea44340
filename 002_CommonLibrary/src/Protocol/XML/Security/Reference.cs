/*
 * Models a signature Reference: a URI attribute, zero or more Transforms elements, one
 * DigestMethod and a DigestValue string. Transforms arrive one element or entry at a time, so
 * ReadXml and FromHashtable clear a private list, let the base class process the content, then
 * copy the list into the public array. WriteXml and ToHashtable walk the fields in the same order:
 * URI, transforms, digest method, digest value. Equals requires exact matches, while IsSimilar
 * treats fields left empty on this instance as wildcards and delegates to Transforms.IsSimilar and
 * DigestMethod.IsSimilar. The test class round-trips a fixed sample through XML.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

using CommonLibrary.Protocol.JSON;

namespace CommonLibrary.Protocol.XML.Security
{
    /*
        <Reference URI="">
            <Transforms>
                <Transform Algorithm="http://www.w3.org/2000/09/xmldsig#enveloped-signature"/>
            </Transforms>
            <DigestMethod Algorithm="http://www.w3.org/2000/09/xmldsig#sha1"/>
            <DigestValue>YbcJaKpYKM+lTOjaa6qzTlBaDTU=</DigestValue>
        </Reference>
    */
    /*
        <Reference URI="#S129B027F0BCBCEE9FCF730387985809B">
            <Transforms>
                <Transform Algorithm="http://www.w3.org/2000/09/xmldsig#enveloped-signature" />
                <Transform Algorithm="http://www.w3.org/2001/10/xml-exc-c14n#">
                    <InclusiveNamespaces xmlns="http://www.w3.org/2001/10/xml-exc-c14n#" PrefixList="ds soap wsa wsu xs" />
                </Transform>
            </Transforms>
            <DigestMethod Algorithm="http://www.w3.org/2000/09/xmldsig#sha1" />
            <DigestValue>r2HEFNmC7wh76abdlT1ZTg0l92s=</DigestValue>
        </Reference>
    */

    [XmlRoot("Reference")]
    public class Reference : JsonSerializableBase
    {
        /// <summary>
        /// Root element name, used by WriteXml and as ReadXmlEndElementName.
        /// </summary>
        public const string XML_Reference = "Reference";

        private const string className = "Reference";

        private const string XML_Transforms = "Transforms";
        private const string XML_DigestMethod = "DigestMethod";
        private const string XML_DigestValue = "DigestValue";
        private const string XML_URI = "URI";

        /// <summary>
        /// Scratch list filled by both ParseXml and FromHashtable(DictionaryEntry). It is separate
        /// from the public Transforms array and only copied into it when the load finishes.
        /// </summary>
        private List<Transforms> transformsList;

        /// <summary>
        /// Mapped to the URI attribute. The sample shows that an empty string is a meaningful value
        /// here.
        /// </summary>
        [XmlAttribute(XML_URI)]
        public string Uri { get; set; }

        /// <summary>
        /// Null until a load finds at least one Transforms element.
        /// </summary>
        [XmlElement(XML_Transforms, IsNullable = true)]
        public Transforms[] Transforms { get; set; }

        [XmlElement(XML_DigestMethod, IsNullable = false)]
        public DigestMethod DigestMethod { get; set; }

        [XmlElement(XML_DigestValue, IsNullable = false)]
        public string DigestValue { get; set; }

        public Reference() 
            : base()
        {
            string location = ("::Reference");

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_POINT, className + location);

            initializeProperties();
        }

        public override void ReadXml(XmlReader reader, string endElementName)
        {
            string location = ("::ReadXml");

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_POINT, className + location);

            // Clearing first stops a second ReadXml on the same instance from appending to the
            // transforms of an earlier read.
            transformsList.Clear();

            // The URI attribute is read before the base call, while the reader is still on the
            // Reference start element. GetAttribute returns null when the attribute is absent.
            Uri = reader.GetAttribute(XML_URI);

            // let base ReadXml parse the elements
            base.ReadXml(reader, endElementName);

            // fill array from list
            if (transformsList.Count > 0)
            {
                Transforms = transformsList.ToArray();
            }
        }
        public override void WriteXml(XmlWriter writer)
        {
            string location = ("::WriteXml");

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_POINT, className + location);

            writer.WriteStartElement(XML_Reference);
            // The URI attribute is written even when Uri is empty, as in the first sample.
            writer.WriteAttributeString(XML_URI, Uri);

            if (this.Transforms != null
                && this.Transforms.Length > 0)
            {
                // Each Transforms entry writes its own element, in array order.
                foreach (Transforms transform in Transforms)
                {
                    transform.WriteXml(writer);
                }
            }

            // The constructor creates a DigestMethod, so it is written unless a caller has set it
            // to null.
            if (DigestMethod != null)
            {
                DigestMethod.WriteXml(writer);
            }

            WriteString(writer, XML_DigestValue, DigestValue);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Follows the same pattern as ReadXml: clear the list, let the base class hand over each
        /// entry, then copy any collected transforms into the array.
        /// </summary>
        public override void FromHashtable(Hashtable hashtable)
        {
            string location = ("::FromHashtable");

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_POINT, className + location);

            transformsList.Clear();

            // let base FromHashtable parse the elements
            base.FromHashtable(hashtable);

            // fill array from list
            if (transformsList.Count > 0)
            {
                Transforms = transformsList.ToArray();
            }
        }

        /// <summary>
        /// Objects that are not a Reference fail the "as" cast and return false. Subclass instances
        /// pass the cast.
        /// </summary>
        public override bool Equals(object obj)
        {
            string location = ("::Equals");

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_POINT, className + location);

            if (obj == null)
            {
                return false;
            }

            Reference value = obj as Reference;

            if (value == null)
            {
                return false;
            }

            return equals(this, value);
        }

        /// <summary>
        /// This typed overload rejects null and then uses the shared field comparison.
        /// </summary>
        public virtual bool Equals(Reference value)
        {
            string location = ("::Equals");

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_POINT, className + location);

            if (value == null)
            {
                return false;
            }

            return equals(this, value);
        }

        public override int GetHashCode()
        {
            string location = ("::GetHashCode");

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_POINT, className + location);

            // Built from the fields that equals compares, so equal objects return equal hashes.
            return (Uri ?? String.Empty).GetHashCode() ^ (DigestValue ?? String.Empty).GetHashCode();
        }

        /// <summary>
        /// A one-sided match: Uri and DigestValue are compared only when non-empty on this
        /// instance, so a Reference with URI="" matches any URI. Transforms and DigestMethod are
        /// checked only when this instance has them.
        /// </summary>
        public bool IsSimilar(Reference reference)
        {
            string location = ("::IsSimilar");

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_POINT, className + location);

            if (reference == null)
            {
                return false;
            }

            if (reference == null)
            {
                return false;
            }

            if (!String.IsNullOrEmpty(this.Uri))
            {
                if (this.Uri != reference.Uri) return false;
            }

            if (!String.IsNullOrEmpty(this.DigestValue))
            {
                if (this.DigestValue != reference.DigestValue) return false;
            }

            if (this.Transforms != null && this.Transforms.Length > 0)
            {
                // This instance has transforms, so the other must have some too.
                if (reference.Transforms == null) return false;

                // need at least one similar transform in list

                bool found = false;

                // The outer loop runs over the other's transforms and the inner loop over this
                // instance's. found becomes true if any pair is similar. For example, with this
                // [A, B] and other [C, B]: i = 0 finds nothing, then i = 1 matches B at x = 1.
                // Only one shared transform is needed, not all of them.
                for (int i = 0; i < reference.Transforms.Length; i++)
                {
                    for (int x = 0; x < this.Transforms.Length; x++)
                    {
                        if (this.Transforms[x].IsSimilar(reference.Transforms[i]))
                        {
                            found = true;

                            // Setting x past the end and breaking both leave only the inner loop.
                            // The outer loop keeps running, but found can no longer go back to
                            // false.
                            x = this.Transforms.Length;

                            break;
                        }
                    }
                }

                if (!found) return false;
            }

            if (this.DigestMethod != null)
            {
                // A DigestMethod on this instance requires one on the other, and the two must be
                // similar.
                if (reference.DigestMethod == null) return false;

                if (!this.DigestMethod.IsSimilar(reference.DigestMethod)) return false;
            }

            return true;
        }

        protected override void ParseXml(XmlReader reader)
        {
            string location = ("::ParseXml");

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_POINT, className + location);

            // The match is on the full reader.Name, so prefixed element names reach the default
            // case.
            switch (reader.Name)
            {

                case XML_Transforms:
                    {
                        // Each Transforms element becomes a new object appended to the list.
                        // Several Transforms elements produce several array entries.
                        Transforms transform = new Transforms();

                        transform.ReadXml(reader);

                        transformsList.Add(transform);
                    }
                    break;

                case XML_DigestMethod:
                    {
                        // The DigestMethod is read into the existing instance created in
                        // initializeProperties, so this case needs DigestMethod to be non-null.
                        DigestMethod.ReadXml(reader);
                    }
                    break;

                case XML_DigestValue:
                    {
                        // The digest text is stored as read, without decoding.
                        DigestValue = GetXmlText(reader);
                    }
                    break;

                default:
                    {
                        // Unknown elements are logged and otherwise ignored.
                        Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TRACE_ERROR, className + location + ": unknown element: " + reader.Name);
                    }
                    break;
            }
        }

        protected override void ToHashtable(Hashtable hashtable)
        {
            string location = ("::ToHashtable");

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_POINT, className + location);

            // Uri is added even when null, since Hashtable accepts null values. FromHashtable
            // reads it back under the same key.
            hashtable.Add(XML_URI, Uri);

            if (this.Transforms != null
                && this.Transforms.Length > 0)
            {
                // All transforms go under the single key XML_Transforms, as a list.
                ArrayList transformList = new ArrayList();
                foreach (Transforms transform in Transforms)
                {
                    // Each transform becomes its own nested Hashtable inside the list. The
                    // XML_Transforms case of FromHashtable expects exactly this shape.
                    transformList.Add(transform.ToHashtable());
                }
                hashtable.Add(XML_Transforms, transformList);
            }

            if (DigestMethod != null)
            {
                // Stored as a nested Hashtable, which FromHashtable passes to a fresh
                // DigestMethod.
                hashtable.Add(XML_DigestMethod, DigestMethod.ToHashtable());
            }

            hashtable.Add(XML_DigestValue, DigestValue);
        }

        protected override void FromHashtable(DictionaryEntry entry)
        {
            string location = ("::FromHashtable");

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_POINT, className + location);

            string entryName = (string)entry.Key;

            switch (entryName)
            {
                case XML_URI:
                    {
                        Uri = (string)entry.Value;
                    }
                    break;

                case XML_Transforms:
                    {
                        // The value must be an ArrayList of Hashtables, as ToHashtable builds it.
                        // Any other shape throws InvalidCastException. Each item is appended to
                        // transformsList, and FromHashtable(Hashtable) then copies the list into
                        // the array.
                        foreach (object value in (ArrayList)entry.Value)
                        {
                            Transforms transform = new Transforms();

                            transform.FromHashtable((Hashtable)value);

                            transformsList.Add(transform);
                        }
                    }
                    break;

                case XML_DigestMethod:
                    {
                        // A new instance replaces the default, so fields from an earlier load do
                        // not carry over.
                        DigestMethod = new DigestMethod();

                        DigestMethod.FromHashtable((Hashtable)entry.Value);
                    }
                    break;

                case XML_DigestValue:
                    {
                        DigestValue = (string)entry.Value;
                    }
                    break;

                default:
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TRACE_ERROR, className + location + ": " + entryName);
                    }
                    break;
            }
        }

        private void initializeProperties()
        {
            string location = ("::initializeProperties");

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_POINT, className + location);

            // The list is created first because ReadXml and both FromHashtable overloads clear and
            // fill it.
            transformsList = new List<Transforms>();

            ReadXmlEndElementName = XML_Reference;

            // Null means no transforms. WriteXml and ToHashtable both skip a null or empty array.
            Transforms = null;

            // A default DigestMethod gives ParseXml an object to read into.
            DigestMethod = new DigestMethod();

            DigestValue = String.Empty;
        }

        private bool equals(Reference a, Reference b)
        {
            string location = ("::equals");

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_POINT, className + location);

            // If both are null, return true.

            if (a == null && b == null)
            {
                return true;
            }

            // If one is null, but not both, return false.

            if (a == null || b == null)
            {
                return false;
            }

            if (a.Uri != b.Uri)
            {
                return false;
            }

            if (a.DigestValue != b.DigestValue)
            {
                return false;
            }

            // Transforms are compared position by position with Transforms.Equals, so the same
            // transforms in a different order are unequal, and the lengths must match.
            if (a.Transforms != null && b.Transforms != null)
            {
                if (a.Transforms.Length != b.Transforms.Length) return false;

                for (int i = 0; i < a.Transforms.Length; i++)
                {
                    if (!a.Transforms[i].Equals(b.Transforms[i])) return false;
                }
            }

            // A DigestMethod on only one side makes the References unequal. When both have one,
            // DigestMethod.Equals decides.
            if (a.DigestMethod == null && b.DigestMethod != null)
            {
                return false;
            }

            if (a.DigestMethod != null && b.DigestMethod == null)
            {
                return false;
            }

            if (a.DigestMethod != null && b.DigestMethod != null)
            {
                if (!a.DigestMethod.Equals(b.DigestMethod))
                {
                    return false;
                }
            }

            return true;
        }
    }
    /// <summary>
    /// Runs a parse-and-write round trip of a Reference in its constructor and reports only through
    /// traces.
    /// </summary>
    public class ReferenceTest
    {
        public ReferenceTest()
        {
            try
            {
                Type type = typeof(Reference);

                // The sample has an empty URI, one Transforms element with a single transform, a
                // DigestMethod and a DigestValue.
                string input = @"<Reference URI=""""><Transforms><Transform Algorithm=""http://www.w3.org/2000/09/xmldsig#enveloped-signature""/></Transforms><DigestMethod Algorithm=""http://www.w3.org/2000/09/xmldsig#sha1""/><DigestValue>YbcJaKpYKM+lTOjaa6qzTlBaDTU=</DigestValue></Reference>";

                Encoding encoding = Encoding.GetEncoding("UTF-8");

                MemoryStream memoryStream = new MemoryStream(encoding.GetBytes(input));

                Stopwatch sw = new Stopwatch();

                sw.Start();

                Reference result = null;

                using (XmlReader reader = XmlReader.Create(memoryStream))
                {
                    // MoveToContent puts the reader on the Reference element, where ReadXml reads
                    // the URI attribute.
                    reader.MoveToContent();

                    // A null result here makes the WriteXml call below throw, and the catch block
                    // logs that exception.
                    result = XmlSerializableBase.DeserializeObject(reader, type) as Reference;
                }

                long ms = sw.ElapsedMilliseconds;

                Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.TRACE_INFO, "deserialize: " + ms.ToString());

                StringBuilder builder = new StringBuilder();

                XmlWriterSettings settings = new XmlWriterSettings();

                settings.OmitXmlDeclaration = true;

                using (XmlWriter writer = XmlWriter.Create(builder, settings))
                {
                    // Restart resets the stopwatch so serialize time is measured on its own.
                    // Disposing the writer before the time is read includes the flush.
                    sw.Restart();

                    result.WriteXml(writer);
                }

                ms = sw.ElapsedMilliseconds;

                Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.TRACE_INFO, "serialize: " + ms.ToString());

                Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.TRACE_POINT, builder.ToString());
            }

            catch (Exception exc)
            {
                // Every exception is logged, so constructing the test never throws.
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TRACE_ERROR, exc.ToString());
            }
        }
    }
}
