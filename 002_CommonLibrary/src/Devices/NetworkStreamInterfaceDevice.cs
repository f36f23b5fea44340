using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Xml;
using System.Xml.Serialization;

using CommonLibrary.BaseTypes;
using CommonLibrary.IO;
using CommonLibrary.Protocol;

namespace CommonLibrary.Devices
{
    /// <summary>
    /// Provides properties and methods for managing a network device with stream interface.
    /// </summary>
    [Serializable]
    [XmlRoot(className)]
    public class NetworkStreamInterfaceDevice : InterfaceDevice, INetworkStreamInterfaceDevice, INetworkDevice
    {
        #region Public constants.
        /// <summary>
        /// Defines the class name.
        /// </summary>
        public const string className = "NetworkStreamInterfaceDevice";
        #endregion

        #region Private constants.
        /// <summary>
        /// Default communications device description.
        /// </summary>
        const string DEFAULT_DEVICE_DESCRIPTION = "network stream device";

        /// <summary>
        /// Default Mac address.
        /// </summary>
        const string DEFAULT_MAC_ADDRESS = "00:00:00:00";

        /// <summary>
        /// Default value for WebPagePort.
        /// </summary>
        const int DEFAULT_WEB_PAGE_PORT = 0;
        #endregion

        #region Constants
        /// <summary>
        /// Defines the length of a string array.
        /// </summary>
        public const int TO_STRING_ARRAY_LENGTH = 7;

        /// <summary>
        /// Defines the default socket timeout.
        /// This constant should not be initialized to less than 2 seconds.
        /// </summary>
        const int DEFAULT_SOCKET_TIMEOUT = 3000;

        /// <summary>
        /// Defines the default socket buffer size.
        /// This constant should not be initialized to less than 1 kb.
        /// </summary>
        const int DEFAULT_SOCKET_SEND_BUFFER_SIZE = 1024;

        /// <summary>
        /// Defines the default network protocol type.
        /// </summary>
        public const NetworkProtocolType DEFAULT_NETWORK_PROTOCOL = NetworkProtocolType.UDP;

        /// <summary>
        /// Defines the default multicast TTL (Time to Live)
        /// 'Time to live' refers to the number of router hops that
        /// the message is forwarded through before reaching its destination.
        /// Range is 1 to 255.
        /// </summary>
        const int DEFAULT_MULTICAST_TTL = 64;

        /// <summary>
        /// Defines the size of the buffer for asynchronous transmission.
        /// </summary>
        /// <remarks>
        /// Must be > 1kB.
        /// </remarks>
        const int ASYNCHRONOUS_SEND_BUFFER_SIZE = 1024;

        /// <summary>
        /// XML element name of the MAC address.
        /// </summary>
        const string XML_MacAddress = "MacAddress";

        /// <summary>
        /// XML element name of the web page port.
        /// </summary>
        const string XML_WebPagePort = "WebPagePort";
        #endregion

        #region Private member variables.
        /// <summary>
        /// Mac address.
        /// </summary>
        string macAddress;

        /// <summary>
        /// Web page port.
        /// </summary>
        int webPagePort;
        #endregion

        #region Public properties.
        /// <summary>
        /// Determines if a loopback connection will be initialized.
        /// </summary>
        [XmlIgnore]
        public bool Loopback
        {
            get
            {
                // Like every socket-backed member below, this reads through InterfaceSocket, which
                // is null when no port is attached or the port is not an IInterfaceSocket. Reads
                // then return a fallback value and writes are silently dropped.
                if (InterfaceSocket == null) return false;
                return InterfaceSocket.Loopback;
            }
            set
            {
                // A value set while no socket is attached is lost, not kept for later.
                if (InterfaceSocket == null) return;
                InterfaceSocket.Loopback = value;
            }
        }

