#region Using Directives

using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Xml;
using System.Xml.Serialization;

using IOException = System.IO.IOException;
using Timer = System.Timers.Timer;

using CommonLibrary.BaseTypes;
using CommonLibrary.IO;
using CommonLibrary.Protocol;

#endregion Using Directives

namespace CommonLibrary.Devices
{
    /// <summary>
    /// This class defines a generic stream interface device that communicates over a network socket.
    /// </summary>
    [XmlRoot("StreamNetworkInterfaceDevice")]
    public class StreamNetworkInterfaceDevice : StreamInterfaceDevice, IStreamNetworkInterfaceDevice
    {
        #region Attributes

        private const string className = "StreamNetworkInterfaceDevice";

        /// <summary>
        /// Count of comma-separated fields a caller can expect from ToString at this level.
        /// </summary>
        public const int
            TO_STRING_ARRAY_LENGTH = 7;

        #region Default Values

        private const string
            DEFAULT_DEVICE_DESCRIPTION = "network stream device",
            DEFAULT_MAC_ADDRESS = "00:00:00:00";

        private const int
            DEFAULT_WEB_PAGE_PORT = 0;

        #endregion Default Values

        #region NetworkProtocol Values

        private const int
            DEFAULT_SOCKET_TIMEOUT = 3000,
            DEFAULT_SOCKET_SEND_BUFFER_SIZE = 1024;

        /// <summary>
        /// Applied in InitializeProperties; TCP matches the persistent connection this class
        /// models.
        /// </summary>
        public const NetworkProtocolType
            DEFAULT_NETWORK_PROTOCOL = NetworkProtocolType.TCP;

        private const int
            DEFAULT_MULTICAST_TTL = 64;

        #endregion NetworkProtocol Values

#pragma warning disable 169

        private const int
            ASYNCHRONOUS_SEND_BUFFER_SIZE = 1024;

#pragma warning restore 169

        #region XML Tag Names

        private const string
            XML_MacAddress = "MacAddress",
            XML_WebPagePort = "WebPagePort";

        #endregion XML Tag Names

        #endregion Attributes

        #region Properties

        /// <summary>
        /// This ICommunicationDevice property returns the current class instance's InterfacePort as a
        /// IInterfaceSocket reference.
        /// </summary>
        [XmlIgnore]
        protected IInterfaceSocket InterfaceSocket
        {
            // The cast yields null when InterfacePort is null or is not an IInterfaceSocket; every
            // socket-backed property below checks for that null.
            get
            {
                return (InterfacePort as IInterfaceSocket);
            }
        }

        /// <summary>
        /// This IInterfaceSocket property returns the current class instance's loopback membership state, or false
        /// when there is no interface socket.
        /// </summary>
        [XmlIgnore]
        protected bool Loopback
        {
            // Without a socket the device reports no loopback membership instead of throwing.
            get
            {
                if (InterfaceSocket == null) return false;
                return InterfaceSocket.Loopback;
            }
        }

        /// <summary>
        /// This IInterfaceSocket property returns the current class instance's network protocol. There is
        /// a set-only for backward compatibility.
        /// </summary>
        [XmlIgnore]
        public virtual NetworkProtocolType NetworkProtocol
        {
            // The getter reports unknown when there is no socket, and the setter ignores the value
            // in that case.
            get
            {
                if (InterfaceSocket == null) return NetworkProtocolType.unknown;
                return InterfaceSocket.NetworkProtocol;
            }
            set
            {
                if (InterfaceSocket == null) return;
                InterfaceSocket.NetworkProtocol = value;
            }
        }

        /// <summary>
        /// This IInterfaceSocket property returns the current class instance's socket timeout value. There is a
        /// set-only for backward compatibility.
        /// </summary>
        [XmlIgnore]
        public int SocketTimeOut
        {
            // -1 is returned when there is no socket, so callers can tell it apart from a real
            // timeout; the setter is a no-op without a socket.
            get
            {
                if (InterfaceSocket == null) return -1;
                return InterfaceSocket.SocketTimeOut;
            }
            set
            {
                if (InterfaceSocket == null) return;
                InterfaceSocket.SocketTimeOut = value;
            }
        }

