/*
 * A typed DataRow whose four properties read and write the cells at the EventColumnsType indexes.
 * ReadXml and WriteXml carry those four values as child elements. Stringify wraps the ToHashtable
 * output under one key, and ParseJson unwraps it and passes it to FromHashtable. Both the wrapper
 * key and the end tag ReadXml stops at come from ReadXmlEndElementName, which the constructor sets
 * to "EventDataRow". GetPropertyType and GetPropertyValue look up any public property by name
 * through reflection.
 */
using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using CommonLibrary.Protocol.JSON;

namespace CommonLibrary.Automation
{
    /// <summary>
    /// One automation event of an EventDataTable: Enabled, Name and the Trigger and Action texts,
    /// at the column indexes EventColumnsType gives. Reads and writes itself as XML (inside an
    /// EventDataRow element) and as a Hashtable/JSON object.
    /// </summary>
    public class EventDataRow : DataRow, IXmlSerializable, IJsonSerializable
    {
        #region Constant Strings

        public const string className = "EventDataRow";

        private const string XML_Enabled = "Enabled";
        private const string XML_Name = "Name";
        private const string XML_Trigger = "Trigger";
        private const string XML_Action = "Action";

        #endregion

        #region Constructor

        /// <summary>
        /// DataRow can only be built from a DataRowBuilder, which a DataTable supplies, so rows of
        /// this type come from their table and not from a plain new.
        /// </summary>
        internal EventDataRow(DataRowBuilder builder) : base(builder)
        {
            var mn = "::EventDataRow";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

            ReadXmlEndElementName = className;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Changing this changes both the closing tag ReadXml waits for and the JSON wrapper key
        /// that Stringify writes and ParseJson requires.
        /// </summary>
        protected string ReadXmlEndElementName { get; set; }

        public bool Enabled
        {
            // The cast throws InvalidCastException while the cell still holds DBNull.Value, which
            // is how a column with no default value starts a new row.
            get { return (bool)this[(int)EventColumnsType.Enabled]; }
            set { this[(int)EventColumnsType.Enabled] = value; }
        }

        public string Name
        {
            get { return (string)this[(int)EventColumnsType.Name]; }
            set { this[(int)EventColumnsType.Name] = value; }
        }

        /// <summary>
        /// The Trigger and Action columns are read-only, so these two can be set only while the
        /// row is not yet in its table.
        /// </summary>
        public string Trigger
        {
            get { return (string)this[(int)EventColumnsType.Trigger]; }
            set { this[(int)EventColumnsType.Trigger] = value; }
        }

        public string Action
        {
            get { return (string)this[(int)EventColumnsType.Action]; }
            set { this[(int)EventColumnsType.Action] = value; }
        }

        #endregion

        #region IXmlSerializable Member Functions

        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// The reader sits on the row's own element; reading stops at its end tag.
        /// </summary>
        public void ReadXml(XmlReader reader)
        {
            var mn = "::ReadXml";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

            // MoveToContent skips a declaration or white space to reach the row element. An empty
            // element such as <EventDataRow/> has no children and no end tag, so returning here
            // leaves the row unchanged and keeps the loop from reading past it.
            reader.MoveToContent();
            if (reader.IsEmptyElement)
            {
                return;
            }

            // Children are matched by name, so their order does not matter, and a value that is
            // missing keeps its current cell value.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.Element)
                {
                    switch (reader.Name)
                    {
                        case XML_Enabled:
                            // bool.Parse accepts "True" or "False" in any case. Any other text,
                            // including the "" that getXmlText returns for an empty element,
                            // throws FormatException.
                            Enabled = bool.Parse(getXmlText(reader));
                            break;
                        case XML_Name:
                            Name = getXmlText(reader);
                            break;
                        case XML_Trigger:
                            Trigger = getXmlText(reader);
                            break;
                        case XML_Action:
                            Action = getXmlText(reader);
                            break;
                        default:
                            // The unknown element's text is read only for the trace; no cell
                            // changes.
                            Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + mn + ": " + reader.Name + ": " + getXmlText(reader));
                            break;
                    }
                }
                else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == ReadXmlEndElementName)
                {
                    // Only the end tag named ReadXmlEndElementName ends the loop; the children's
                    // own end tags are passed over.
                    break;
                }
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            var mn = "::WriteXml";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