        /// <summary>
        /// Gets/sets the type of network protocol to be used for communications.
        /// </summary>
        [XmlIgnore]
        public virtual NetworkProtocolType NetworkProtocol
        {
            get
            {
                // Without a socket this reports unknown, never the UDP default.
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
        /// Gets/sets the socket timeout.
        /// </summary>
        [XmlIgnore]
        public int SocketTimeOut
        {
            get
            {
                // Here -1 stands for "no socket", as in SendBufferSize, RemotePort,
                // MulticastTimeToLive and MulticastAdapterIndex. Check for it before treating the
                // value as a real setting.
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
        /// Gets/sets the size of the send buffer.
        /// </summary>
        [XmlIgnore]
        public int SendBufferSize
        {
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
        /// Gets/sets the remote end point.
        /// </summary>
        [XmlIgnore]
        public virtual NetworkDeviceEndPoint RemoteEndPoint
        {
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
        /// Gets/sets the remote IP address.
        /// </summary>
        [XmlIgnore]
        public virtual string RemoteIpAddress
        {
            get
            {
                // Without a socket this is an empty string, not null, and the Equals helpers
                // compare against that empty string.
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
        /// Gets/sets the remote port.
        /// </summary>
        [XmlIgnore]
        public virtual int RemotePort
        {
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
        /// Gets/sets MAC address.
        /// </summary>
        [XmlElement("MacAddress", IsNullable = false)]
        public virtual string MacAddress
        {
            get
            {
                return macAddress;
            }
            set
            {
                // PropertyChanged fires only on an actual change. The event name is the XML
                // element constant, which equals the property name, so renaming one means renaming
                // the other.
                if (macAddress != value)
                {
                    macAddress = value;
                    OnPropertyChanged(XML_MacAddress);
                }
            }
        }

        /// <summary>
        /// Gets/sets the web page port.
        /// </summary>
        [XmlElement("WebPagePort", IsNullable = false)]
        public virtual int WebPagePort
        {
            get
            {
                return webPagePort;
            }
            set
            {
                // Same change-only notification as MacAddress. 0 is the default that
                // InitializeProperties writes.
                if (webPagePort != value)
                {
                    webPagePort = value;
                    OnPropertyChanged(XML_WebPagePort);
                }
            }
        }

        /// <summary>
        /// Get/sets the multicast time to live (TTL).
        /// </summary>
        [XmlIgnore]
        public virtual int MulticastTimeToLive
        {
            get
            {
                if (InterfaceSocket == null) return -1;
                return InterfaceSocket.MulticastTimeToLive;
            }
            set
            {
                if (InterfaceSocket == null) return;
                InterfaceSocket.MulticastTimeToLive = value;
            }
        }

        /// <summary>
        /// Get/sets the multicast adapter index (Windows only).
        /// </summary>
        [XmlIgnore]
        public virtual int MulticastAdapterIndex
        {
            get
            {
                if (InterfaceSocket == null) return -1;
                return InterfaceSocket.MulticastAdapterIndex;
            }
            set
            {
                if (InterfaceSocket == null) return;
                InterfaceSocket.MulticastAdapterIndex = value;
            }
        }

        /// <summary>
        /// Gets the local end point.
        /// </summary>
        [XmlIgnore]
        public EndPoint LocalEndPoint
        {
            get
            {
                if (InterfaceSocket == null) return null;
                return InterfaceSocket.LocalEndPoint;
            }
        }

        /// <summary>
        /// Gets the data stats.
        /// </summary>
        public Utilities.IVpnTranscieverStatistics DataStats
        {
            get
            {
                if (InterfaceSocket == null) return null;
                return InterfaceSocket.DataStats;
            }
        }

        /// <summary>
        /// Gets/sets the data stats timer interval.
        /// </summary>
        public double DataStatsTimerInterval
        {
            get
            {
                // Falls back to 0, unlike the -1 of the integer settings above.
                if (InterfaceSocket == null) return 0;
                return InterfaceSocket.DataStatsTimerInterval;
            }
            set
            {
                if (InterfaceSocket == null) return;
                InterfaceSocket.DataStatsTimerInterval = value;
            }
        }
        #endregion

        #region Private properties.
        /// <summary>
        /// Gets the network interface socket.
        /// </summary>
        [XmlIgnore]
        protected IInterfaceSocket InterfaceSocket
        {
            get
            {
                // The as-cast yields null for a port of any other type, which sends every
                // socket-backed member to its fallback.
                return InterfacePort as IInterfaceSocket;
            }
        }
        #endregion

        #region Constructors.
        /// <summary>
        /// Default constructor.
        /// </summary>
        public NetworkStreamInterfaceDevice()
            : base()
        {
            string methodName = "::NetworkStreamInterfaceDevice()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_IO, className + methodName);
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public NetworkStreamInterfaceDevice(INetworkStreamInterfaceDevice device)
            : base(device as ICommunicationsDevice)
        {
            string methodName = "::NetworkStreamInterfaceDevice(INetworkStreamInterfaceDevice)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_IO, className + methodName);
            // Assign the passed-in property values to the local member variables.
            MacAddress = device.MacAddress;
            // These setters write into the socket, so they take effect only if the base
            // constructor left an IInterfaceSocket in InterfacePort. MacAddress and WebPagePort
            // are stored in fields either way.
            RemoteEndPoint = device.RemoteEndPoint;
            WebPagePort = device.WebPagePort;
            // Assign the passed-in property values to the inherited member variables.
            // Members declared with accessors
            NetworkProtocol = device.NetworkProtocol;
            SendBufferSize = device.SendBufferSize;
            SocketTimeOut = device.SocketTimeOut;
        }

        /// <summary>
        /// Initializes a new instance of the NetworkStreamInterfaceDevice class using the specified network
        /// address and port.
        /// </summary>
        public NetworkStreamInterfaceDevice(string ipAddress, int port, NetworkProtocolType networkProtocolType)
        {
            string methodName = "::NetworkStreamInterfaceDevice(String, int, NetworkProtocolType)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_IO, className + methodName);
            // There is no explicit base call, so the parameterless base constructor runs first.
            // These values take effect only if a socket exists by this point.
            RemoteIpAddress = ipAddress;
            RemotePort = port;
            NetworkProtocol = networkProtocolType;
        }
        #endregion

        #region Public methods.
        /// <summary>
        /// Connects the interface socket to the given remote address and port.
        /// </summary>
        /// <param name="ipAddress">Remote IP address.</param>
        /// <param name="port">Remote port.</param>
        public virtual void Connect(string ipAddress, int port)
        {
            string methodName = "::Connect(String, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_IO, className + methodName);

            // A missing socket is reported as NullReferenceException. A second Connect while
            // connected is refused instead of reconnecting.
            if (InterfaceSocket == null)
                throw new NullReferenceException(className + methodName + ": InterfaceSocket == null");

            if (InterfaceSocket.Connected)
                throw new InvalidOperationException(className + methodName + ": InterfaceSocket.Connected == true");

            // Connecting is published before the call so listeners see the attempt.
            ConnectionState = ConnectionStateType.Connecting;
            try
            {
                InterfaceSocket.Connect(ipAddress, port);
                // If Connect returns without an exception but the socket is still not connected,
                // the state stays Connecting.
                if (InterfaceSocket.Connected)
                    ConnectionState = ConnectionStateType.Connected;
            }
            catch (Exception ex)
            {
                // A failure sets Cannot_Connect and rethrows, so the caller still sees the
                // exception.
                ConnectionState = ConnectionStateType.Cannot_Connect;
                throw ex;
            }
        }

        /// <summary>
        /// Returns a value indicating whether the specified NetworkStreamInterfaceDevice
        /// is equal to the current NetworkStreamInterfaceDevice.
        /// </summary>
        /// <remarks>
        /// Equality is determined by the base class comparison.
        /// </remarks>
        public override bool Equals(object obj)
        {
            string methodName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_IO, className + methodName);

            // This overload accepts only this class or a subclass and defers to base equality,
            // while the typed overloads compare MAC, IP and other fields. The result can therefore
            // differ with the static type of the argument.
            if (obj == null)
                return false;

            NetworkStreamInterfaceDevice value = obj as NetworkStreamInterfaceDevice;
            if (value == null)
                return false;

            return base.Equals(value as ICommunicationsDevice);
        }

        /// <summary>
        /// Returns a value indicating whether the specified INetworkDevice
        /// is equal to the current INetworkDevice.
        /// </summary>
        /// <remarks>
        /// Equality is defined by having identical MAC address, remote IP address, description, and name.
        /// </remarks>
        public virtual bool Equals(INetworkDevice value)
        {
            string methodName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_IO, className + methodName);

            // Null is never equal. With two INetworkDevice arguments, overload resolution picks
            // the protected two-argument helper rather than this method.
            if (value == null)
                return false;

            // Call a helper method rather than call ourself recursively.
            return Equals(this as INetworkDevice, value);
        }

        /// <summary>
        /// Returns a value indicating whether the specified INetworkStreamDevice
        /// is equal to the current INetworkStreamDevice.
        /// </summary>
        public virtual bool Equals(INetworkStreamInterfaceDevice value)
        {
            string methodName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_IO, className + methodName);

            // Here this is a NetworkStreamInterfaceDevice and value an
            // INetworkStreamInterfaceDevice, which selects the helper that also compares protocol,
            // timeout and buffer size.
            if (value == null)
                return false;

            // Call a helper method rather than ourself recursively.
            return Equals(this, value);
        }

        /// <summary>
        /// Returns a value indicating whether the specified IDiscoveryResponse
        /// is equal to the current IDiscoveryResponse.
        /// </summary>
        /// <remarks>
        /// Equality is defined by having identical MAC address, remote IP address, remote port, description, and name.
        /// </remarks>
        public virtual bool Equals(IDiscoveryResponse value)
        {
            string methodName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_IO, className + methodName);

            // The argument types select the (NetworkStreamInterfaceDevice, IDiscoveryResponse)
            // helper.
            if (value == null)
                return false;

            // Call a helper method rather than ourself recursively.
            return Equals(this, value);
        }

        /// <summary>
        /// Serves as a hash function for a particular type. GetHashCode is suitable for
        /// use in hashing algorithms and data structures like a hash table.
        /// </summary>
        public override int GetHashCode()
        {
            string methodName = "::GetHashCode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_IO, className + methodName);

            // Kept on the base hash to match Equals(object), which also uses base equality.
            return base.GetHashCode();
        }

        /// <summary>
        /// Returns a String that represents the current Object.
        /// </summary>
        public override string ToString()
        {
            string methodName = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_IO, className + methodName);

            // Enum names use underscores, so Cannot_Connect prints as "Cannot Connect".
            string state = ConnectionState.ToString().Replace('_', ' ');

            string description = DeviceName;
            // A null name is printed as two quote characters, so the field stays visibly empty and
            // later fields keep their positions.
            if (description == null)
                description = "\"\"";

            // Fields in order are base text, name, IP, port, state, MAC and description. Without a
            // socket the IP part is empty and the port prints -1.
            string result = base.ToString() + "," +
                            description + "," +
                            RemoteIpAddress + "," +
                            RemotePort.ToString() + "," +
                            state + "," +
                            MacAddress + "," +
                            DeviceDescription;
            return result;
        }

        /// <summary>
        /// Loads option settings.
        /// </summary>
        public override void LoadOptionSettings()
        {
            string methodName = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_IO, className + methodName);

            throw new NotImplementedException();
        }

        /// <summary>
        /// Sends data buffer.
        /// </summary>
        /// <param name="dataToSend">Data to be sent.</param>
        /// <param name="dataLength">Length of data array.</param>
        /// <returns>The number of bytes sent.</returns>
        public virtual int Send(byte[] dataToSend, int dataLength)
        {
            string methodName = "::Send(byte[], int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_IO, className + methodName);

            // dataLength must be at least 1. Its upper bound is not checked here and is left to
            // the socket Write. Data is always taken from offset 0.
            if (dataToSend == null)
                throw new ArgumentNullException(className + methodName + ": Null data buffer.");

            if (dataLength < 1)
                throw new ArgumentOutOfRangeException(className + methodName + ": Data length less than one.");

            // Returns whatever count the socket Write reports.
            return InterfaceSocket.Write(dataToSend, 0, dataLength);
        }

        /// <summary>
        /// Converts NetworkStreamInterfaceDevice to a fixed string array.
        /// </summary>
        /// <remarks>
        /// This method is deprecated.
        /// </remarks>
        [Obsolete("ToStringArray is deprecated, please use Stringify instead.", true)]
        public override string[] ToStringArray()
        {
            string methodName = "::ToStringArray";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_IO, className + methodName);

            // Seven slots, matching TO_STRING_ARRAY_LENGTH. Slot 3 is always empty and WebPagePort
            // is last. The true flag on the attribute makes any call a compile error.
            string[] array = new string[TO_STRING_ARRAY_LENGTH];
            array[0] = DeviceName;
            array[1] = RemoteIpAddress;
            array[2] = RemotePort.ToString();
            array[3] = string.Empty;
            array[4] = MacAddress;
            array[5] = DeviceDescription;
            array[6] = WebPagePort.ToString();
            return array;
        }

        /// <summary>
        /// Initializes the properties from a list of strings.
        /// </summary>
        /// <param name="propertiesList">List of property values.</param>
        /// <param name="startIndex">Index of the first value to read.</param>
        /// <returns>The number of values read.</returns>
        [Obsolete("InitializeProperties is deprecated, please use ParseJson instead.", true)]
        public override int InitializeProperties(StringCollection propertiesList, int startIndex)
        {
            string methodName = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_IO, className + methodName);

            // Reads exactly seven entries in ToStringArray order and returns 7. With startIndex 5
            // it reads entries 5 to 11. A list shorter than that throws from the collection
            // indexer.
            int startCount = startIndex;
            
            DeviceName = propertiesList[startCount++];
            RemoteIpAddress = propertiesList[startCount++];

            int result;
            bool success;
            success = int.TryParse(propertiesList[startCount++], out result);
            // An unparsable port leaves RemotePort unchanged.
            if (success)
                RemotePort = result;

            // The fourth entry pairs with the empty slot 3 of ToStringArray. It is consumed to
            // keep positions aligned, and no property is set from it.
            success = int.TryParse(propertiesList[startCount++], out result);
            MacAddress = propertiesList[startCount++];
            DeviceDescription = propertiesList[startCount++];

            success = int.TryParse(propertiesList[startCount++], out result);
            // An unparsable value leaves WebPagePort unchanged.
            if (success)
                WebPagePort = result;

            return startCount - startIndex;
        }
        #endregion

        #region IXmlSerializable interface.
        /// <summary>
        /// Writes XML elements.
        /// </summary>
        /// <param name="writer"></param>
        public override void WriteXml(XmlWriter writer)
        {
            // Base elements are written first, then MacAddress and WebPagePort. ParseXml matches
            // these by element name, so they must stay in step with XML_MacAddress and
            // XML_WebPagePort.
            string methodName = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_IO, className + methodName);

            // Call the base class method.
            base.WriteXml(writer);
            // Write the properties associated with this class using infoset notation.
            WriteString(writer, XML_MacAddress, MacAddress);
            WriteString(writer, XML_WebPagePort, WebPagePort.ToString());
        }
        #endregion

        #region Protected methods.
        /// <summary>
        /// Initializes the member variables and properties of the class.
        /// </summary>
        protected override void InitializeProperties()
        {
            string methodName = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_IO, className + methodName);

            // Initialize base class properties if not already initialized.
            if (string.IsNullOrEmpty(DeviceDescription))
                DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            base.InitializeProperties();

            // Intialize member variables.
            if (InterfacePort == null || InterfacePort.Disposed)
                InterfacePort = new InterfaceSocket();
            // A new socket is created above only when none exists or the current one is disposed.
            // Fields are set directly, so no PropertyChanged is raised during initialization. The
            // protocol default below must follow the socket creation, because its setter does
            // nothing without a socket.
            macAddress = DEFAULT_MAC_ADDRESS;
            webPagePort = DEFAULT_WEB_PAGE_PORT;

            // Initialize the socket.
            NetworkProtocol = DEFAULT_NETWORK_PROTOCOL;

            // Name of the end element that closes this object's XML when it is read back.
            ReadXmlEndElementName = className;
        }

