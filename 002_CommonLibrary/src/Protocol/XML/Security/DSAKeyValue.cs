/*
 * Holds the seven text fields of a DSAKeyValue element (P, Q, G, Y, J, Seed and PgenCounter) as
 * the raw strings found in the XML. It moves them between XML, a Hashtable keyed by the same
 * names, and comparisons. When reading, the inherited ReadXml loop hands each child start element
 * to ParseXml and stops at the end tag named by ReadXmlEndElementName. WriteXml writes the
 * children back in a fixed order. Equals, GetHashCode, IsSimilar and the XML and Hashtable methods
 * all list the same seven properties, so a new field has to be added to every one of them.
 */
using CommonLibrary.Protocol.JSON;
using System.Collections;
using System.Diagnostics;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace CommonLibrary.Protocol.XML.Security
{
    /// <summary>
    /// Gives the root element name when XmlSerializer handles this type without overrides;
    /// DeserializeObject and SerializeObject replace it with a root name of their own.
    /// </summary>
    [XmlRoot(XML_DSAKeyValue)]
    public class DSAKeyValue : JsonSerializableBase
    {
        public const string XML_DSAKeyValue = "DSAKeyValue";
        private const string className = "DSAKeyValue";

        /// <summary>
        /// These child element names also serve as the Hashtable keys in ToHashtable and
        /// FromHashtable, which keeps the XML and Hashtable forms matched.
        /// </summary>
        private const string XML_P = "P";
        private const string XML_Q = "Q";
        private const string XML_G = "G";
        private const string XML_Y = "Y";
        private const string XML_J = "J";
        private const string XML_Seed = "Seed";
        private const string XML_PgenCounter = "PgenCounter";

        /// <summary>
        /// Each value is stored exactly as the element text; nothing in this class checks or
        /// converts its format.
        /// </summary>
        [XmlElement(XML_P, IsNullable = false)]
        public string P { get; set; }

        [XmlElement(XML_Q, IsNullable = false)]
        public string Q { get; set; }

        [XmlElement(XML_G, IsNullable = false)]
        public string G { get; set; }

        [XmlElement(XML_Y, IsNullable = false)]
        public string Y { get; set; }

        [XmlElement(XML_J, IsNullable = false)]
        public string J { get; set; }

        [XmlElement(XML_Seed, IsNullable = false)]
        public string Seed { get; set; }

        [XmlElement(XML_PgenCounter, IsNullable = false)]
        public string PgenCounter { get; set; }

        public DSAKeyValue()
        {
            string methodName = "::DSAKeyValue";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            initializeProperties();
        }

        public override void WriteXml(XmlWriter writer)
        {
            string methodName = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            // WriteString is called for all seven children on every call, in this order, so each
            // child element is written even when its value is empty.
            writer.WriteStartElement(XML_DSAKeyValue);
            WriteString(writer, XML_P, P);
            WriteString(writer, XML_Q, Q);
            WriteString(writer, XML_G, G);
            WriteString(writer, XML_Y, Y);
            WriteString(writer, XML_J, J);
            WriteString(writer, XML_Seed, Seed);
            WriteString(writer, XML_PgenCounter, PgenCounter);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Returns false for null and for any object that is neither a DSAKeyValue nor derived from
        /// one; otherwise the seven properties decide.
        /// </summary>
        public override bool Equals(object obj)
        {
            string methodName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            if (obj == null)
            {
                return false;
            }

            DSAKeyValue dSAKeyValue = obj as DSAKeyValue;
            if (dSAKeyValue == null)
            {
                return false;
            }
            return equals(this, dSAKeyValue);
        }

        /// <summary>
        /// Chosen when the argument's static type is DSAKeyValue; it gives the same result as
        /// Equals(object).
        /// </summary>
        public virtual bool Equals(DSAKeyValue value)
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
        /// Combines the hashes of the same seven properties that equals compares, so objects that
        /// are equal get the same hash; a null property adds 0.
        /// </summary>
        public override int GetHashCode()
        {
            string methodName = "::GetHashCode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            // unchecked lets hash * 31 wrap around on overflow instead of throwing in a checked
            // build.
            unchecked
            {
                int hash = 17;
                // After this step hash is 17 * 31 + hash(P) = 527 + hash(P). The next line
                // multiplies that by 31 before adding hash(Q), so the order of the fields changes
                // the result.
                hash = hash * 31 + (P == null ? 0 : P.GetHashCode());
                hash = hash * 31 + (Q == null ? 0 : Q.GetHashCode());
                hash = hash * 31 + (G == null ? 0 : G.GetHashCode());
                hash = hash * 31 + (Y == null ? 0 : Y.GetHashCode());
                hash = hash * 31 + (J == null ? 0 : J.GetHashCode());
                hash = hash * 31 + (Seed == null ? 0 : Seed.GetHashCode());
                hash = hash * 31 + (PgenCounter == null ? 0 : PgenCounter.GetHashCode());
                return hash;
            }
        }

        /// <summary>
        /// Empty or null properties on this object act as wildcards, and extra values on the other
        /// object are ignored. The test is one-way: with this.P = "a" and every other field empty,
        /// an object with P = "a" and Q = "b" is similar, but the reverse call fails on Q.
        /// </summary>
        public bool IsSimilar(DSAKeyValue dSAKeyValue)
        {
            string methodName = "::IsSimilar";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            if (dSAKeyValue == null)
            {
                return false;
            }
            // string != compares ordinally and is case-sensitive, so "ab" does not match "AB".
            if (!string.IsNullOrEmpty(P) && P != dSAKeyValue.P)
            {
                return false;
            }
            if (!string.IsNullOrEmpty(Q) && Q != dSAKeyValue.Q)
            {
                return false;
            }
            if (!string.IsNullOrEmpty(G) && G != dSAKeyValue.G)
            {
                return false;
            }
            if (!string.IsNullOrEmpty(Y) && Y != dSAKeyValue.Y)
            {
                return false;
            }
            if (!string.IsNullOrEmpty(J) && J != dSAKeyValue.J)
            {
                return false;
            }
            if (!string.IsNullOrEmpty(Seed) && Seed != dSAKeyValue.Seed)
            {
                return false;
            }
            if (!string.IsNullOrEmpty(PgenCounter) && PgenCounter != dSAKeyValue.PgenCounter)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Called with the reader on one child start element. Names match case-sensitively, so a
        /// child named "p" falls through to the default branch.
        /// </summary>
        protected override void ParseXml(XmlReader reader)
        {
            string methodName = "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            switch (reader.Name)
            {
                case XML_P:
                    // GetXmlText moves the reader one node forward and returns that node's value
                    // only when it is a text node. For an empty element, or when the first child
                    // is CDATA or a comment, the property becomes empty.
                    P = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Verbose, className + methodName + ":P " + P);
                    break;
                case XML_Q:
                    Q = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Verbose, className + methodName + ":Q " + Q);
                    break;
                case XML_G:
                    G = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Verbose, className + methodName + ":G " + G);
                    break;
                case XML_Y:
                    Y = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Verbose, className + methodName + ":Y " + Y);
                    break;
                case XML_J:
                    J = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Verbose, className + methodName + ":J " + J);
                    break;
                case XML_Seed:
                    Seed = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Verbose, className + methodName + ":Seed " + Seed);
                    break;
                case XML_PgenCounter:
                    PgenCounter = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Verbose, className + methodName + ":PgenCounter " + PgenCounter);
                    break;
                default:
                    // The element name and its text are logged; calling GetXmlText here also moves
                    // the reader past that text node.
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + methodName + ": unknown element: " + reader.Name + ": " + GetXmlText(reader));
                    break;
            }
        }

        /// <summary>
        /// Hashtable.Add throws ArgumentException for a key that is already there, so the table
        /// must not yet hold any of these seven names. Null values are stored as null.
        /// </summary>
        protected override void ToHashtable(Hashtable hashtable)
        {
            string methodName = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            hashtable.Add(XML_P, P);
            hashtable.Add(XML_Q, Q);
            hashtable.Add(XML_G, G);
            hashtable.Add(XML_Y, Y);
            hashtable.Add(XML_J, J);
            hashtable.Add(XML_Seed, Seed);
            hashtable.Add(XML_PgenCounter, PgenCounter);
        }

        /// <summary>
        /// Handles one entry per call. Because the keys are the names ToHashtable uses, a table
        /// built by ToHashtable restores every property.
        /// </summary>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            string methodName = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            // A key that is not a string, or a value that is neither a string nor null, makes the
            // cast throw InvalidCastException.
            string key = (string)entry.Key;
            switch (key)
            {
                case XML_P:
                    P = (string)entry.Value;
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Verbose, className + methodName + ":P " + P);
                    break;
                case XML_Q:
                    Q = (string)entry.Value;
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Verbose, className + methodName + ":Q " + Q);
                    break;
                case XML_G:
                    G = (string)entry.Value;
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Verbose, className + methodName + ":G " + G);
                    break;
                case XML_Y:
                    Y = (string)entry.Value;
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Verbose, className + methodName + ":Y " + Y);
                    break;
                case XML_J:
                    J = (string)entry.Value;
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Verbose, className + methodName + ":J " + J);
                    break;
                case XML_Seed:
                    Seed = (string)entry.Value;
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Verbose, className + methodName + ":Seed " + Seed);
                    break;
                case XML_PgenCounter:
                    PgenCounter = (string)entry.Value;
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Verbose, className + methodName + ":PgenCounter " + PgenCounter);
                    break;
                // Unknown keys are only logged, so extra entries do not stop the remaining ones
                // from loading.
                default:
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)TraceEventType.Error, className + methodName + ": " + key);
                    break;
            }
        }

        /// <summary>
        /// Properties start as empty strings, not null, so a new object writes empty child elements
        /// and IsSimilar treats each field as a wildcard.
        /// </summary>
        private void initializeProperties()
        {
            string methodName = "::initializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

            // Runs after the base constructor and replaces its default. The read loop then stops
            // at </DSAKeyValue>, while child end tags such as </P> do not match and are passed
            // over.
            ReadXmlEndElementName = XML_DSAKeyValue;
            P = string.Empty;
            Q = string.Empty;
            G = string.Empty;
            Y = string.Empty;
            J = string.Empty;
            Seed = string.Empty;
            PgenCounter = string.Empty;
        }

        /// <summary>
        /// Compares field by field with ordinal string equality. A property set to null does not
        /// equal one still holding the initial empty string.
        /// </summary>
        private bool equals(DSAKeyValue a, DSAKeyValue b)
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
            if (a.P != b.P)
            {
                return false;
            }
            if (a.Q != b.Q)
            {
                return false;
            }
            if (a.G != b.G)
            {
                return false;
            }
            if (a.Y != b.Y)
            {
                return false;
            }
            if (a.J != b.J)
            {
                return false;
            }
            if (a.Seed != b.Seed)
            {
                return false;
            }
            if (a.PgenCounter != b.PgenCounter)
            {
                return false;
            }
            return true;
        }
    }
}