        /// <summary>
        /// This IInterfaceSocket property returns the current class instance's socket send buffer size. There is a
        /// set-only for backward compatibility.
        /// </summary>
        [XmlIgnore]
        public int SendBufferSize
        {
            // -1 marks an absent socket; the setter is a no-op without one.
            get
            {
                if (InterfaceSocket == null) return -1;
                return InterfaceSocket.SendBufferSize;
            }
            set
            {
                if (InterfaceSocket == null) return;
                InterfaceSocket.SendBufferSize = value;
            }
        }

        /// <summary>
        /// This IInterfaceSocket property returns the current class instance's remote bound endpoint object. There is
        /// a set-only for backward compatibility.
        /// </summary>
        [XmlIgnore]
        public virtual NetworkDeviceEndPoint RemoteEndPoint
        {
            // Null is returned without a socket, and assignments are dropped in that case.
            get
            {
                if (InterfaceSocket == null) return null;
                return InterfaceSocket.RemoteEndPoint;
            }
            set
            {
                if (InterfaceSocket == null) return;
                InterfaceSocket.RemoteEndPoint = value;
            }
        }

        /// <summary>
        /// This IInterfaceSocket property returns the current class instance's remote ip address. There is
        /// a set-only to backward compatibility.
        /// </summary>
        [XmlIgnore]
        public virtual string RemoteIpAddress
        {
            // An empty string is returned without a socket, and assignments are dropped in that
            // case.
            get
            {
                if (InterfaceSocket == null) return string.Empty;
                return InterfaceSocket.RemoteIpAddress;
            }
            set
            {
                if (InterfaceSocket == null) return;
                InterfaceSocket.RemoteIpAddress = value;
            }
        }

        /// <summary>
        /// This IInterfaceSocket property returns the current class instance's remote port number. There is a
        /// set-only for backward compatibility.
        /// </summary>
        [XmlIgnore]
        public virtual int RemotePort
        {
            // -1 marks an absent socket; a valid port is never negative, so the value cannot be
            // mistaken for one.
            get
            {
                if (InterfaceSocket == null) return -1;
                return InterfaceSocket.RemotePort;
            }
            set
            {
                if (InterfaceSocket == null) return;
                InterfaceSocket.RemotePort = value;
            }
        }

        /// <summary>
        /// The IStreamNetworkInterfaceDevice macAddress property is the hardware (MAC) address of the device.
        /// </summary>
        [XmlElement(XML_MacAddress, IsNullable = false)]
        public virtual string MacAddress { get; set; }

