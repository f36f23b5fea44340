/*
 * Keeps a list of automation events as a DataTable whose rows are always created as EventDataRow,
 * with Enabled, Name, Trigger and Action columns. XML writing puts each row in an element named
 * EventDataRow.className and lets the row write its own content. XML reading clears the table and
 * rebuilds it from those elements until it reaches the end element named by ReadXmlEndElementName.
 * JSON goes through a Hashtable that holds one ArrayList of per-row hashtables. Row change
 * notifications from the base DataTable are re-raised as typed EventDataRowChangeEventArgs events.
 */
using System;
using System.Data;
using System.Diagnostics;

using System.Reflection;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Collections;
using CommonLibrary.Protocol.JSON;
using System.ServiceModel;
using System.ComponentModel;

namespace CommonLibrary.Automation
{
    /// <summary>
    /// Derived classes can extend serialization by overriding ReadXml(reader, endElementName),
    /// ToHashtable(Hashtable) and FromHashtable(DictionaryEntry).
    /// </summary>
    public class EventDataTable : DataTable,
                                 IXmlSerializable,
                                 IJsonSerializable
    {
        #region Constant Strings

        /// <summary>
        /// Serves as the prefix of every trace message and as the default end element name at which
        /// ReadXml stops.
        /// </summary>
        internal const string className = "EventDataTable";

        private const string XML_Enabled = "Enabled";

        #endregion

        #region Delegates

        /// <summary>
        /// Raised after the base DataTable row-changing handlers, carrying the same action and the
        /// row cast to EventDataRow.
        /// </summary>
        public event EventHandler<EventDataRowChangeEventArgs> EventDataRowChanging;
        public event EventHandler<EventDataRowChangeEventArgs> EventDataRowChanged;

        #endregion

        #region Public Properties

        /// <summary>
        /// The parameterless ReadXml stops at the end element with this name; the constructor sets
        /// it to className, and derived classes may set another.
        /// </summary>
        protected string ReadXmlEndElementName { get; set; }

        /// <summary>
        /// Also serves as the upper bound that InsertAt accepts for a position.
        /// </summary>
        public int EventCount { get { return Rows.Count; } }

        public EventDataRow this[int idx]
        {
            get
            {
                // The DataRowCollection indexer throws for an index outside 0..EventCount-1; the
                // as-cast yields null for a row that is not an EventDataRow.
                return Rows[idx] as EventDataRow;
            }
        }

        #endregion

        #region Constructor

        public EventDataTable()
        {
            var mn = "::EventDataTable";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

            // Set before any rows exist, so ReadXml through IXmlSerializable stops at the element
            // named after this class.
            ReadXmlEndElementName = className;

            // The defaults matter because setCommonDataColumnProperties disallows DBNull: a new
            // row starts with Enabled true and empty strings in the other three columns.
            Columns.Add(createColumn(EventColumnsType.Enabled, typeof(bool), true));
            Columns.Add(createColumn(EventColumnsType.Name, typeof(string), ""));
            Columns.Add(createColumn(EventColumnsType.Trigger, typeof(string), ""));
            Columns.Add(createColumn(EventColumnsType.Action, typeof(string), ""));
        }

        #endregion

        #region Public Member Functions

        public void Add(EventDataRow row)
        {
            var mn = "::Add";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

            if (Rows == null)
            {
                throw new ArgumentNullException(className + mn);
            }

            Rows.Add(row);
        }

        public void InsertAt(EventDataRow row, int pos)
        {
            var mn = "::InsertAt";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

            if (Rows == null)
            {
                throw new ArgumentNullException(className + mn);
            }
            // Position may equal EventCount to append; with 3 rows, 0 through 3 are accepted and 4
            // or -1 throws.
            if (pos < 0 || pos > EventCount)
            {
                throw new ArgumentOutOfRangeException(className + mn);
            }

            Rows.InsertAt(row, pos);
        }

        public void Remove(EventDataRow row)
        {
            var mn = "::Remove";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

            if (Rows == null)
            {
                throw new ArgumentNullException(className + mn);
            }

            Rows.Remove(row);
        }

        public EventDataRow GetNewRow()
        {
            var mn = "::GetNewRow";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

            // NewRow goes through the NewRowFromBuilder override, so the result is an
            // EventDataRow; it is detached until passed to Add or InsertAt.
            var row = NewRow();

            return row as EventDataRow;
        }

        public Type GetPropertyType(string name)
        {
            var mn = "::GetPropteryType";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

            // Reflection on the runtime type, so public properties of derived classes are found
            // too; a name with no matching public property returns null.
            var pi = this.GetType().GetProperty(name);
            if (pi == null)
            {
                return null;
            }

            return pi.PropertyType;
        }

        public object GetPropertyValue(string name)
        {
            var mn = "::GetPropteryValue";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

            var pi = this.GetType().GetProperty(name);

            if (pi == null)
            {
                return null;
            }
            // A null result can mean either that no such property exists or that the property's
            // value is null.
            return pi.GetValue(this, null);
        }

        #endregion

        #region IXmlSerializable Member Functions

        public void ReadXml(XmlReader reader)
        {
            var mn = "::ReadXml";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

            // Uses the end element name held in ReadXmlEndElementName, so derived classes can
            // change where reading stops without overriding this method.
            ReadXml(reader, ReadXmlEndElementName);
        }

        public virtual void ReadXml(XmlReader reader, string endElementName)
        {
            var mn = "::ReadXml";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

            try
            {
                // Reading replaces the existing rows; if an exception is thrown partway through,
                // the rows read so far stay in the table.
                Rows.Clear();

                // Move past container
                //
                reader.MoveToContent();

                // Each Read advances one node. Elements named EventDataRow.className become rows;
                // any other element is traced with its text. The loop ends at an end element named
                // endElementName or at the end of input.
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        switch (reader.Name)
                        {
                            case EventDataRow.className:
                                {
                                    var row = GetNewRow();
                                    // The row consumes its own content; where the reader is left
                                    // afterwards depends on EventDataRow.ReadXml.
                                    row.ReadXml(reader);
                                    Add(row);
                                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + mn + ": " + reader.Name);
                                    break;
                                }
                            default:
                                {
                                    // GetXmlText advances the reader one node as a side effect, so
                                    // the element's text node is not seen again by the loop.
                                    Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + mn + ": " + reader.Name + ": " + GetXmlText(reader));
                                    break;
                                }
                        }
                    }
                    else if (reader.NodeType == XmlNodeType.EndElement)
                    {
                        // End elements with any other name, such as those of nested elements, are
                        // passed over.
                        if (reader.Name == endElementName)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, ex.ToString());
                throw ex;
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            var mn = "::WriteXml";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

