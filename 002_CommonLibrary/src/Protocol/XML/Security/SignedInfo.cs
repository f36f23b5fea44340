/*
 * Models a SignedInfo element holding a canonicalization method, a signature method and any number
 * of references. It reads and writes the element as XML and converts it to and from Hashtables.
 * Both read paths empty a private list, let the base read fill it through ParseXml or the
 * per-entry FromHashtable, then copy it into the Reference array. Equality compares every part
 * exactly and in order, while IsSimilar checks only the parts this instance has set.
 * initializeProperties must run in the constructor before any read, because ParseXml reads into
 * the method objects it creates.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;

namespace CommonLibrary.Protocol.XML.Security
{
    /// <summary>
    /// The root name matches the element WriteXml emits and the end element name set in
    /// initializeProperties, so all three change together.
    /// </summary>
    [XmlRoot(XML_SignedInfo)]
    public class SignedInfo : JSON.JsonSerializableBase
    {
        public const string XML_SignedInfo = "SignedInfo";

        #region Private Fields

        private const string className = XML_SignedInfo;
        private const string XML_CanonicalizationMethod = "CanonicalizationMethod";
        private const string XML_SignatureMethod = "SignatureMethod";
        private const string XML_Reference = "Reference";

        /// <summary>
        /// Scratch buffer used only while a read is in progress; the public Reference array is
        /// rebuilt from it after the base read returns.
        /// </summary>
        private List<Reference> referenceList;

        #endregion

        #region Properties

        /// <summary>
        /// IsNullable makes XmlSerializer write a nil element for a null value instead of omitting
        /// it; WriteXml below simply skips null parts.
        /// </summary>
        [XmlElement(XML_CanonicalizationMethod, IsNullable = true)]
        public CanonicalizationMethod CanonicalizationMethod { get; set; }

        [XmlElement(XML_SignatureMethod, IsNullable = true)]
        public SignatureMethod SignatureMethod { get; set; }

        /// <summary>
        /// Starts as null. Callers, WriteXml and the comparisons all see this array, not the list.
        /// </summary>
        [XmlElement(XML_Reference, IsNullable = true)]
        public Reference[] Reference { get; set; }

        #endregion

        #region Constructor

        public SignedInfo() : base()
        {
            string methodName = "::" + SignedInfo.XML_SignedInfo;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Colors.Green, className + methodName);

            initializeProperties();
        }

        public override void ReadXml(XmlReader reader, string endElementName)
        {
            string methodName = "::" + MethodBase.GetCurrentMethod().Name;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Colors.Green, className + methodName);

            // Emptied first so that reading the same instance twice does not carry references over
            // from the previous read.
            referenceList.Clear();

            base.ReadXml(reader, endElementName);

            // When no Reference element was read, the array keeps the value it had before the
            // read.
            if (referenceList.Count > 0)
            {
                Reference = referenceList.ToArray();
            }
        }

        public override void WriteXml(XmlWriter writer)
        {
            string methodName = "::" + MethodBase.GetCurrentMethod().Name;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Colors.Green, className + methodName);

            // The wrapper element is always written, so an instance with every part null still
            // yields an empty SignedInfo element.
            writer.WriteStartElement(SignedInfo.XML_SignedInfo);
            if (CanonicalizationMethod != null)
            {
                CanonicalizationMethod.WriteXml(writer);
            }
            if (SignatureMethod != null)
            {
                SignatureMethod.WriteXml(writer);
            }
            // References are written in array order, which is also the order equals compares them
            // in.
            if (Reference != null && Reference.Length > 0)
            {
                foreach (Reference reference in Reference)
                {
                    reference.WriteXml(writer);
                }
            }

            writer.WriteEndElement();
        }

        #endregion

        #region Hashtable Methods

        public override void FromHashtable(Hashtable hashtable)
        {
            string methodName = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Colors.Green, className + methodName);

            // Same clear, fill, publish sequence as ReadXml, with the per-entry override below
            // adding to the list during the base call.
            referenceList.Clear();

            base.FromHashtable(hashtable);

            if (referenceList.Count > 0)
            {
                Reference = referenceList.ToArray();
            }
        }

        #endregion

        #region Methods

        public override bool Equals(object obj)
        {
            string methodName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Colors.Green, className + methodName);

            if (obj == null)
            {
                return false;
            }

            SignedInfo value2Compare = obj as SignedInfo;

            if (value2Compare == null)
            {
                return false;
            }

            // Both Equals overloads route to equals, so they always agree.
            return equals(this, value2Compare);
        }

        public virtual bool Equals(SignedInfo value)
        {
            string methodName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Colors.Green, className + methodName);

            if (value == null)
            {
                return false;
            }

            return equals(this, value);
        }

        public override int GetHashCode()
        {
            string methodName = "::GetHashCode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Colors.Green, className + methodName);

            // Equal instances have Reference arrays of the same length, so hashing by length stays
            // consistent with Equals; different instances with the same count simply collide.
            return Reference == null ? 0 : Reference.Length;
        }

        /// <summary>
        /// Only parts set on this instance constrain the match: a null method here accepts anything
        /// in signedInfo, but a set one needs a non-null, similar counterpart.
        /// </summary>
        public bool IsSimilar(SignedInfo signedInfo)
        {
            string methodName = "::IsSimilar";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Colors.Green, className + methodName);

            if (signedInfo == null)
            {
                return false;
            }

            if (signedInfo == null)
            {
                return false;
            }

            if (CanonicalizationMethod != null)
            {
                if (signedInfo.CanonicalizationMethod == null)
                {
                    return false;
                }

                if (!CanonicalizationMethod.IsSimilar(signedInfo.CanonicalizationMethod))
                {
                    return false;
                }
            }

            if (SignatureMethod != null)
            {
                if (signedInfo.SignatureMethod == null)
                {
                    return false;
                }
                if (!SignatureMethod.IsSimilar(signedInfo.SignatureMethod))
                {
                    return false;
                }
            }

            if (Reference != null && Reference.Length > 0)
            {
                if (signedInfo.Reference == null)
                {
                    return false;
                }

                // isFound is never reset between iterations, so the references pass as soon as any
                // one pair of references is similar.
                bool isFound = false;
                for (int inner = 0; inner < signedInfo.Reference.Length; inner++)
                {
                    for (int outer = 0; outer < Reference.Length; outer++)
                    {
                        if (Reference[outer].IsSimilar(signedInfo.Reference[inner]))
                        {
                            isFound = true;
                            outer = Reference.Length;

                            break;
                        }
                    }
                }

                if (!isFound)
                {
                    return false;
                }
            }

            return true;
        }

        #endregion

        #region Protected Methods

        #region XML Methods

        protected override void ParseXml(XmlReader reader)
        {
            string methodName = "::" + MethodBase.GetCurrentMethod().Name;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Colors.Green, className + methodName);

            // Dispatches on the child element name. The two method cases need non-null objects,
            // which initializeProperties provides unless a caller has since set them to null.
            switch (reader.Name)
            {
                case XML_CanonicalizationMethod:
                    // Reads into the existing instance rather than a new one.
                    CanonicalizationMethod.ReadXml(reader);

                    break;

                case XML_SignatureMethod:
                    SignatureMethod.ReadXml(reader);

                    break;

                case XML_Reference:
                    {
                        // A fresh Reference per element, so each Reference child becomes its own
                        // list entry, in document order.
                        Reference objReference = new Reference();

                        objReference.ReadXml(reader);

                        referenceList.Add(objReference);

                        break;
                    }

                default:
                    // Unknown children are traced, and nothing else is done with them here.
                    Debugging.TRACE_EVENT(TraceEventType.Error, Colors.Red, className + methodName + ": unknown element: " + reader.Name);
                    break;
            }
        }

        #endregion

        #region JSON Methods

        protected override void ToHashtable(Hashtable hashtable)
        {
            string methodName = "::" + MethodBase.GetCurrentMethod().Name;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Colors.Green, className + methodName);

            // Keys are the XML element names, matching the cases in the per-entry FromHashtable,
            // so a table built here reads back; Hashtable.Add throws if the caller's table already
            // holds the key.
            if (CanonicalizationMethod != null)
            {
                hashtable.Add(XML_CanonicalizationMethod, CanonicalizationMethod.ToHashtable());
            }
            if (SignatureMethod != null)
            {
                hashtable.Add(XML_SignatureMethod, SignatureMethod.ToHashtable());
            }
            if (Reference != null && Reference.Length > 0)
            {
                // All references go under the single key XML_Reference, as a list.
                ArrayList referenceTables = new ArrayList();
                foreach (Reference reference in Reference)
                {
                    referenceTables.Add(reference.ToHashtable());
                }
                hashtable.Add(XML_Reference, referenceTables);
            }
        }

        /// <summary>
        /// Handles one hashtable entry. Each value is expected to be a nested Hashtable, or a list
        /// of them for the references, and the cast throws if it is not.
        /// </summary>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            string methodName = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Colors.Green, className + methodName);

            // A key that is not a string makes this cast throw.
            string key = (string)entry.Key;

            switch (key)
            {
                case XML_CanonicalizationMethod:
                    // A new instance replaces the current one, so nothing from an earlier value is
                    // merged in.
                    CanonicalizationMethod = new CanonicalizationMethod();
                    CanonicalizationMethod.FromHashtable((Hashtable)entry.Value);

                    break;

                case XML_SignatureMethod:
                    SignatureMethod = new SignatureMethod();
                    SignatureMethod.FromHashtable((Hashtable)entry.Value);

                    break;

                case XML_Reference:
                    {
                        // One Reference per list item; an empty list adds nothing, and Reference
                        // then keeps its previous value.
                        foreach (object value in (ArrayList)entry.Value)
                        {
                            Reference reference = new Reference();
                            reference.FromHashtable((Hashtable)value);

                            referenceList.Add(reference);
                        }

                        break;
                    }

                default:
                    // Unrecognised keys are only traced.
                    Debugging.TRACE_EVENT(TraceEventType.Error, Colors.Red, className + methodName + ": " + key);
                    break;
            }
        }

        #endregion

        #endregion

        #region Private Methods

        /// <summary>
        /// Called once from the constructor. It creates the list that ReadXml and FromHashtable
        /// clear and the two method objects that ParseXml reads into.
        /// </summary>
        private void initializeProperties()
        {
            string methodName = "::initializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Colors.Green, className + methodName);

            referenceList = new List<Reference>();

            ReadXmlEndElementName = SignedInfo.XML_SignedInfo;
            CanonicalizationMethod = new CanonicalizationMethod();
            SignatureMethod = new SignatureMethod();
            Reference = null;
        }

        /// <summary>
        /// Strict comparison: a part that is null on one side and set on the other fails, parts set
        /// on both must be Equal, and references must match position by position. Example:
        /// references [A, B] against [B, A] give false, and a null array against an empty one also
        /// gives false.
        /// </summary>
        private bool equals(SignedInfo a, SignedInfo b)
        {
            string methodName = "::equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Colors.Green, className + methodName);

            if (a == null && b == null)
            {
                return true;
            }
            if (a == null || b == null)
            {
                return false;
            }

            if ((a.CanonicalizationMethod == null) && (b.CanonicalizationMethod != null))
            {
                return false;
            }
            else if ((a.CanonicalizationMethod != null) && (b.CanonicalizationMethod == null))
            {
                return false;
            }
            else if ((a.CanonicalizationMethod != null) && (b.CanonicalizationMethod != null))
            {
                if (!a.CanonicalizationMethod.Equals(b.CanonicalizationMethod))
                {
                    return false;
                }
            }

            if ((a.SignatureMethod == null) && (b.SignatureMethod != null))
            {
                return false;
            }
            else if ((a.SignatureMethod != null) && (b.SignatureMethod == null))
            {
                return false;
            }
            else if ((a.SignatureMethod != null) && (b.SignatureMethod != null))
            {
                if (!a.SignatureMethod.Equals(b.SignatureMethod))
                {
                    return false;
                }
            }

            if ((a.Reference == null) && (b.Reference != null))
            {
                return false;
            }
            else if ((a.Reference != null) && (b.Reference == null))
            {
                return false;
            }
            else if ((a.Reference != null) && (b.Reference != null))
            {
                // A length check first lets the loop index both arrays safely.
                if (!(a.Reference.Length == b.Reference.Length))
                {
                    return false;
                }

                for (int i = 0; i < a.Reference.Length; i++)
                {
                    if (!a.Reference[i].Equals(b.Reference[i]))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        #endregion
    }
}