        /// <summary>
        /// Asserts that the interface socket exists and is connected.
        /// </summary>
        protected override void AssertConnection()
        {
            string methodName = "::AssertConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_IO, className + methodName);

            // No socket gives NullReferenceException and an unconnected socket gives IOException.
            // Both messages start with DeviceDescription.
            if (InterfaceSocket == null)
                throw new NullReferenceException(DeviceDescription + ": InterfaceSocket == null");

            if (!InterfaceSocket.Connected)
                throw new System.IO.IOException(DeviceDescription + ": InterfaceSocket.Connected == false");
        }

        /// <summary>
        /// Disconnects the current connection.
        /// </summary>
        protected override void CloseConnection(string reason)
        {
            string methodName = "::CloseConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_IO, className + methodName);

            // After disposal nothing runs, not even the base close. The Stop trace is written only
            // when a connection was open, but the base close runs either way.
            if (Disposed) return;
            if (!NotConnected)
                Debugging.TRACE_EVENT(TraceEventType.Stop, 512, EndpointDescription + ": " + className + methodName + ": Closed connection to remote end point: " + reason);

            base.CloseConnection(reason);
        }

        /// <summary>
        /// Determines of the given host resolves to a local IP address.
        /// </summary>
        /// <param name="host">Host name or address.</param>
        /// <returns>True if the host is local.</returns>
        protected bool IsLocalIpAddress(string host)
        {
            string methodName = "::IsLocalIpAddress";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_IO, className + methodName);