            // WriteXml writes only the children, and the enclosing element comes from the caller,
            // as IXmlSerializable expects. Enabled.ToString() gives "True" or "False", which
            // bool.Parse in ReadXml reads back.
            writeString(writer, XML_Enabled, Enabled.ToString());
            writeString(writer, XML_Name, Name);
            writeString(writer, XML_Trigger, Trigger);
            writeString(writer, XML_Action, Action);
        }

        #endregion

        #region IJsonSerializable Member Functions

        public string Stringify()
        {
            var mn = "::Stringify";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

            var hashtable = new Hashtable();
            // The result nests the four values under the single key "EventDataRow", the shape that
            // ParseJson checks for.
            hashtable.Add(ReadXmlEndElementName, ToHashtable());
            return Json.JsonEncode(hashtable);
        }

        public void ParseJson(string json)
        {
            var mn = "::ParseJson";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

            var hashtable = Json.JsonDecode(json) as Hashtable;
            // If the text does not decode to an object, or the object lacks the wrapper key
            // (matched case-sensitively), a warning is traced and the row keeps its values.
            if (hashtable == null || !hashtable.ContainsKey(ReadXmlEndElementName))
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + mn + ": not an " + ReadXmlEndElementName + ": " + json);
                return;
            }
            // A wrapped value that is not an object becomes null through "as", and FromHashtable
            // traces that and returns.
            FromHashtable(hashtable[ReadXmlEndElementName] as Hashtable);
        }

        public Hashtable ToHashtable()
        {
            var mn = "::ToHashtable";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

            var hashtable = new Hashtable();
            hashtable.Add(XML_Enabled, Enabled);
            hashtable.Add(XML_Name, Name);
            hashtable.Add(XML_Trigger, Trigger);
            hashtable.Add(XML_Action, Action);
            return hashtable;
        }

        /// <summary>
        /// Unknown keys are logged and skipped; a null table is logged and leaves the row as it is.
        /// </summary>
        public void FromHashtable(Hashtable hashtable)
        {
            var mn = "::FromHashtable";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

            if (hashtable == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + mn);
                return;
            }

            foreach (DictionaryEntry entry in hashtable)
            {
                // A key that is not a string makes this cast throw InvalidCastException before any
                // match is tried.
                switch ((string)entry.Key)
                {
                    case XML_Enabled:
                        // The value must be a boxed bool; a string such as "true" throws
                        // InvalidCastException.
                        Enabled = (bool)entry.Value;
                        break;
                    case XML_Name:
                        Name = (string)entry.Value;
                        break;
                    case XML_Trigger:
                        Trigger = (string)entry.Value;
                        break;
                    case XML_Action:
                        Action = (string)entry.Value;
                        break;
                    default:
                        Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + mn + ": " + (string)entry.Key);
                        break;
                }
            }
        }

        public Type GetPropertyType(string name)
        {
            // Type.GetProperty matches public properties by exact, case-sensitive name, so "name"
            // gives null. Inherited DataRow properties such as RowState are found as well.
            var pi = GetType().GetProperty(name);
            return (pi == null) ? null : pi.PropertyType;
        }

        public object GetPropertyValue(string name)
        {
            var pi = GetType().GetProperty(name);
            // The value comes back boxed; for example "Enabled" yields a boxed bool read from its
            // cell.
            return (pi == null) ? null : pi.GetValue(this, null);
        }

        #endregion

        #region Private Member Functions

        /// <summary>
        /// Expects the reader on a start element. It reads one node and returns that node's value
        /// only when it is a text node, so a child element, comment or CDATA section first gives
        /// "". The reader is left on the node it read.
        /// </summary>
        private string getXmlText(XmlReader reader)
        {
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
        /// A null text writes no content, leaving an empty element such as &lt;Name /&gt;.
        /// </summary>
        private void writeString(XmlWriter writer, string localName, string text)
        {
            writer.WriteStartElement(localName);
            writer.WriteString(text);
            writer.WriteEndElement();
        }

        #endregion
    }
}
