/*
 * Converts an XML key-information element and its nested X509Data element to and from object
 * properties and to and from a Hashtable, with a small harness that round-trips a sample. KeyInfo
 * and X509Data each write themselves with WriteXml and fill themselves one child element per
 * ParseXml call. They also convert through ToHashtable and FromHashtable, where each child
 * object's table is nested under its element name. KeyInfo hands its KeyValue and X509Data
 * children to those objects for writing, parsing, equality and similarity. Equals demands exact
 * field matches, while IsSimilar treats blank fields on the calling side as wildcards.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using CommonLibrary.Protocol.JSON;

namespace CommonLibrary.Protocol.XML.Security
{
    /// <summary>
    /// Holds the optional children of a key-information element; string children are written and
    /// stored only when non-null, and the constructor leaves KeyValue as an empty object rather
    /// than null.
    /// </summary>
    [XmlRoot(XML_KeyInfo)]
    public class KeyInfo : JsonSerializableBase
    {
        /// <summary>
        /// The same constant names the XmlRoot, the start element written by WriteXml and the
        /// end-element name set in initializeProperties, so those three stay in step.
        /// </summary>
        public const string XML_KeyInfo = "KeyInfo";
        
        /// <summary>
        /// Prefix for every trace message from this class.
        /// </summary>
        private const string className = "KeyInfo";
        
        /// <summary>
        /// Each XML_ constant here is the element name in WriteXml, the case label in ParseXml and
        /// the key in ToHashtable and FromHashtable, so renaming one changes all four uses.
        /// </summary>
        private const string XML_KeyName = "KeyName";
        /// <summary>
        /// Matches KeyValue.XML_KeyValue exactly. Both ParseXml and the hashtable keys switch on
        /// this exact string, so the two constants must be changed together.
        /// </summary>
        private const string XML_KeyValue = "KeyValue";
        private const string XML_RetrievalMethod = "RetrievalMethod";
        private const string XML_X509Data = "X509Data";
        private const string XML_PGPData = "PGPData";
        private const string XML_SPKIData = "SPKIData";
        private const string XML_MgmtData = "MgmtData";
 
        [XmlElement(XML_KeyName, IsNullable = false)]
        public string KeyName { get; set; }
        /// <summary>
        /// Non-null after construction because initializeProperties creates an empty instance;
        /// ParseXml reads into that instance instead of replacing it, so it must be non-null while
        /// parsing.
        /// </summary>
        [XmlElement(XML_KeyValue, IsNullable = true)]
        public KeyValue KeyValue { get; set; }
        [XmlElement(XML_RetrievalMethod, IsNullable = false)]
        public string RetrievalMethod { get; set; }
        /// <summary>
        /// Null until an X509Data element or hashtable entry arrives; each of those creates a fresh
        /// instance.
        /// </summary>
        [XmlElement(XML_X509Data, IsNullable = false)]
        public X509Data X509Data { get; set; }
        [XmlElement(XML_PGPData, IsNullable = false)]
        public string PGPData { get; set; }
        [XmlElement(XML_SPKIData, IsNullable = false)]
        public string SPKIData { get; set; }
        [XmlElement(XML_MgmtData, IsNullable = false)]
        public string MgmtData { get; set; }

        /// <summary>
        /// All defaults come from initializeProperties, which also sets the end-element name used
        /// when reading.
        /// </summary>
        public KeyInfo()
        {
            string functionName = "::KeyInfo";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_SIP, className + functionName);

            initializeProperties();
        }

        /// <summary>
        /// Writes children in a fixed order (KeyName, KeyValue, RetrievalMethod, X509Data, PGPData,
        /// SPKIData, MgmtData) and skips nulls; an empty string passes the null check and is still
        /// handed to WriteString. Example: a freshly constructed instance writes
        /// &lt;KeyInfo&gt;&lt;KeyValue&gt;&lt;/KeyValue&gt;&lt;/KeyInfo&gt;, because KeyValue
        /// starts non-null and empty.
        /// </summary>
        public override void WriteXml(System.Xml.XmlWriter writer)
        {
            string functionName = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_SIP, className + functionName);

            writer.WriteStartElement(XML_KeyInfo);

            if (KeyName != null)
                this.WriteString(writer, XML_KeyName, KeyName);

            // Child objects write their own start and end elements, so only the string children go
            // through WriteString with an element name.
            if (KeyValue != null)
                KeyValue.WriteXml(writer);

            if (RetrievalMethod != null)
                this.WriteString(writer, XML_RetrievalMethod, RetrievalMethod);

            if (X509Data != null)
                X509Data.WriteXml(writer);

            if (PGPData != null)
                this.WriteString(writer, XML_PGPData, PGPData);

            if (SPKIData != null)
                this.WriteString(writer, XML_SPKIData, SPKIData);

            if (MgmtData != null)
                this.WriteString(writer, XML_MgmtData, MgmtData);

            // WriteEndElement produces a self-closing tag when nothing was written inside, which
            // happens only if KeyValue has been set to null and every other field is null.
            writer.WriteEndElement();
        }

        /// <summary>
        /// Rejects null and any object that is not a KeyInfo, then compares field by field through
        /// equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            string functionName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_SIP, className + functionName);

            if (obj == null)
                return false;

            KeyInfo b = obj as KeyInfo;

            if (b == null)
                return false;

            return equals(this, b);
        }

        /// <summary>
        /// Typed overload giving the same result as Equals(object) for a KeyInfo argument.
        /// </summary>
        public virtual bool Equals(KeyInfo value)
        {
            string functionName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_SIP, className + functionName);

            if (value == null)
                return false;

            return equals(this, value);
        }

        /// <summary>
        /// Folds the five strings and X509Data together with the multiply-by-31 pattern, letting
        /// overflow wrap via unchecked. Null strings hash like the empty string, so null and ""
        /// collide while equals still tells them apart. KeyValue is not included; equal objects
        /// still hash alike because they share every included field.
        /// </summary>
        public override int GetHashCode()
        {
            string functionName = "::GetHashCode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_SIP, className + functionName);

            // Example: with every field null, each step folds in the empty-string hash and the
            // final step adds 0 for the missing X509Data.
            int hash = (KeyName ?? String.Empty).GetHashCode();
            hash = unchecked(hash * 31 + (RetrievalMethod ?? String.Empty).GetHashCode());
            hash = unchecked(hash * 31 + (PGPData ?? String.Empty).GetHashCode());
            hash = unchecked(hash * 31 + (SPKIData ?? String.Empty).GetHashCode());
            hash = unchecked(hash * 31 + (MgmtData ?? String.Empty).GetHashCode());
            hash = unchecked(hash * 31 + (X509Data == null ? 0 : X509Data.GetHashCode()));
            return hash;
        }

        /// <summary>
        /// One-way match: each string that is non-empty here, and each child object that is
        /// non-null here, must match the argument, while blank fields here match anything. Example:
        /// KeyName "k1" here against null there fails, but "" here against "k1" there passes, so
        /// swapping the two objects can change the result.
        /// </summary>
        public bool IsSimilar(KeyInfo keyInfo)
        {
            string functionName = "::IsSimilar";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_SIP, className + functionName);

            if (keyInfo == null)
                return false;

            if (!String.IsNullOrEmpty(KeyName) && KeyName != keyInfo.KeyName)
                return false;

            if (!String.IsNullOrEmpty(RetrievalMethod) && RetrievalMethod != keyInfo.RetrievalMethod)
                return false;

            if (!String.IsNullOrEmpty(PGPData) && PGPData != keyInfo.PGPData)
                return false;

            if (!String.IsNullOrEmpty(SPKIData) && SPKIData != keyInfo.SPKIData)
                return false;

            if (!String.IsNullOrEmpty(MgmtData) && MgmtData != keyInfo.MgmtData)
                return false;

            // A KeyValue here requires one on the other side and defers to KeyValue.IsSimilar.
            // Since the constructor sets an empty KeyValue, a default instance still requires the
            // argument's KeyValue to be non-null, though its contents then go unchecked.
            if (KeyValue != null) {
                if (keyInfo.KeyValue == null)
                    return false;

                if (!KeyValue.IsSimilar(keyInfo.KeyValue))
                    return false;
            }

            // Same rule for X509Data, which starts null, so by default it imposes nothing.
            if (X509Data != null) {
                if (keyInfo.X509Data == null)
                    return false;

                if (!X509Data.IsSimilar(keyInfo.X509Data))
                    return false;
            }
			
			return true;
        }

		/// <summary>
		/// Handles one child element per call, chosen by matching reader.Name exactly; a prefixed
		/// name such as ds:KeyName falls to the default branch and is only traced. String children
		/// take their text from GetXmlText, and object children are handed the reader to parse
		/// themselves.
		/// </summary>
		protected override void ParseXml(XmlReader reader)
		{
			string functionName = "::ParseXml";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_SIP, className + functionName);

			switch (reader.Name)
			{
				case XML_KeyName:
					KeyName = this.GetXmlText(reader);
					Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_SIP, className + functionName + ":KeyName " + KeyName);
					break;

				case XML_KeyValue:
					// Reads into the KeyValue created in initializeProperties; a null KeyValue at
					// this point would throw NullReferenceException.
					KeyValue.ReadXml(reader);
					break;

				case XML_RetrievalMethod:
					RetrievalMethod = this.GetXmlText(reader);
					Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_SIP, className + functionName + ":RetrievalMethod " + RetrievalMethod);
					break;

				case XML_X509Data:
					// A new X509Data for each element, so a repeated X509Data element replaces the
					// earlier one.
					X509Data = new X509Data();
					X509Data.ReadXml(reader);
					Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_SIP, className + functionName + ":X509Data " + X509Data);
					break;

				case XML_PGPData:
					PGPData = this.GetXmlText(reader);
					Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_SIP, className + functionName + ":PGPData " + PGPData);
					break;

				case XML_SPKIData:
					SPKIData = this.GetXmlText(reader);
					Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_SIP, className + functionName + ":SPKIData " + SPKIData);
					break;

				case XML_MgmtData:
					MgmtData = this.GetXmlText(reader);
					Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_SIP, className + functionName + ":MgmtData " + MgmtData);
					break;

				// Unknown names are traced to the critical channel and otherwise ignored.
				default:
					Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TRACE_CRITICAL,
							  className + functionName + ": unknown element: " + reader.Name);
					break;
			}
		}

        /// <summary>
        /// Adds one entry per non-null field, keyed by element name, with child objects
        /// contributing the nested Hashtable from their own ToHashtable. Hashtable.Add throws
        /// ArgumentException on a key already present, so the table passed in must not already hold
        /// these names.
        /// </summary>
        protected override void ToHashtable(Hashtable hashtable)
        {
            string functionName = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_SIP, className + functionName);

            if (KeyName != null)
                hashtable.Add(XML_KeyName, KeyName);

            // A default instance always adds this entry, because KeyValue starts non-null.
            if (KeyValue != null)
                hashtable.Add(XML_KeyValue, KeyValue.ToHashtable());

            if (RetrievalMethod != null)
                hashtable.Add(XML_RetrievalMethod, RetrievalMethod);

            if (X509Data != null)
                hashtable.Add(XML_X509Data, X509Data.ToHashtable());

            if (PGPData != null)
                hashtable.Add(XML_PGPData, PGPData);

            if (SPKIData != null)
                hashtable.Add(XML_SPKIData, SPKIData);

            if (MgmtData != null)
                hashtable.Add(XML_MgmtData, MgmtData);
        }

        /// <summary>
        /// Applies one entry per call as the inverse of ToHashtable: string values are cast back
        /// directly, and nested tables rebuild fresh KeyValue and X509Data objects. A value of the
        /// wrong type fails its cast with InvalidCastException.
        /// </summary>
        protected override void FromHashtable(DictionaryEntry entry)
		{
			string functionName = "::FromHashtable";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_SIP, className + functionName);

			string key = (string)entry.Key;
			switch (key)
			{
				case XML_KeyName:
					KeyName = (string)entry.Value;
					Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_SIP, className + functionName + ":KeyName " + KeyName);
					break;

				case XML_KeyValue:
					// Unlike ParseXml, this replaces the KeyValue created in the constructor
					// rather than filling it.
					KeyValue = new KeyValue();
					KeyValue.FromHashtable((Hashtable)entry.Value);
					break;

				case XML_RetrievalMethod:
					RetrievalMethod = (string)entry.Value;
					Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_SIP, className + functionName + ":RetrievalMethod " + RetrievalMethod);
					break;

				case XML_X509Data:
					X509Data = new X509Data();
					X509Data.FromHashtable((Hashtable)entry.Value);
					Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_SIP, className + functionName + ":X509Data " + X509Data);
					break;

				case XML_PGPData:
					PGPData = (string)entry.Value;
					Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_SIP, className + functionName + ":PGPData " + PGPData);
					break;

				case XML_SPKIData:
					SPKIData = (string)entry.Value;
					Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_SIP, className + functionName + ":SPKIData " + SPKIData);
					break;

				case XML_MgmtData:
					MgmtData = (string)entry.Value;
					Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_SIP, className + functionName + ":MgmtData " + MgmtData);
					break;

                // Unknown keys are traced and otherwise ignored.
                default:
                    Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TRACE_CRITICAL,
                                          className + functionName + ": " + key);
                    break;
            }
		}

        /// <summary>
        /// Resets every field and names the end element used when reading; KeyValue is the only
        /// child created eagerly, which ParseXml relies on.
        /// </summary>
        private void initializeProperties()
        {
            string functionName = "::initializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_SIP, className + functionName);

            ReadXmlEndElementName = XML_KeyInfo;
            KeyName = null;
            KeyValue = new KeyValue();
            RetrievalMethod = null;
            X509Data = null;
            PGPData = null;
            SPKIData = null;
            MgmtData = null;
        }

        /// <summary>
        /// Exact comparison: strings by ordinal value with null distinct from empty, and child
        /// objects by null-ness first, then by their own Equals. Example: KeyName null against ""
        /// returns false here, although both hash the same.
        /// </summary>
        private bool equals(KeyInfo a, KeyInfo b)
        {
            string functionName = "::equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_SIP, className + functionName);

            if (a == null && b == null)
                return true;

            if (a == null || b == null)
                return false;

            if (a.KeyName != b.KeyName)
                return false;

            if (a.RetrievalMethod != b.RetrievalMethod)
                return false;

            if (a.PGPData != b.PGPData)
                return false;

            if (a.SPKIData != b.SPKIData)
                return false;

            if (a.MgmtData != b.MgmtData)
                return false;

            // Together, these three checks rule out a null-versus-non-null mismatch in either
            // direction before Equals runs, so Equals is never called on a null child.
            if (a.KeyValue == null && b.KeyValue != null)
                return false;

            if (a.KeyValue != null && b.KeyValue == null)
                return false;

            if (a.KeyValue != null && b.KeyValue != null) {
                if(!a.KeyValue.Equals(b.KeyValue))
                    return false;
            }

            if (a.X509Data == null && b.X509Data != null)
                return false;

            if (a.X509Data != null && b.X509Data == null)
                return false;

            if (a.X509Data != null && b.X509Data != null) {
                if(!a.X509Data.Equals(b.X509Data))
                    return false;
            }

            return true;
        }
    }
	
	/// <summary>
	/// Follows the same write, parse, hashtable, equality and similarity pattern as KeyInfo,
	/// limited to two optional string children.
	/// </summary>
	[XmlRoot(XML_X509Data)]
    public class X509Data : JsonSerializableBase
    {
        /// <summary>
        /// Used for the XmlRoot, the written start element and the end-element name, and matched by
        /// KeyInfo's own X509Data constant in its ParseXml and hashtable cases.
        /// </summary>
        public const string XML_X509Data = "X509Data";  
        
        private const string className = "X509Data";
        
        private const string XML_X509SubjectName = "X509SubjectName";
        private const string XML_X509Certificate = "X509Certificate";

        [XmlElement(XML_X509SubjectName, IsNullable = false)]
        public string X509SubjectName { get; set; }
        [XmlElement(XML_X509Certificate, IsNullable = false)]
        public string X509Certificate { get; set; }

        public X509Data()
        {
            string functionName = "::X509Data";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_SIP, className + functionName);

            initializeProperties();
        }

        /// <summary>
        /// Writes the subject name before the certificate and skips nulls; with both null it emits
        /// a self-closing X509Data tag.
        /// </summary>
        public override void WriteXml(System.Xml.XmlWriter writer)
        {
            string functionName = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_SIP, className + functionName);

            writer.WriteStartElement(XML_X509Data);

            if (X509SubjectName != null)
                this.WriteString(writer, XML_X509SubjectName, X509SubjectName);

            if (X509Certificate != null)
                this.WriteString(writer, XML_X509Certificate, X509Certificate);

            writer.WriteEndElement();
        }

        public override bool Equals(object obj)
        {
            string functionName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_SIP, className + functionName);

            if (obj == null)
                return false;

            X509Data b = obj as X509Data;

            if (b == null)
                return false;

            return equals(this, b);
        }

        public virtual bool Equals(X509Data value)
        {
            string functionName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_SIP, className + functionName);

            if (value == null)
                return false;

            return equals(this, value);
        }

        /// <summary>
        /// Folds the two strings with the multiply-by-31 pattern, treating null as empty, so equal
        /// objects hash alike while null and "" collide.
        /// </summary>
        public override int GetHashCode()
        {
            string functionName = "::GetHashCode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_SIP, className + functionName);

            return unchecked((X509SubjectName ?? String.Empty).GetHashCode() * 31 + (X509Certificate ?? String.Empty).GetHashCode());
        }

        /// <summary>
        /// One-way match as in KeyInfo.IsSimilar: only non-empty fields on this instance must equal
        /// the argument's.
        /// </summary>
        public bool IsSimilar(X509Data x509Data)
        {
            string functionName = "::IsSimilar";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_SIP, className + functionName);

            if (x509Data == null)
                return false;

            if (!String.IsNullOrEmpty(X509SubjectName) && X509SubjectName != x509Data.X509SubjectName)
                return false;

            if (!String.IsNullOrEmpty(X509Certificate) && X509Certificate != x509Data.X509Certificate)
                return false;

			return true;
        }

        /// <summary>
        /// Unlike the other parsers, this strips any namespace prefix before matching, keeping the
        /// text after the last colon. Example: ds:X509Certificate becomes X509Certificate, and
        /// a:b:c becomes c.
        /// </summary>
        protected override void ParseXml(XmlReader reader)
		{
			string functionName = "::ParseXml";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_SIP, className + functionName);

			string name = reader.Name;
            // A null or empty name skips the stripping and reaches the default branch.
            if (!String.IsNullOrEmpty(name))
            {
                if (name.Contains(":"))
                {
                    string[] names = name.Split(':');
                    if (names != null && names.Length > 1)
                        name = names[names.Length - 1];  // use the last element (name), and neglect the rest
                }
            }

			switch (name)
			{
				case XML_X509SubjectName:
					X509SubjectName = this.GetXmlText(reader);
					Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_SIP, className + functionName + ":X509SubjectName " + X509SubjectName);
					break;

				case XML_X509Certificate:
					X509Certificate = this.GetXmlText(reader);
					Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_SIP, className + functionName + ":X509Certificate " + X509Certificate);
					break;

				default:
					// The trace shows the original, possibly prefixed name rather than the
					// stripped one.
					Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TRACE_CRITICAL,
							  className + functionName + ": unknown element: " + reader.Name);
					break;
			}
		}

        /// <summary>
        /// Adds only non-null strings; the same duplicate-key rule as KeyInfo.ToHashtable applies.
        /// </summary>
        protected override void ToHashtable(Hashtable hashtable)
        {
            string functionName = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_SIP, className + functionName);

            if (X509SubjectName != null)
                hashtable.Add(XML_X509SubjectName, X509SubjectName);

            if (X509Certificate != null)
                hashtable.Add(XML_X509Certificate, X509Certificate);
        }

        /// <summary>
        /// Keys are matched without prefix stripping, since ToHashtable writes bare names.
        /// </summary>
        protected override void FromHashtable(DictionaryEntry entry)
		{
			string functionName = "::FromHashtable";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_SIP, className + functionName);

			string key = (string)entry.Key;
			switch (key)
			{
				case XML_X509SubjectName:
					X509SubjectName = (string)entry.Value;
					Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_SIP, className + functionName + ":X509SubjectName " + X509SubjectName);
					break;

				case XML_X509Certificate:
					X509Certificate = (string)entry.Value;
					Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_SIP, className + functionName + ":X509Certificate " + X509Certificate);
					break;

                default:
                    Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TRACE_CRITICAL,
                                          className + functionName + ": " + key);
                    break;
            }
		}

        /// <summary>
        /// Both strings start null, and the end element is named for reading.
        /// </summary>
        private void initializeProperties()
        {
            string functionName = "::initializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_SIP, className + functionName);

            ReadXmlEndElementName = XML_X509Data;
            X509SubjectName = null;
            X509Certificate = null;
        }

        /// <summary>
        /// Exact ordinal comparison of both strings, with null distinct from empty.
        /// </summary>
        private bool equals(X509Data a, X509Data b)
        {
            string functionName = "::equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_SIP, className + functionName);

            if (a == null && b == null)
                return true;

            if (a == null || b == null)
                return false;

            if (a.X509SubjectName != b.X509SubjectName)
                return false;

            if (a.X509Certificate != b.X509Certificate)
                return false;

            return true;
        }
    }

    /// <summary>
	/// test class
	/// </summary>
	public class KeyInfoTest
	{
		/// <summary>
		/// Parses a fixed KeyInfo document, times deserialization and serialization with one
		/// Stopwatch, and traces the timings and the rewritten XML; any exception is caught and
		/// traced.
		/// </summary>
		public KeyInfoTest() {
            try
            {
                Type type = typeof(KeyInfo);

				string xml =  "<KeyInfo><KeyValue><RSAKeyValue><Modulus>xpVvSZiG8aJgbJZZJB0sOkGeGetDrQs0m/McENvtjuG3Fh8L6oMbxZ4m1aVY58kwUyeOB5UFZNC51rWEeI7q+E0LVGRniZ9RkkPOscYRRz842NiPvKwRe9GDcvMgQTHGTXRLDaJu5skpgU6qZWLVwpnz6ZPC3b265O/PlqQAkBZDzRn/xXRY8ZbuXH6JC03Xc5GasfsQsG5wnKljmGN37q1GdglxezsVKjpTUnv0xT0HOXToXAG454cXkq7Z9aZ7SvdxTou/ZftkIkBG3Mw7cB2KMB8GqwTWVA/HOsn22qGMBOJbzO/2evPSqoDkx0i15RajzCNs0u5uT0o2VR+Oow==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue></KeyValue></KeyInfo>";
				Encoding encoding = Encoding.GetEncoding("UTF-8");
				MemoryStream stream = new MemoryStream(encoding.GetBytes(xml));

				var stopWatch = new Stopwatch();
				stopWatch.Start();
				KeyInfo keyInfo = null;
				using (XmlReader reader = XmlTextReader.Create(stream)) {
					// Positions the reader on the root KeyInfo element before deserialization.
					reader.MoveToContent();
                    keyInfo = XmlSerializableBase.DeserializeObject(reader, type) as KeyInfo;
				}

				// Read after the using block, so the figure includes disposing the reader.
				var elapsedMs = stopWatch.ElapsedMilliseconds;
				Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.TRACE_FSM, "deserialize: " + elapsedMs);

                var sb = new StringBuilder();
				var settings = new XmlWriterSettings();
				settings.OmitXmlDeclaration = true;
                using (XmlWriter writer = XmlWriter.Create(sb, settings)) {
					// Restart zeroes the watch so the serialize figure excludes deserialization.
					stopWatch.Restart();
					// If deserialization yielded no KeyInfo, this throws and the catch below
					// traces it.
					keyInfo.WriteXml(writer);
                }

				elapsedMs = stopWatch.ElapsedMilliseconds;
				Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.TRACE_FSM, "serialize: " + elapsedMs);
				// sb is read only after the using block has disposed the writer, which flushes
				// buffered output into it.
				Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.TRACE_SIP, sb.ToString());
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TRACE_CRITICAL, ex.ToString());
            }

        }
	}
}