            // Makes two DNS lookups per call. Any exception, such as from an unresolvable or empty
            // host, is logged as a warning and the answer is false.
            try
            {
                // Get host IP addresses.
                IPAddress[] hostIPs = Dns.GetHostAddresses(host);

                // Get local machine IP addresses.
                IPAddress[] localIPs = Dns.GetHostAddresses(Dns.GetHostName());

                // Test if any host IP equals to any local IP or to localhost.
                foreach (IPAddress hostIP in hostIPs)
                {

                    // Is localhost?
                    if (IPAddress.IsLoopback(hostIP))
                        return true;

                    // Is local?
                    foreach (IPAddress localIP in localIPs)
                    {
                        // A host is local if any of its addresses is loopback or equals any
                        // address of this machine. The first match returns.
                        if (hostIP.Equals(localIP))
                            return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + methodName + ": " + ex.ToString());
            }

            // Is not local.
            return false;
        }

        /// <summary>
        /// Determines if the given host resolves to a multicast IP address.
        /// </summary>
        /// <param name="ipAddress">Address to test.</param>
        /// <returns>True if the address is a multicast address.</returns>
        /// <remarks>
        /// Multicast addresses range from 224.0.0.0 to 239.255.255.255.
        /// </remarks>
        protected bool IsMulticastIpAddress(IPAddress ipAddress)
        {
            string methodName = "::IsMulticastIpAddress";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_IO, className + methodName);