        /// <summary>
        /// The IStreamNetworkInterfaceDevice webPagePort property is the port number value of the device's web page
        /// that can be used to remotely control it.
        /// </summary>
        [XmlElement(XML_WebPagePort, IsNullable = false)]
        public virtual int WebPagePort { get; set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// This constructor sets the initial properties of the CStreamNetworkInterfaceDevice class instance.
        /// </summary>
        public StreamNetworkInterfaceDevice() : base()
        {
            string NAME = "::" + className + "()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_PARAMETERS, className + NAME);
        }

        /// <summary>
        /// This constructor takes an IStreamNetworkInterfaceDevice as input and makes a deep copy. Deep copies only
        /// copy the StreamNetworkInterfaceDevice parts of a derived class from the IStreamNetworkInterfaceDevice
        /// inputs
        /// </summary>
        /// <param name="device">A IStreamNetworkInterfaceDevice with the parameters to be copied into this
        /// StreamNetworkInterfaceDevice instance.</param>
        public StreamNetworkInterfaceDevice(IStreamNetworkInterfaceDevice device) : base(device as IStreamInterfaceDevice)
        {
            string NAME = "::" + className + "(IStreamInterfaceDevice)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_PARAMETERS, className + NAME);

            // The base constructor runs first and copies the IStreamInterfaceDevice part; only the
            // network-level values are copied here.
            MacAddress = device.MacAddress;
            // These socket-backed setters forward to InterfaceSocket and are silently ignored when
            // it is null, so the copy is only complete when the base class created a socket.
            RemoteEndPoint = device.RemoteEndPoint;
            WebPagePort = device.WebPagePort;
            NetworkProtocol = device.NetworkProtocol;
            SendBufferSize = device.SendBufferSize;
            SocketTimeOut = device.SocketTimeOut;
        }

        /// <summary>
        /// This constructor takes a string of dot.notation IPv4 digits, a port and a protocol and initializes the
        /// RemoteIpAddress, RemotePort and NetworkProtocol properties of this class instance.
        /// </summary>
        /// <param name="ipAddress">The IP address for this device on the network. It is a string in dot separated
        /// IPv4 format.</param>
        /// <param name="port">A 32-bit signed integer reference of this device's port on the network.</param>
        /// <param name="networkProtocolType">This is one of NetworkProtocolType enumerated values that indicates
        /// whether the network is using TCP for stream devices (IP devices with persitent bi-directional connections)
        /// or UDP for message devices (IP devices with no persistent connections).</param>
        public StreamNetworkInterfaceDevice(string ipAddress, int port, NetworkProtocolType networkProtocolType)
        {
            string NAME = "::" + className + "(String, int, NetworkProtocolType)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_PARAMETERS, className + NAME);

            // Each setter is ignored if InterfaceSocket is null, so these values take effect only
            // when the implicit base constructor has created a socket.
            RemoteIpAddress = ipAddress;
            RemotePort = port;
            NetworkProtocol = networkProtocolType;
        }

        #endregion Constructors

        #region Methods

        #region Public Methods

        /// <summary>
        /// This CStreamInterfaceDevice class virtual method provides a network level equivalent to the serial
        /// CSerialInterfaceDevice class' Open() and OpenPort() methods. The network equivalent is a Connect() that
        /// allows a caller to specify the ipAddress and port.
        /// 
        /// In either case (serial or network interface device) the method performs all of the actions needed to
        /// establish a functional connection to the device. The caller can then assume that the object and the
        /// device it represents are in a ConnectionState of ConnectionStateType.Connected.
        /// </summary>
        /// <exception cref="System.NullReferenceException">This base class method throws this exception if the
        /// InterfaceSocket property is null.</exception>
        /// <exception cref="System.InvalidOperationException">This base class method throws this exception if the
        /// InterfaceSocket property's Connected property is true.</exception>
        public virtual void Connect(string ipAddress, int port)
        {
            string
                NAME = "::Connect(String, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_PARAMETERS, className + NAME);

            // Both checks throw before any state change; a device with no socket, or one that is
            // already connected, is never moved to Connecting.
            if (InterfaceSocket == null)
            {
                throw new NullReferenceException(className + NAME + ": InterfaceSocket == null");
            }

            if (InterfaceSocket.Connected)
            {
                throw new InvalidOperationException(className + NAME + ": InterfaceSocket.Connected == true");
            }

            // The state moves to Connecting only after both precondition checks pass, so a call
            // rejected for a null or already connected socket leaves ConnectionState unchanged.
            ConnectionState = ConnectionStateType.Connecting;

            try
            {
                // On return the socket may still report not connected without throwing; the state
                // then stays Connecting rather than becoming Connected or Cannot_Connect.
                InterfaceSocket.Connect(ipAddress, port);

                if (InterfaceSocket.Connected)
                {
                    ConnectionState = ConnectionStateType.Connected;
                }
            }
            catch (Exception exception)
            {
                // Any failure from the socket marks the device Cannot_Connect before the exception
                // reaches the caller, so callers can read the outcome from ConnectionState as well
                // as from the exception.
                ConnectionState = ConnectionStateType.Cannot_Connect;
                throw exception;
            }
        }

        /// <summary>
        /// This CStreamNetworkInterfaceDevice class method determines equality between this class instance
        /// and the candidate input object. The input must be a StreamNetworkInterfaceDevice and the comparison is
        /// delegated to the base class.
        /// </summary>
        /// <param name="obj">The object against which the base and derived attributes of this class
        /// instance will be compared.</param>
        /// <returns>The method reurns true when this class instance and the input object are deemed to be equal.
        /// Otherwise false is returned.</returns>
        public override bool Equals(object obj)
        {
            string
                NAME = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_PARAMETERS, className + NAME);

            // Only StreamNetworkInterfaceDevice instances, including derived classes, can compare
            // equal; the comparison itself covers only the base class attributes.
            if (obj == null)
            {
                return false;
            }

            StreamNetworkInterfaceDevice
                casted = obj as StreamNetworkInterfaceDevice;
            if (casted == null)
            {
                return false;
            }

            // Because equality is decided by the base class, GetHashCode also defers to the base
            // class so equal objects hash alike.
            return base.Equals(casted as IStreamInterfaceDevice);
        }

