/*
 * Holds an RSA public key as two strings, Modulus and Exponent, and converts it between XML, a
 * Hashtable form and equality checks. The constructor sets both fields to empty strings and sets
 * the end-element name for reading. When XML is read, each child element comes to ParseXml, which
 * stores its text by element name. WriteXml emits the RSAKeyValue element with Modulus first, then
 * Exponent. ToHashtable adds both keys, and FromHashtable takes one entry at a time. The test
 * class parses a fixed sample, writes it back out and traces the timings and the output.
 */
using System;
using System.IO;
using System.Collections;
using System.Diagnostics;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

using CommonLibrary.Protocol.JSON;

namespace CommonLibrary.Protocol.XML.Security
{
    /*
        <RSAKeyValue>
            <Modulus>AL600wyyvw3zN0BFdErP1I4M+PVPwQlqr5qesOEYUzdH1UjO18Rb92B8ltEC6HjxuwIKHPmiwnCa9UHp5rLaFpU=</Modulus>
            <Exponent>AQAB</Exponent>
        </RSAKeyValue>
    */
    /*
        <RSAKeyValue>
            <Modulus>xpVvSZiG8aJgbJZZJB0sOkGeGetDrQs0m/McENvtjuG3Fh8L6oMbxZ4m1aVY58kwUyeOB5UFZNC51rWEeI7q+E0LVGRniZ9RkkPOscYRRz842NiPvKwRe9GDcvMgQTHGTXRLDaJu5skpgU6qZWLVwpnz6ZPC3b265O/PlqQAkBZDzRn/xXRY8ZbuXH6JC03Xc5GasfsQsG5wnKljmGN37q1GdglxezsVKjpTUnv0xT0HOXToXAG454cXkq7Z9aZ7SvdxTou/ZftkIkBG3Mw7cB2KMB8GqwTWVA/HOsn22qGMBOJbzO/2evPSqoDkx0i15RajzCNs0u5uT0o2VR+Oow==</Modulus>
            <Exponent>AQAB</Exponent>
        </RSAKeyValue>
    */

    [XmlRoot("RSAKeyValue")]
    public class RSAKeyValue : JsonSerializableBase
    {
        /// <summary>
        /// Root element name, used by WriteXml as the start tag.
        /// </summary>
        public const string XML_RSAKeyValue = "RSAKeyValue";

        private const string className = "RSAKeyValue";

        private const string XML_Modulus = "Modulus";
        private const string XML_Exponent = "Exponent";

        /// <summary>
        /// Modulus is kept as the raw element text. Nothing here decodes it, and every comparison
        /// in this class is ordinal string equality on that text.
        /// </summary>
        [XmlElement(XML_Modulus, IsNullable = false)]
        public string Modulus { get; set; }

        [XmlElement(XML_Exponent, IsNullable = false)]
        public string Exponent { get; set; }

        public RSAKeyValue() 
            : base()
        {
            // Each method builds its own location suffix so that trace lines read as the class
            // name followed by the method, as in "RSAKeyValue::WriteXml".
            string location = ("::RSAKeyValue");

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_POINT, className + location);

            initializeProperties();
        }

        public override void WriteXml(XmlWriter writer)
        {
            string location = ("::WriteXml");

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_POINT, className + location);

            // WriteXml opens and closes its own element, so the caller passes a writer positioned
            // where the RSAKeyValue element belongs, not one already inside it.
            writer.WriteStartElement(XML_RSAKeyValue);

            // Modulus is written before Exponent, the same order as the sample in the comment
            // above the class.
            WriteString(writer, XML_Modulus, Modulus);
            WriteString(writer, XML_Exponent, Exponent);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Non-RSAKeyValue objects fail the "as" cast and return false. Instances of a subclass
        /// pass the cast and are compared on the two fields only.
        /// </summary>
        public override bool Equals(object obj)
        {
            string location = ("::Equals");

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_POINT, className + location);

