/*
 * Holds one Common Alerting Protocol alert message and converts it between XML text, an XmlWriter,
 * a Hashtable form and this object. XML input reaches ParseXml, which dispatches on each element's
 * local name. Hashtable input reaches the per-entry FromHashtable overload in the same way. Both
 * input paths gather info elements in infoList and copy them into the Info array only after the
 * base read returns. Output goes through WriteXml or ToHashtable in one fixed element order, and
 * ToString serializes the whole object back to XML in the namespace that was read. Equals compares
 * every field strictly, while IsSimilar and GetDifferences treat this instance as a template whose
 * empty fields match anything; initializeProperties must run before any read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using CommonLibrary.Protocol.JSON;
using CommonLibrary.Protocol.XML.Security;

namespace CommonLibrary.Protocol.XML.CAP
{
    /// <summary>
    /// Alert.<para/>
    /// Specification Document: Common Alerting Protocol, Version 1.1, approved 22 Oct 2005.<para/>
    /// Date Retrieved: 05 Apr 2010<para/>
    /// http://docs.oasis-open.org/emergency/cap/v1.1/CAP-v1.1-os.doc
    /// </summary>
    [XmlRoot("alert", Namespace = XML_NAMESPACE_CAP_1_1)]
    public class Alert : JsonSerializableBase, ISerializable
    {
        #region Constants

        /// <summary>
        /// Prefix for every trace message from this class; it is joined to the method name, giving
        /// text such as Alert::ReadXml.
        /// </summary>
        private const string className = "Alert";

        /// <summary>
        /// CAP 1.2 XML namespace.<para/>
        /// "CAP 1.2 Working Draft -- Candidate Standard -- 2-September-2009"
        /// http://docs.oasis-open.org/emergency/cap/v1.2/emergency-CAPv1.2-csprd.pdf
        /// </summary>
        public const string XML_NAMESPACE_CAP_1_2 = "urn:oasis:names:tc:emergency:cap:1.2";

        /// <summary>
        /// CAP 1.1 XML namespace.<para/>
        /// "Common Alerting Protocol, Version 1.1", approved 22 Oct 2005.<para/>
        /// http://docs.oasis-open.org/emergency/cap/v1.1/CAP-v1.1-os.doc
        /// </summary>
        public const string XML_NAMESPACE_CAP_1_1 = "urn:oasis:names:tc:emergency:cap:1.1";
        /// <summary>
        /// Local element names shared by all formats: ParseXml matches them after stripping any
        /// prefix, WriteXml writes them, and ToHashtable and FromHashtable use them as keys.
        /// Renaming one constant changes the XML and Hashtable forms together. XML_alert is public
        /// because ToString also uses it as the root name, and initializeProperties records it as
        /// the end element name for reading.
        /// </summary>
        public const string XML_alert = "alert";
        private const string XML_identifier = "identifier";
        private const string XML_sender = "sender";
        private const string XML_sent = "sent";
        private const string XML_status = "status";
        private const string XML_msgType = "msgType";
        private const string XML_source = "source";
        private const string XML_scope = "scope";
        private const string XML_restriction = "restriction";
        private const string XML_addresses = "addresses";
        private const string XML_code = "code";
        private const string XML_note = "note";
        private const string XML_references = "references";
        private const string XML_incidents = "incidents";
        private const string XML_info = "info";
        private const string XML_Signature = "Signature";

        #endregion Constants

        #region Enumerators

        /// <summary>
        /// Named values for the scope element. The Scope property keeps the raw string, and no code
        /// in this class converts between that string and this enum.
        /// </summary>
        public enum AlertScope
        {
            Public,
            Restricted,
            Private
        }

        /// <summary>
        /// Named values for the msgType element; MsgType is stored as a plain string, and no code
        /// in this class converts it to this enum.
        /// </summary>
        public enum AlertMsgType
        {
            Alert,
            Update,
            Cancel,
            Ack,
            Error
        }

        /// <summary>
        /// Named values for the status element; Status is stored as a plain string, and no code in
        /// this class converts it to this enum.
        /// </summary>
        public enum AlertStatus
        {
            Actual,
            Exercise,
            System,
            Test,
            Draft
        }

        #endregion Enumerators

        #region Variables

        /// <summary>
        /// Scratch list of Info objects built while reading. ParseXml and the entry-level
        /// FromHashtable append to it, and ReadXml and FromHashtable(Hashtable) copy it into the
        /// Info array once the read ends. initializeProperties replaces it with a new list, so any
        /// read made before that method has run would find it null.
        /// </summary>
        private List<Info> infoList;

        #endregion

        #region Properties

        // NameSpace
        [XmlIgnore]
        public string NameSpace { get; set; }

        /// <summary>
        /// Alert - identifier - Required.<para/>
        /// The identifier element is a globally unique identifier for the alert message. 
        /// </summary>
        [XmlElement(XML_identifier, IsNullable = true)]
        public string Identifier { get; set; }

        /// <summary>
        /// Alert - sender - Required.<para/>
        /// The sender element is an identifier for the sender of the alert message.
        /// </summary>
        [XmlElement(XML_sender, IsNullable = true)]
        public string Sender { get; set; }

        /// <summary>
        /// Alert - sent - Required.<para/>
        /// The sent element indicates the date/time this alert was sent. 
        /// </summary>
        [XmlElement(XML_sent, IsNullable = true)]
        public string Sent { get; set; }

        /// <summary>
        /// Date time.<para/>
        /// This class property automatically parses the 'Sent' property into a DateTime object.<para/>
        /// If for any reason the Sent property can not be parsed then a Min DateTime will be returned.
        /// </summary>
        [XmlIgnore]
        public DateTime DateTime
        {
            // Derived on every call from the Sent string and never stored, so it changes whenever
            // Sent is reassigned.
            get
            {
                DateTime dateTime = DateTime.MinValue;
                // TryParse uses the current culture's formats. A null, empty or unparseable Sent
                // makes it return false, and the getter then yields DateTime.MinValue, so callers
                // cannot tell a missing value from a bad one. The MinValue set on the line above
                // is always overwritten by the out parameter.
                if (DateTime.TryParse(Sent, out dateTime) == false)
                {
                    return DateTime.MinValue;
                }
                else
                {
                    return dateTime;
                }
            }
        }

        /// <summary>
        /// Alert - status - Required.<para/>
        /// The status element indicates the appropriate handling of the alert.
        /// </summary>
        [XmlElement(XML_status, IsNullable = true)]
        public string Status { get; set; }

        /// <summary>
        /// Alert - msgType - Required.<para/>
        /// The msgType element indicates the nature of the alert message.
        /// </summary>
        [XmlElement(XML_msgType, IsNullable = true)]
        public string MsgType { get; set; }

        /// <summary>
        /// Alert - source - Optional.<para/>
        /// The source element indicates the text identifying the source of the alert message.
        /// </summary>
        [XmlElement(XML_source, IsNullable = false)]
        public string Source { get; set; }

        /// <summary>
        /// Alert - scope - Required.<para/>
        /// The scope element is used to determine how the alert message will be routed.
        /// </summary>
        [XmlElement(XML_scope, IsNullable = true)]
        public string Scope { get; set; }

        /// <summary>
        /// Alert - restriction - Optional.<para/>
        /// The restriction element denotes the text describing the rule for limiting distribution of the restricted alert message.
        /// </summary>
        [XmlElement(XML_restriction, IsNullable = false)]
        public string Restriction { get; set; }

        /// <summary>
        /// Alert - addresses - Optional.<para/>
        /// The addresses element holds the group listing of intended recipients of the alert message.
        /// </summary>
        [XmlElement(XML_addresses, IsNullable = false)]
        public string Addresses { get; set; }

        /// <summary>
        /// Alert - code - Optional.<para/>
        /// The code element denotes the special handling of the alert message.
        /// </summary>
        [XmlElement(XML_code, IsNullable = false)]
        public List<string> Code { get; set; }

        /// <summary>
        /// Alert - note - Optional.<para/>
        /// The note element is used to provide an text note and note.
        /// </summary>
        [XmlElement(XML_note, IsNullable = false)]
        public string Note { get; set; }

        /// <summary>
        /// Alert - references - Optional.<para/>
        /// The references element is used to provide a space-delimited list of sent identifiers of earlier related alert messages.
        /// </summary>
        [XmlElement(XML_references, IsNullable = false)]
        public string References { get; set; }

        /// <summary>
        /// Alert - incidents - Optional.<para/>
        /// The incidents element is used to refere to a group of related incident messages.
        /// </summary>
        [XmlElement(XML_incidents, IsNullable = false)]
        public string Incidents { get; set; }

        /// <summary>
        /// The info element structure - this element and it subordinate elements link to supplemental information describing the subject of the alert message.
        /// See <see cref="Info"/>
        /// </summary>
        [XmlElement(XML_info, IsNullable = false)]
        public Info[] Info { get; set; }

        /// <summary>
        /// The CAP1.1 2SOR Alerts has a Signature element that
        /// the base CAP 1.1 and 1.2 specifications do not have.
        /// </summary>
        [XmlElement(XML_Signature, IsNullable = true)]
        public Signature Signature { get; set; }

        #endregion Properties

        #region Methods

        public Alert()
        {
            // Each public or protected method here begins with a Verbose trace at MAX_TRACE level.
            // These calls only log and do not change state.
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MAX_TRACE, className + "::" + "Alert");

            // Sets every field to its starting value and creates infoList. Without this step a
            // later ReadXml or FromHashtable call would fail on the null list.
            initializeProperties();
        }

        /// <summary>
        /// Constructor initializes this.Alert with the XML formatted string.
        /// </summary>
        /// <param name="alert">An alert XML formatted string.</param>
        public Alert(string alert)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MAX_TRACE, className + "::" + "Alert(String)");

            // Parse runs initializeProperties and then reads the string. Malformed XML or a null
            // string therefore makes this constructor throw, and it does not return a half-filled
            // object.
            Parse(alert);
        }

        /// <summary>
        /// Read the XML into this class object.
        /// Overloaded method called by the other ReadXml method.<para/>
        /// To be called when any child node of the base class has been read.
        /// </summary>
        /// <param name="reader">The XmlReaderect to read.</param>
        /// <param name="endElementName">The name of the read node.</param>
        public override void ReadXml(XmlReader reader, string endElementName)
        {
            // Used both at the start of parsing and when the base class has read a child node; it
            // wraps the base read so collected info elements reach the Info array.
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MAX_TRACE, className + "::" + "ReadXml");

            // Clearing first means a second read into the same object does not carry over info
            // elements from the earlier read.
            infoList.Clear();

            // Captured from the node the reader is positioned on before the base read moves it.
            // After Parse has called MoveToContent, that node is the root alert element, so CAP
            // 1.1 and 1.2 input each keep their namespace. ToString later uses this value to write
            // the same namespace back out.
            NameSpace = reader.NamespaceURI;

            base.ReadXml(reader, endElementName);

            // Info is replaced only when at least one info element was read. With none, Info keeps
            // its earlier value, which is null after initializeProperties.
            if (infoList.Count > 0)
            {
                this.Info = infoList.ToArray();
            }
        }

        /// <summary>
        /// Writes the object as XML to the <paramref name="writer"/>.
        /// </summary>
        /// <param name="writer">The stream to write the XML to.</param>
        public override void WriteXml(XmlWriter writer)
        {
            // Elements are written in a fixed order: identifier, sender, sent, status, msgType,
            // source, scope, restriction, addresses, code, note, references, incidents, info,
            // Signature. Required elements are always written, whatever their value. Optional ones
            // are skipped only when null, so an empty string still produces an element. The alert
            // root element itself is not written here.
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MAX_TRACE, className + "::" + "WriteXml");

            // required - <identifier></identifier>
            WriteString(writer, XML_identifier, Identifier);
            // required - <sender></sender>
            WriteString(writer, XML_sender, Sender);
            // required - <sent></sent>
            WriteString(writer, XML_sent, Sent);
            // required - <status></status>
            WriteString(writer, XML_status, Status);
            // required - <msgType></msgType>
            WriteString(writer, XML_msgType, MsgType);
            // optional - <source></source>
            if (Source != null)
            {
                // Source sits between msgType and scope, so an optional element appears in the
                // middle of required ones; reordering these blocks would change the element order
                // in the output.
                WriteString(writer, XML_source, Source);
            }
            // required - <scope></scope>
            WriteString(writer, XML_scope, Scope);
            // optional - <restriction></restriction>
            if (Restriction != null)
            {
                WriteString(writer, XML_restriction, Restriction);
            }
            // optional - <addresses></addresses>
            if (Addresses != null)
            {
                WriteString(writer, XML_addresses, Addresses);
            }
            // optional - <code></code>
            if (Code != null)
            {
                // One code element is written per list entry in list order. An empty list writes
                // nothing, the same as null.
                foreach (var item in Code)
                {
                    WriteString(writer, XML_code, item);
                }
            }
            // optional - <note></note>
            if (Note != null)
            {
                WriteString(writer, XML_note, Note);
            }
            // optional - <references></references>
            if (References != null)
            {
                WriteString(writer, XML_references, References);
            }
            // optional - <incidents></incidents>
            if (Incidents != null)
            {
                WriteString(writer, XML_incidents, Incidents);
            }
            // optional - <info></info>
            if ((Info != null) && (Info.Length > 0))
            {
                foreach (var item in Info)
                {
                    // Each Info writes its own element and children, in array order.
                    item.WriteXml(writer);
                }
            }
            // optional - <Signature></Signature>
            if (Signature != null)
            {
                // The Signature element comes last, after every info element.
                Signature.WriteXml(writer);
            }
        }

        /// <summary>
        /// Read from the <paramref name="hashtable"/> into this class object.
        /// </summary>
        /// <param name="hashtable">Hashtable to read from.</param>
        public override void FromHashtable(Hashtable hashtable)
        {
            // Works like ReadXml but for the Hashtable form produced by ToHashtable; the per-entry
            // overload below adds to infoList. NameSpace is not part of that form and stays as it
            // was.
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MAX_TRACE, className + "::" + "FromHashtable");

            // Clearing first keeps info entries from a previous read out of the new Info array.
            infoList.Clear();

            base.FromHashtable(hashtable);

            // As in ReadXml, Info is left unchanged when the hashtable held no usable info
            // entries.
            if (infoList.Count > 0)
            {
                this.Info = infoList.ToArray();
            }
        }

        /// <summary>
        /// Determines whether this instance and a specific object,
        /// which is the same type as this instance, have the same value.
        /// </summary>
        /// <param name="obj">The object to compare to.</param>
        /// <returns>True when the same.</returns>
        public override bool Equals(Object obj)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MAX_TRACE, className + "::" + "Equals");

            // Null and objects of any other type are never equal to an alert. The full field
            // comparison is left to the private equals method.
            if (obj == null)
            {
                return false;
            }

            Alert alert = obj as Alert;
            if (alert == null)
            {
                return false;
            }

            // this is passed as the first argument, so within equals the first alert is always
            // non-null.
            return equals(this, alert);
        }

        /// <summary>
        /// Determines whether this instance and a specific object,
        /// which is the same type as this instance, have the same value.
        /// </summary>
        /// <param name="value">The object to compare to.</param>
        /// <returns>True when the same.</returns>
        public virtual bool Equals(Alert value)
        {
            // Same comparison as Equals(Object), reached without the type test when the argument
            // is already typed as Alert.
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MAX_TRACE, className + "::" + "Equals");

            if (value == null)
            {
                return false;
            }

            return equals(this, value);
        }

        /// <summary>
        /// Return hash code.
        /// </summary>
        public override int GetHashCode()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MAX_TRACE, className + "::" + "GetHashCode");

            // Only Identifier feeds the hash. Alerts that equals accepts always share an
            // Identifier, so they always hash alike. A null and an empty Identifier give the same
            // hash.
            return (Identifier ?? string.Empty).GetHashCode();
        }

        /// <summary>
        /// Determines if the two classes have similar data.
        /// </summary>
        /// <param name="alert">Class to compare to.</param>
        /// <returns>True if an apparent match.</returns>
        public bool IsSimilar(Alert alert)
        {
            // Asymmetric matching: this instance acts as a filter and the argument as the
            // candidate. Any null or empty field on this side matches anything, so a freshly
            // initialized alert is similar to every non-null alert. Swapping the two alerts can
            // change the result.
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MAX_TRACE, className + "::" + "IsSimilar");

            if (alert == null)
            {
                return false;
            }

            if (alert == null)
            {
                return false;
            }

            // NameSpace and most string fields need an exact, case-sensitive match, but only when
            // this side has a value. For example, an empty Status here accepts any Status there,
            // while Status Actual here rejects Test there.
            if (string.IsNullOrEmpty(NameSpace) == false &&
                NameSpace != alert.NameSpace)
            {
                return false;
            }

            if (string.IsNullOrEmpty(Identifier) == false &&
                Identifier != alert.Identifier)
            {
                return false;
            }

            // A set Sender requires the candidate to have a non-empty Sender as well; the match is
            // by substring, not by equality.
            if (string.IsNullOrEmpty(Sender) == false)
            {
                if (string.IsNullOrEmpty(alert.Sender) == true)
                {
                    return false;
                }

                // A comma-separated Sender matches when any one piece occurs inside the
                // candidate's Sender. For example, a,b against xb matches through b. Pieces are
                // not trimmed, so a space after a comma becomes part of the piece. An empty piece,
                // as from a,,b, occurs in every string and so matches any non-empty candidate.
                if (Sender.Contains(','))
                {
                    bool found = false;

                    string[] senders = Sender.Split(',');
                    foreach (var sender in senders)
                    {
                        if (alert.Sender.Contains(sender))
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        return false;
                    }
                }
                else if (alert.Sender.Contains(Sender) == false)
                {
                    return false;
                }
            }

            // Sent is compared as the raw text, not through the DateTime property, so two
            // spellings of the same instant do not match.
            if (string.IsNullOrEmpty(Sent) == false &&
                Sent != alert.Sent)
                {
                    return false;
                }

            if (string.IsNullOrEmpty(Status) == false &&
                Status != alert.Status)
                {
                    return false;
                }

            if (string.IsNullOrEmpty(MsgType) == false &&
                MsgType != alert.MsgType)
                {
                    return false;
                }

            if (string.IsNullOrEmpty(Scope) == false &&
                Scope != alert.Scope)
                {
                    return false;
                }

            if (string.IsNullOrEmpty(Source) == false &&
                Source != alert.Source)
                {
                    return false;
                }

            if (string.IsNullOrEmpty(Restriction) == false &&
                Restriction != alert.Restriction)
                {
                    return false;
                }

            if (string.IsNullOrEmpty(Addresses) == false &&
                Addresses != alert.Addresses)
                {
                    return false;
                }

            if (string.IsNullOrEmpty(Note) == false &&
                Note != alert.Note)
                {
                    return false;
                }

            if (string.IsNullOrEmpty(References) == false &&
                References != alert.References)
                {
                    return false;
                }

            if (string.IsNullOrEmpty(Incidents) == false &&
                Incidents != alert.Incidents)
                {
                    return false;
                }

            // Codes match when the two lists share at least one entry; order and count are
            // ignored. For example, A,B here against C,B there matches. A candidate with an empty
            // list has nothing to share and fails, the same as a null one.
            if (Code != null &&
                Code.Count > 0)
            {
                if (alert.Code == null)
                {
                    return false;
                }

                bool found = false;

                // The outer loop runs over the candidate's codes and the inner loop over this
                // alert's codes. The break leaves only the inner loop, but found is never reset,
                // so one shared value anywhere is enough.
                for (int i = 0; i < alert.Code.Count; i++)
                {
                    for (int j = 0; j < Code.Count; j++)
                    {
                        if (Code[j] == alert.Code[i])
                        {
                            found = true;
                            j = Code.Count;
                            break;
                        }
                    }
                }

                if (!found)
                {
                    return false;
                }
            }

            // Info follows the same any-pair rule as Code, with Info.IsSimilar instead of string
            // equality. This side's Info acts as the template for each pair.
            if (Info != null &&
                Info.Length > 0)
            {
                if (alert.Info == null)
                {
                    return false;
                }

                bool found = false;

                for (int i = 0; i < alert.Info.Length; i++)
                {
                    for (int j = 0; j < Info.Length; j++)
                    {
                        // Info[j] is the receiver here, so the template side of the Info
                        // comparison matches the template side of this alert.
                        if (Info[j].IsSimilar(alert.Info[i]))
                        {
                            found = true;
                            j = Info.Length;
                            break;
                        }
                    }
                }

                if (!found)
                {
                    return false;
                }
            }

            // A Signature on this side requires the candidate to have one too, and the two are
            // compared with Signature.IsSimilar. A null Signature here accepts any candidate.
            if (Signature != null)
            {
                if (alert.Signature == null)
                {
                    return false;
                }

                if (Signature.IsSimilar(alert.Signature) == false)
                {
                    return false;
                }
            }

            // Reached only when every check with a value on this side passed.
            return true;
        }
        
        /// <summary>
        /// Some metadata properties will be ignored.<para/>
        /// </summary>
        public string GetDifferences(Alert alert)
        {
            // Runs the same checks as IsSimilar but keeps going after a mismatch, naming each
            // failing field in a comma-separated string. An empty result means IsSimilar would
            // return true for the same pair.
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MAX_TRACE, className + "::" + "GetDifferences");

            if (alert == null)
            {
                // With no alert to compare against, the whole of this alert is returned as its
                // ToString XML instead of a list of field names.
                return this.ToString();
            }

            if (alert == null)
            {
                return this.ToString();
            }

            string returnValue = string.Empty;

            // Each failed check appends its field name and a comma, in field order; the trailing
            // comma is removed at the end.
            if (string.IsNullOrEmpty(NameSpace) == false &&
                NameSpace != alert.NameSpace)
            {
                returnValue += "NameSpace,";
            }

            if (string.IsNullOrEmpty(Identifier) == false &&
                Identifier != alert.Identifier)
            {
                returnValue += "Identifier,";
            }

            // The Sender rules are the same as in IsSimilar: an empty candidate, no matching piece
            // of a comma-separated value, or a missing substring each add Sender once.
            if (string.IsNullOrEmpty(Sender) == false)
            {
                if (string.IsNullOrEmpty(alert.Sender) == true)
                {
                    returnValue += "Sender,";
                }
                else
                {
                    if (Sender.Contains(','))
                    {
                        bool found = false;

                        string[] senders = Sender.Split(',');
                        foreach (var sender in senders)
                        {
                            if (alert.Sender.Contains(sender))
                            {
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            returnValue += "Sender,";
                        }
                    }
                    else if (alert.Sender.Contains(Sender) == false)
                    {
                        returnValue += "Sender,";
                    }
                }
            }

            if (string.IsNullOrEmpty(Sent) == false &&
                Sent != alert.Sent)
            {
                returnValue += "Sent,";
            }

            if (string.IsNullOrEmpty(Status) == false &&
                Status != alert.Status)
            {
                returnValue += "Status,";
            }

            if (string.IsNullOrEmpty(MsgType) == false &&
                MsgType != alert.MsgType)
            {
                returnValue += "MsgType,";
            }

            if (string.IsNullOrEmpty(Scope) == false &&
                Scope != alert.Scope)
            {
                returnValue += "Scope,";
            }

            if (string.IsNullOrEmpty(Source) == false &&
                Source != alert.Source)
            {
                returnValue += "Source,";
            }

            if (string.IsNullOrEmpty(Restriction) == false &&
                Restriction != alert.Restriction)
            {
                returnValue += "Restriction,";
            }

            if (string.IsNullOrEmpty(Addresses) == false &&
                Addresses != alert.Addresses)
            {
                returnValue += "Addresses,";
            }

            if (string.IsNullOrEmpty(Note) == false &&
                Note != alert.Note)
            {
                returnValue += "Note,";
            }

            if (string.IsNullOrEmpty(References) == false &&
                References != alert.References)
            {
                returnValue += "References,";
            }

            if (string.IsNullOrEmpty(Incidents) == false &&
                Incidents != alert.Incidents)
            {
                returnValue += "Incidents,";
            }

            // Code is reported when the candidate has no codes or when no value is shared between
            // the lists, which is the same any-overlap rule as IsSimilar.
            if (Code != null &&
                Code.Count > 0)
            {
                if (alert.Code == null)
                {
                    returnValue += "Code,";
                }
                else
                {
                    bool found = false;

                    for (int i = 0; i < alert.Code.Count; i++)
                    {
                        for (int j = 0; j < Code.Count; j++)
                        {
                            if (Code[j] == alert.Code[i])
                            {
                                found = true;
                                j = Code.Count;
                                break;
                            }
                        }
                    }

                    if (!found)
                    {
                        returnValue += "Code,";
                    }
                }
            }

            // Info is reported as a field name only when the candidate has no Info array. When the
            // arrays exist but share no similar pair, the detail comes from Info.GetDifferences
            // instead.
            if (Info != null &&
                Info.Length > 0)
            {
                if (alert.Info == null)
                {
                    returnValue += "Info,";
                }
                else
                {
                    bool found = false;

                    for (int i = 0; i < alert.Info.Length; i++)
                    {
                        for (int j = 0; j < Info.Length; j++)
                        {
                            if (Info[j].IsSimilar(alert.Info[i]))
                            {
                                found = true;
                                j = Info.Length;
                                break;
                            }
                        }
                    }

                    if (!found)
                    {
                        // When no pair is similar, the text from Info.GetDifferences for every
                        // pair is appended with no separator. Two entries on each side give four
                        // results joined together.
                        for (int i = 0; i < alert.Info.Length; i++)
                        {
                            for (int j = 0; j < Info.Length; j++)
                            {
                                returnValue += Info[j].GetDifferences(alert.Info[i]);
                            }
                        }
                    }
                }
            }

            // Signature is reported when the candidate lacks one or when Signature.IsSimilar
            // fails.
            if (Signature != null)
            {
                if (alert.Signature == null)
                {
                    returnValue += "Signature,";
                }
                else
                {
                    if (Signature.IsSimilar(alert.Signature) == false)
                    {
                        returnValue += "Signature,";
                    }
                }
            }

            if (string.IsNullOrEmpty(returnValue))
            {
                return string.Empty;
            }
            else if (returnValue.LastIndexOf(',') == returnValue.Length - 1)
            {
                return returnValue.Substring(0, returnValue.LastIndexOf(','));
            }
            else
            {
                return returnValue;
            }
        }
        #region ISerializable
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MAX_TRACE, className + "::" + "GetObjectData");

            throw new NotImplementedException(className + "::" + "GetObjectData");
        }
        #endregion

        /// <summary>
        /// Returns the XML document content of this message as a <see cref="string"/>.
        /// </summary>
        /// <returns>Output strings.</returns>
        public override string ToString()
        {
            // Produces the full XML document for this alert through XmlSerializer rather than by
            // calling WriteXml directly.
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MAX_TRACE, className + "::" + "ToString");

            try
            {
                MemoryStream memStream = new MemoryStream();

                // With no recorded namespace, the serializer uses the XmlRoot attribute on this
                // class, which is the CAP 1.1 namespace. Otherwise the root alert element is
                // placed in the namespace read by ReadXml, so a CAP 1.2 alert is written back as
                // 1.2.
                XmlSerializer serializer = string.IsNullOrEmpty(NameSpace) ? new XmlSerializer(typeof(Alert)) : new XmlSerializer(typeof(Alert), new XmlRootAttribute(XML_alert) { Namespace = NameSpace });
                XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
                xmlWriterSettings.Encoding = Encoding.UTF8;
                xmlWriterSettings.ConformanceLevel = ConformanceLevel.Document;

                XmlSerializerNamespaces xmlSerializerNamespaces = new XmlSerializerNamespaces();
                // Maps the empty prefix to NameSpace so that the elements are written unprefixed
                // in that namespace.
                xmlSerializerNamespaces.Add(string.Empty, NameSpace);

                // Disposing the writer flushes it into memStream. This has to finish before
                // memStream.ToArray is read below.
                using (XmlWriter xmlWriter = XmlWriter.Create(memStream, xmlWriterSettings))
                {
                    serializer.Serialize(xmlWriter, this, xmlSerializerNamespaces);
                }

                // With Encoding.UTF8 the writer puts a byte-order mark at the start of the stream.
                // Decoding turns that mark into one leading character, and Substring(1) removes it
                // so the result starts at the XML declaration.
                return UTF8Encoding.UTF8.GetString(memStream.ToArray()).Substring(1);
            }
            catch (Exception ex)
            {
                // A failure is logged at Information level and the exception is passed on to the
                // caller; no partial string is returned.
                Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.NORMAL_TRACE, ": failed to serialize CAP alert message. Exception: " + ex.ToString());
                throw ex;
            }
        }

        /// <summary>
        /// Parses the <paramref name="xml"/> into this object.
        /// Will throw exceptions when the strings are invalid.
        /// </summary>
        /// <param name="xml">XML string.</param>
        public void Parse(string xml)
        {
            // Replaces the whole content of this object with the parsed XML. initializeProperties
            // runs first, so fields from an earlier message do not survive into the new one.
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MAX_TRACE, className + "::" + "Parse");

            initializeProperties();

            try
            {
                // StringReader throws ArgumentNullException for a null string. That exception is
                // caught below, logged and thrown again like any parse error.
                using (var stringReader = new StringReader(xml))
                {
                    using (var reader = XmlReader.Create(stringReader))
                    {
                        // Skips the declaration, whitespace and comments so the reader rests on
                        // the root element. ReadXml then takes NameSpace from that root element.
                        reader.MoveToContent();
                        ReadXml(reader);
                    }
                }
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EXCEPTION, ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Load from a StreamingContext.
        /// </summary>
        protected Alert(SerializationInfo info, StreamingContext context)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MAX_TRACE, className + "::" + "Alert(SerializationInfo, StreamingContext)");

            throw new NotImplementedException(className + "::" + "Alert(SerializationInfo, StreamingContext)");
        }

        /// <summary>
        /// Parse the <paramref name="reader"/>.
        /// All known elements of CAP are parsed.  XML element name.
        /// Uses the current value of the <paramref name="reader"/>.
        /// This value will be matched with the CAP element.
        /// If the CAP element is known, it will parse that element
        /// from the reader.
        /// </summary>
        /// <param name="reader">XmlReader containing alert message.</param>
        protected override void ParseXml(XmlReader reader)
        {
            // Called with the reader on one element. Only the element's local name decides what is
            // done, so prefixed and unprefixed forms are handled alike.
            string objectName = "ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MAX_TRACE, className + "::" + "ParseXml");

            string readerName = reader.Name;

            if (string.IsNullOrEmpty(readerName) == false)
            {
                // Keeps the text after the last colon, so cap:identifier becomes identifier and
                // a:b:c becomes c. Matching is case-sensitive, so Identifier with a capital letter
                // falls through to the default branch.
                if (readerName.Contains(':'))
                {
                    string[] temp = readerName.Split(':');
                    if (temp != null && temp.Length > 1)
                    {
                        readerName = temp[temp.Length - 1];
                    }
                }
            }

            switch (readerName)
            {
                // The root element carries no data of its own; reaching it only logs.
                case XML_alert:
                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.MAX_TRACE, className + "::" + objectName + ":" + "Alert " + reader.Value);
                    break;
                case XML_identifier:
                    // GetXmlText reads the element's content. The single-value fields are
                    // overwritten, so when an element repeats, the last occurrence wins.
                    Identifier = GetXmlText(reader);

                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.MAX_TRACE, className + "::" + objectName + ":" + "Identifier " + Identifier);
                    break;
                case XML_sender:
                    Sender = GetXmlText(reader);

                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.MAX_TRACE, className + "::" + objectName + ":" + "Sender " + Sender);
                    break;
                case XML_sent:
                    Sent = GetXmlText(reader);

                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.MAX_TRACE, className + "::" + objectName + ":" + "Sent " + Sent);
                    break;
                case XML_status:
                    Status = GetXmlText(reader);

                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.MAX_TRACE, className + "::" + objectName + ":" + "Status " + Status);
                    break;
                case XML_msgType:
                    MsgType = GetXmlText(reader);

                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.MAX_TRACE, className + "::" + objectName + ":" + "MsgType " + MsgType);
                    break;
                case XML_source:
                    Source = GetXmlText(reader);

                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.MAX_TRACE, className + "::" + objectName + ":" + "Source " + Source);
                    break;
                case XML_scope:
                    Scope = GetXmlText(reader);

                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.MAX_TRACE, className + "::" + objectName + ":" + "Scope " + Scope);
                    break;
                case XML_restriction:
                    Restriction = GetXmlText(reader);

                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.MAX_TRACE, className + "::" + objectName + ":" + "Restriction " + Restriction);
                    break;
                case XML_addresses:
                    Addresses = GetXmlText(reader);

                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.MAX_TRACE, className + "::" + objectName + ":" + "Addresses " + Addresses);
                    break;
                case XML_code:
                    // code is the one repeatable string element. Each occurrence is appended, so
                    // three code elements give a list of three in document order.
                    if (Code == null)
                    {
                        Code = new List<string>();
                    }
                    Code.Add(GetXmlText(reader));

                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.MAX_TRACE, className + "::" + objectName + ":" + "Code " + Code);
                    break;
                case XML_note:
                    Note = GetXmlText(reader);

                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.MAX_TRACE, className + "::" + objectName + ":" + "Note " + Note);
                    break;
                case XML_references:
                    References = GetXmlText(reader);

                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.MAX_TRACE, className + "::" + objectName + ":" + "References " + References);
                    break;
                case XML_incidents:
                    Incidents = GetXmlText(reader);

                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.MAX_TRACE, className + "::" + objectName + ":" + "Incidents " + Incidents);
                    break;
                case XML_info:
                    // Each info element is read into its own new Info and held in infoList until
                    // ReadXml copies the list into the Info array.
                    var info = new Info();
                    info.ReadXml(reader);
                    infoList.Add(info);
                    break;
                case XML_Signature:
                    // A new Signature replaces any earlier one. The unstripped reader name, such
                    // as a prefixed Signature, is passed on as the end element name.
                    Signature = new Signature();
                    Signature.ReadXml(reader, reader.Name);
                    break;
                default:
                    // Unknown elements are logged at Error level and skipped, so extra elements do
                    // not stop parsing.
                    Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.ERROR_TRACE, className + "::" + objectName + ": " + reader.Name);
                    break;
            }
        }

        /// <summary>
        /// Serialize the class data to the <paramref name="hashtable"/>.
        /// </summary>
        /// <param name="hashtable">Hashtable to put items into.</param>
        protected override void ToHashtable(Hashtable hashtable)
        {
            // Builds the Hashtable form that FromHashtable(DictionaryEntry) reads back: string
            // values, an ArrayList of strings for code, an ArrayList of Hashtables for info, and a
            // Hashtable for Signature. NameSpace is not stored, so it is lost in a round trip.
            // Hashtable.Add throws when a key already exists, so the table passed in must not
            // already hold these keys.
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MAX_TRACE, className + "::" + "ToHashtable");

            // required - <identifier></identifier>
            hashtable.Add(XML_identifier, Identifier);
            // required - <sender></sender>
            hashtable.Add(XML_sender, Sender);
            // required - <sent></sent>
            hashtable.Add(XML_sent, Sent);
            // required - <status></status>
            hashtable.Add(XML_status, Status);
            // required - <msgType></msgType>
            hashtable.Add(XML_msgType, MsgType);
            // optional - <source></source>
            if (Source != null)
            {
                // Required values are added even when null, which Hashtable allows for values.
                // Optional ones are left out when null, so key presence mirrors the element rules
                // of WriteXml.
                hashtable.Add(XML_source, Source);
            }
            // required - <scope></scope>
            hashtable.Add(XML_scope, Scope);
            // optional - <restriction></restriction>
            if (Restriction != null)
            {
                hashtable.Add(XML_restriction, Restriction);
            }
            // optional - <addresses></addresses>
            if (Addresses != null)
            {
                hashtable.Add(XML_addresses, Addresses);
            }
            // optional - <code></code>
            if (Code != null)
            {
                // The codes are copied into a new ArrayList, so later changes to Code do not alter
                // the hashtable.
                var array = new ArrayList();
                foreach (var item in Code)
                {
                    array.Add(item);
                }
                hashtable.Add(XML_code, array);
            }
            // optional - <note></note>
            if (Note != null)
            {
                hashtable.Add(XML_note, Note);
            }
            // optional - <references></references>
            if (References != null)
            {
                hashtable.Add(XML_references, References);
            }
            // optional - <incidents></incidents>
            if (Incidents != null)
            {
                hashtable.Add(XML_incidents, Incidents);
            }
            // optional - <info></info>
            if ((Info != null) && (Info.Length > 0))
            {
                var array = new ArrayList();
                foreach (var item in Info)
                {
                    // Each Info is turned into its own Hashtable, which FromHashtable later
                    // rebuilds with Info.FromHashtable.
                    array.Add(item.ToHashtable());
                }
                hashtable.Add(XML_info, array);
            }
            // optional - <Signature></Signature>
            if (Signature != null)
            {
                // Stored as a nested Hashtable; the Signature branch of FromHashtable casts the
                // value back to Hashtable.
                hashtable.Add(XML_Signature, Signature.ToHashtable());
            }
        }

        /// <summary>
        /// Deserialize the <paramref name="entry"/> to this class.
        /// This class represents one entry in a Hashtable from
        /// <seealso cref="ToHashtable"/>.
        /// </summary>
        /// <param name="entry">DictionaryEntry to get data from.</param>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            // Handles one key and value from the table built by ToHashtable. Unlike Parse, this
            // method does not call initializeProperties, so any field whose key is absent keeps
            // its current value.
            string objectName = "FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MAX_TRACE, className + "::" + "FromHashtable");

            // Keys are cast to string; a non-string key throws InvalidCastException. Any prefix is
            // stripped as in ParseXml, so cap:identifier and identifier set the same field.
            string readerName = (string)entry.Key;

            if (string.IsNullOrEmpty(readerName) == false)
            {
                if (readerName.Contains(':'))
                {
                    string[] temp = readerName.Split(':');
                    if (temp != null && temp.Length > 1)
                    {
                        readerName = temp[temp.Length - 1];
                    }
                }
            }

            switch (readerName)
            {
                case XML_alert:
                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.MAX_TRACE, className + "::" + objectName + ":" + "Alert " + (string)entry.Value);
                    break;
                case XML_identifier:
                    // String fields use a direct cast. A null value sets the field to null, and a
                    // value of another type throws InvalidCastException.
                    Identifier = (string)entry.Value;
                    break;
                case XML_sender:
                    Sender = (string)entry.Value;
                    break;
                case XML_sent:
                    Sent = (string)entry.Value;
                    break;
                case XML_status:
                    Status = (string)entry.Value;
                    break;
                case XML_msgType:
                    MsgType = (string)entry.Value;
                    break;
                case XML_source:
                    Source = (string)entry.Value;
                    break;
                case XML_scope:
                    Scope = (string)entry.Value;
                    break;
                case XML_restriction:
                    Restriction = (string)entry.Value;
                    break;
                case XML_addresses:
                    Addresses = (string)entry.Value;
                    break;
                case XML_code:
                    if (Code == null)
                    {
                        Code = new List<string>();
                    }
                    // Codes are appended to whatever Code already holds rather than replacing it.
                    // Items that are not strings are logged and skipped, so an ArrayList holding
                    // A, 5 and B adds A and B.
                    ArrayList codeArray = (ArrayList)entry.Value;
                    foreach (var item in codeArray)
                    {
                        if (!(item is string))
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.ERROR_TRACE, className + "::" + objectName);
                            continue;
                        }
                        Code.Add((string)item);
                    }
                    break;
                case XML_note:
                    Note = (string)entry.Value;
                    break;
                case XML_references:
                    References = (string)entry.Value;
                    break;
                case XML_incidents:
                    Incidents = (string)entry.Value;
                    break;
                case XML_info:
                    // A null list is logged and the key ignored. Items that are not Hashtables are
                    // logged and skipped, and each valid item becomes a new Info added to
                    // infoList.
                    ArrayList infoArray = (ArrayList)entry.Value;
                    if (infoArray == null)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.ERROR_TRACE, className + "::" + objectName);
                        break;
                    }
                    foreach (var item in infoArray)
                    {
                        if (!(item is Hashtable))
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.ERROR_TRACE, className + "::" + objectName);
                            continue;
                        }
                        var info = new Info();
                        info.FromHashtable((Hashtable)item);
                        infoList.Add(info);
                    }
                    break;
                case XML_Signature:
                    // The value must be a Hashtable; a new Signature replaces any earlier one
                    // before it is filled.
                    Signature = new Signature();
                    Signature.FromHashtable((Hashtable)entry.Value);
                    break;
                default:
                    // Unknown keys are logged at Error level and skipped.
                    Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.ERROR_TRACE, className + "::" + objectName + ": " + readerName);
                    break;
            }
        }

        #endregion Methods

        #region private Methods

        /// <summary>
        /// Sets the starting state that ReadXml, FromHashtable, WriteXml and the comparisons rely
        /// on. It is run by the default constructor and by Parse.
        /// </summary>
        private void initializeProperties()
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MAX_TRACE, className + "::" + "initializeProperties");

            // A new list rather than Clear, because on first use the field is still null.
            infoList = new List<Info>();

            // Records alert as the end element name for the base class's reading.
            ReadXmlEndElementName = XML_alert;

            // Required strings start as empty strings, while optional ones start as null. WriteXml
            // and ToHashtable therefore still emit the required elements but leave out the
            // optional ones until they are set. Code starts as an empty list, not null, which
            // equals treats as different from a null Code.
            NameSpace = string.Empty;

            // identifier
            Identifier = string.Empty;
            // sender
            Sender = string.Empty;
            // sent
            Sent = string.Empty;
            // status
            Status = string.Empty;
            // msgType
            MsgType = string.Empty;
            // source
            Source = null;
            // scope
            Scope = string.Empty;
            // restriction
            Restriction = null;
            // addresses
            Addresses = null;
            // codes
            Code = new List<string>();
            // note
            Note = null;
            // references
            References = null;
            // incidents
            Incidents = null;
            // infos
            Info = null;
            // signature
            Signature = null;
        }

        /// <summary>
        /// Strict comparison used by both Equals overloads. All string fields, NameSpace included,
        /// must match with ordinal, case-sensitive equality. Null and empty strings count as
        /// different.
        /// </summary>
        private bool equals(Alert a, Alert b)
        {
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MAX_TRACE, className + "::" + "equals");

            if (a == null && b == null)
            {
                return true;
            }

            if (a == null || b == null)
            {
                return false;
            }

            // Because NameSpace is compared, the same content read once as CAP 1.1 and once as 1.2
            // does not compare equal.
            if (a.NameSpace != b.NameSpace)
            {
                return false;
            }

            if (a.Identifier != b.Identifier)
            {
                return false;
            }

            if (a.Sender != b.Sender)
            {
                return false;
            }

            if (a.Sent != b.Sent)
            {
                return false;
            }

            if (a.Status != b.Status)
            {
                return false;
            }

            if (a.MsgType != b.MsgType)
            {
                return false;
            }

            if (a.Scope != b.Scope)
            {
                return false;
            }

            if (a.Source != b.Source)
            {
                return false;
            }

            if (a.Restriction != b.Restriction)
            {
                return false;
            }

            if (a.Addresses != b.Addresses)
            {
                return false;
            }

            if (a.Note != b.Note)
            {
                return false;
            }

            if (a.References != b.References)
            {
                return false;
            }

            if (a.Incidents != b.Incidents)
            {
                return false;
            }

            // A null Code list and an empty one are not equal. An alert from the default
            // constructor has an empty list, so it differs from one whose Code was set to null.
            if (a.Code == null && b.Code != null)
            {
                return false;
            }

            if (a.Code != null && b.Code == null)
            {
                return false;
            }

            if (a.Code != null && b.Code != null)
            {
                if (!(a.Code.Count == b.Code.Count))
                {
                    return false;
                }

                // Codes must match position by position: A,B and B,A are not equal, even though
                // IsSimilar would accept them.
                for (int i = 0; i < a.Code.Count; i++)
                {
                    if (a.Code[i] != b.Code[i])
                    {
                        return false;
                    }
                }
            }
            if (a.Info == null && b.Info != null)
            {
                return false;
            }

            if (a.Info != null && b.Info == null)
            {
                return false;
            }

            if (a.Info != null && b.Info != null)
            {
                if (!(a.Info.Length == b.Info.Length))
                {
                    return false;
                }

                // Info entries are compared pairwise in array order using Info.Equals, so the same
                // entries in another order are not equal.
                for (int i = 0; i < a.Info.Length; i++)
                {
                    if (!a.Info[i].Equals(b.Info[i]))
                    {
                        return false;
                    }
                }
            }
            if (a.Signature == null && b.Signature != null)
            {
                return false;
            }

            if (a.Signature != null && b.Signature == null)
            {
                return false;
            }

            // When both Signatures exist, Signature.Equals decides; when both are null, they count
            // as equal.
            if (a.Signature != null && b.Signature != null)
            {
                if (!a.Signature.Equals(b.Signature))
                {
                    return false;
                }
            }

            // Reached only when every field, list entry and nested object matched.
            return true;
        }

        #endregion private Methods
    }
}
