namespace CommonLibrary.Tour
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Data;
    using System.Diagnostics;
    using System.Reflection;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;
    using CommonLibrary.Protocol.JSON;

    /// <summary>
    /// Tour point with basic dwell, enable, and name properties.
    /// </summary>
    public abstract class TourPointBase : DataRow, ITourPoint
    {
        /// <summary>
        /// Instantiates a data row with the specified builder.
        /// </summary>
        /// <param name="builder">instance of <see cref="DataRowBuilder"/> class</param>
        protected TourPointBase(DataRowBuilder builder)
            : base(builder)
        {
            // The trace text uses className, so every trace from this type is labelled
            // TourPointBase, including traces raised from a derived row.
            string routine = "::TourPointBase";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRC_LVL.SUBROUTINE, className + routine);

            // The same name closes the XML element in ReadXml and wraps the JSON object in
            // Stringify and ParseJson, so changing it breaks reading data already written.
            ReadXmlEndElementName = className;

            // The column indexes must be set before Initialize, because the property setters it
            // calls address the row through these indexes.
            InitializeColumnIndexes();
            // This writes the defaults into the row, so the owning table must already have columns
            // at these indexes whose types accept an int, a bool and a string, or the constructor
            // throws.
            Initialize();
        }

        internal const string className = "TourPointBase";
        #region Constants

        /// <summary>
        /// Dwell date.
        /// </summary>
        public const int DEFAULT_DWELL = 0;
        /// <summary>
        /// Enabled data.
        /// </summary>
        public const bool DEFAULT_ENABLED = true;
        /// <summary>
        /// Name data.
        /// </summary>
        public const string DEFAULT_NAME = "";

        #endregion

        #region Properties

        /*
         * ReadXmlEndElementName
         */
        /// <summary>
        /// Name of last element read from the XML file.
        /// </summary>
        protected string ReadXmlEndElementName
        {
            get;
            set;
        }

        /*
         * DwellIndex
         */
        /// <summary>
        /// Index to the Dwell data element of the <see cref="DataRow"/>.
        /// </summary>
        protected int DwellIndex
        { get; set; }
        /*
         * EnabledIndex
         */
        /// <summary>
        /// Index to the Enabled data element of the <see cref="DataRow"/>.
        /// </summary>
        protected int EnabledIndex
        { get; set; }
        /*
         * NameIndex
         */
        /// <summary>
        /// Index to the Name data element of the <see cref="DataRow"/>.
        /// </summary>
        protected int NameIndex
        { get; set; }

        #endregion

        #region ITourPoint Properties

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [XmlElement(XML_Dwell, IsNullable = false)]
        public int Dwell
        {
            get
            {
                // The unboxing cast throws if the cell holds DBNull or a value of another type, so
                // the column must hold a non-null int.
                return (int)this[DwellIndex];
            }
            set
            {
                this[DwellIndex] = value;
            }
        }
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [XmlElement(XML_Enabled, IsNullable = false)]
        public bool Enabled
        {
            get
            {
                // The unboxing cast throws if the cell holds DBNull, so the column must hold a
                // non-null bool.
                return (bool)this[EnabledIndex];
            }
            set
            {
                this[EnabledIndex] = value;
            }
        }
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [XmlElement(XML_Name, IsNullable = false)]
        public string Name
        {
            get
            {
                // The cast throws if the cell holds DBNull, so Initialize must set a value before
                // Name is read.
                return (string)this[NameIndex];
            }
            set
            {
                this[NameIndex] = value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns a <see cref="String"/> that represents this instance.
        /// </summary>
        /// <returns><see cref="String"/> that represents this instance</returns>
        public override string ToString()
        {
            string routine = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRC_LVL.SUBROUTINE, className + routine);

            return "tour point: " + Name +
                ", enabled: " + Enabled.ToString() +
                ", dwell: " + Dwell.ToString();
        }
        /// <summary>
        /// Gets the type of the data property.
        /// </summary>
        /// <param name="name">property name to find the specified <see cref="PropertyInfo"/></param>
        /// <returns>type of the specified property, null if the property is not found</returns>
        public System.Type GetPropertyType(string name)
        {
            string routine = "::GetPropteryType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRC_LVL.SUBROUTINE, className + routine);

            // GetProperty throws AmbiguousMatchException when more than one property has this
            // name, for example an overloaded indexer such as "Item".
            PropertyInfo p = this.GetType().GetProperty(name);
            // An unknown name gives null, not an exception.
            if (p == null)
                return null;
            return p.PropertyType;
        }
        /// <summary>
        /// Gets the value of the specified property.
        /// </summary>
        /// <param name="name">name of the property to retrieve</param>
        /// <returns>value having the specified property, null if the property is not found</returns>
        public object GetPropertyValue(string name)
        {
            string routine = "::GetPropteryValue";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRC_LVL.SUBROUTINE, className + routine);

            PropertyInfo p = this.GetType().GetProperty(name);
            if (p == null)
                return null;
            return p.GetValue(this, null);
        }

        #region IXmlSerializable

        /// <summary>
        /// This method is reserved and should not be used. When implementing the IXmlSerializable interface, you should return null from this method,
        /// and instead, if specifying a custom schema is required, apply the <see cref="System.Xml.Serialization.XmlSchemaProviderAttribute"/> to the class.
        /// </summary>
        /// <returns>this method is reserved and should not be used, output schema of object published in view generated Web Services description (WSDL)</returns>
        /// <see cref="System.Xml.Serialization.XmlSchemaProviderAttribute"/>
        public XmlSchema GetSchema()
        {
            string routine = "::GetSchema";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRC_LVL.SUBROUTINE, className + routine);

            return null;
        }

        /// <summary>
        /// Populates this instance using reader.
        /// </summary>
        /// <param name="reader">instance of the <see cref="XmlReader"/> class</param>
        public void ReadXml(XmlReader reader)
        {
            string routine = "::ReadXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRC_LVL.SUBROUTINE, className + routine);

            // This overload stops at the end tag named by ReadXmlEndElementName, so the element
            // that wraps a point must carry that name.
            ReadXml(reader,
                ReadXmlEndElementName);
        }

        /// <summary>
        /// Populates this instance using reader.
        /// </summary>
        /// <param name="reader">instance of the <see cref="XmlReader"/> class</param>
        /// <param name="endElementName">terminates the reading of the specified reader</param>
        public virtual void ReadXml(XmlReader reader,
            string endElementName
            )
        {
            string routine = "::ReadXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRC_LVL.SUBROUTINE, className + routine);

            try
            {
                // MoveToContent skips the declaration, comments and whitespace, so the loop starts
                // from the point's own element.
                reader.MoveToContent();

                /*
                 * Loop through and extract only the element nodes.
                 */
                while (reader.Read())
                {
                    // Only element and end-element nodes matter here. Text is consumed by
                    // GetXmlText, and any other kind of node is skipped.
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        string text = string.Empty;
                        switch (reader.Name)
                        {
                            case XML_Dwell:
                                // An empty element gives an empty string, and int.Parse then
                                // throws FormatException, which the catch below logs and rethrows.
                                text = GetXmlText(reader);
                                Dwell = int.Parse(text);
                                Debugging.TRACE_EVENT(TraceEventType.Information,
                                    Debugging.TRC_LVL.SUBROUTINE,
                                    className + routine + ": " + reader.Name + ": " + text);
                                break;
                            case XML_Enabled:
                                // WriteXml writes "True" or "False", and bool.Parse accepts these
                                // without regard to case, so written data reads back. Any other
                                // text throws.
                                text = GetXmlText(reader);
                                Enabled = bool.Parse(text);
                                Debugging.TRACE_EVENT(TraceEventType.Information,
                                    Debugging.TRC_LVL.SUBROUTINE,
                                    className + routine + ": " + reader.Name + ": " + text);
                                break;
                            case XML_Name:
                                // An empty Name element sets Name to an empty string instead of
                                // leaving the old value.
                                Name = GetXmlText(reader);
                                Debugging.TRACE_EVENT(TraceEventType.Information,
                                    Debugging.TRC_LVL.SUBROUTINE,
                                    className + routine + ": " + reader.Name + ": " + Name);

                                break;
                            default:
                                // Unknown elements are only logged. GetXmlText moves the reader
                                // past their first text node, and a nested child element is then
                                // met by the loop as an element of its own.
                                Debugging.TRACE_EVENT(TraceEventType.Information,
                                    Debugging.TRC_LVL.SUBROUTINE,
                                    className + routine + ": " + reader.Name + ": " + GetXmlText(reader));
                                break;
                        }
                    }
                    else if (reader.NodeType == XmlNodeType.EndElement
                        && reader.Name == endElementName)
                        break;
                }
            }
            // Log and rethrow any exceptions.
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error,
                    Debugging.TRC_LVL.CRITICAL_ERROR,
                    ex.ToString());
                // Every failure reaches the caller after it is logged, and fields read before the
                // failure keep their new values.
                throw ex;
            }
        }
        /// <summary>
        /// Called when serializing this class.
        /// </summary>
        /// <param name="writer">instance of the <see cref="XmlWriter"/> class</param>
        public virtual void WriteXml(XmlWriter writer)
        {
            string routine = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRC_LVL.SUBROUTINE, className + routine);

            // Elements are written in the order Name, Enabled, Dwell. ReadXml matches by name, so
            // it does not depend on this order.
            WriteString(writer, XML_Name,
                Name);
            WriteString(writer, XML_Enabled, Enabled.ToString());
            WriteString(writer, XML_Dwell, Dwell.ToString());
        }

        #endregion

        #region IJsonSerializable

        /// <summary>
        /// Justifies this instance.
        /// </summary>
        /// <returns><see cref="String"/> of this instance implementing the JSON protocol</returns>
        public string Stringify()
        {
            string routine = "::Stringify";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRC_LVL.SUBROUTINE, className + routine);

            // The result has the shape {"TourPointBase":{"Name":"","Enabled":true,"Dwell":0}},
            // with ReadXmlEndElementName as the outer key.
            Hashtable hashtable = new Hashtable();
            hashtable.Add(ReadXmlEndElementName, ToHashtable());

            return Json.JsonEncode(hashtable);
        }
        /// <summary>
        /// Parses the specified JSON string.
        /// </summary>
        /// <param name="json">JSON string to parse</param>
        public void ParseJson(string json)
        {
            string routine = "::ParseJson";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRC_LVL.SUBROUTINE, className + routine);

            // The cast throws InvalidCastException when the decoded JSON is not an object, for
            // example an array.
            Hashtable jHashtable = (Hashtable)Json.JsonDecode(json);
            if (jHashtable == null
                || !jHashtable.ContainsKey(ReadXmlEndElementName))
            {
                // Null decode output or a missing outer key leaves the row unchanged and only logs
                // a warning.
                Debugging.TRACE_EVENT(TraceEventType.Warning,
                    Debugging.TRC_LVL.ERROR,
                    className + routine);
                return;
            }

            /*
             * Legal JSON of this class begins with the ReadXmlEndElementName.
             */
            FromHashtable((Hashtable)jHashtable[ReadXmlEndElementName]);
        }

        /// <summary>
        /// Hashtable of this instance.
        /// </summary>
        /// <returns><see cref="Hashtable"/> of this instance</returns>
        public Hashtable ToHashtable()
        {
            string routine = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRC_LVL.SUBROUTINE, className + routine);

            Hashtable hashtable = new Hashtable();
            ToHashtable(hashtable);

            return hashtable;
        }

        /// <summary>
        /// Populates this instance with the specified <see cref="Hashtable">nested lists</see>.
        /// </summary>
        /// <param name="hashtable"><see cref="Hashtable">nested lists</see> to load</param>
        public virtual void FromHashtable(Hashtable hashtable)
        {
            string routine = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRC_LVL.SUBROUTINE, className + routine);

            // A null table leaves the row unchanged and only logs.
            if (hashtable == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error,
                    Debugging.TRC_LVL.CRITICAL_ERROR,
                    className + routine);
                return;
            }

            try
            {
                // Loop through the configuration.
                foreach (DictionaryEntry entry in hashtable)
                {
                    // Each entry is applied as it is reached, so an exception leaves the entries
                    // already applied in place.
                    FromHashtable(entry);
                }
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error,
                    Debugging.TRC_LVL.CRITICAL_ERROR,
                    ex.ToString());
                throw ex;
            }
        }

        #endregion

        /// <summary>
        /// Initializes the column indexes of the <see cref="DataRow"/>.
        /// </summary>
        protected virtual void InitializeColumnIndexes()
        {
            string routine = "::InitializeColumnIndexes";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRC_LVL.SUBROUTINE, className + routine);

            // These indexes fix the column order the table must use: Enabled at 0, Name at 1 and
            // Dwell at 2. A derived row with another layout overrides this method.
            DwellIndex = 2;
            EnabledIndex = 0;
            NameIndex = 1;
        }
        /// <summary>
        /// Loads the current data as the default value.
        /// </summary>
        protected virtual void Initialize()
        {
            string routine = "::InitializeRow";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRC_LVL.SUBROUTINE, className + routine);

            // The setters write into the row, so a table with no column at these indexes throws
            // here.
            Dwell = DEFAULT_DWELL;
            Enabled = DEFAULT_ENABLED;
            Name = DEFAULT_NAME;
        }

        /// <summary>
        /// Returns the <see cref="XmlReader"/> <see cref="XmlReader.Value"/> pointed to by reader.
        /// </summary>
        /// <param name="reader">instance of the <see cref="XmlReader"/> class</param>
        /// <returns><see cref="XmlReader"/> value read from the specified reader</returns>
        protected string GetXmlText(XmlReader reader)
        {
            string routine = "::GetXmlText";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRC_LVL.SUBROUTINE, className + routine);

            // This moves the reader one node forward. For an empty element, such as <Name/>, the
            // reader is not moved and the result is an empty string.
            if (reader.IsEmptyElement)
                return string.Empty;
            reader.Read();
            if (reader.NodeType != XmlNodeType.Text)
                return string.Empty;
            else
                return reader.Value;
        }
        /// <summary>
        /// Writes the specified text with the corresponding local name of element to the specified <see cref="XmlWriter"/>.
        /// </summary>
        /// <param name="writer">instance of the <see cref="XmlWriter"/> class</param>
        /// <param name="localName">element local name to write</param>
        /// <param name="text">element text to write</param>
        protected void WriteString(XmlWriter writer, string localName, string text)
        {
            string routine = "::WriteString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRC_LVL.SUBROUTINE, className + routine);

            writer.WriteStartElement(localName);
            // WriteString escapes markup characters, so a Name containing "<" or "&" round-trips.
            writer.WriteString(text);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Populates the specified Hashtable with the properties of this instance.
        /// </summary>
        /// <param name="hashtable">Hashtable to initialize</param>
        protected virtual void ToHashtable(Hashtable hashtable)
        {
            string routine = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRC_LVL.SUBROUTINE, className + routine);

            // Hashtable.Add throws ArgumentException on a duplicate key, so an override that adds
            // these keys again will throw.
            hashtable.Add(XML_Name, Name);
            hashtable.Add(XML_Enabled, Enabled);
            hashtable.Add(XML_Dwell, Dwell);
        }
        /// <summary>
        /// Populates this instance with the specified Hashtable.
        /// </summary>
        /// <param name="entry">Hashtable entry</param>
        protected virtual void FromHashtable(DictionaryEntry entry)
        {
            string routine = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRC_LVL.SUBROUTINE, className + routine);

            // A key that is not a string makes this cast throw.
            switch ((string)entry.Key)
            {
                case XML_Enabled:
                    // The value must be a boxed bool, or the unboxing cast throws.
                    Enabled = (bool)entry.Value;
                    break;
                case XML_Name:
                    Name = (string)entry.Value;
                    break;
                case XML_Dwell:
                    // The value must be a boxed double. A boxed int or a string throws
                    // InvalidCastException. The conversion truncates toward zero, so 12.9 becomes
                    // 12 and -1.5 becomes -1.
                    Dwell = (int)(double)entry.Value;
                    break;
                default:
                    // Unknown keys are logged and ignored, so extra JSON fields do not stop the
                    // remaining fields from loading.
                    Debugging.TRACE_EVENT(TraceEventType.Error,
                        Debugging.TRC_LVL.CRITICAL_ERROR,
                        className + routine);
                    break;
            }
        }

        #endregion

        #region XML Tag Data

        /// <summary>
        /// These names are shared by the XML elements and the JSON keys, so renaming one changes
        /// both formats.
        /// </summary>
        public const string XML_Dwell = "Dwell";
        public const string XML_Enabled = "Enabled";
        public const string XML_Name = "Name";

        #endregion
    }
}