            if (obj == null)
            {
                return false;
            }

            RSAKeyValue value = obj as RSAKeyValue;

            if (value == null)
            {
                return false;
            }

            return equals(this, value);
        }

        /// <summary>
        /// This typed overload skips the cast. It still rejects null before the field comparison.
        /// </summary>
        public virtual bool Equals(RSAKeyValue value)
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

            // Built from the same fields that Equals compares.
            unchecked
            {
                // Combines the two field hashes with the 17/31 multiply-add scheme, with null
                // fields contributing 0. When both are null: 17*31 = 527, then 527*31 = 16337. The
                // unchecked block lets large products wrap around instead of throwing. The hash
                // agrees with equals because both use exactly these two fields.
                int hash = 17;
                hash = hash * 31 + (Modulus == null ? 0 : Modulus.GetHashCode());
                hash = hash * 31 + (Exponent == null ? 0 : Exponent.GetHashCode());
                return hash;
            }
        }

        /// <summary>
        /// Unlike Equals, this is a one-sided match: only fields that are non-empty on this
        /// instance are compared, so an empty field acts as a wildcard. For example, this { Modulus
        /// = "", Exponent = "E" } is similar to any key whose Exponent is "E", but not the reverse.
        /// A freshly constructed instance is similar to every non-null key.
        /// </summary>
        public bool IsSimilar(RSAKeyValue rSAKeyValue)
        {
            string location = ("::IsSimilar");

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_POINT, className + location);

            if (rSAKeyValue == null)
            {
                return false;
            }

            if (rSAKeyValue == null)
            {
                return false;
            }

            if (!String.IsNullOrEmpty(this.Modulus))
            {
                // String != compares by value and is case-sensitive.
                if (this.Modulus != rSAKeyValue.Modulus) return false;
            }

            if (!String.IsNullOrEmpty(this.Exponent))
            {
                if (this.Exponent != rSAKeyValue.Exponent) return false;
            }

            return true;
        }

        protected override void ParseXml(XmlReader reader)
        {
            string location = ("::ParseXml");

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_POINT, className + location);

            // The match is on the full reader.Name. A prefixed name such as "ds:Modulus" falls to
            // the default case, because this class does not strip prefixes as Signature.ParseXml
            // does.
            switch (reader.Name)
            {
                case XML_Modulus:
                    {
                        Modulus = GetXmlText(reader);

                        // The whole modulus text goes into the Information trace.
                        Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_POINT, className + location + ":Modulus " + this.Modulus);
                    }
                    break;

                case XML_Exponent:
                    {
                        Exponent = GetXmlText(reader);

                        Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_POINT, className + location + ":Exponent " + this.Exponent);
                    }
                    break;

                default:
                    {
                        // Unknown elements are only logged. Nothing is stored and no exception is
                        // raised.
                        Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TRACE_ERROR, className + location + ": unknown element: " + reader.Name);
                    }
                    break;
            }
        }

        protected override void ToHashtable(Hashtable hashtable)
        {
            string location = ("::ToHashtable");

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_POINT, className + location);

            // Hashtable.Add throws ArgumentException if the key is already present, so the table
            // passed in must not already hold Modulus or Exponent.
            hashtable.Add(XML_Modulus, this.Modulus);
            hashtable.Add(XML_Exponent, this.Exponent);
        }

        protected override void FromHashtable(DictionaryEntry entry)
        {
            string location = ("::FromHashtable");

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_POINT, className + location);

            // The key must be a string, or the cast throws InvalidCastException. Values are cast
            // the same way below, so a null value is stored as null and a non-string value throws.
            string entryName = (string)entry.Key;

            switch (entryName)
            {
                case XML_Modulus:
                    {
                        Modulus = (string)entry.Value;

                        Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_POINT, className + location + ":Modulus " + this.Modulus);
                    }
                    break;

                case XML_Exponent:
                    {
                        Exponent = (string)entry.Value;

                        Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_POINT, className + location + ":Exponent " + this.Exponent);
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

            // Set to the root element name. Reference and Signature set their own names in the
            // same way.
            ReadXmlEndElementName = "RSAKeyValue";

            // Empty rather than null, so IsSimilar treats an unread field as a wildcard and
            // ToHashtable stores strings.
            Modulus = String.Empty;

            Exponent = String.Empty;
        }

        /// <summary>
        /// Exact comparison of both fields. The null branches cover direct calls, although both
        /// public Equals overloads already reject null and pass this as a.
        /// </summary>
        private bool equals(RSAKeyValue a, RSAKeyValue b)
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

            if (a.Modulus != b.Modulus)
            {
                return false;
            }

            if (a.Exponent != b.Exponent)
            {
                return false;
            }

            return true;
        }
    }
    /// <summary>
    /// Runs a parse-and-write round trip in its constructor and reports the results only through
    /// traces.
    /// </summary>
    public class RSAKeyValueTest
    {
        public RSAKeyValueTest()
        {
            try
            {
                Type type = typeof(RSAKeyValue);

                // A fixed sample with one Modulus and one Exponent element.
                string input3 = @"<RSAKeyValue><Modulus>xpVvSZiG8aJgbJZZJB0sOkGeGetDrQs0m/McENvtjuG3Fh8L6oMbxZ4m1aVY58kwUyeOB5UFZNC51rWEeI7q+E0LVGRniZ9RkkPOscYRRz842NiPvKwRe9GDcvMgQTHGTXRLDaJu5skpgU6qZWLVwpnz6ZPC3b265O/PlqQAkBZDzRn/xXRY8ZbuXH6JC03Xc5GasfsQsG5wnKljmGN37q1GdglxezsVKjpTUnv0xT0HOXToXAG454cXkq7Z9aZ7SvdxTou/ZftkIkBG3Mw7cB2KMB8GqwTWVA/HOsn22qGMBOJbzO/2evPSqoDkx0i15RajzCNs0u5uT0o2VR+Oow==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";

                Encoding encoding = Encoding.GetEncoding("UTF-8");

                // The text is encoded to UTF-8 bytes so that XmlReader can read it from a stream.
                MemoryStream memoryStream = new MemoryStream(encoding.GetBytes(input3));

                Stopwatch sw = new Stopwatch();

                sw.Start();

                RSAKeyValue result = null;

                using (XmlReader reader = XmlReader.Create(memoryStream))
                {
                    // MoveToContent moves past any leading whitespace or declaration to the root
                    // element, so deserialization starts at RSAKeyValue.
                    reader.MoveToContent();

                    // The "as" cast yields null if a different type comes back. The WriteXml call
                    // below would then throw NullReferenceException, which the catch block logs.
                    result = XmlSerializableBase.DeserializeObject(reader, type) as RSAKeyValue;
                }

                // ElapsedMilliseconds is a whole number, so a parse shorter than one millisecond
                // reports 0.
                long ms = sw.ElapsedMilliseconds;

                Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.TRACE_INFO, "deserialize: " + ms.ToString());

                StringBuilder builder = new StringBuilder();

                XmlWriterSettings settings = new XmlWriterSettings();

                // Without the XML declaration, the builder holds only the RSAKeyValue element.
                settings.OmitXmlDeclaration = true;

                using (XmlWriter writer = XmlWriter.Create(builder, settings))
                {
                    // Restart zeroes the stopwatch so the serialize time excludes the parse.
                    sw.Restart();

                    result.WriteXml(writer);
                }

                // The elapsed time is read after the using block disposes the writer, so the final
                // flush into the builder is included.
                ms = sw.ElapsedMilliseconds;

                Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.TRACE_INFO, "serialize: " + ms.ToString());

                Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.TRACE_POINT, builder.ToString());
            }

            catch (Exception exc)
            {
                // Every exception is caught and traced, so constructing the test never throws.
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TRACE_ERROR, exc.ToString());
            }
        }
    }
}
