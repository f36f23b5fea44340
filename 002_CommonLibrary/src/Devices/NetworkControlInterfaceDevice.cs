namespace CommonLibrary.Devices
{
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    using CommonLibrary.BaseTypes;
    using CommonLibrary.IO;
    using CommonLibrary.Protocol;

    /// <summary>
    /// Abstract Class NetworkControlInterfaceDevice provides implements implementations
    /// of INetworkControlInterfaceDevice using underlying Socket class and OS API calls.
    /// </summary>
    /// <remarks>
    /// <para>The Abstract Class NetworkControlInterfaceDevice provides a framework for 
    /// the development of classes derived from INetworkControlInterfaceDevice for the development and use of 
    /// control interface devices.</para>
    /// </remarks>
    [XmlRoot("NetworkControlInterfaceDevice")]
    public abstract class NetworkControlInterfaceDevice : ControlInterfaceDevice, INetworkControlInterfaceDevice
    {
        #region Constants

        /// <summary>
        /// Class Name Constant.
        /// </summary>
        private const string className = "NetworkControlInterfaceDevice";

        /// <summary>
        /// Default Device Description Constant
        /// </summary>
        private const string DEFAULT_DEVICE_DESCRIPTION = "generic network control device";

        /// <summary>
        /// Default Network Protocol Constant.
        /// </summary>
        public const NetworkProtocolType DEFAULT_NETWORK_PROTOCOL = NetworkProtocolType.TCP;

        /// <summary>
        /// Default Socket Time Out Constant.
        /// </summary>
        /// <remarks>
        /// SO_TIMEOUT = 3000 mSec
        /// </remarks>
        public const int DEFAULT_SOCKET_TIMEOUT = 3000;

        /// <summary>
        /// Default Socket Send Buffer Size Constant.
        /// </summary>
        /// <remarks>
        /// SEND_BUFFER_SIZE = 1024 bytes/octets
        /// </remarks>
        public const int DEFAULT_SOCKET_SEND_BUFFER_SIZE = 1024;

        /// <summary>
        /// XML element name constant for MacAddress.
        /// </summary>
        protected const string XML_MacAddress = "MacAddress";

        /// <summary>
        /// XML element name constant for Web Page Port.
        /// </summary>
        protected const string XML_WebPagePort = "WebPagePort";

        #endregion Constants

        #region Instance data

        /// <summary>
        /// Holds the macAddress of the NetworkControlInterfaceDevice.
        /// </summary>
        protected string macAddress;

        /// <summary>
        /// Holds the webPagePort of the NetworkDevice.
        /// </summary>
        private int webPagePort;

        #endregion Instance data

        #region Properties
        
        /// <summary>
        /// Gets the underlying socket.
        /// </summary>
        [XmlIgnore()]
        protected IInterfaceSocketControl ControlSocket
        {
            get
            {
                // ControlSocket is null whenever InterfacePort is unset or is not an
                // IInterfaceSocketControl. Every socket-backed property below checks for that and
                // falls back instead of throwing.
                return InterfacePort as IInterfaceSocketControl;
            }
        }

        /// <summary>
        /// Gets or sets the macAddress of the NetworkControlInterfaceDevice.
        /// </summary>
        [XmlElement(XML_MacAddress, IsNullable = false)]
        public string MacAddress
        {
            get
            {
                return this.macAddress;
            }

            set
            {
                // Only an actual change raises PropertyChanged. Strings are compared by value, so
                // setting the same text again raises nothing.
                if (this.macAddress != value)
                {
                    this.macAddress = value;
                    this.OnPropertyChanged(XML_MacAddress);
                }
            }
        }

        /// <summary>
        /// Gets or sets the instance webPagePort property.
        /// </summary>
        [XmlElement(XML_WebPagePort, IsNullable = false)]
        public virtual int WebPagePort
        {
            get
            {
                return this.webPagePort;
            }

            set
            {
                // Only an actual change raises PropertyChanged, so re-assigning the same port does
                // not notify listeners.
                if (!(this.webPagePort == value))
                {
                    this.webPagePort = value;
                    this.OnPropertyChanged(XML_WebPagePort);
                }
            }
        }

        /// <summary>
        /// Gets or sets the underlying Socket RemoteEndPoint property.
        /// </summary>
        /// <remarks>
        /// Note: RemoteEndPoint from EndPoint is declared protected,
        /// To Get the value of property use EndPoint.ToString().
        /// </remarks>
        [XmlIgnore()]
        public virtual NetworkDeviceEndPoint RemoteEndPoint
        {
            get
            {
                // With no socket this returns null, so callers must check for null before using
                // the endpoint.
                return this.ControlSocket == null ? null : this.ControlSocket.RemoteEndPoint;
            }

            set
            {
                // Without a socket the assignment is silently dropped, and reading the property
                // back still gives null.
                if (this.ControlSocket == null)
                {
                    return;
                }

                this.ControlSocket.RemoteEndPoint = value;
            }
        }

        /// <summary>
        /// Gets the underlying Socket RemoteIpAddress property.
        /// </summary>
        [XmlIgnore()]
        public virtual string RemoteIpAddress
        {
            get
            {
                // With no socket this returns an empty string rather than null. ToString and
                // Equals then see "" for the address.
                return this.ControlSocket == null ? string.Empty : this.ControlSocket.RemoteIpAddress;
            }
            
            set
            {
                // Without a socket the new address is discarded without any error.
                if (this.ControlSocket == null)
                {
                    return;
                }

                this.ControlSocket.RemoteIpAddress = value;
            }
        }
        
        /// <summary>
        /// Gets the underlying Socket RemotePort property.
        /// </summary>
        [XmlIgnore()]    
        public int RemotePort
        {
            get
            {
                // With no socket this returns 0, which is not a usable port, so callers cannot
                // tell it apart from a real port of 0.
                return this.ControlSocket == null ? 0 : this.ControlSocket.RemotePort;
            }

            set
            {
                if (this.ControlSocket == null)
                {
                    return;
                }

                this.ControlSocket.RemotePort = value;
            }
        }
        
        /// <summary>
        /// Gets the underlying Socket Loopback condition.
        /// </summary>
        [XmlIgnore()]
        protected bool Loopback
        {
            get
            {
                // With no socket this reports false.
                return this.ControlSocket == null ? false : this.ControlSocket.Loopback;
            }
        }

        /// <summary>
        /// Gets the underlying Socket NetworkProtocol property.
        /// </summary>
        [XmlIgnore()]
        public virtual NetworkProtocolType NetworkProtocol
        {
            get
            {
                // With no socket this reports NetworkProtocolType.unknown, not the TCP default.
                return this.ControlSocket == null ? NetworkProtocolType.unknown : this.ControlSocket.NetworkProtocol;
            }
            
            set
            {
                if (this.ControlSocket == null)
                {
                    return;
                }

                this.ControlSocket.NetworkProtocol = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the socket time out in mSec.
        /// </summary>
        [XmlIgnore()]  
        public int SocketTimeOut
        {
            get
            {
                // With no socket this returns -1. That is distinct from any real timeout,
                // including the default of 3000 mSec.
                return this.ControlSocket == null ? - 1 : this.ControlSocket.SocketTimeOut;
            }
            
            set
            {
                if (this.ControlSocket == null)
                {
                    return;
                }

                this.ControlSocket.SocketTimeOut = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the size of the Send Buffer in bytes.
        /// </summary>
        [XmlIgnore()]
        public int SendBufferSize
        {
            get
            {
                // With no socket this returns -1. That is distinct from any real buffer size,
                // including the default of 1024 bytes.
                return this.ControlSocket == null ? - 1 : this.ControlSocket.SendBufferSize;
            }
            
            set
            {
                if (this.ControlSocket == null)
                {
                    return;
                }

                this.ControlSocket.SendBufferSize = value;
            }
        }
        
        /// <summary>
        /// Gets the underlying Socket LocalEndPoint property.
        /// </summary>
        [XmlIgnore()]
        public System.Net.EndPoint LocalEndPoint
        {
            get
            {
                // With no socket this returns null.
                return this.ControlSocket == null ? null : this.ControlSocket.LocalEndPoint;
            }
        }
        #endregion Properties

        /// <summary>
        /// Initializes a new instance of the NetworkControlInterfaceDevice using
        /// default values.
        /// </summary>
        public NetworkControlInterfaceDevice()
        {
            const string methodName = "::NetworkControlInterfaceDevice()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventIdValue_Verbose, className + methodName);
        }

        /// <summary>
        /// Initializes a new instance of NetworkControlInterfaceDevice using 
        /// an existing NetworkControlInterfaceDevice. 
        /// </summary>
        /// <param name="device">
        /// Instance object of type NetworkControlInterfaceDevice.
        /// </param>
        public NetworkControlInterfaceDevice(INetworkControlInterfaceDevice device)
            : base(device)
        {
            const string methodName = "::NetworkControlInterfaceDevice(IControlInterfaceDevice)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventIdValue_Verbose, className + methodName);

            // The base constructor runs first, then these values are copied from the source
            // device. Every socket-backed assignment here goes through a setter that does nothing
            // if this instance has no socket. RemoteEndPoint is assigned after RemoteIpAddress and
            // RemotePort, so whatever the socket does with an endpoint is applied last.
            this.MacAddress = device.MacAddress;
            this.WebPagePort = device.WebPagePort;
            this.RemoteIpAddress = device.RemoteIpAddress;
            this.RemotePort = device.RemotePort;
            this.RemoteEndPoint = device.RemoteEndPoint;
            this.NetworkProtocol = device.NetworkProtocol;
            this.SocketTimeOut = device.SocketTimeOut;
            this.SendBufferSize = device.SendBufferSize;
        }

        /// <summary>
        /// Connects the underlying Socket to the specified ipAddress and Port.
        /// </summary>
        /// <param name="ipAddress">
        /// IP Address of the connect to. 
        /// </param>
        /// <param name="port">
        /// Port to connect to. 
        /// </param>
        public virtual void Connect(string ipAddress, int port)
        {
            const string methodName = "::Connect(String, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventIdValue_Verbose, className + methodName);

            // Connecting requires a socket to be present. Without one, this throws before the
            // state is touched.
            if (this.ControlSocket == null)
            {
                throw new NullReferenceException(className + methodName + ": ControlSocket == null");
            }

            // A second Connect while already connected throws, and ConnectionState is left as it
            // was.
            if (this.ControlSocket.Connected)
            {
                throw new InvalidOperationException(className + methodName + ": ControlSocket.Connected == true");
            }

            // The state becomes Connecting before the attempt, so listeners see the transition
            // even if the attempt fails.
            this.ConnectionState =  ConnectionStateType.Connecting;

            try
            {
                this.ControlSocket.Connect(ipAddress, port);

                // The state is only advanced if the socket reports Connected. If Connect returns
                // without error but the socket is not connected, the state stays Connecting.
                if (this.ControlSocket.Connected)
                {
                    this.ConnectionState = ConnectionStateType.Connected;
                }
            }
            catch(Exception exception)
            {
                // Any failure sets Cannot_Connect before the exception goes back to the caller, so
                // the state never stays at Connecting after an error.
                this.ConnectionState = ConnectionStateType.Cannot_Connect;
                throw exception;
            }
        }

        /// <summary>
        /// Connects the underlying Socket to the specified ipAddress and Port using Protocol.
        /// </summary>
        /// <param name="ipAddress">
        /// IP Address of the connect to. 
        /// </param>
        /// <param name="port">
        /// Port to connect to. 
        /// </param>
        public void Connect(string ipAddress, int port, NetworkProtocolType networkProtocolType)
        {
            const string methodName = "::Connect(String, int, NetworkProtocolType)";
            Debugging.TRACE_EVENT(TraceEventType.Information, TraceEventIdValue_Information, className + methodName);

            throw new NotImplementedException();
        }

        /// <summary>
        /// Loads the option settings from OS Strings table. 
        /// </summary>
        public override void LoadOptionSettings()
        {
            const string methodName = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Information, TraceEventIdValue_Information, className + methodName);

            try
            {
                // Errors from loading settings are logged and swallowed. InitializeProperties
                // calls this, so a bad settings table does not stop construction.
                base.LoadOptionSettings();
            }
            catch (Exception exception)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, TraceEventIdValue_Error, className + methodName + ": Error loading option settings: " + exception.ToString());
            }
        }
        
        /// <summary>
        /// Outputs the IPv4 value of the control device. 
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> holding the IPv4 control device value.
        /// </returns>
        public override string ToString()
        {
            const string methodName = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventIdValue_Verbose, className + methodName);

            return base.ToString() + "," + this.RemoteIpAddress + "," + this.RemotePort.ToString() + "," + this.MacAddress;
        }

        /// <summary>
        /// Equals test of value with this.
        /// </summary>
        /// <param name="value">
        /// Value for equality.
        /// </param>
        /// <returns>
        /// A <see cref="System.Boolean"/> of true if equal else false.
        /// </returns>
        public virtual bool Equals(IDiscoveryResponse value)
        {
            const string methodName = "::Equals(IDiscoveryResponse)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventIdValue_Verbose, className + methodName);

            throw new NotImplementedException(className + methodName);
        }

        /// <summary>
        /// Equals test of value with this.
        /// </summary>
        /// <param name="value">
        /// Value for equality.
        /// </param>
        /// <returns>
        /// A <see cref="System.Boolean"/> of true if equal else false.
        /// </returns>
        public virtual bool Equals(INetworkDevice value)
        {
            const string methodName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventIdValue_Verbose, className + methodName);

            // A null argument is never equal to this device.
            if (value == null)
            {
                return false;
            }

            INetworkDevice o = this;

            if (o == null)
            {
                return false;
            }

            // The comparison is delegated to the two-argument Equals, which only compares the
            // address, MAC, description and name.
            return this.Equals(o, value);
        }

        #region IXmlSerializable

        /// <summary>
        /// Converts this instance to its equivalent XML representation
        /// by serializing to the specifed <paramref name="writer"/>.
        /// </summary>
        /// <param name="writer">
        /// XmlWriter to write this instance to.
        /// </param>
        public override void WriteXml(System.Xml.XmlWriter writer)
        {
            const string methodName = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventIdValue_Verbose, className + methodName);

            // Base elements are written first, then MacAddress and WebPagePort. ParseXml handles
            // these two names and passes any other element to the base.
            base.WriteXml(writer);
            this.WriteString(writer, XML_MacAddress, this.MacAddress);
            // The port is written in plain decimal form, for example "80", which is what
            // Int32.Parse in ParseXml reads back.
            this.WriteString(writer, XML_WebPagePort, this.WebPagePort.ToString());
        }

        #endregion IXmlSerializable

        #region Deprecated
        #region ToStringArray

        /// <summary>
        /// Outputs the string array of the control device. 
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> holding the IPv4 control device value.
        /// </returns>
        [Obsolete("ToStringArray is deprecated, please use Stringify instead.",true)]
        public override string[] ToStringArray()
        {
            const string methodName = "::ToStringArray";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventIdValue_Verbose, className + methodName);

            // The seven slots are name, address, port, an empty LocalPort, MAC, description and
            // web port. This order must match the read order in
            // InitializeProperties(StringCollection, int).
            string[] propertiesList = new string[7];

            propertiesList[0] = base.DeviceName;
            propertiesList[1] = this.RemoteIpAddress;
            propertiesList[2] = this.RemotePort.ToString();
            propertiesList[3] = string.Empty; // Placekeeper for LocalPort.
            propertiesList[4] = this.MacAddress;
            propertiesList[5] = base.DeviceDescription;
            propertiesList[6] = this.WebPagePort.ToString();
            return propertiesList;
        }

        #endregion ToStringArray
        #region InitializeProperties

        /// <summary>
        /// Initializes the properties of the NetworkControlInterfaceDevice from the
        /// values listed in a StringCollection. After the configuration of the propery 
        /// string is complete, the index of the next element to process is returned.
        /// </summary>
        /// <param name="propertiesList">
        /// Here is where you pass in the list of properties 
        /// in a string collection. 
        /// </param>
        /// <param name="startIndex">
        /// Here is where you tell the property handler where to index from.
        /// </param>
        /// <returns>
        /// Returns the number of elements processed.
        /// </returns>
        [Obsolete("InitializeProperties is deprecated, please use ParseJson instead.",true)]
        public override int InitializeProperties(StringCollection propertiesList, int startIndex)
        {
            const string methodName = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventIdValue_Verbose, className + methodName);

            int index = startIndex;

            // XML_DeviceName	
            this.DeviceName = propertiesList[index++];
            // XML_RemoteIpAddress
            this.RemoteIpAddress = propertiesList[index++];
            // XML_RemotePort
            int parsedInteger;
            // If the port text does not parse, RemotePort keeps its previous value instead of
            // becoming 0.
            bool parsed = Int32.TryParse(propertiesList[index++], out parsedInteger);

            if (parsed)
            {
                this.RemotePort = parsedInteger;
            }

            // XML_LocalPort
            parsed = Int32.TryParse(propertiesList[index++], out parsedInteger);

            // XML_MacAddress
            this.MacAddress = propertiesList[index++];
            // XML_DeviceDescription
            this.DeviceDescription = propertiesList[index++];
            // XML_WebPagePort
            parsed = Int32.TryParse(propertiesList[index++], out parsedInteger);

            // If the text does not parse, WebPagePort keeps its previous value.
            if (parsed)
            {
                this.WebPagePort = parsedInteger;
            }

            // This returns how many entries were read, which is always 7. For example, a
            // startIndex of 3 leaves index at 10 and returns 7. The list must hold at least
            // startIndex + 7 entries, or indexing throws.
            return index - startIndex;
        }

        #endregion InitializeProperties
        #endregion Deprecated

        #region Instance Methods
        #region Protected Instance Methods

        /// <summary>
        /// Initialize Instance Data and Properties.
        /// </summary>
        protected override void InitializeProperties()
        {
            const string methodName = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventIdValue_Verbose, className + methodName);

            // After XMLserialization or any inadvertent alteration the values for device description or device name maybe reset to default values.
            // So, these values must be restored accordingly.

            base.InitializeProperties();

            // An empty or null description, for example after XML deserialization, is replaced by
            // the default text.
            if (string.IsNullOrEmpty(this.DeviceDescription))
            {
                this.DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            }

            // A missing or disposed port is replaced by a fresh socket control. This is what makes
            // ControlSocket non-null for the socket-backed properties.
            if (this.InterfacePort == null || this.InterfacePort.Disposed)
            {
                this.InterfacePort = new InterfaceSocketControl();
            }

            // The protocol is always reset to TCP here. Any protocol wanted by a caller must be
            // set after initialization.
            this.NetworkProtocol = NetworkProtocolType.TCP;
            // The field is written directly rather than through MacAddress, so no PropertyChanged
            // is raised during initialization.
            this.macAddress = string.Empty;
            // XML reading stops at the end element named after this class, which matches the
            // XmlRoot name.
            this.ReadXmlEndElementName = className;

            // Load Option Settings this must be done at initial instantiation of a INetworkControlInterfaceDevice derived object.
            this.LoadOptionSettings();
        }

        /// <summary>
        /// Equals test of value with this private method.
        /// </summary>
        /// <param name="a">
        /// First value for equality.
        /// </param>
        /// <param name="b">
        /// Second value for equality.
        /// </param>
        /// <returns>
        /// A <see cref="System.Boolean"/> of true if equal else false.
        /// </returns>
        protected bool Equals(INetworkDevice a, INetworkDevice b)
        {
            const string methodName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventIdValue_Verbose, className + methodName);

            // Two nulls count as equal, and exactly one null counts as unequal.
            if (a == null && b == null)
            {
                return true;
            }
            else if (a == null || b == null)
            {
                return false;
            }

            // Strings are compared by value and case-sensitively, so the same MAC in different
            // letter case counts as a different device. RemotePort and WebPagePort are not
            // compared, so devices that differ only by port are equal.
            if (a.RemoteIpAddress != b.RemoteIpAddress)
            {
                return false;
            }

            if (a.MacAddress != b.MacAddress)
            {
                return false;
            }

            if (a.DeviceDescription != b.DeviceDescription)
            {
                return false;
            }

            if (a.DeviceName != b.DeviceName)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Handle PropertyChanged event of InterfacePort.
        /// </summary>
        /// <param name="sender">
        /// Source object of the event.
        /// </param>
        /// <param name="e">
        /// PropertyChangedEventArgs for the event.
        /// </param>
        protected override void HandleInterfacePortPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            const string methodName = "::HandleInterfacePortPropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventIdValue_Verbose, className + methodName);

            // Events with no arguments or no property name are ignored, and the base handler is
            // not called for them.
            if (e == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(e.PropertyName))
            {
                return;
            }

            // Socket property changes are re-raised under the same name, so bindings on this
            // device update. Each matched case returns without calling the base handler.
            switch(e.PropertyName)
            {
                case "RemoteEndPoint":
                    this.OnPropertyChanged("RemoteEndPoint");
                    return;

                case "RemoteIpAddress": 
                    this.OnPropertyChanged("RemoteIpAddress");
                    return;

                case "RemotePort":
                    this.OnPropertyChanged("RemotePort");
                    return;

                case "NetworkProtocol":
                    this.OnPropertyChanged("NetworkProtocol");
                    return;

                case "SocketTimeOut":
                    this.OnPropertyChanged("SocketTimeOut");
                    return;

                case "SendBufferSize":
                    this.OnPropertyChanged("SendBufferSize");
                    return;                
            }

            // Any property name not listed above goes to the base handler.
            base.HandleInterfacePortPropertyChanged(sender, e);
        }

        /// <summary>
        /// Parse XmlReader
        /// </summary>
        /// <param name="reader">
        /// Source XmlReader for the event.
        /// </param>
        protected override void ParseXml(XmlReader reader)
        {
            const string methodName = "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventIdValue_Verbose, className + methodName);

            string value = string.Empty;

            switch (reader.Name)
            {
                case XML_MacAddress:
                    this.MacAddress = this.GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, TraceEventIdValue_Verbose, className + methodName + ": " + reader.Name + ": " + this.MacAddress);
                    break;

                case XML_WebPagePort:
                    value = this.GetXmlText(reader);
                    // Int32.Parse throws a FormatException on non-numeric text and an
                    // OverflowException outside the Int32 range, which stops parsing of the
                    // element.
                    this.WebPagePort =  Int32.Parse(value);
                    Debugging.TRACE_EVENT(TraceEventType.Information, TraceEventIdValue_Verbose, className + methodName + ": " + reader.Name + ": " + value);
                    break;

                default:
                    base.ParseXml(reader);
                    break;
            }
        }

        protected override void ToHashtable(Hashtable hashtable)
        {
            const string methodName = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventIdValue_Verbose, className + methodName);

            base.ToHashtable(hashtable);
            // Hashtable.Add throws an ArgumentException if the base has already added a key with
            // the same name, so these two key names must stay unique across the hierarchy.
            hashtable.Add(NetworkControlInterfaceDevice.XML_MacAddress, this.MacAddress);
            hashtable.Add(NetworkControlInterfaceDevice.XML_WebPagePort, this.WebPagePort);
        }


        protected override void FromHashtable(DictionaryEntry entry)
        {
            const string methodName = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventIdValue_Verbose, className + methodName);

            switch ((string)entry.Key)
            {
                case NetworkControlInterfaceDevice.XML_MacAddress:
                    // The stored value must be a string or null. Any other type makes the cast
                    // throw an InvalidCastException.
                    this.MacAddress = (string)entry.Value;
                    break;

                case NetworkControlInterfaceDevice.XML_WebPagePort:
                    // The value is expected as a boxed double, as a numeric parser produces.
                    // Unboxing a boxed int here would throw. The fraction is truncated toward
                    // zero, so 8080.0 gives 8080 and 80.9 gives 80.
                    this.WebPagePort = (int)((double)entry.Value);
                    break;
                
                default:
                    // Keys this class does not know are passed to the base, so the key names must
                    // not clash with the base's names.
                    base.FromHashtable(entry);
                    break;
            }
        }
        
        #endregion Protected Instance Methods
        #endregion Instance Methods
    }
}