            // Writes no wrapper element of its own; the enclosing element is left to the caller,
            // and ReadXml expects the matching end element to stop on.
            foreach (DataRow row in Rows)
            {
                writer.WriteStartElement(EventDataRow.className);

                (row as EventDataRow).WriteXml(writer);

                writer.WriteEndElement();
            }
        }

        #endregion

        #region IJsonSerializable Member Functions

        public string Stringify()
        {
            var mn = "::Stringify";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

            // For two rows the result has the shape {EventDataRow.className: [row1, row2]}, each
            // row encoded from its own ToHashtable.
            var jsonString = Json.JsonEncode(ToHashtable());

            return jsonString;
        }

        public void ParseJson(string input)
        {
            var mn = "::ParseJson";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

            var jsonObject = Json.JsonDecode(input);
            // The cast throws InvalidCastException if the decoded value is not a Hashtable; a null
            // result passes through and is only traced by FromHashtable.
            FromHashtable((Hashtable)jsonObject);
        }

        public Hashtable ToHashtable()
        {
            var mn = "::ToHashtable";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

            var hashtable = new Hashtable();
            // Delegates to the virtual overload so derived classes can add their own keys to the
            // same table.
            ToHashtable(hashtable);

            return hashtable;
        }

        public void FromHashtable(Hashtable hashtable)
        {
            var mn = "::FromHashtable";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

            // A null table is traced as an error, and the rows are left unchanged.
            if (hashtable == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + mn);
                return;
            }

            try
            {
                // Rows are not cleared first, so unlike ReadXml, parsing appends to whatever rows
                // the table already holds.
                foreach (DictionaryEntry entry in hashtable)
                {
                    FromHashtable(entry);
                }
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, ex.ToString());
                throw ex;
            }
        }

        #endregion

        #region Protected Member Functions

        /// <summary>
        /// Together with NewRowFromBuilder this makes every row created by NewRow an EventDataRow,
        /// which the casts in the indexer, WriteXml and the change handlers rely on.
        /// </summary>
        protected override Type GetRowType()
        {
            var mn = "::GetRowType";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

            return typeof(EventDataRow);
        }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            var mn = "::NewRowFromBuilder";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

            return new EventDataRow(builder);
        }

        protected override void OnRowChanging(DataRowChangeEventArgs e)
        {
            var mn = "::OnRowChanging";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

            // The base call comes first, so handlers attached to the standard RowChanging event
            // run before the typed event.
            base.OnRowChanging(e);

            // The direct cast throws InvalidCastException for any row that is not an EventDataRow.
            var args = new EventDataRowChangeEventArgs(e.Action, (EventDataRow)e.Row);

            OnEventDataRowChanging(args);
        }

        protected virtual void OnEventDataRowChanging(EventDataRowChangeEventArgs args)
        {
            var mn = "::OnEventDataRowChanging";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

            // With no subscribers the event field is null and nothing is raised.
            if (EventDataRowChanging != null)
            {
                EventDataRowChanging(this, args);
            }
        }

        protected override void OnRowChanged(DataRowChangeEventArgs e)
        {
            var mn = "::OnRowChanged";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

            base.OnRowChanged(e);

            // Same wrapping as OnRowChanging, here after the change has been applied.
            var args = new EventDataRowChangeEventArgs(e.Action, (EventDataRow)e.Row);

            OnEventDataRowChanged(args);
        }

        protected virtual void OnEventDataRowChanged(EventDataRowChangeEventArgs args)
        {
            var mn = "::OnEventDataRowChanged";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

            if (EventDataRowChanged != null)
            {
                EventDataRowChanged(this, args);
            }
        }

        /// <summary>
        /// Moves the reader forward one node and returns that node's value only if it is text;
        /// otherwise it returns an empty string and leaves the reader on that node, for example the
        /// end element of an empty element.
        /// </summary>
        protected string GetXmlText(XmlReader reader)
        {
            var mn = "::GetXmlText";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

            reader.Read();
            if (reader.NodeType != XmlNodeType.Text)
            {
                return string.Empty;
            }
            return reader.Value;
        }

        protected void WriteString(XmlWriter writer, string localName, string text)
        {
            var mn = "::WriteString";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

            // Produces <localName>text</localName>; XmlWriter escapes special characters in the
            // text.
            writer.WriteStartElement(localName);
            writer.WriteString(text);
            writer.WriteEndElement();
        }

        protected virtual void ToHashtable(Hashtable hashtable)
        {
            var mn = "::ToHashtable";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

            // The list keeps row order, so FromHashtable rebuilds the rows in the same sequence.
            var rowTables = new ArrayList();
            foreach (var row in Rows)
            {
                rowTables.Add((row as EventDataRow).ToHashtable());
            }

            // Hashtable.Add throws ArgumentException if an override has already added this key to
            // the same table.
            hashtable.Add(EventDataRow.className, rowTables);
        }

        protected virtual void FromHashtable(DictionaryEntry entry)
        {
            var mn = "::FromHashtable";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

            // The cast throws InvalidCastException if a key is not a string;
            // FromHashtable(Hashtable) traces that exception and throws it again.
            switch ((string)entry.Key)
            {
                case EventDataRow.className:
                    {
                        var rowTables = entry.Value as ArrayList;
                        // A value that is not an ArrayList is traced and the whole entry is
                        // skipped.
                        if (rowTables == null)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + mn);
                            break;
                        }
                        foreach (var item in rowTables)
                        {
                            var rowTable = item as Hashtable;
                            // Items that are not objects are traced and skipped, and the remaining
                            // items are still loaded.
                            if (rowTable == null)
                            {
                                Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + mn);
                                continue;
                            }
                            var row = GetNewRow();
                            row.FromHashtable(rowTable);
                            Add(row);
                        }
                        break;
                    }
                default:
                    {
                        // Unknown keys are traced as errors and ignored, so extra JSON members do
                        // not stop the load.
                        Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + mn);
                        break;
                    }
            }
        }

        #endregion

        #region Private Member Functions

        private DataColumn createColumn(EventColumnsType EventColumn, Type dataType, object defaultValue)
        {
            var mn = "::createColumn";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

            DataColumn column;

            // The enum member name becomes the column name and caption, with underscores replaced
            // by spaces; a member A_B would give the column "A B".
            var columnName = EventColumn.ToString().Replace('_', ' ');

            column = new DataColumn(columnName, dataType);

            column.Caption = columnName;

            column.DefaultValue = defaultValue;

            // Must run before the ReadOnly choices below, because it resets ReadOnly to false; in
            // the other order Trigger and Action would end up writable.
            setCommonDataColumnProperties(column);

            // Trigger and Action are read-only, so their values cannot be changed once a row is in
            // the table. Enabled and Name remain editable.
            if (EventColumn == EventColumnsType.Trigger)
            {
                column.ReadOnly = true;
            }
            else if (EventColumn == EventColumnsType.Enabled)
            {
                column.ReadOnly = false;
            }
            else if (EventColumn == EventColumnsType.Name)
            {
                column.ReadOnly = false;
            }
            else if (EventColumn == EventColumnsType.Action)
            {
                column.ReadOnly = true;
            }

            return column;
        }

        private void setCommonDataColumnProperties(DataColumn dc)
        {
            var mn = "::setCommonDataColumnProperties";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + mn);

            // With DBNull disallowed, every row relies on the column default values or on explicit
            // assignment.
            dc.AllowDBNull = false;
            dc.ReadOnly = false;
            dc.AutoIncrement = false;
            dc.Unique = false;
        }

        #endregion
    }
}