        /// <summary>
        /// This CStreamNetworkInterfaceDevice class provides equality testing between this class instance
        /// and an INetworkDevice object.
        /// </summary>
        /// <param name="value">The INetworkDevice derived object against which this
        /// instance will be tested for equality.</param>
        /// <returns>The method reurns true when this class instance and the input value are deemed to be equal.
        /// Otherwise false is returned.</returns>
        public virtual bool Equals(INetworkDevice value)
        {
            string
                NAME = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_PARAMETERS, className + NAME);

            if (value == null)
            {
                return false;
            }

            // Compares address, hardware address, description and name only; port and protocol are
            // not part of this test.
            return Equals(this as INetworkDevice, value);
        }

        /// <summary>
        /// This CStreamNetworkInterfaceDevice class provides equality testing between this class instance
        /// and another IStreamNetworkInterfaceDevice object.
        /// </summary>
        /// <param name="value">The IStreamNetworkInterfaceDevice derived object against which this
        /// instance will be tested for equality.</param>
        /// <returns>The method reurns true when this class instance and the input value are deemed to be equal.
        /// Otherwise false is returned.</returns>
        public virtual bool Equals(IStreamNetworkInterfaceDevice value)
        {
            string
                NAME = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_PARAMETERS, className + NAME);

            if (value == null)
            {
                return false;
            }

