/*
 * Models an XML-DSig Signature element: a SignedInfo, a SignatureValue string, a KeyInfo and any
 * number of Object strings. It is written in the signature namespace. When it is read, child
 * element names have any prefix stripped, so "ds:SignedInfo" and "SignedInfo" are handled alike.
 * Object strings are collected in a private list during ReadXml or FromHashtable and copied into
 * the public array after the base class has processed the content. Equals compares every part
 * exactly, including the order of Object entries. IsSimilar ignores parts left empty on this
 * instance and delegates to SignedInfo and KeyInfo.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

using CommonLibrary.Protocol.JSON;

namespace CommonLibrary.Protocol.XML.Security
{
    /*
    <Signature xmlns="http://www.w3.org/2000/09/xmldsig#">
        <SignedInfo>
            <CanonicalizationMethod Algorithm="http://www.w3.org/2001/10/xml-exc-c14n#" />
            <SignatureMethod Algorithm="http://www.w3.org/2000/09/xmldsig#rsa-sha1" />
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
        </SignedInfo>
        <SignatureValue>...</SignatureValue>
        <KeyInfo>
            <X509Data>
                <X509Certificate>...</X509Certificate>
                <X509IssuerSerial>
                    <X509IssuerName>...</X509IssuerName>
                    <X509SerialNumber>...</X509SerialNumber>
                </X509IssuerSerial>
            </X509Data>
        </KeyInfo>
    </Signature>
    */

    [XmlRoot("Signature", Namespace = XML_NAMESPACE)]
    public class Signature : JsonSerializableBase
    {
        public const string XML_Signature = "Signature";

        /// <summary>
        /// Namespace for the root element, used both by the XmlRoot attribute and by WriteXml.
        /// </summary>
        public const string XML_NAMESPACE = "http://www.w3.org/2000/09/xmldsig#";

        private const string className = "Signature";

        private const string XML_SignedInfo = "SignedInfo";
        private const string XML_SignatureValue = "SignatureValue";
        private const string XML_KeyInfo = "KeyInfo";
        /// <summary>
        /// Name for the optional, repeatable Object elements.
        /// </summary>
        private const string XML_Object = "Object";

        /// <summary>
        /// Scratch list for Object strings. It is filled by ParseXml and by
        /// FromHashtable(DictionaryEntry), and copied into Object once a load finishes.
        /// </summary>
        private List<string> objectList;

        [XmlElement(XML_SignedInfo, IsNullable = false)]
        public SignedInfo SignedInfo { get; set; }

        [XmlElement(XML_SignatureValue, IsNullable = false)]
        public string SignatureValue { get; set; }

        [XmlElement(XML_KeyInfo, IsNullable = false)]
        public KeyInfo KeyInfo { get; set; }

        /// <summary>
        /// Holds the text of each Object element as a plain string. Null means there are none.
        /// </summary>
        [XmlElement(XML_Object, IsNullable = true)]
        public string[] Object { get; set; }

        public Signature()
            : base()
        {
            string location = ("::Signature");

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_POINT, className + location);

            initializeProperties();
        }

        public override void ReadXml(XmlReader reader, string endElementName)
        {
            string location = ("::ReadXml");

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_POINT, className + location);

            // Cleared so that reading again into the same instance starts with no Object strings.
            objectList.Clear();

            // let base ReadXml parse the elements
            base.ReadXml(reader, endElementName);

            // fill array from list
            if (objectList.Count > 0)
            {
                Object = objectList.ToArray();
            }
        }

        public override void WriteXml(XmlWriter writer)
        {
            string location = ("::WriteXml");

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_POINT, className + location);

            // The root is written with the signature namespace and no prefix, so XmlWriter
            // declares it as the default namespace, as in the sample.
            writer.WriteStartElement(XML_Signature, XML_NAMESPACE);

            if (SignedInfo != null)
            {
                SignedInfo.WriteXml(writer);
            }

            // SignatureValue is written unconditionally, between SignedInfo and KeyInfo, matching
            // the order in the sample.
            WriteString(writer, XML_SignatureValue, this.SignatureValue);

            if (KeyInfo != null)
            {
                KeyInfo.WriteXml(writer);
            }

            if (this.Object != null
                && this.Object.Length > 0)
            {
                // Each Object string becomes its own element, in array order.
                foreach (string value in Object)
                {
                    WriteString(writer, XML_Object, value);
                }
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Follows the same pattern as ReadXml: clear the list, let the base class hand over each
        /// entry, then copy the collected strings into Object.
        /// </summary>
        public override void FromHashtable(Hashtable hashtable)
        {
            string location = ("::FromHashtable");

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_POINT, className + location);

            objectList.Clear();

            // let base FromHashtable parse the elements
            base.FromHashtable(hashtable);

            // fill array from list
            if (objectList.Count > 0)
            {
                this.Object = objectList.ToArray();
            }
        }

        /// <summary>
        /// Objects that are not a Signature fail the "as" cast and return false.
        /// </summary>
        public override bool Equals(object obj)
        {
            string location = ("::Equals");

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_POINT, className + location);

            if (obj == null)
            {
                return false;
            }

            Signature value = obj as Signature;

            if (value == null)
            {
                return false;
            }

            return equals(this, value);
        }

        /// <summary>
        /// This typed overload rejects null and then uses the shared comparison.
        /// </summary>
        public virtual bool Equals(Signature value)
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

            // Hash is taken from SignatureValue, which Equals also compares.
            return this.SignatureValue == null ? 0 : this.SignatureValue.GetHashCode();
        }

        /// <summary>
        /// A one-sided match: SignatureValue is compared only when non-empty on this instance, and
        /// each nested part is checked only when this instance has it. A fresh Signature still
        /// carries a default SignedInfo and KeyInfo, so their own IsSimilar results still apply.
        /// </summary>
        public bool IsSimilar(Signature signature)
        {
            string location = ("::IsSimilar");

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_POINT, className + location);

            if (signature == null)
            {
                return false;
            }

            if (signature == null)
            {
                return false;
            }

            if (!String.IsNullOrEmpty(SignatureValue))
            {
                if (SignatureValue != signature.SignatureValue) return false;
            }

            if (this.SignedInfo != null)
            {
                if (signature.SignedInfo == null) return false;

                if (!this.SignedInfo.IsSimilar(signature.SignedInfo)) return false;
            }

            if (this.KeyInfo != null)
            {
                if (signature.KeyInfo == null) return false;

                if (!this.KeyInfo.IsSimilar(signature.KeyInfo)) return false;
            }

            // The check passes if any Object string of the other equals any Object string of this
            // instance. For example, this ["a", "b"] and other ["b"] match on "b".
            if (this.Object != null && this.Object.Length > 0)
            {
                if (signature.Object == null) return false;

                // need at least one similar element in list

                bool found = false;

                for (int i = 0; i < signature.Object.Length; i++)
                {
                    for (int x = 0; x < this.Object.Length; x++)
                    {
                        if (this.Object[x] == signature.Object[i])
                        {
                            found = true;

                            // Ends the inner loop only. The outer loop continues, but found stays
                            // true.
                            x = this.Object.Length;

                            break;
                        }
                    }
                }

                if (!found) return false;
            }

            return true;
        }

        protected override void ParseXml(XmlReader reader)
        {
            string location = ("::ParseXml");

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_POINT, className + location);

            // Any namespace prefix is removed by keeping the text after the last colon. For
            // example, "ds:SignatureValue" splits into ["ds", "SignatureValue"] and becomes
            // "SignatureValue". The namespace itself is not checked.
            string name = reader.Name;

            if (!String.IsNullOrEmpty(name))
            {
                if (name.Contains(':'))
                {
                    string[] elements = name.Split(':');

                    if (elements != null && elements.Length > 1)
                    {
                        name = elements[elements.Length - 1];
                    }
                }
            }

            switch (name)
            {
                case XML_SignedInfo:
                    {
                        // Reads into the SignedInfo created in initializeProperties or by an
                        // earlier FromHashtable.
                        SignedInfo.ReadXml(reader);
                    }
                    break;

                case XML_SignatureValue:
                    {
                        SignatureValue = GetXmlText(reader);

                        // Only the length of the signature text is traced, not its content.
                        Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_POINT, className + location + ":SignatureValue " + this.SignatureValue.Length.ToString());

                    }
                    break;

                case XML_KeyInfo:
                    {
                        // Unlike SignedInfo, KeyInfo gets the prefix-stripped local name as its
                        // end-element name.
                        KeyInfo.ReadXml(reader, name);
                    }
                    break;

                case XML_Object:
                    {
                        // Each Object element is appended to the list, and ReadXml copies the list
                        // into the array once the whole element has been read.
                        string value = GetXmlText(reader);

                        objectList.Add(value);

                        Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_POINT, className + location + ":Object " + this.Object);
                    }
                    break;

                default:
                    {
                        // Unknown elements are logged with their original name and their text, and
                        // nothing is stored.
                        Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TRACE_ERROR, className + location + ": unknown element: " + reader.Name + ": " + GetXmlText(reader));
                    }
                    break;
            }
        }

        protected override void ToHashtable(Hashtable hashtable)
        {
            string location = ("::ToHashtable");

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_POINT, className + location);

            if (SignedInfo != null)
            {
                // Nested parts are stored as their own Hashtables. FromHashtable rebuilds each one
                // into a fresh instance.
                hashtable.Add(XML_SignedInfo, SignedInfo.ToHashtable());
            }

            // SignatureValue is added even when empty, so its key is present whenever ToHashtable
            // runs.
            hashtable.Add(XML_SignatureValue, this.SignatureValue);

            if (KeyInfo != null)
            {
                hashtable.Add(XML_KeyInfo, KeyInfo.ToHashtable());
            }

            if (this.Object != null
                && this.Object.Length > 0)
            {
                // All Object strings go under one key, as a list.
                hashtable.Add(XML_Object, new ArrayList(Object));
            }
        }

        protected override void FromHashtable(DictionaryEntry entry)
        {
            string location = ("::FromHashtable");

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_POINT, className + location);

            string entryName = (string)entry.Key;

            switch (entryName)
            {
                case XML_SignedInfo:
                    {
                        // A fresh SignedInfo replaces the default, so nothing from a previous load
                        // carries over.
                        SignedInfo = new SignedInfo();

                        SignedInfo.FromHashtable((Hashtable)entry.Value);
                    }
                    break;

                case XML_SignatureValue:
                    {
                        this.SignatureValue = (string)entry.Value;
                    }
                    break;

                case XML_KeyInfo:
                    {
                        // A fresh KeyInfo is likewise built from the nested Hashtable.
                        KeyInfo = new KeyInfo();

                        KeyInfo.FromHashtable((Hashtable)entry.Value);
                    }
                    break;

                case XML_Object:
                    {
                        // The value must be an ArrayList whose items are strings, or null, as
                        // ToHashtable builds it. Other item types throw InvalidCastException.
                        foreach (object value in (ArrayList)entry.Value)
                        {
                            objectList.Add((string)value);
                        }

                        Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_POINT, className + location + ":Object " + this.Object);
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

            // Created first, because ReadXml and both FromHashtable overloads clear and fill it.
            objectList = new List<string>();

            // Set to the root element name, as RSAKeyValue and Reference set theirs.
            ReadXmlEndElementName = XML_Signature;

            SignatureValue = String.Empty;

            // SignedInfo and KeyInfo start as default instances so that ParseXml has objects to
            // read into.
            SignedInfo = new SignedInfo();
            KeyInfo = new KeyInfo();

            // Null means no Object elements. WriteXml and ToHashtable skip a null or empty array.
            Object = null;
        }

        private bool equals(Signature a, Signature b)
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

            // SignatureValue is compared first, since it is the cheapest check and also the field
            // the hash uses.
            if (a.SignatureValue != b.SignatureValue)
            {
                return false;
            }

            // A SignedInfo present on only one side makes the signatures unequal. When both have
            // one, SignedInfo.Equals decides.
            if (a.SignedInfo == null && b.SignedInfo != null)
            {
                return false;
            }

            if (a.SignedInfo != null && b.SignedInfo == null)
            {
                return false;
            }

            if (a.SignedInfo != null && b.SignedInfo != null)
            {
                if (!a.SignedInfo.Equals(b.SignedInfo))
                {
                    return false;
                }
            }

            // KeyInfo follows the same rule as SignedInfo.
            if (a.KeyInfo == null && b.KeyInfo != null)
            {
                return false;
            }

            if (a.KeyInfo != null && b.KeyInfo == null)
            {
                return false;
            }

            if (a.KeyInfo != null && b.KeyInfo != null)
            {
                if (!a.KeyInfo.Equals(b.KeyInfo))
                {
                    return false;
                }
            }

            // A null Object array differs from a non-null one, even an empty one.
            if (a.Object == null && b.Object != null)
            {
                return false;
            }

            if (a.Object != null && b.Object == null)
            {
                return false;
            }

            if (a.Object != null && b.Object != null)
            {
                // Object strings are compared position by position, so the same strings in a
                // different order make the signatures unequal.
                if (a.Object.Length != b.Object.Length) return false;

                for (int i = 0; i < a.Object.Length; i++)
                {
                    if (a.Object[i] != b.Object[i]) return false;
                }
            }

            return true;
        }
    }
}
