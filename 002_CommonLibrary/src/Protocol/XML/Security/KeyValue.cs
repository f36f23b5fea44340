/*
 * Converts a key-value element holding an optional RSA or DSA key to and from properties and a
 * Hashtable, with a harness that round-trips a sample. The RSA and DSA child objects handle their
 * own writing, parsing, hashtable form and comparison; KeyValue only picks which one to create
 * from the element or key name and nests it. Equality requires the same children to be present and
 * equal, while IsSimilar checks only the children present on the calling side. KeyInfo reads into
 * a KeyValue it creates beforehand, so parsing usually reaches this class through that instance.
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
    /// Both children may be set at once; each is written, stored and compared independently.
    /// </summary>
    [XmlRoot(XML_KeyValue)]
    public class KeyValue : JsonSerializableBase
    {
        /// <summary>
        /// Name shared with KeyInfo's constant of the same purpose. The writer, the reader stop
        /// element and the hashtable key all use it, so it must change everywhere at once.
        /// </summary>
        public const string XML_KeyValue = "KeyValue";
        
        private const string className = "KeyValue";

        /// <summary>
        /// These two names serve as the written element names, the ParseXml case labels and the
        /// hashtable keys.
        /// </summary>
        private const string XML_RSAKeyValue = "RSAKeyValue";
        private const string XML_DSAKeyValue = "DSAKeyValue";

        [XmlElement(XML_RSAKeyValue, IsNullable = false)]
        public RSAKeyValue RSAKeyValue { get; set; }
        [XmlElement(XML_DSAKeyValue, IsNullable = false)]
        public DSAKeyValue DSAKeyValue { get; set; }

        public KeyValue()
        {
            string functionName = "::KeyValue";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_SIP, className + functionName);

            initializeProperties();
        }

        /// <summary>
        /// Writes RSA before DSA and skips nulls. WriteFullEndElement forces a separate closing
        /// tag, so an empty instance writes &lt;KeyValue&gt;&lt;/KeyValue&gt; rather than a
        /// self-closing tag.
        /// </summary>
        public override void WriteXml(System.Xml.XmlWriter writer)
        {
            string functionName = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_SIP, className + functionName);

            writer.WriteStartElement(XML_KeyValue);

            if (RSAKeyValue != null)
                RSAKeyValue.WriteXml(writer);

            if (DSAKeyValue != null)
                DSAKeyValue.WriteXml(writer);

            writer.WriteFullEndElement();
        }

        /// <summary>
        /// Rejects null and any object that is not a KeyValue, then defers to equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            string functionName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_SIP, className + functionName);

            if (obj == null)
                return false;

            KeyValue b = obj as KeyValue;

            if (b == null)
                return false;

            return equals(this, b);
        }

        public virtual bool Equals(KeyValue value)
        {
            string functionName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_SIP, className + functionName);

            if (value == null)
                return false;

            return equals(this, value);
        }

        /// <summary>
        /// Hashes only which children are present: RSA only gives 1, DSA only gives 2, both give 3
        /// and neither gives 0. Equals requires matching presence, so equal objects agree, while
        /// objects differing only in key contents collide.
        /// </summary>
        public override int GetHashCode()
        {
            string functionName = "::GetHashCode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_SIP, className + functionName);

            return (RSAKeyValue != null ? 1 : 0) + (DSAKeyValue != null ? 2 : 0);
        }

        /// <summary>
        /// One-way: each child present here must be present and similar on the other side, while
        /// absent children match anything. An empty KeyValue is therefore similar to any non-null
        /// KeyValue.
        /// </summary>
        public bool IsSimilar(KeyValue keyValue)
        {
            string functionName = "::IsSimilar";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_SIP, className + functionName);

            if (keyValue == null)
                return false;

            if (RSAKeyValue != null) {
                if (keyValue.RSAKeyValue == null)
                    return false;
                if (!RSAKeyValue.IsSimilar(keyValue.RSAKeyValue))
                    return false;
            }

            if (DSAKeyValue != null) {
                if (keyValue.DSAKeyValue == null)
                    return false;
                if (!DSAKeyValue.IsSimilar(keyValue.DSAKeyValue))
                    return false;
            }

			return true;
        }

        /// <summary>
        /// Creates a fresh RSA or DSA object for each matching element and hands it the reader, so
        /// a repeated element replaces the earlier one. Names are matched exactly, with no prefix
        /// stripping.
        /// </summary>
        protected override void ParseXml(XmlReader reader)
		{
			string functionName = "::ParseXml";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_SIP, className + functionName);

			switch (reader.Name)
			{
				case XML_RSAKeyValue:
					RSAKeyValue = new RSAKeyValue();
					RSAKeyValue.ReadXml(reader);
					break;

				case XML_DSAKeyValue:
					DSAKeyValue = new DSAKeyValue();
					DSAKeyValue.ReadXml(reader);
					break;


				// The trace includes the unknown element's text, obtained through GetXmlText.
				default:
					Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TRACE_CRITICAL,
                              className + functionName + ": unknown element: " + reader.Name + ": " + this.GetXmlText(reader));
					break;
			}
		}

        /// <summary>
        /// Nests each present child's own table under its element name; Hashtable.Add throws
        /// ArgumentException if the key is already in the table.
        /// </summary>
        protected override void ToHashtable(Hashtable hashtable)
        {
            string functionName = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_SIP, className + functionName);

            if (RSAKeyValue != null)
                hashtable.Add(XML_RSAKeyValue, RSAKeyValue.ToHashtable());

            if (DSAKeyValue != null)
                hashtable.Add(XML_DSAKeyValue, DSAKeyValue.ToHashtable());
        }

        /// <summary>
        /// Each value must be a Hashtable, since any other type fails the cast with
        /// InvalidCastException; unknown keys are traced and ignored.
        /// </summary>
        protected override void FromHashtable(DictionaryEntry entry)
		{
			string functionName = "::FromHashtable";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_SIP, className + functionName);

			string key = (string)entry.Key;
			switch (key)
			{
				case XML_RSAKeyValue:
					RSAKeyValue = new RSAKeyValue();
					RSAKeyValue.FromHashtable((Hashtable)entry.Value);
					break;

				case XML_DSAKeyValue:
					DSAKeyValue = new DSAKeyValue();
					DSAKeyValue.FromHashtable((Hashtable)entry.Value);
					break;

                default:
                    Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TRACE_CRITICAL,
                                          className + functionName + ": " + key);
                    break;
            }
		}

        /// <summary>
        /// Both children start null, so a new instance is empty and writes an element with no
        /// children.
        /// </summary>
        private void initializeProperties()
        {
            string functionName = "::initializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_SIP, className + functionName);

            ReadXmlEndElementName = XML_KeyValue;
            RSAKeyValue = null;
            DSAKeyValue = null;
        }

        /// <summary>
        /// Checks presence of each child in both directions first, then calls the child's Equals
        /// only when both sides have it.
        /// </summary>
        private bool equals(KeyValue a, KeyValue b)
        {
            string functionName = "::equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_SIP, className + functionName);

            if (a == null && b == null)
                return true;

            if (a == null || b == null)
                return false;

            if (a.RSAKeyValue == null && b.RSAKeyValue != null)
                return false;

            if (a.RSAKeyValue != null && b.RSAKeyValue == null)
                return false;

            if (a.RSAKeyValue != null && b.RSAKeyValue != null)
            {
                if (!a.RSAKeyValue.Equals(b.RSAKeyValue))
                    return false;
            }

            if (a.DSAKeyValue == null && b.DSAKeyValue != null)
                return false;

            if (a.DSAKeyValue != null && b.DSAKeyValue == null)
                return false;

            if (a.DSAKeyValue != null && b.DSAKeyValue != null)
            {
                if (!a.DSAKeyValue.Equals(b.DSAKeyValue))
                    return false;
            }

            return true;
        }
    }

    /// <summary>
	/// test class
	/// </summary>
	public class KeyValueTest
	{
		/// <summary>
		/// Performs the same timed round-trip as KeyInfoTest but rooted at KeyValue: it parses a
		/// fixed sample, times both directions and traces the timings, the output and any
		/// exception.
		/// </summary>
		public KeyValueTest() {
            try
            {
                Type type = typeof(KeyValue);

				string xml =  "<KeyValue><RSAKeyValue><Modulus>xpVvSZiG8aJgbJZZJB0sOkGeGetDrQs0m/McENvtjuG3Fh8L6oMbxZ4m1aVY58kwUyeOB5UFZNC51rWEeI7q+E0LVGRniZ9RkkPOscYRRz842NiPvKwRe9GDcvMgQTHGTXRLDaJu5skpgU6qZWLVwpnz6ZPC3b265O/PlqQAkBZDzRn/xXRY8ZbuXH6JC03Xc5GasfsQsG5wnKljmGN37q1GdglxezsVKjpTUnv0xT0HOXToXAG454cXkq7Z9aZ7SvdxTou/ZftkIkBG3Mw7cB2KMB8GqwTWVA/HOsn22qGMBOJbzO/2evPSqoDkx0i15RajzCNs0u5uT0o2VR+Oow==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue></KeyValue>";
				Encoding encoding = Encoding.GetEncoding("UTF-8");
				MemoryStream stream = new MemoryStream(encoding.GetBytes(xml));

				var stopWatch = new Stopwatch();
				stopWatch.Start();
				KeyValue keyValue = null;
				using (XmlReader reader = XmlTextReader.Create(stream)) {
					// MoveToContent leaves the reader on the root KeyValue element, which
					// DeserializeObject then reads.
					reader.MoveToContent();
                    keyValue = XmlSerializableBase.DeserializeObject(reader, type) as KeyValue;
				}

				var elapsedMs = stopWatch.ElapsedMilliseconds;
				Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.TRACE_FSM, "deserialize: " + elapsedMs);

                var sb = new StringBuilder();
				var settings = new XmlWriterSettings();
				settings.OmitXmlDeclaration = true;
                using (XmlWriter writer = XmlWriter.Create(sb, settings)) {
					// Restart zeroes the watch so the serialize figure excludes parsing.
					stopWatch.Restart();
					keyValue.WriteXml(writer);
                }

				elapsedMs = stopWatch.ElapsedMilliseconds;
				Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.TRACE_FSM, "serialize: " + elapsedMs);
				// sb is complete only here, after disposing the writer has flushed it.
				Debugging.TRACE_EVENT(TraceEventType.Critical, Debugging.TRACE_SIP, sb.ToString());
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TRACE_CRITICAL, ex.ToString());
            }

        }
	}
}
