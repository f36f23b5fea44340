/*
 * Stores tour points as rows of a DataTable with Enabled, Name and Dwell columns, and exposes each
 * row as an ITourPoint. DataTable's row changing and changed notifications are rewrapped as
 * TourPointChanging and TourPointChanged, so a controller can validate and relay edits. The table
 * serializes in two ways. In XML, each row sits inside an element named by ReadXmlEndElementName,
 * and reading turns each child element into one row. In JSON, a hashtable maps one key to a list
 * of per-row hashtables. Reading XML replaces all rows, while reading JSON adds to the rows
 * already present.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Data;
using System.Collections;
using System.Reflection;
using CommonLibrary;

namespace CommonLibrary.Tour
{
    /// <summary>
    /// Derived tables must create rows that are both TourPointBase and ITourPoint: ReadXml casts
    /// new rows to TourPointBase, and the row events cast every changing row to ITourPoint.
    /// </summary>
    public abstract class TourTableBase : DataTable, ITourTable, IXmlSerializable, CommonLibrary.Protocol.JSON.IJsonSerializable
    {
        /// <summary>name of this class</summary>
        internal const string className = "TourTableBase";

        /// <summary>occurs when a tour point row is changing</summary>
        public event System.EventHandler<TourPointChangeEventArgs> TourPointChanging;
        
        /// <summary>occurs when a tour point row is changed</summary>
        public event System.EventHandler<TourPointChangeEventArgs> TourPointChanged;

        /// <summary>
        /// This name is the element name each row is written in. ReadXml stops at the end tag of
        /// the element it starts on, whatever its name.
        /// </summary>
        protected string ReadXmlEndElementName { get; set; }

        #region Properties
        /// <summary>Indicates the number of rows in the tour table</summary>
        /// <value>an int</value>
        public int Count
        {
            get
            {
                return this.Rows.Count;
            }
        }
        
        /// <summary>gets the Tour Row specified by the given index</summary>
        /// <param name="idx">The index used to find the desired Tour Row.</param>
        public ITourPoint this[int idx]
        {
            get
            {
                // Returns null for a row of another type; an index outside 0 to Count-1 throws
                // from the row collection.
                return this.Rows[idx] as ITourPoint;
            }
        }

        #endregion

        #region Constructors
        /// <summary>Initializes a new instance of the TourTable class.</summary>
        public TourTableBase()
        {
            const string methodName = className + "::TourTableBase";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);

            ReadXmlEndElementName = TourTableBase.className;

            // Initialize is virtual and called from this constructor, so a derived override runs
            // before the derived constructor's body and cannot rely on fields that body sets.
            Initialize();
        }
        #endregion
        #region Methods
                
        public void AddTourPoint(ITourPoint tourPoint)
        {
            const string methodName = className + "::AddTourPoint";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);

            // A point that is not a DataRow is logged and dropped. The row collection throws if
            // the row already belongs to a table. Adding raises the changing and changed events
            // with action Add, which the controller does not relay.
            if ((tourPoint is DataRow) == false)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, ApplicationData.EventIdPanTiltWarning, methodName);
                return;
            }
            this.Rows.Add(tourPoint as DataRow);
        }
        
        public void RemoveTourPoint(int index)
        {
            const string methodName = className + "::RemoveTourPoint";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);
            
            // Out-of-range indexes are logged and ignored rather than thrown.
            if (index < 0 || index >= Count)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, ApplicationData.EventIdPanTiltWarning, methodName);
                return;
            }

            this.Rows.Remove(this[index] as DataRow);
        }

        public DataRow GetNewTourPoint()
        {
            const string methodName = className + "::GetNewTourPoint";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);
            
            // NewRow builds a detached row filled with the column defaults (Enabled true, Name
            // empty, Dwell 0); it joins the table only through AddTourPoint.
            DataRow row = this.NewRow();
            return row;
        }
              
        /// <summary>get the type of the property with the specified name in the current instance</summary>
        /// <param name="name">name of the property</param>
        public Type GetPropertyType(string name)
        {
            const string methodName = className + "::GetPropteryType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);
            
            // Looks up a public property of the runtime table type by exact, case-sensitive name;
            // e.g. "Count" gives typeof(int), and an unknown name gives null.
            PropertyInfo property = this.GetType().GetProperty(name);

            if (property == null)
            {
                return null;
            }

            return property.PropertyType;
        }

        /// <summary>get the value of the property with the specified name in the current instance</summary>
        /// <param name="name">name of the property to extract the value from</param>
        public object GetPropertyValue(string name)
        {
            const string methodName = className + "::GetPropteryValue";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);

            // Reads the named property from this table; e.g. "Count" on a 4-row table returns a
            // boxed 4. Null comes back both for an unknown name and for a property whose value is
            // null.
            PropertyInfo property = this.GetType().GetProperty(name);

            if (property == null)
            {
                return null;
            }

            return property.GetValue(this, null);
        }


        /// <summary>Reads the XML as defined by the XMLSerializer </summary>
        /// <param name="reader">XmlReader</param>
        public void ReadXml(XmlReader reader)
        {
            const string methodName = className + "::ReadXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);

            ReadXml(reader, ReadXmlEndElementName);
        }

        /// <summary>Reads the XML as defined by the XMLSerializer </summary>
        /// <param name="reader">XmlReader</param>
        public virtual void ReadXml(XmlReader reader, string endElementName)
        {
            const string methodName = className + "::ReadXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);
            try
            {
                // Existing rows are discarded first, so a read replaces the table rather than
                // merging into it.
                this.Rows.Clear();

                // MoveToContent skips declarations and whitespace, so startDepth is the depth of
                // the table's own element.
                reader.MoveToContent();

                int startDepth = reader.Depth;
                // An empty element stands for an empty table; reading past it leaves the reader on
                // the following node, as the normal exit below also does.
                if (reader.NodeType == XmlNodeType.Element && reader.IsEmptyElement)
                {
                    reader.Read();
                    return;
                }

                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        string readerName = reader.Name;

                        // Each row element, as WriteXml writes it, is read into a new row up to
                        // its own end tag.
                        Debugging.TRACE_EVENT(TraceEventType.Information, ApplicationData.EventIdPanTilt, methodName + ": " + reader.Name);
                        TourPointBase row = this.GetNewTourPoint() as TourPointBase;
                        row.ReadXml(reader, ReadXmlEndElementName);
                        AddTourPoint(row);
                    }
                    else if (reader.NodeType == XmlNodeType.EndElement && reader.Depth <= startDepth)
                    {
                        // The first end tag at or above the starting depth closes the table
                        // element; one more read leaves the reader after it for the caller.
                        reader.Read();
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged in full and rethrown; rows read before the failure stay in the
                // table.
                Debugging.TRACE_EVENT(TraceEventType.Error, ApplicationData.EventIdPanTiltError, ex.ToString());
                throw ex;
            }
        }

        /// <summary>Writes the XML as defined by the XmlSerializer</summary>
        /// <param name="writer">XmlWriter</param>
        public virtual void WriteXml(XmlWriter writer)
        {
            const string methodName = className + "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);

            // Writes only the rows, each inside one element named ReadXmlEndElementName, and the
            // caller supplies any enclosing element, as TourControllerBase.WriteXml does. With the
            // default name, rows sit in TourTableBase elements inside the controller's
            // TourTableBase element.
            foreach (ITourPoint row in this.Rows)
            {
                writer.WriteStartElement(ReadXmlEndElementName);
                row.WriteXml(writer);
                writer.WriteEndElement();
            }
        }

        public string Stringify()
        {
            const string methodName = className + "::Stringify";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);
            
            // The JSON is the encoded ToHashtable result, a single key mapped to the list of row
            // hashtables, which is the shape ParseJson reads back.
            string result = Protocol.JSON.Json.JsonEncode(this.ToHashtable());
            return result;
        }
        
        public void ParseJson(string input)
        {
            const string methodName = className + "::ParseJson";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);
                        
            // The decoded value must be a JSON object. A Hashtable is used directly, null is
            // passed on to FromHashtable, which logs and returns, and any other type throws
            // InvalidCastException.
            Hashtable hashtable = (Hashtable)Protocol.JSON.Json.JsonDecode(input);

            this.FromHashtable(hashtable);
        }
        
        public Hashtable ToHashtable()
        {
            const string methodName = className + "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);
            
            Hashtable hashtable = new Hashtable();
            // Fills the new hashtable through the virtual overload, so derived tables can add
            // their own keys.
            this.ToHashtable(hashtable);
            return hashtable;
        }

        public void FromHashtable(Hashtable hashtable)
        {
            const string methodName = className + "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);
                                   
            // Null input is logged and ignored.
            if (hashtable == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, ApplicationData.EventIdPanTiltError, methodName);
                return;
            }

            try
            {
                // Each entry goes to the virtual per-entry overload; a failure is logged and
                // rethrown, and rows from earlier entries stay in place.
                foreach (DictionaryEntry entry in hashtable)
                {
                    this.FromHashtable(entry);
                }
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, ApplicationData.EventIdPanTiltError, ex.ToString());
                throw ex;
            }
        }

        #region private
        protected override System.Type GetRowType()
        {
            const string methodName = className + "::GetRowType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);
                       
            // DataTable builds its row arrays of this type, so it must be a DataRow type; derived
            // tables supply the concrete rows through NewRowFromBuilder.
            return typeof(TourPointBase);
        }

        protected virtual void Initialize()
        {
            const string methodName = className + "::Initialize";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);
            
            // Column defaults fill new rows: Enabled true, Name empty and Dwell 0 seconds, all of
            // which AssertTourPoint accepts.
            this.Columns.Add(CreateColumn(TourTableBaseColumnsType.Enabled.ToString(), typeof(bool), true));
            this.Columns.Add(CreateColumn(TourTableBaseColumnsType.Name.ToString(), typeof(string), ""));
            this.Columns.Add(CreateColumn(TourTableBaseColumnsType.Dwell.ToString(), typeof(int), 0));
        }

        protected virtual DataColumn CreateColumn(string tourColumn, Type dataType, object defaultValue)
        {

            const string methodName = className + "::CreateColumn";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);
            
            DataColumn dc;
            
            // The caption is also the column name, with underscores turned into spaces. The Dwell
            // column gets " (sec)", so its name is "Dwell (sec)", and code reading that column by
            // name must use that name.
            string caption = tourColumn.Replace('_', ' ');

            if (tourColumn == TourTableBaseColumnsType.Dwell.ToString())
            {
                caption += " (sec)";
            }
            
            dc = new DataColumn(caption, dataType);
            dc.Caption = caption;
            dc.DefaultValue = defaultValue;
            this.SetCommonDataColumnProperties(dc);

            return dc;

        }

        protected void SetCommonDataColumnProperties(DataColumn dc)
        {
            const string methodName = className + "::SetCommonDataColumnProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);
            
            // With AllowDBNull false, every row needs a value in each column; the defaults from
            // CreateColumn supply one for new rows.
            dc.AllowDBNull = false;
            dc.ReadOnly = false;
            dc.AutoIncrement = false;
            dc.Unique = false;
        }

        /// <summary>Raise the OnRowChanging event</summary>
        protected override void OnRowChanging(DataRowChangeEventArgs e)
        {
            const string methodName = className + "::OnRowChanging";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);
                                               
            // The base call raises DataTable's own RowChanging first; TourPointChanging follows
            // with the same action and row.
            base.OnRowChanging(e);

            if (e == null)
            {
                return;
            }
              
            // Every changing row must be an ITourPoint, or this cast throws during the edit.
            TourPointChangeEventArgs args = new TourPointChangeEventArgs(e.Action, (ITourPoint)e.Row);
            this.OnTourPointChanging(args);

        }

        protected virtual void OnTourPointChanging(TourPointChangeEventArgs args)
        {
            const string methodName = className + "::OnTourPointChanging";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);
                                               
            // An exception from a handler propagates back through OnRowChanging into the edit,
            // which is how the controller's validation refuses a change.
            if (TourPointChanging != null)
            {
                TourPointChanging(this, args);
            }
        }
        
        /// <summary>Raises the OnRowChanged event</summary>
        protected override void OnRowChanged(DataRowChangeEventArgs e)
        {
            const string methodName = className + "::OnRowChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);

            // Runs after the change is in place; DataTable's own RowChanged is raised before
            // TourPointChanged.
            base.OnRowChanged(e);

            if (e == null)
            {
                return;
            }

            TourPointChangeEventArgs args = new TourPointChangeEventArgs(e.Action, (ITourPoint)e.Row);
            this.OnTourPointChanged(args);
        }

        protected virtual void OnTourPointChanged(TourPointChangeEventArgs args)
        {
            const string methodName = className + "::OnTourPointChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);

            if (TourPointChanged != null)
            {
                TourPointChanged(this, args);
            }
        }

        /// <summary>return the inner xml text of the node the XmlReader is currently at</summary>
        /// <param name="reader">xmlreader</param>
        protected string GetXmlText(XmlReader reader)
        {
            const string methodName = className + "::GetXmlText";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);
                                  
            // Moves the reader forward one node; for an empty element the reader is not moved and
            // the result is an empty string.
            if (reader.IsEmptyElement)
            {
                return string.Empty;
            }

            reader.Read();
            // Only a plain text node counts. For <Dwell>5</Dwell> the result is "5", with the
            // reader left on the text; CDATA, whitespace or a child element give an empty string.
            if (reader.NodeType != XmlNodeType.Text)
            {
                return string.Empty;
            }

            return reader.Value;
        }

        /// <summary>write a string to a serialized xml stream</summary>
        /// <param name="writer">serialized xml stream</param>
        /// <param name="localName">name of the node in the serialized xml stream</param>
        /// <param name="text">text contents of node in the serialized xml stream</param>
        protected void WriteString(XmlWriter writer, string localName, string text)
        {
            const string methodName = className + "::WriteString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);
            
            // Writes a single element holding the text, and the writer escapes any markup
            // characters in it.
            writer.WriteStartElement(localName);
            writer.WriteString(text);
            writer.WriteEndElement();
        }

        /// <summary>serialize node to a hash table</summary>
        /// <param name="hashtable">output hash table</param>
        protected virtual void ToHashtable(Hashtable hashtable)
        {
            const string methodName = className + "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);
                        
            ArrayList arrayList = new ArrayList();

            // Rows are added in table order, so the JSON list keeps the tour order.
            foreach (ITourPoint row in this.Rows)
            {
                arrayList.Add(row.ToHashtable());
            }

            // Hashtable.Add throws if this key is already present in the hashtable passed in.
            hashtable.Add(TourPointBase.className, arrayList);
        }

        /// <summary>parse node from a hash table</summary>
        /// <param name="entry">dictionary entry</param>
        protected virtual void FromHashtable(DictionaryEntry entry)
        {
            const string methodName = className + "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, ApplicationData.EventIdPanTilt, methodName);
                        
            // Keys must be strings, or this cast throws InvalidCastException.
            switch ((string)entry.Key)
            {
                case TourPointBase.className:
                    // A value that is not a list is logged and skipped.
                    if (entry.Value is ArrayList == false)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Error, ApplicationData.EventIdPanTiltError, methodName);
                        break;
                    }

                    foreach (object arrayItem in (ArrayList)entry.Value)
                    {
                        // Items that are not objects are skipped one by one, while a null new row
                        // below stops the rest of the list.
                        if ((arrayItem is Hashtable) == false)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Error, ApplicationData.EventIdPanTiltError, methodName);
                            continue;
                        }

                        ITourPoint row = this.GetNewTourPoint() as ITourPoint;

                        if (row == null)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, ApplicationData.EventIdPanTiltWarning, methodName);
                            break;
                        }

                        row.FromHashtable((Hashtable)arrayItem);
                        // Each row is filled before it is added, so the Add events carry its final
                        // values.
                        AddTourPoint(row);
                    }

                    break;

                default:
                    // Any other key is logged as an error and ignored.
                    Debugging.TRACE_EVENT(TraceEventType.Error, ApplicationData.EventIdPanTiltError, methodName);
                    break;
            }
        }
        #endregion
        #endregion

        #region ITourTable Members


        void ITourTable.Clear()
        {
            // Inside an explicit interface member, this.Clear() binds to DataTable.Clear rather
            // than back to this method, and it removes all rows.
            this.Clear();
        }

        #endregion
    }
}
