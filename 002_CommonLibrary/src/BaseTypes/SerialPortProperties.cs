/*
 * Holds the six settings of a serial port connection (port name, baud rate, data bits, handshake,
 * stop bits and parity) and converts them to and from XML elements, hashtable entries and a
 * one-line string. The constructor fills every property from optional arguments. ParseXml and
 * FromHashtable overwrite only the settings whose element name or key they recognise and leave the
 * rest as they were. One set of name constants ties the XmlElement attributes, the XML methods and
 * the hashtable keys together. Equals, GetHashCode and the private equals helper all work on the
 * same six fields.
 */
using System;
using System.Collections;
using System.IO.Ports;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Xml;
using System.Xml.Serialization;
using CommonLibrary.Protocol;
using CommonLibrary.Protocol.JSON;


namespace CommonLibrary.BaseTypes
{
    /// <summary>
    /// No setting is range-checked. A baud rate of 0 or an odd data-bit count is stored, compared
    /// and serialized unchanged.
    /// </summary>
    public class SerialPortProperties : JsonSerializableBase
    {
        #region Naming Const
        /// <summary>
        /// Prefix of every trace message and of the ToString output.
        /// </summary>
        private const string className = "SerialPortProperties";

        // for XML file mapping
        protected const string XML_BaudRate = "BaudRate";
        /// <summary>
        /// These names serve as XML element names, XmlElement attribute names and hashtable keys,
        /// so renaming one changes every format at once. Data written under the old name is then no
        /// longer matched by ParseXml or FromHashtable.
        /// </summary>
        protected const string XML_DataBits = "DataBits";
        protected const string XML_FlowControl = "FlowControl";
        protected const string XML_Parity = "Parity";
        protected const string XML_PortName = "PortName";
        protected const string XML_StopBits = "StopBits";
        #endregion // Naming Const

        #region Properties


        #region Port
        /// <summary>
        /// SetUp the Serial Port name
        /// </summary> 
        [XmlElement(XML_PortName, IsNullable = false)]
        public string PortName { get; set; }

        /// <summary>
        /// SetUp the Serial Port Buad rate
        /// </summary>  
        [XmlElement(XML_BaudRate, IsNullable = false)]
        public int BaudRate { get; set; }

        /// <summary>
        /// SetUp the Serial Port DataBits
        /// </summary>  
        [XmlElement(XML_DataBits, IsNullable = false)]
        public int DataBits { get; set; }
        /// <summary>
        /// SetUp the Serial Port Flow Control
        /// </summary>  
        [XmlElement(XML_FlowControl, IsNullable = false)]      
        public Handshake FlowControl { get; set; }

        /// <summary>
        /// SetUp the Serial Port Stop bit
        /// </summary> 
        [XmlElement(XML_StopBits, IsNullable = false)]         
        public StopBits StopBits { get; set; }
        #endregion port

        /// <summary>
        /// SetUp the Serial Port parity
        /// </summary>
        [XmlElement(XML_Parity, IsNullable = false)]           
        public Parity Parity { get; set; }
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new SerialPortProsperties Object
        /// </summary>
        /// <param name="portName">the name of the port</param>
        /// <param name="baudRate">the port baud rate</param>
        /// <param name="dataBits">Number of data bits</param>
        /// <param name="flowControl">port flowControl method</param>
        /// <param name="stopBits">StopBits</param>
        /// <param name="parity">parity method</param>
        public SerialPortProperties(string portName = "",
                                    int baudRate = 0,
                                    int dataBits = 8,
                                    Handshake flowControl = Handshake.None,
                                    StopBits stopBits = StopBits.One,
                                    Parity parity = Parity.None)
        {
            var methodName = "::SerialPortProperties()";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            ReadXmlEndElementName = className;
            // With no arguments the instance holds an empty port name, baud rate 0, 8 data bits,
            // no handshake, one stop bit and no parity. Optional parameter defaults are compiled
            // into each call site, so a changed default reaches callers only after they are
            // rebuilt.
            PortName = portName;
            BaudRate = baudRate;
            DataBits = dataBits;
            FlowControl = flowControl;
            StopBits = stopBits;
            Parity = parity;
        }