            return Equals(this as InterfaceDevice, value as ICommunicationsDevice);
        }

        /// <summary>
        /// This class method determines equality between this class instance and a discovery response.
        /// Equality is determined by comparing member values, not reference addresses or instance handles.
        /// </summary>
        /// <param name="value">The object against which equality will be tested.</param>
        /// <returns>The method returns true if the two objects are equal and false if they are not.</returns>
        public virtual bool Equals(IDiscoveryResponse value)
        {
            string
                NAME = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_PARAMETERS, className + NAME);

            if (value == null)
            {
                return false;
            }

            // Equal requires the same address, hardware address, description and name, and a
            // remote port matching either the control port or the stream port of the response.
            return Equals(this, value);
        }

        /// <summary>
        /// This CStreamNetworkInterfaceDevice class method returns the CStreamInterfaceDevice base class hash code.
        /// </summary>
        /// <returns>The method returns the base class hash code.</returns>
        public override int GetHashCode()
        {
            string
                NAME = "::GetHashCode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_PARAMETERS, className + NAME);

            // Kept in step with Equals(object), which also uses only base class attributes.
            return base.GetHashCode();
        }

        /// <summary>
        /// This <b>CStreamNetworkInterfaceDevice</b> class method returns several fields, delimited by comminas,
        /// that can be used to describe the objecet in a tabular datfile to a spreadsheet program. This
        /// value is appended to the base class values. The returned string contains comma-separated values
        /// for the following attributes, in the following order:
        /// <list type="number">
        /// <listheader>
        /// <term>Parameter</term>
        /// <description>Descripton</description>
        /// </listheader>
        /// <item><term>deviceName</term><description>Device name as a string, or "" if it is null.</description></item>
        /// <item><term>RemoteIpAddress</term><description>IP address of the device.</description></item>
        /// <item><term>RemotePort</term><description>Port of the device.</description></item>
        /// <item><term>ConnectionState</term><description>Text value of the ConnectionState.</description></item>
        /// <item><term>MacAddress</term><description>Hardware address of the device.</description></item>
        /// <item><term>DeviceDescription</term><description>Device description.</description></item>
        /// </list>
        /// </summary>
        /// <returns>The method returns a string containing the class attributes as described.</returns>
        public override string ToString()
        {
            string
                NAME = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_PARAMETERS, className + NAME);

            // Underscores in state names become spaces, for example Cannot_Connect is written as
            // "Cannot Connect".
            string
                connectionState = ConnectionState.ToString().Replace('_', ' '),
                deviceName = DeviceName;
            // A null name is written as two quote characters, so the field still shows as an
            // explicit empty value and the column count stays fixed.
            if (deviceName == null)
            {
                deviceName = "\"\"";
            }

            // Values are joined with commas and are not escaped, so a field that contains a comma
            // would shift the later columns.
            return base.ToString() + "," + deviceName + "," +
                RemoteIpAddress + "," + RemotePort.ToString() + "," +
                connectionState + "," + MacAddress + "," + DeviceDescription;
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// This CStreamNetworkInterfaceDevice class method saves the attribute values of this CStreamNetworkInterfaceDevice
        /// derived class instance to an XML file using the XmlWriter of the caller.
        /// </summary>
        /// <param name="writer">The System.Xml.XmlWriter instance of the caller. This object must be initialized and
        /// then opened to a file before this class can write any data.</param>
        public override void WriteXml(XmlWriter writer)
        {
            string
                NAME = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_PARAMETERS, className + NAME);

            // Base elements are written first; ParseXml hands unknown element names to the base
            // class, so either order reads back.
            base.WriteXml(writer);
            WriteString(writer, XML_MacAddress, MacAddress);
            // The port is stored as text and turned back into a number with int.Parse in ParseXml.
            WriteString(writer, XML_WebPagePort, WebPagePort.ToString());
        }

        /// <summary>
        /// This CStreamNetworkInterfaceDevice base method performs the initialization of the member variables
        /// for the CStreamNetworkInterfaceDevice base class.
        /// </summary>
        protected override void InitializeProperties()
        {
            string
                NAME = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_PARAMETERS, className + NAME);

            // The base defaults are applied first so the values set below override anything the
            // base class assigned.
            base.InitializeProperties();

            // A new socket control is created only when there is none or the current one has been
            // disposed, so a live socket set before this call is kept.
            if (InterfacePort == null || InterfacePort.Disposed == true)
            {
                InterfacePort = new InterfaceSocketControl();
            }

            // Retries and the retry timer interval are both set to zero so a response timeout is
            // not retried at this level; StreamPort may be null and is then left alone.
            if (StreamPort != null)
            {
                StreamPort.ResponseTimeoutRetries = 0;
                StreamPort.ResponseTimeoutTimerInterval = 0;
            }

            MacAddress = DEFAULT_MAC_ADDRESS;
            DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            WebPagePort = DEFAULT_WEB_PAGE_PORT;
            // NetworkProtocol is set after InterfacePort is guaranteed to exist, because the
            // setter quietly does nothing while InterfaceSocket is null.
            NetworkProtocol = DEFAULT_NETWORK_PROTOCOL;
            // Reading stops at the closing element named after this class, which matches the
            // XmlRoot name used for serialization.
            ReadXmlEndElementName = className;
        }

        /// <summary>
        /// This CStreamNetworkInterfaceDevice base class method checks the connection attributes to ensure that
        /// all pre-conditions for a valid connection are in place. If any test fails, an exception is thrown.
        /// </summary>
        /// <exception cref="System.NullReferenceException">This exception is thrown if the InterfaceSocket is null.</exception>
        /// <exception cref="System.IO.IOException">his base class method throws this exception if the
        /// InterfaceSocket.Connected flag is false.</exception>
        protected override void AssertConnection()
        {
            string
                NAME = "::AssertConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_PARAMETERS, className + NAME);

            // This is a precondition check for I/O: a missing socket and a closed socket raise
            // different exception types so callers can tell them apart.
            if (InterfaceSocket == null)
            {
                throw new NullReferenceException(DeviceDescription + ": InterfaceSocket == null");
            }

            if (InterfaceSocket.Connected == false)
            {
                throw new IOException(DeviceDescription + ": InterfaceSocket.Connected == false");
            }
        }

        /// <summary>
        /// This CStreamNetworkInterfaceDevice class method provides a base class virtual function to close
        /// the network interface socket.
        /// </summary>
        /// <param name="reason">A text string with descriptive values of why the connection with the device is
        /// being closed.</param>
        protected override void CloseConnection(string reason)
        {
            string
                NAME = "::CloseConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_PARAMETERS, className + NAME);

            // A disposed device is left alone, so closing twice does not touch a released socket.
            if (Disposed == true) return;

            // The stop event is traced only when a connection existed; the base close still runs
            // either way.
            if (NotConnected == false)
            {
                string
                    STOP = ": Closed the network connection to the " + DeviceDescription +
                        " at " + RemoteIpAddress + ":" + RemotePort + ". Reason: " + reason;
                Debugging.TRACE_EVENT(TraceEventType.Stop, Debugging.STOP, className + NAME + STOP);
            }

            base.CloseConnection(reason);
        }

        /// <summary>
        /// The StreamNetworkInterfaceDevice class method determines if the input host network name out to be
        /// eligible for local, or loop back, communications.
        /// </summary>
        /// <param name="host">A string that represents the IP address or network name.</param>
        /// <returns>This method returns true if the input host network name is a loopback address or one of the
        /// computer's local interface addresses.</returns>
        protected bool IsLocalIpAddress(string host)
        {
            string
                NAME = "::IsLocalIpAddress";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_PARAMETERS, className + NAME);

            // Any resolution failure is traced as a warning and treated as not local, so this
            // method never throws.
            try
            {
                // A host name may resolve to several addresses; a match on any one of them counts
                // as local.
                IPAddress[]
                    hostIPs = Dns.GetHostAddresses(host);
                // Every address of this computer is compared, not just the loopback address.
                IPAddress[]
                    localIPs = Dns.GetHostAddresses(Dns.GetHostName());
                foreach (IPAddress hostIP in hostIPs)
                {
                    // is localhost
                    if (IPAddress.IsLoopback(hostIP))
                    {
                        return true;
                    }

                    // is local address
                    foreach (IPAddress localIP in localIPs)
                    {
                        if (hostIP.Equals(localIP))
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.EXCEPTION, className + NAME + ": " + exception.ToString());
            }

            return false;
        }

        /// <summary>
        /// The StreamNetworkInterfaceDevice class method determines if the input address lies in the IPv4
        /// multicast address range.
        /// </summary>
        /// <param name="ipAddress">The class instance address to be checked.</param>
        /// <returns>This method returns true when ipAddress is a 224.0.0.0 to 239.255.255.255 network multicast address.</returns>
        protected bool IsMulticastIpAddress(IPAddress ipAddress)
        {
            string
                NAME = "::IsMulticastIpAddress";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_PARAMETERS, className + NAME);

            // An IPv6 address gives 16 bytes, so only its first byte is tested; fewer than 4 bytes
            // is treated as not multicast.
            byte[]
                address = ipAddress.GetAddressBytes();
            if ((address == null) || (address.Length < 4))
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.FAILED_ASSERT, className + NAME + ": address == null || address.Length < 4");
                return false;
            }

            if ((address[0] > 223) && (address[0] < 240))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// This CStreamNetworkInterfaceDevice class method supports equality testing between the input
        /// objects which are cast as INetworkDevice objects.
        /// </summary>
        /// <param name="first">A potentially null set of attributes in a INetworkDevice derived object.</param>
        /// <param name="second">A potentially null set of attributes in a INetworkDevice derived object.</param>
        /// <returns>The method returns false if any network device attributes are different.</returns>
        protected bool Equals(INetworkDevice first, INetworkDevice second)
        {
            string
                NAME = "::equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_PARAMETERS, className + NAME);

            // Two nulls count as equal and one null does not; string fields are compared by value
            // with the != operator.
            if ((first == null) && (second == null))
            {
                return true;
            }

            if ((first == null) || (second == null))
            {
                return false;
            }

            if (first.RemoteIpAddress != second.RemoteIpAddress)
            {
                return false;
            }

            if (first.MacAddress != second.MacAddress)
            {
                return false;
            }

            if (first.DeviceDescription != second.DeviceDescription)
            {
                return false;
            }

            if (first.DeviceName != second.DeviceName)
            {
                return false;
            }

            return true;
        }

        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// This CStreamNetworkInterfaceDevice class method supports equality testing between a
        /// StreamNetworkInterfaceDevice and an INetworkStreamInterfaceDevice object.
        /// </summary>
        /// <param name="first">A potentially null StreamNetworkInterfaceDevice object.</param>
        /// <param name="second">A potentially null set of attributes in a INetworkStreamInterfaceDevice derived object.</param>
        /// <returns>The method reurns false if any attributes are different.</returns>
        protected bool Equals(StreamNetworkInterfaceDevice first, INetworkStreamInterfaceDevice second)
        {
            string
                NAME = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_PARAMETERS, className + NAME);

            if ((first == null) && (second == null))
            {
                return true;
            }

            if ((first == null) || (second == null))
            {
                return false;
            }

            // The shared network attributes are checked first, then the settings stored on the
            // socket.
            if (Equals(first as INetworkDevice, second as INetworkDevice) == false) return false;

            if (first.NetworkProtocol != second.NetworkProtocol) return false;

            if (first.SocketTimeOut != second.SocketTimeOut) return false;

            if (first.SendBufferSize != second.SendBufferSize) return false;

            return true;
        }

        /// <summary>
        /// This CStreamNetworkInterfaceDevice class method supports equality testing between a
        /// StreamNetworkInterfaceDevice and an IDiscoveryResponse object. The remote port may match either the
        /// control port or the stream port of the response.
        /// </summary>
        /// <param name="first">A StreamNetworkInterfaceDevice object to be tested for equality.</param>
        /// <param name="second">A IDiscoveryResponse derived object to be tested for equality.</param>
        /// <returns>The method reurns false if any attributes are different.</returns>
        protected bool Equals(StreamNetworkInterfaceDevice first, IDiscoveryResponse second)
        {
            string
                NAME = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_PARAMETERS, className + NAME);

            if ((first == null) && (second == null))
            {
                return true;
            }

            if ((first == null) || (second == null))
            {
                return false;
            }

            if (first.RemoteIpAddress != second.IpAddress)
            {
                return false;
            }

            // A single port may match either advertised port, since a device can be reached on its
            // control port or its stream port.
            if ((first.RemotePort != second.ControlPort) && (first.RemotePort != second.StreamPort))
            {
                return false;
            }

            if (first.MacAddress != second.MacAddress)
            {
                return false;
            }

            if (first.DeviceDescription != second.DeviceDescription)
            {
                return false;
            }

            if (first.DeviceName != second.DeviceName)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// This CStreamNetworkInterfaceDevice class method provides file parsing of key-value pairs to assign values to properties added at
        /// the level defined by this class. Elements not handled here are passed to the base class.
        /// </summary>
        /// <param name="reader">The System.Xml.XmlReader instance of the caller. This object must be initialized and
        /// then opened to a file before this class can parse the data.</param>
        protected override void ParseXml(XmlReader reader)
        {
            string
                NAME = "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_PARAMETERS, className + NAME);

            string
                valueAsString = string.Empty;

            // Only the two elements added by this class are handled here; every other element goes
            // to the base parser.
            switch (reader.Name)
            {
                case XML_MacAddress:
                    MacAddress = GetXmlText(reader);
                    // Record the event.
                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.DEBUG_PARAMETERS, className + NAME + ": " + reader.Name + ": " + MacAddress);
                    break;

                case XML_WebPagePort:
                    valueAsString = GetXmlText(reader);
                    // int.Parse throws on empty or non-numeric text, so a malformed WebPagePort
                    // element stops the load.
                    WebPagePort = int.Parse(valueAsString);
                    // Record the event.
                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.DEBUG_PARAMETERS, className + NAME + ": " + reader.Name + ": " + valueAsString);
                    break;

                default:
                    base.ParseXml(reader);
                    break;
            }
        }

        #endregion Private Methods

        #endregion Methods
    }
}