            // Get host IP addresses.
            byte[] address = ipAddress.GetAddressBytes();
            if (address == null || address.Length < 4)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.DEBUG_ERROR, className + methodName + ": address == null || address.Length < 4");
                return false;
            }

            // The first byte determines the multicast range.
            if (address[0] > 223 && address[0] < 240)
                return true;

            // Not multicast.
            return false;
        }
        #endregion

        #region Private methods.

        /// <summary>
        /// Returns a value indicating whether the specified INetworkDevices
        /// are equal.
        /// </summary>
        protected bool Equals(INetworkDevice a, INetworkDevice b)
        {
            string methodName = "::equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_IO, className + methodName);

            // Two nulls are equal. Strings are compared with ==, which is ordinal and
            // case-sensitive, so "AA:BB" and "aa:bb" differ and null differs from an empty string.
            // Ports and protocol are not compared.
            if (a == null && b == null) return true;
            if (a == null || b == null) return false;
            if (a.RemoteIpAddress != b.RemoteIpAddress) return false;
            if (a.MacAddress != b.MacAddress) return false;
            if (a.DeviceDescription != b.DeviceDescription) return false;
            if (a.DeviceName != b.DeviceName) return false;
            return true;
        }

        /// <summary>
        /// Returns a value indicating whether the specified NetworkStreamInterfaceDevices
        /// are equal.
        /// </summary>
        protected bool Equals(NetworkStreamInterfaceDevice a, INetworkStreamInterfaceDevice b)
        {
            string methodName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_IO, className + methodName);

            // Adds protocol, timeout and send buffer size to the INetworkDevice fields. Two
            // devices without sockets both report unknown, -1 and -1, so these three compare
            // equal.
            if (a == null && b == null) return true;
            if (a == null || b == null) return false;
            if (!Equals(a as INetworkDevice, b as INetworkDevice)) return false;
            if (a.NetworkProtocol != b.NetworkProtocol) return false;
            if (a.SocketTimeOut != b.SocketTimeOut) return false;
            if (a.SendBufferSize != b.SendBufferSize) return false;
            return true;
        }

        /// <summary>
        /// Subscribes to the events of the interface port.
        /// </summary>
        protected override void SubscribeInterfacePortEvents(IInterfacePort value)
        {
            // Adds only a trace; the subscription itself happens in the base.
            string methodName = "::OnSubscribeInterfacePortEvents";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_IO, className + methodName);

            base.SubscribeInterfacePortEvents(value);
        }

        /// <summary>
        /// Unsubscribes from the events of the interface port.
        /// </summary>
        protected override void UnsubscribeInterfacePortEvents(IInterfacePort value)
        {
            string methodName = "::OnUnsubscribeInterfacePortEvents";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_IO, className + methodName);

            base.UnsubscribeInterfacePortEvents(value);
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Handles property changed events for the interface port.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void HandleInterfacePortPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string methodName = "::HandleInterfacePortPropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_IO, className + methodName);

            // A null argument or an empty property name is dropped and never reaches the base
            // handler.
            if (e == null) return;
            if (String.IsNullOrEmpty(e.PropertyName)) return;

            // Listed socket properties are re-raised under the same name so listeners of this
            // device see them. Any other name, including Loopback, MulticastTimeToLive and
            // DataStatsTimerInterval, goes to the base handler.
            switch (e.PropertyName)
            {
                case "RemoteEndPoint":
                    OnPropertyChanged("RemoteEndPoint");
                    break;
                case "RemoteIpAddress":
                    OnPropertyChanged("RemoteIpAddress");
                    break;
                case "RemotePort":
                    OnPropertyChanged("RemotePort");
                    break;
                case "NetworkProtocol":
                    OnPropertyChanged("NetworkProtocol");
                    break;
                case "SocketTimeOut":
                    OnPropertyChanged("SocketTimeOut");
                    break;
                case "SendBufferSize":
                    OnPropertyChanged("SendBufferSize");
                    break;
                case "DataStats":
                    OnPropertyChanged("DataStats");
                    break;
                default:
                    base.HandleInterfacePortPropertyChanged(sender, e);
                    break;
            }
        }
        #endregion // Event Handlers

        #region Private methods.

        /// <summary>
        /// Returns a value indicating whether the specified NetworkStreamInterfaceDevice
        /// and IDiscoveryResponse are equal.
        /// </summary>
        protected bool Equals(NetworkStreamInterfaceDevice a, IDiscoveryResponse b)
        {
            string methodName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_IO, className + methodName);

            if (a == null && b == null)
                return true;

            if (a == null || b == null)
                return false;

            if (a.RemoteIpAddress != b.IpAddress)
                return false;

            // The port may match either reply port: RemotePort 5000 matches a reply whose
            // ControlPort or StreamPort is 5000. Without a socket RemotePort is -1.
            if (a.RemotePort != b.ControlPort && a.RemotePort != b.StreamPort)
                return false;

            if (a.MacAddress != b.MacAddress)
                return false;

            if (a.DeviceDescription != b.DeviceDescription)
                return false;

            if (a.DeviceName != b.DeviceName)
                return false;

            return true;
        }
        #endregion

        #region IXmlSerializable interface.
        /// <summary>
        /// Parses XML and sets object property.
        /// </summary>
        /// <param name="reader">XmlReader that will read the serialized object.</param>
        protected override void ParseXml(XmlReader reader)
        {
            string methodName = "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_IO, className + methodName);

            // declare a temporary variable to store any data.
            string buffer = string.Empty;
            // Dispatch is on the name of the current element.
            switch (reader.Name)
            {
                case XML_MacAddress:
                    // The setter raises PropertyChanged only when the value differs.
                    MacAddress = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.DEBUG_IO, className + methodName + ": " + reader.Name + ": " + MacAddress);
                    break;
                case XML_WebPagePort:
                    buffer = GetXmlText(reader);
                    // Int32.Parse throws on a non-numeric or out-of-range value, so a bad
                    // WebPagePort element stops parsing instead of falling back to 0.
                    WebPagePort = Int32.Parse(buffer);
                    Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.DEBUG_IO, className + methodName + ": " + reader.Name + ": " + buffer);
                    break;
                default:
                    // Call the base class method, which will read known elements
                    // and throw and exception for unknown elements.
                    base.ParseXml(reader);
                    break;
            }
        }
        #endregion
    }
}