        /// <summary>
        /// Converts an instance of the object to its string representation.
        /// </summary>
        /// <returns>string</returns>
        public override string ToString()
        {
            var methodName = "::ToString";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            // PortName "COM1" at 9600 baud with the other defaults gives
            // "SerialPortProperties:COM1,9600,8,None,One,None". Enums appear by name, and a null
            // PortName becomes an empty field.
            return className + ":" +
                    PortName + "," +
                    BaudRate.ToString() + "," +
                    DataBits.ToString() + "," +
                    FlowControl.ToString() + "," +
                    StopBits.ToString() + "," +
                    Parity.ToString();
        }


        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="obj">An object to compare with this object.</param>
        public override bool Equals(object obj)
        {
            var methodName = "::Equals";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            if(obj == null)
            {
                return false;
            }
            
            // A subclass instance passes this cast and is compared on the six fields alone.
            SerialPortProperties other = obj as SerialPortProperties;
            if(other == null)
            {
                return false;
            }

            return equals(this, other);
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="value">An object to compare with this object.</param>
        public virtual bool Equals(SerialPortProperties value)
        {
            var methodName = "::Equals";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            if(value == null)
            {
                return false;
            }

            return equals(this, value);
        }

        /// <summary>
        /// Converts an instance of this class to its XML equivalent form.
        /// </summary>
        /// <param name="writer">XmlWriter</param>
        public override void WriteXml(XmlWriter writer)
        {
            var methodName = "::WriteXml";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            // Writes six elements in a fixed order with enums as names, for example
            // Handshake.RequestToSend as "RequestToSend". ParseXml accepts them in any order
            // because it switches on the element name.
            WriteString(writer, XML_PortName, PortName);
            WriteString(writer, XML_BaudRate, BaudRate.ToString());
            WriteString(writer, XML_DataBits, DataBits.ToString());
            WriteString(writer, XML_FlowControl, FlowControl.ToString());
            WriteString(writer, XML_StopBits, StopBits.ToString());
            WriteString(writer, XML_Parity, Parity.ToString());
        }

        #region ISerializable Members

        /// <summary>
        /// Populates a SerializationInfo object with the data needed to 
        /// serialize the target object.
        /// </summary>
        /// <param name="info">The SerializationInfo to populate with data. </param>
        /// <param name="context">The destination (see StreamingContext) for this serialization.</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            var methodName = "::GetObjectData";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            // Always throws, so this type provides no data for binary serialization.
            throw new System.NotImplementedException(className + methodName);
        }
        #endregion

        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        public override int GetHashCode()
        {
            var methodName = "::GetHashCode";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            // The hash is built from the same fields that equals compares, so equal settings in
            // two instances give the same hash code.
            unchecked
            {
                int hash = (PortName == null) ? 0 : PortName.GetHashCode();
                // Arithmetic wraps inside the unchecked block. With a null PortName, 9600 baud, 8
                // data bits, Handshake.None (0), StopBits.One (1) and Parity.None (0), the steps
                // give 9600, 297608, 9225848 and 286001289, and 286001289 * 31 = 8866039959 wraps
                // to 276105367.
                hash = hash * 31 + BaudRate;
                hash = hash * 31 + DataBits;
                hash = hash * 31 + (int)FlowControl;
                hash = hash * 31 + (int)StopBits;
                hash = hash * 31 + (int)Parity;
                return hash;
            }
        }

        #endregion Public Methods

        #region Protected Methods
        protected override void ParseXml(XmlReader reader)
        {
            var methodName = "::ParseXml";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            string text = string.Empty;
            // Runs once for each element start. An unknown name still has its text read so that it
            // can be logged.
            switch(reader.Name)
            {
                case XML_PortName:
                    {
                        PortName = GetXmlText(reader);
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                            16,
                            className + methodName + ": " + reader.Name + ": " + PortName);
                        break;
                    }

                case XML_BaudRate:
                    {
                        text = GetXmlText(reader);
                        // Int32.Parse throws FormatException on empty or non-numeric text and
                        // OverflowException for values outside the int range.
                        BaudRate = Int32.Parse(text);
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                            16,
                            className + methodName + ": " + reader.Name + ": " + text);
                        break;
                    }

                case XML_DataBits:
                    {
                        text = GetXmlText(reader);
                        DataBits = Int32.Parse(text);
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                            16,
                            className + methodName + ": " + reader.Name + ": " + text);
                        break;
                    }

                case XML_FlowControl:
                    {
                        text = GetXmlText(reader);
                        // Enum.Parse here is case-sensitive. It takes member names such as
                        // "XOnXOff" and also numeric text, so "7" is accepted even though no
                        // Handshake member has that value. An unknown name throws
                        // ArgumentException.
                        FlowControl = (Handshake)Enum.Parse(typeof(Handshake), text);
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                            16, className + methodName + ": " + reader.Name + ": " + text);

                        break;
                    }
                case XML_StopBits:
                    {
                        text = GetXmlText(reader);
                        // Accepts "One", "Two", "OnePointFive" or "None", as well as numeric text,
                        // under the same rules as FlowControl.
                        StopBits = (StopBits)Enum.Parse(typeof(StopBits), text);
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                            16,
                            className + methodName + ": " + reader.Name + ": " + text);
                        break;
                    }
                case XML_Parity:
                    {
                        text = GetXmlText(reader);
                        // Accepts names such as "Even" or "Mark", as well as numeric text, under
                        // the same rules as FlowControl.
                        Parity = (Parity)Enum.Parse(typeof(Parity), text);
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                            16,
                            className + methodName + ": " + reader.Name + ": " + text);
                        break;
                    }
                default:
                    {
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information,
                            16,
                            className + methodName + ": " + reader.Name + ": " + GetXmlText(reader));
                        break;
                    }
            }
        }

        protected override void ToHashtable(Hashtable hashtable)
        {
            var methodName = "::ToHashtable";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            // Numbers and enums are added as their own boxed types (int, Handshake, StopBits,
            // Parity). Hashtable.Add throws ArgumentException if the table passed in already holds
            // one of these keys.
            hashtable.Add(XML_PortName, PortName);
            hashtable.Add(XML_BaudRate, BaudRate);
            hashtable.Add(XML_DataBits, DataBits);
            hashtable.Add(XML_FlowControl, FlowControl);
            hashtable.Add(XML_StopBits, StopBits);
            hashtable.Add(XML_Parity, Parity);
        }

        /// <summary>
        /// Initializes an instance of the object using a specified Hashtable.
        /// </summary>
        /// <param name="entry">key-value pair to use to initialize this instance.</param>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            var methodName = "::FromHashtable";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            // A key that is not a string throws InvalidCastException at this cast.
            string key = (string)entry.Key;
            switch(key)
            {
                case XML_PortName:
                    {
                        // A null value is stored as a null PortName. A non-string value throws
                        // InvalidCastException.
                        PortName = (string)entry.Value; 
                        break;
                    }

                case XML_BaudRate:
                    {
                        // Every numeric and enum entry must arrive as a boxed double, because
                        // unboxing a boxed int or enum here throws InvalidCastException. Fractions
                        // are truncated, so 9600.9 becomes 9600.
                        BaudRate = (int)(double)entry.Value;
                        break;
                    }

                case XML_DataBits:
                    {
                        DataBits = (int)(double)entry.Value;
                        break;
                    }

                case XML_FlowControl:
                    {
                        // The double is converted to int and then to the enum by value: 0.0 gives
                        // Handshake.None, 1.0 gives StopBits.One and 2.0 gives Parity.Even. A
                        // value that matches no member is stored without error.
                        FlowControl = (Handshake)(int)(double)entry.Value;
                        break;
                    }                
                case XML_StopBits:
                    {
                        StopBits = (StopBits)(int)(double)entry.Value;
                        break;
                    }                
                case XML_Parity:
                    {
                        Parity = (Parity)(int)(double)entry.Value;
                        break;
                    }
                default:
                    {
                        // Unknown keys are logged without the key name and otherwise ignored, so
                        // the rest of the table is still applied.
                        Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error,
                            Debugging.ERROR,
                            className + methodName);
                        break;
                    }
            }
        }
        #endregion Protected Methods

        #region Private Methods
        /// <summary>
        /// Checks the fields in declaration order and returns at the first difference. PortName
        /// uses case-sensitive string equality, so "COM1" and "com1" are unequal.
        /// </summary>
        bool equals(SerialPortProperties a, SerialPortProperties b)
        {
            var methodName = "::equals";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose,
                16, className + methodName);

            if(a == null && b == null)
            {
                return true;
            }

            if(a == null || b == null)
            {
                return false;
            }

            if(a.PortName != b.PortName)
            {
                return false;
            }
            if(a.BaudRate != b.BaudRate)
            {
                return false;
            }
            if(a.DataBits != b.DataBits)
            {
                return false;
            }
            if(a.FlowControl != b.FlowControl)
            {
                return false;
            }
            if(a.StopBits != b.StopBits)
            {
                return false;
            }
            if(a.Parity != b.Parity)
            {
                return false;
            }
            return true;
        }
        #endregion Private Methods
    }
}
