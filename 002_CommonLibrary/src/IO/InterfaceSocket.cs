using CommonLibrary.BaseTypes;
using CommonLibrary.Utilities;
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;

namespace CommonLibrary.IO
{
    /// <summary>
    /// Fields common to all socket interface implementations 
    /// </summary>
    [XmlRoot("InterfaceSocket")]

    public class InterfaceSocket : InterfacePort, IInterfaceSocket
    {
        #region socket constants

        const string className = "InterfaceSocket";
        const string DEFAULT_DESCRIPTION = "socket interface";
        /// <summary>
        /// Default value for <see cref="SocketTimeOut"/>.
        /// </summary>
        public const int DEFAULT_SOCKET_TIMEOUT = 3000;
        /// <summary>
        /// Default value for <see cref="SendBufferSize"/>.
        /// </summary>
        public const int DEFAULT_SOCKET_SEND_BUFFER_SIZE = 1024;
        /// <summary>
        /// Default value for <see cref="SendTimeOut"/>.
        /// </summary>
        public const int DEFAULT_SOCKET_SEND_TIMEOUT = 0;
        /// <summary>
        /// Default value for <see cref="ReceiveBufferSize"/>.
        /// </summary>
        public const int DEFAULT_SOCKET_RECEIVE_BUFFER_SIZE = 8192;
        /// <summary>
        /// Default value for <see cref="ReceiveTimeOut"/>.
        /// </summary>
        public const int DEFAULT_SOCKET_RECEIVE_TIMEOUT = 0;
        /// <summary>
        /// Default value for <see cref="NetworkProtocol"/>.
        /// </summary>
        public const NetworkProtocolType DEFAULT_NETWORK_PROTOCOL = NetworkProtocolType.TCP;
        const int DEFAULT_MULTICAST_TTL = 64;
        //
        protected const string XML_RemoteIpAddress = "IpAddress";
        protected const string XML_RemotePort = "Port";
        protected const string XML_NetworkProtocol = "Protocol";
        protected const string XML_SocketTimeOut = "SocketTimeOut";
        protected const string XML_SendBufferSize = "SndBuffer";
        protected const string XML_SendTimeOut = "SndTimeOut";
        protected const string XML_ReceiveBufferSize = "RcvBuffer";
        protected const string XML_ReceiveTimeOut = "RcvTimeOut";
        protected const string XML_MulticastTimeToLive = "MTTL";
        protected const string XML_MulticastAdapterIndex = "MAI";
        protected const string XML_Blocking = "Blk";
        //
        #endregion
        #region class fields

        Stopwatch stopwatch;
        /// <summary>
        /// If true, initialization operations will not return until the current
        /// thread has finished executing.
        /// </summary>
        bool blocking;
        /// <summary>
        /// OS adapter index
        /// </summary>
        int multicastAdapterIndex;
        /// <summary>
        /// TTL for multicast message
        /// </summary>
        int multicastTimeToLive;
        /// <summary>
        /// If true, sets the socket loopback option, otherwise the socket is 
        /// created without the loopback feature.
        /// </summary>
        bool loopback;
        //
        protected object ReceiveLock;
        protected object SendLock;
        //
        #endregion socket fields
        #region custom socket implementation

        System.Net.Sockets.Socket socket;
        NetworkProtocolType networkProtocol;
        NetworkDeviceEndPoint remoteEndPoint;
        //
        int socketTimeOut;
        int sendBufferSize;
        int sendTimeOut;
        int receiveBufferSize;
        int receiveTimeOut;
        //
        // network communication: async methods must be implemented to abort a 
        // function call that may be hanging e.g. in the case where the 
        // remote host is not responding. 
        //
        AsyncCallback asyncSendCallback;
        AsyncCallback asyncReceiveCallback;
        ManualResetEvent sendDone;
        ManualResetEvent connectDone;
        //
        #endregion custom socket implementation

        #region class properties
        //
        /// <summary>
        /// Gets/sets the pointer to the socket object.
        /// 
        /// Throws a <see cref="InvalidOperationException"/> if
        /// socket is connected and value is changed from the existing value.
        /// </summary>
        [XmlIgnore]
        protected System.Net.Sockets.Socket Socket
        {
            get
            {
                return socket;
            }
            set
            {
                // Replacing the socket while connected would orphan an open connection. Clearing
                // it through Reconnect happens only after Close.
                if (Connected == true)
                {
                    string msg = "Socket properties cannot be changed when socket is connected (Socket)."
                        + " Call Close() first.";
                    throw new InvalidOperationException(msg);
                }
                socket = value;
            }
        }
        /// <summary>
        /// Gets/sets a value that determines whether the socket is bound
        /// locally instead of connected to the remote host.
        /// </summary>
        [XmlIgnore]
        public bool Loopback
        {
            get
            {
                return loopback;
            }
            set
            {
                if (loopback != value)
                {
                    loopback = value;
                    OnPropertyChanged("Loopback");
                }
            }
        }
        /// <summary>
        /// Gets/sets the network protocol type: UDP, TCP
        /// 
        /// Throws a <see cref="InvalidOperationException"/> if
        /// socket is connected and value is changed from the existing value.
        /// </summary>
        [XmlElement(XML_NetworkProtocol, IsNullable = false)]
        public virtual NetworkProtocolType NetworkProtocol
        {
            get
            {
                return networkProtocol;
            }
            set
            {
                if (networkProtocol != value)
                {
                    setNetworkProtocol(value);
                    OnPropertyChanged("NetworkProtocol");
                }
            }
        }
        /// <summary>
        /// Gets a <see cref="Boolean"/> value that indicates whether the 
        /// <see cref="Socket"/> is connected to a remote host as of the 
        /// last Send or Receive operation.
        /// 
        /// Accessing <code>Boolean Socket.Connected</code> may cause
        /// a SocketException.
        /// </summary>
        [XmlIgnore]
        public override bool Connected
        {
            get
            {
                if (Socket == null)
                {
                    return false;
                }
                else if (Loopback == true)
                {
                    // A loopback socket is bound, not connected, so being bound counts as
                    // connected.
                    return Socket.IsBound;
                }
                return Socket.Connected;
            }
        }
        /// <summary>
        /// Gets/sets the socket timeout in milliseconds.
        /// A timeout of -1 sets an infinite timeout.
        /// 
        /// The default value is <see cref="DEFAULT_SOCKET_TIMEOUT"/>.
        /// </summary>
        [XmlElement(XML_SocketTimeOut, IsNullable = false)]
        public int SocketTimeOut
        {
            get
            {
                return socketTimeOut;
            }
            set
            {
                if (Connected == true)
                {
                    string msg = "Socket properties cannot be changed when socket is connected (SocketTimeOut)."
                        + " Call Close() first.";
                    throw new InvalidOperationException(msg);
                }
                if (socketTimeOut != value)
                {
                    socketTimeOut = value;
                    OnPropertyChanged(XML_SocketTimeOut);
                }
            }
        }
        /// <summary>
        /// Gets/sets the socket send buffer size in bytes.
        /// 
        /// The default value is <see cref="DEFAULT_SOCKET_SEND_BUFFER_SIZE"/>.
        /// </summary>
        [XmlElement(XML_SendBufferSize, IsNullable = false)]
        public int SendBufferSize
        {
            get
            {
                return sendBufferSize;
            }
            set
            {
                if (Connected == true)
                {
                    string msg = "Socket properties cannot be changed when socket is connected (SendBufferSize)."
                        + " Call Close() first.";
                    throw new InvalidOperationException(msg);
                }
                if (sendBufferSize != value)
                {
                    sendBufferSize = value;
                    OnPropertyChanged("SendBufferSize");
                }
            }
        }
        /// <summary>
        /// Gets/sets the socket send timeout in miliseconds.
        /// 
        /// The default value is <see cref="DEFAULT_SOCKET_SEND_TIMEOUT"/>.
        /// </summary>
        [XmlElement(XML_SendTimeOut, IsNullable = false)]
        public int SendTimeOut
        {
            get
            {
                return sendTimeOut;
            }
            set
            {
                if (Connected == true)
                {
                    string msg = "Socket properties cannot be changed when socket is connected (SendTimeOut)."
                        + " Call Close() first.";
                    throw new InvalidOperationException(msg);
                }
                if (sendTimeOut != value)
                {
                    sendTimeOut = value;
                    OnPropertyChanged("SendTimeOut");
                }
            }
        }
        /// <summary>
        /// Gets/sets the receive buffer size in bytes.
        /// 
        /// The default value is <see cref="DEFAULT_SOCKET_RECEIVE_BUFFER_SIZE"/>.
        /// </summary>
        [XmlElement(XML_ReceiveBufferSize, IsNullable = false)]
        public int ReceiveBufferSize
        {
            get
            {
                return receiveBufferSize;
            }
            set
            {
                if (Connected == true)
                {
                    string msg = "Socket properties cannot be changed when socket is connected (ReceiveBufferSize)."
                        + " Call Close() first.";
                    throw new InvalidOperationException(msg);
                }
                if (receiveBufferSize != value)
                {
                    receiveBufferSize = value;
                    OnPropertyChanged("ReceiveBufferSize");
                }
            }
        }
        /// <summary>
        /// Gets/sets the receive timeout in miliseconds.
        /// 
        /// The default value is <see cref="DEFAULT_SOCKET_RECEIVE_TIMEOUT"/>.
        /// </summary>
        [XmlElement(XML_ReceiveTimeOut, IsNullable = false)]
        public int ReceiveTimeOut
        {
            get
            {
                return receiveTimeOut;
            }
            set
            {
                if (Connected == true)
                {
                    string msg = "Socket properties cannot be changed when socket is connected (ReceiveTimeOut)."
                        + " Call Close() first.";
                    throw new InvalidOperationException(msg);
                }
                if (receiveTimeOut != value)
                {
                    receiveTimeOut = value;
                    OnPropertyChanged("ReceiveTimeOut");
                }
            }
        }
        /// <summary>
        /// Gets/sets the remote end point represented by the current InterfaceSocket.
        /// 
        /// Throws a <see cref="InvalidOperationException"/> if
        /// socket is connected and value is changed from the existing value.
        /// </summary>
        [XmlIgnore]
        public virtual NetworkDeviceEndPoint RemoteEndPoint
        {
            get
            {
                return remoteEndPoint;
            }
            set
            {
                if (remoteEndPoint != value)
                {
                    setRemoteEndPoint(value);
                    OnPropertyChanged("RemoteEndPoint");
                }
            }
        }
        /// <summary>
        /// Gets/sets the remote IPv4 address.
        /// 
        /// Throws a <see cref="InvalidOperationException"/> if
        /// socket is connected and value is changed from the existing value.
        /// </summary>
        [XmlElement(XML_RemoteIpAddress, IsNullable = false)]
        public virtual string RemoteIpAddress
        {
            get
            {
                if (RemoteEndPoint == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, LogMessageCategory.Warning,
                        className + "::RemoteIpAddress.get: networkDeviceEndPoint == null");
                    // The empty string returned here makes OpenConnection reject the address as
                    // invalid.
                    return string.Empty;
                }
                return RemoteEndPoint.AddressString;
            }
            set
            {
                if (RemoteEndPoint == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, LogMessageCategory.Warning,
                        className + "::RemoteIpAddress.set: networkDeviceEndPoint == null");
                }
                else if (RemoteEndPoint.AddressString != value)
                {
                    setRemoteIpAddress(value);
                    OnPropertyChanged("RemoteIpAddress");
                }
            }
        }
        /// <summary>
        /// Gets/sets the IPv4 port number.
        /// 
        /// Throws a <see cref="InvalidOperationException"/> if
        /// socket is connected and value is changed from the existing value.
        /// </summary>
        [XmlElement(XML_RemotePort, IsNullable = false)]
        public virtual int RemotePort
        {
            get
            {
                if (RemoteEndPoint == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, LogMessageCategory.Warning,
                        className + "::Port.get: networkDeviceEndPoint == null");
                    // Returning -1 means OpenConnection rejects the port as out of range.
                    return -1;
                }
                return RemoteEndPoint.Port;
            }
            set
            {
                if (RemoteEndPoint == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, LogMessageCategory.Warning,
                        className + "::Port.set: networkDeviceEndPoint == null");
                }
                else if (RemoteEndPoint.Port != value)
                {
                    setRemotePort(value);
                    OnPropertyChanged("RemotePort");
                }
            }
        }
        /// <summary>
        /// Gets/sets the Time To Live header value for multicast message
        /// 
        /// Throws a <see cref="InvalidOperationException"/> if
        /// socket is connected and value is changed from the existing value.
        /// </summary>
        [XmlElement(XML_MulticastTimeToLive, IsNullable = false)]
        public int MulticastTimeToLive
        {
            get
            {
                return multicastTimeToLive;
            }
            set
            {
                if (multicastTimeToLive != value)
                {
                    multicastTimeToLive = value;
                    // The option is applied to an existing socket immediately, even while
                    // connected, unlike most settings, which throw when connected. This path
                    // assumes RemoteEndPoint is not null for its log line.
                    if (Socket != null)
                    {
                        // only for multicast messages
                        Socket.SetSocketOption(
                            SocketOptionLevel.IP,
                            SocketOptionName.MulticastTimeToLive,
                            multicastTimeToLive
                            );
                        Debugging.TRACE_EVENT(TraceEventType.Critical, LogMessageCategory.Connect,
                            className
                            + "::MulticastTimeToLive.set: " + RemoteEndPoint.ToString()
                            + ": MTTL: " + multicastTimeToLive.ToString()
                        );
                    }
                    OnPropertyChanged("MulticastTimeToLive");
                }
            }
        }
        /// <summary>
        /// Gets the local end point of the socket, or null when no socket exists.
        /// </summary>
        [XmlIgnore]
        public System.Net.EndPoint LocalEndPoint
        {
            get
            {
                if (Socket == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, LogMessageCategory.Warning,
                        className + "::LocalEndPoint.get: Socket == null");
                    return null;
                }
                else
                {
                    return Socket.LocalEndPoint;
                }
            }
        }
        /// <summary>
        /// Gets/sets the Adapter Index for multicast message. If not set the OS selects the 
        /// mutlicast adapter it uses
        /// 
        /// Throws a <see cref="InvalidOperationException"/> if
        /// socket is connected and value is changed from the existing value.
        /// </summary>
        [XmlElement(XML_MulticastAdapterIndex, IsNullable = false)]
        public int MulticastAdapterIndex
        {
            get
            {
                return multicastAdapterIndex;
            }
            set
            {
                if (multicastAdapterIndex != value)
                {
                    setMulticastAdapterIndex(value);
                    OnPropertyChanged("MulticastAdapterIndex");
                }
            }
        }
        /// <summary>
        /// Gets/sets a value that determines whether the socket is in blocking mode.
        /// 
        /// Throws a <see cref="InvalidOperationException"/> if
        /// socket is connected and value is changed from the existing value.
        /// </summary>
        [XmlElement(XML_Blocking, IsNullable = false)]
        public bool Blocking
        {
            get
            {
                return blocking;
            }
            set
            {
                if (Connected == true)
                {
                    string msg = "Socket properties cannot be changed when socket is connected (Blocking)."
                        + " Call Close() first.";
                    throw new InvalidOperationException(msg);
                }
                if (blocking != value)
                {
                    blocking = value;
                    OnPropertyChanged("Blocking");
                }
            }
        }
        #endregion class properties

        #region constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public InterfaceSocket()
        {
            string msg = "::InterfaceSocket()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                LogMessageCategory.Entry, className + msg);
        } // end default constructor

        /// <summary>
        /// Parameterized Constructor
        /// </summary>
        public InterfaceSocket(IInterfaceSocket interfaceSocket) :
            base(interfaceSocket)
        {
            string msg = "::InterfaceSocket()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                LogMessageCategory.Entry, className + msg);

            // Loopback and protocol are copied first, because the endpoint setters consult
            // Connected, which depends on Loopback. Multicast and blocking settings are not
            // copied.
            Loopback = interfaceSocket.Loopback;
            NetworkProtocol = interfaceSocket.NetworkProtocol;
            RemoteEndPoint = interfaceSocket.RemoteEndPoint;
            SendBufferSize = interfaceSocket.SendBufferSize;
            SocketTimeOut = interfaceSocket.SocketTimeOut;
            SendTimeOut = interfaceSocket.SendTimeOut;
            ReceiveBufferSize = interfaceSocket.ReceiveBufferSize;
            ReceiveTimeOut = interfaceSocket.ReceiveTimeOut;
        } // end constructor

        #endregion constructors

        #region public methods

        /// <summary>
        /// Opens a connection to a specified remote host.
        /// 
        /// Throws a <see cref="SocketException"/> when Blocking is true
        /// and a socket error occurs.
        /// Throws an ObjectDisposedException when current InterfaceSocket object
        /// has already been disposed.
        /// </summary>
        /// <param name="ipAddress">Remote network address</param>
        /// <param name="port">Remote port number</param>
        public virtual void Connect(string ipAddress, int port)
        {
            string msg = "::Connect(String, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                LogMessageCategory.Entry, className + msg);
            RemoteIpAddress = ipAddress;
            RemotePort = port;
            Connect();
        } // end Connect(String, int)

        /// <summary>
        /// Closes then reopens the current connection to the remote host.
        /// 
        /// Throws a <see cref="SocketException"/> when Blocking is true
        /// and a socket error occurs.
        /// Throws an ObjectDisposedException when current InterfaceSocket object
        /// has already been disposed.
        /// </summary>
        public override void Reconnect()
        {
            string msg = "::Reconnect";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                LogMessageCategory.Entry, className + msg);
            Close("reconnect");
            // Socket is cleared after Close so that Connect builds a new socket instead of warning
            // about an undisposed one.
            Socket = null;
            GC.Collect(); // helps to overcome networking issue after extended periods of use
            Connect();
        } // end Reconnect

        /// <summary>
        /// Releases the current <see cref="InterfaceSocket"/> resources.
        /// </summary>
        public override void Dispose()
        {
            string msg = "::Dispose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                LogMessageCategory.Entry, className + msg);
            // A second Dispose does nothing. The socket is released after the base cleanup.
            if (Disposed == true)
            {
                return;
            }
            base.Dispose();
            if (Socket != null)
            {
                Socket.Dispose();
                socket = null;
            }
        } // end Dispose

        /// <summary>
        /// Writes a sequence of bytes to the current stream and advances the current position within this stream by the number of bytes written.
        /// 
        /// Throws a <see cref="SocketException"/> when Blocking is true
        /// and a socket error occurs.
        /// Throws an ObjectDisposedException when current InterfaceSocket object
        /// has already been disposed.
        /// </summary>
        /// <param name="buffer">An array of bytes. This method copies count bytes from buffer to the current stream.</param>
        /// <param name="offset">The zero-based byte offset in buffer at which to begin copying bytes to the current stream.</param>
        /// <param name="count">The number of bytes to be written to the current stream.</param>
        /// <returns>
        /// Returns <see cref="int"/>
        /// </returns>
        public override int Write(byte[] buffer, int offset, int count)
        {
            string msg = "::Write";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                LogMessageCategory.Entry, className + msg);

            if (Blocking == true)
            {
                // In blocking mode, TxBytes is whatever sendSynchronously returns: the count sent,
                // 0 on a caught error, or -1 when no socket exists.
                TxBytes = sendSynchronously(buffer, offset, count);
                TxLostBytes += count - TxBytes;
                return TxBytes;
            }
            // In non-blocking mode, count is returned even if the send failed. Losses show up only
            // in TxLostBytes.
            asyncBeginSend(buffer, offset, count);
            return count;

        } // end Write

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            string msg = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                LogMessageCategory.Entry, className + msg);
            // This throws NullReferenceException if RemoteEndPoint is null.
            return RemoteEndPoint.ToString() + "," + NetworkProtocol.ToString();
        } // end ToString

        /// <summary>
        /// Writes the current object to a <code>XmlWriter</code> stream.
        /// </summary>
        /// <param name="writer">Contains an instance of <code>XmlWriter</code>.</param>
        public override void WriteXml(XmlWriter writer)
        {
            string msg = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                LogMessageCategory.Entry, className + msg);

            base.WriteXml(writer);

            // write object property values to XmlWriter stream

            // InterfaceSocket Common
            WriteString(writer, XML_RemoteIpAddress, RemoteIpAddress);
            WriteString(writer, XML_RemotePort, RemotePort.ToString());
            WriteString(writer, XML_NetworkProtocol, NetworkProtocol.ToString());
            WriteString(writer, XML_SocketTimeOut, SocketTimeOut.ToString());
            WriteString(writer, XML_SendBufferSize, SendBufferSize.ToString());
            WriteString(writer, XML_SendTimeOut, SendTimeOut.ToString());
            WriteString(writer, XML_ReceiveTimeOut, ReceiveTimeOut.ToString());
            WriteString(writer, XML_ReceiveBufferSize, ReceiveBufferSize.ToString());
            //
            WriteString(writer, XML_MulticastTimeToLive, MulticastTimeToLive.ToString());
            WriteString(writer, XML_MulticastAdapterIndex, MulticastAdapterIndex.ToString());
            //
            WriteString(writer, XML_Blocking, Blocking.ToString());
        } // end WriteXml

        #endregion public methods

        #region protected methods

        /// <summary>
        /// Initializes the object properties
        /// </summary>
        protected override void InitializeProperties()
        {
            string msg = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                LogMessageCategory.Entry, className + msg);
            //
            base.InitializeProperties();

            // initialize class field values
            Description = DEFAULT_DESCRIPTION;
            socket = null;
            // The protocol starts as unknown, so OpenConnection refuses to open until a protocol
            // is set, despite DEFAULT_NETWORK_PROTOCOL.
            networkProtocol = NetworkProtocolType.unknown;
            socketTimeOut = DEFAULT_SOCKET_TIMEOUT;
            sendBufferSize = DEFAULT_SOCKET_SEND_BUFFER_SIZE;
            sendTimeOut = DEFAULT_SOCKET_SEND_TIMEOUT;
            receiveBufferSize = DEFAULT_SOCKET_RECEIVE_BUFFER_SIZE;
            receiveTimeOut = DEFAULT_SOCKET_RECEIVE_TIMEOUT;
            loopback = false;
            remoteEndPoint = new NetworkDeviceEndPoint();
            //
            asyncSendCallback = new AsyncCallback(onAsyncDataSend);
            asyncReceiveCallback = new AsyncCallback(onAsynDataReceive);

            // interface xml fields
            ReadXmlEndElementName = className;

            // lock objects
            ReceiveLock = new object();
            SendLock = new object();

            multicastTimeToLive = DEFAULT_MULTICAST_TTL;
            // An adapter index of -1 means no MulticastInterface option is set, and the OS picks
            // the adapter.
            multicastAdapterIndex = -1;
            blocking = true;
            //
            stopwatch = new Stopwatch();
        } // end InitializeProperties

        /// <summary>
        /// Opens the interface connection.
        /// </summary>
        protected override void OpenConnection()
        {
            string msg = "::OpenConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                LogMessageCategory.Entry, className + msg);
            // validate parameter values and operating state
            if (string.IsNullOrEmpty(RemoteIpAddress) == true)
            {
                throw new ArgumentNullException("Invalid RemoteIpAddress.");
            }
            if ((RemotePort < 0) || (RemotePort > 65535))
            {
                throw new ArgumentOutOfRangeException("Invalid RemotePort."); // out of range
            }
            if (NetworkProtocol == NetworkProtocolType.unknown)
            {
                throw new ArgumentOutOfRangeException("Invalid NetworkProtocol."); // not defined
            }
            if (Disposed == true)
            {
                string errorMsg1 = "Object was previously disposed.";
                throw new ObjectDisposedException(errorMsg1);
            }
            if (Connected == true)
            {
                string errorMsg2 = "Connect cannot be called when socket is connected. Call Reconnect().";
                throw new InvalidOperationException(errorMsg2);
            }
            //
            bool initialConnectedState = Connected;
            //
            // dispose of the remote socket if not closed
            if (Socket != null)
            {
                string warnMsg1 = ": The socket was not disposed for the remote host at "
                    + RemoteIpAddress + ":" + RemotePort + ". ";
                Debugging.TRACE_EVENT(TraceEventType.Warning,
                    LogMessageCategory.Warning, className + msg + warnMsg1);
                Socket.Close();
                Socket.Dispose();
                Socket = null; // acquire a new reference
            }
            
            // create a new network socket reference
            if (NetworkProtocol == NetworkProtocolType.TCP)
            {
                Socket = new System.Net.Sockets.Socket(
                    AddressFamily.InterNetwork,
                    SocketType.Stream,
                    ProtocolType.Tcp);

                // connection-oriented protocol
                Socket.LingerState = new LingerOption(true, 1); // enabled, wait 1 seconds
            }
            else // udp or unknown
            {
                Socket = new System.Net.Sockets.Socket(
                    AddressFamily.InterNetwork,
                    SocketType.Dgram,
                    ProtocolType.Udp);

                // packet-oriented protocol
                // linger state not supported by udp
            }
            // SendBufferSize is assigned twice, before and after Blocking. Both assignments use
            // the same value.
            Socket.SendBufferSize = SendBufferSize;

            // synchronous i/o model: the thread calling the Close method will block 
            //           until the outstanding send operation is completed.
            // asynchronous i/o model: 
            Socket.Blocking = Blocking;
            // Socket send and receive timeouts affect only synchronous calls. A value of 0 means
            // no timeout.
            Socket.SendTimeout = SendTimeOut;     // only for synchronous execution
            Socket.SendBufferSize = SendBufferSize;
            Socket.ReceiveTimeout = ReceiveTimeOut;  // only for synchronous execution
            Socket.ReceiveBufferSize = ReceiveBufferSize;

            string multicastMsg = string.Empty;
            // set up multicast message if applicable
            if (IsMulticastIpAddress(RemoteEndPoint.Address) == true)
            {
                multicastMsg = "multicast ";
                // DontFragment and MulticastTimeToLive are applied before the connect or bind.
                // Failures in these options are only logged, so the connection still proceeds.
                Socket.DontFragment = true;
                string optionMsg = string.Empty;
                //
                try
                {
                    // only for multicast messages
                    Socket.SetSocketOption(
                        SocketOptionLevel.IP,
                        SocketOptionName.MulticastTimeToLive,
                        MulticastTimeToLive
                        );
                    optionMsg = "MTTL: " + multicastTimeToLive.ToString();
                }
                catch (Exception e)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning,
                        LogMessageCategory.Warning,
                        className + msg + ": " + e.ToString());
                }
                // not sure about proper value for &h7F when MulticastAdapterIndex is negative
                if (MulticastAdapterIndex >= 0)
                {
                    // only for multicast messages
                    try
                    {
                        // The adapter index is passed in network byte order, as the
                        // MulticastInterface option expects when given an interface index rather
                        // than an address. Negative indexes skip the option and leave the choice
                        // to the OS.
                        int multicastInterface = IPAddress.HostToNetworkOrder(MulticastAdapterIndex);
                        Socket.SetSocketOption(
                            SocketOptionLevel.IP,
                            SocketOptionName.MulticastInterface,
                            multicastInterface
                        );
                        if (string.IsNullOrEmpty(optionMsg) == false)
                        {
                            optionMsg += ", ";
                        }
                        optionMsg += "MAI: " + MulticastAdapterIndex.ToString();
                    }
                    catch (Exception e)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning,
                            LogMessageCategory.Warning,
                            className + msg + ": " + e.ToString());

                    }
                }
                Debugging.TRACE_EVENT(TraceEventType.Critical, LogMessageCategory.Connect,
                        className + msg
                        + ": " + RemoteEndPoint.ToString()
                        + ": " + optionMsg
                    );
            }
            if (Loopback == true)
            {
                // If remoteEndPoint is not a local address (i.e. initialized to 127.0.0.1)
                // the bind may not work.
                if ((RemoteEndPoint == null) || (IsLoopbackIpAddress(RemoteEndPoint.Address) == false))
                {
                    string warnMsg2 = ": Remote endpoint is not a local address: " + RemoteEndPoint.ToString() + ".";
                    // When the endpoint is not local, the bind falls back to any local address on
                    // the same port. This replaces RemoteEndPoint, so the configured address is
                    // lost after the first open in loopback mode.
                    RemoteEndPoint = new NetworkDeviceEndPoint(IPAddress.Any, RemotePort); // revert to default
                    warnMsg2 = warnMsg2 + " Setting to IPAddress.Any: " + RemoteEndPoint.ToString();
                    Debugging.TRACE_EVENT(TraceEventType.Warning,
                        LogMessageCategory.Warning, className + msg + warnMsg2);
                }
                // In loopback mode the socket is only bound and never connected, which is why
                // Connected reports IsBound in this mode.
                Socket.Bind(RemoteEndPoint);
            }
            else
            {
                Debugging.TRACE_EVENT(TraceEventType.Information,
                    LogMessageCategory.Connect, className + msg + ": ThreadId: "
                    + Thread.CurrentThread.ManagedThreadId.ToString());

                // open the connection synchronously
                if (connectDone == null)
                {
                    // true:  The initial state is signaled.
                    // false: The initial state is nonsignaled.
                    connectDone = new ManualResetEvent(false);
                }
                stopwatch.Restart();
                // open an asynchronous connection with a time-out option
                Socket.BeginConnect(RemoteEndPoint,
                    new AsyncCallback(connectCallback),
                    new object[] { Socket, connectDone });
                // The connect runs asynchronously so that SocketTimeOut can bound it. A plain
                // blocking Connect would wait for the operating system's own timeout. The socket
                // and event are passed in the state object so the callback acts on this attempt's
                // objects rather than on the current fields.
                waitForResetEventAsyncConnectDone(SocketTimeOut);
            }
            // A failed bind or connect is reported as a TimeoutException after Close has released
            // the socket. In loopback mode a bind failure throws SocketException before reaching
            // here.
            if (!Connected)
            {
                float seconds = (float)SocketTimeOut / 1000f;
                string errorMsg3 = "The connection attempt failed because the connected party did not properly respond "
                    + "after " + seconds.ToString("f02") + " seconds.";
                Close(errorMsg3);
                string errorMsg4 = "Failed to create a " + NetworkProtocol.ToString()
                    + " network connection to the remote host at "
                    + RemoteIpAddress + ":" + RemotePort
                    + ". " + errorMsg3;
                Debugging.TRACE_EVENT(TraceEventType.Information,
                    LogMessageCategory.Connect, className + msg + ": " + errorMsg4);
                throw new TimeoutException(errorMsg4);
            }
            // join multicast group if RemoteEndPoint is multicast address
            if (IsMulticastIpAddress(RemoteEndPoint.Address) == true)
            {
                try
                {
                    MulticastOption multicastOption = new MulticastOption(
                            RemoteEndPoint.Address,
                            ((IPEndPoint)Socket.LocalEndPoint).Address
                        );
                    Socket.SetSocketOption(
                        SocketOptionLevel.IP,
                        SocketOptionName.AddMembership,
                        multicastOption);
                }
                catch (Exception e)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning,
                        LogMessageCategory.Warning,
                        className + msg + ": " + e.ToString());
                }
            }
            string successMsg = ": Successfully created a "
                + multicastMsg
                + NetworkProtocol.ToString()
                + " network connection to the remote host at "
                + RemoteIpAddress + ":" + RemotePort
                + ". ";
            Debugging.TRACE_EVENT(TraceEventType.Information, LogMessageCategory.Connect,
                className + msg + successMsg);
            // This is normally always true, because a connected socket was rejected above. It
            // raises the Connected change once the state actually changes.
            if (initialConnectedState != Connected) // onPropertyChanged event
            {
                OnPropertyChanged("Connected");
            }

        } // end OpenConnection

        /// <summary>
        /// Closes the interface connection.
        /// </summary>
        /// <param name="reason">Text description of the reason for 
        /// disconnecting.
        /// </param>
        protected override void CloseConnection(string reason)
        {
            string msg = "::CloseConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                LogMessageCategory.Entry, className + msg);
            if (Disposed == true)
            {
                return;
            }
            bool initialConnectedState = Connected;
            //
            stopwatch.Restart();
            try
            {
                Debugging.TRACE_EVENT(TraceEventType.Information,
                    LogMessageCategory.Connect, className + msg + ": ThreadId: "
                    + Thread.CurrentThread.ManagedThreadId.ToString());
                if (Socket != null)
                {
                    // Shutdown is called only for a connected TCP socket. On an unconnected socket
                    // it would throw.
                    if ((Socket.Connected == true) && (NetworkProtocol == NetworkProtocolType.TCP))
                    {
                        Socket.Shutdown(SocketShutdown.Both);
                    }
                    // The socket cannot be reused after the specified interval.
                    // Although we could use a finalizer, only objects derived 
                    // from SafeHandle should be used.
                    Socket.Close(50);   // the handle must also be released with dispose
                    // without call dispose, the file descriptor is not released.
                    Socket.Dispose();   
                }
                // The field is cleared even when Close or Dispose threw, so a later open always
                // builds a new socket.
                socket = null; // open a new reference
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error,
                    LogMessageCategory.Error, className + msg + ": " + e.Message + ": " + ToString());
            }
            if (initialConnectedState == true)
            {
                if (string.IsNullOrEmpty(reason) == true)
                {
                    reason = className + msg + ": Closed connection to remote end point: reason empty.";
                }
                if (Connected == true)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error,
                        LogMessageCategory.Error, className + msg + ": close failed");
                }
            }
            stopwatch.Stop();
            if (stopwatch.ElapsedMilliseconds > 0)
            {
                Debugging.TRACE_EVENT(TraceEventType.Stop,
                    LogMessageCategory.Close,
                    className + msg + ": "
                    + stopwatch.ElapsedMilliseconds.ToString() + ": "
                    + RemoteIpAddress + ":" + RemotePort.ToString());
            }
            // The Connected change is raised only if the state differs from the state at entry.
            // Closing an already closed port raises nothing.
            if (initialConnectedState != Connected) // onPropertyChanged event
            {
                OnPropertyChanged("Connected");
            }
        } // end CloseConnection

        /// <summary>
        /// Throws a SocketException when the socket is null, or when it is
        /// not connected (not bound in loopback mode), in which case the
        /// error code is 10057 (not connected).
        /// </summary>
        protected override void AssertConnection()
        {
            string msg = "::AssertConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                LogMessageCategory.Entry, className + msg);

            if (Socket == null)
            {
                throw new SocketException();
            }
            else if ((Loopback == false) && (Socket.Connected == false))
            {
                throw new System.Net.Sockets.SocketException(10057); // not connected
            }
            else if ((Loopback == true) && (Socket.IsBound == false))
            {
                throw new System.Net.Sockets.SocketException(10057); // not connected
            }
        } // end AssertConnection

        /// <summary>
        /// Determines if the remote IPAddress is local
        /// </summary>
        /// <param name="host">remote host</param>
        /// <returns>
        /// true if the host is a local address
        /// </returns>
        protected bool IsLocalIpAddress(string host)
        {
            string msg = "::IsLocalIpAddress";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                LogMessageCategory.Entry, className + msg);
            try
            {
                // get host IP addresses
                IPAddress[] hostIPs = Dns.GetHostAddresses(host);
                // get local IP addresses
                IPAddress[] localIP = Dns.GetHostAddresses(Dns.GetHostName());
                // test if any host IP equals to any local IP or to localhost
                foreach (IPAddress hostAddress in hostIPs)
                {
                    // is localhost
                    if (IPAddress.IsLoopback(hostAddress))
                    {
                        return true;
                    }
                    // is local address
                    foreach (IPAddress localAddress in localIP)
                    {
                        if (hostAddress.Equals(localAddress))
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning,
                    LogMessageCategory.Warning, className + msg + ": " + e.ToString());
            }
            return false;
        } // end IsLocalIpAddress

        /// <summary>
        /// Determines if the remote IPAddress is multicast
        /// </summary>
        /// <param name="ipAddress">remote host</param>
        /// <returns>
        /// true if the host is a multicast address
        /// </returns>
        protected bool IsMulticastIpAddress(IPAddress ipAddress)
        {
            string msg = "::IsMulticastIpAddress";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                LogMessageCategory.Entry, className + msg);

            byte[] address = ipAddress.GetAddressBytes();

            if (address == null || address.Length < 4)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error,
                    LogMessageCategory.Error, className + msg +
                    ": address == null || address.Length < 4");
                return false;
            }
            else if (address[0] > 223 && address[0] < 240)
            {
                return true;
            }
            return false;
        } // end IsMulticastIpAddress

        /// <summary>
        /// Determines if the remote IPAddress is local
        /// </summary>
        /// <param name="ipAddress">remote host</param>
        /// <returns>
        /// true if the host is a local address
        /// </returns>
        protected bool IsLoopbackIpAddress(IPAddress ipAddress)
        {
            string msg = "::IsLocalIpAddress";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                LogMessageCategory.Entry, className + msg);
            try
            {
                if (IPAddress.IsLoopback(ipAddress))
                {
                    return true;
                }
                if (ipAddress == IPAddress.Any)
                {
                    return true;
                }
                // This does a DNS lookup of the local host on every call. Resolution errors are
                // logged and yield false.
                IPAddress[] localIP = Dns.GetHostAddresses(Dns.GetHostName());
                // test if any host IP equals to any local IP or to localhost
                foreach (IPAddress localAddress in localIP)
                {
                    if (ipAddress.Equals(localAddress))
                    {
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning,
                    LogMessageCategory.Warning, className + msg + ": " + e.ToString());
            }
            return false;
        } // end IsLoopbackIpAddress

        /// <summary>
        /// Parses the current XmlReader and assigns each nodes value to its corresponding property.
        /// </summary>
        /// <param name="reader"></param>
        protected override void ParseXml(XmlReader reader)
        {
            string msg = "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                LogMessageCategory.Entry, className + msg);
            //
            string s = string.Empty;
            switch (reader.Name)
            {
                case XML_RemoteIpAddress:
                    RemoteIpAddress = GetXmlText(reader);
                    Debugging.TRACE_EVENT(TraceEventType.Information,
                        LogMessageCategory.Entry,
                        className + msg + ": " + reader.Name + ": " + RemoteIpAddress);
                    break;
                case XML_RemotePort:
                    s = GetXmlText(reader);
                    // int.Parse throws on empty or non-numeric text, and the exception is not
                    // caught here.
                    RemotePort = int.Parse(s);
                    Debugging.TRACE_EVENT(TraceEventType.Information,
                        LogMessageCategory.Entry,
                        className + msg + ": " + reader.Name + ": " + s);
                    break;
                case XML_NetworkProtocol:
                    s = GetXmlText(reader);
                    NetworkProtocol = (NetworkProtocolType)Enum.Parse(typeof(NetworkProtocolType), s);
                    Debugging.TRACE_EVENT(TraceEventType.Information,
                        LogMessageCategory.Entry,
                        className + msg + ": " + reader.Name + ": " + s);
                    break;
                case XML_SocketTimeOut:
                    s = GetXmlText(reader);
                    SocketTimeOut = int.Parse(s);
                    Debugging.TRACE_EVENT(TraceEventType.Information,
                        LogMessageCategory.Entry,
                        className + msg + ": " + reader.Name + ": " + s);
                    break;
                case XML_SendBufferSize:
                    s = GetXmlText(reader);
                    SendBufferSize = int.Parse(s);
                    Debugging.TRACE_EVENT(TraceEventType.Information,
                        LogMessageCategory.Entry,
                        className + msg + ": " + reader.Name + ": " + s);
                    break;
                // These are older element names. A document containing both the old and new name
                // applies whichever appears last.
                case "SocketTimeout": // backward compatible
                    s = GetXmlText(reader);
                    SocketTimeOut = int.Parse(s);
                    Debugging.TRACE_EVENT(TraceEventType.Information,
                        LogMessageCategory.Entry,
                        className + msg + ": " + reader.Name + ": " + s);
                    break;
                case "Buffer": // backward compatible
                    s = GetXmlText(reader);
                    SendBufferSize = int.Parse(s);
                    Debugging.TRACE_EVENT(TraceEventType.Information,
                        LogMessageCategory.Entry,
                        className + msg + ": " + reader.Name + ": " + s);
                    break;
                case XML_SendTimeOut:
                    s = GetXmlText(reader);
                    SendTimeOut = int.Parse(s);
                    Debugging.TRACE_EVENT(TraceEventType.Information,
                        LogMessageCategory.Entry,
                        className + msg + ": " + reader.Name + ": " + s);
                    break;
                case XML_ReceiveTimeOut:
                    s = GetXmlText(reader);
                    ReceiveTimeOut = int.Parse(s);
                    Debugging.TRACE_EVENT(TraceEventType.Information,
                        LogMessageCategory.Entry,
                        className + msg + ": " + reader.Name + ": " + s);
                    break;
                case XML_ReceiveBufferSize:
                    s = GetXmlText(reader);
                    ReceiveBufferSize = int.Parse(s);
                    Debugging.TRACE_EVENT(TraceEventType.Information,
                        LogMessageCategory.Entry,
                        className + msg + ": " + reader.Name + ": " + s);
                    break;
                case XML_MulticastTimeToLive:
                    s = GetXmlText(reader);
                    MulticastTimeToLive = int.Parse(s);
                    Debugging.TRACE_EVENT(TraceEventType.Information,
                        LogMessageCategory.Entry,
                        className + msg + ": " + reader.Name + ": " + s);
                    break;
                case XML_MulticastAdapterIndex:
                    s = GetXmlText(reader);
                    MulticastAdapterIndex = int.Parse(s);
                    Debugging.TRACE_EVENT(TraceEventType.Information,
                        LogMessageCategory.Entry,
                        className + msg + ": " + reader.Name + ": " + s);
                    break;
                case XML_Blocking:
                    s = GetXmlText(reader);
                    Blocking = bool.Parse(s);
                    Debugging.TRACE_EVENT(TraceEventType.Information,
                        LogMessageCategory.Entry,
                        className + msg + ": " + reader.Name + ": " + s);
                    break;
                default: // check base class
                    base.ParseXml(reader);
                    break;
            } // end switch
        } // end ParseXml

        /// <summary>
        /// Adds key/values to the hashtable for JSON serialization
        /// </summary>
        /// <param name="hashtable">Contains the hashtable to marshal</param>
        protected override void ToHashtable(Hashtable hashtable)
        {
            string msg = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                LogMessageCategory.Entry, className + msg);
            //
            base.ToHashtable(hashtable);
            // Socket Common
            hashtable.Add(XML_RemoteIpAddress, RemoteIpAddress);
            // Hashtable.Add throws on a duplicate key, so a base class that already added one of
            // these keys would fail.
            hashtable.Add(XML_RemotePort, RemotePort);
            hashtable.Add(XML_NetworkProtocol, NetworkProtocol);
            hashtable.Add(XML_SocketTimeOut, SocketTimeOut);
            hashtable.Add(XML_SendBufferSize, SendBufferSize);
            hashtable.Add(XML_SendTimeOut, SendTimeOut);
            hashtable.Add(XML_ReceiveTimeOut, ReceiveTimeOut);
            hashtable.Add(XML_ReceiveBufferSize, ReceiveBufferSize);
            //
            hashtable.Add(XML_MulticastTimeToLive, MulticastTimeToLive);
            hashtable.Add(XML_MulticastAdapterIndex, MulticastAdapterIndex);
            //
            hashtable.Add(XML_Blocking, Blocking);
        } // end ToHashtable

        /// <summary>
        /// Assigns each Hashtable entry to it corresponding property value.
        /// </summary>
        /// <param name="entry">A key/value pair that contains the name and value
        /// of a property to assign.</param>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            string msg = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                LogMessageCategory.Entry, className + msg);
            switch ((string)entry.Key)
            {
                // Socket Common
                case XML_RemoteIpAddress:
                    RemoteIpAddress = (string)entry.Value;
                    break;
                case XML_RemotePort:
                    // Numbers arrive as Double, as produced by a JSON parser, and are truncated
                    // toward zero. For example, 502.9 becomes 502. Any other boxed type throws
                    // InvalidCastException.
                    RemotePort = (int)(Double)entry.Value;
                    break;
                case XML_NetworkProtocol:
                    // The protocol is stored as its numeric enum value, unlike the XML form, which
                    // stores the name.
                    NetworkProtocol = (NetworkProtocolType)(int)(Double)entry.Value;
                    break;
                case XML_SocketTimeOut:
                    SocketTimeOut = (int)(Double)entry.Value;
                    break;
                case XML_SendBufferSize:
                    SendBufferSize = (int)(Double)entry.Value;
                    break;
                case "SocketTimeout": // backward compatible
                    SocketTimeOut = (int)(Double)entry.Value;
                    break;
                case "Buffer": // backward compatible
                    SendBufferSize = (int)(Double)entry.Value;
                    break;
                case XML_SendTimeOut:
                    SendTimeOut = (int)(Double)entry.Value;
                    break;
                case XML_ReceiveTimeOut:
                    ReceiveTimeOut = (int)(Double)entry.Value;
                    break;
                case XML_ReceiveBufferSize:
                    ReceiveBufferSize = (int)(Double)entry.Value;
                    break;
                case XML_MulticastTimeToLive:
                    MulticastTimeToLive = (int)(Double)entry.Value;
                    break;
                case XML_MulticastAdapterIndex:
                    MulticastAdapterIndex = (int)(Double)entry.Value;
                    break;
                case XML_Blocking:
                    Blocking = (bool)entry.Value;
                    break;
                default: // check base class
                    base.FromHashtable(entry);
                    break;
            } // end switch
        } // end FromHashtable

        #endregion protected methods

        #region private methods

        private void setRemoteEndPoint(NetworkDeviceEndPoint value)
        {
            string msg = "::setRemoteEndPoint";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                LogMessageCategory.Entry, className + msg);

            // The endpoint object is recreated if it was null, so the property setters below
            // always have an object to write into.
            if (remoteEndPoint == null)
            {
                remoteEndPoint = new NetworkDeviceEndPoint();
            }

            string initialIpAddress = string.Empty;
            int initialPort = 0;
            // A null value turns into an empty address and port 0 rather than clearing the
            // endpoint.
            if (value != null)
            {
                initialIpAddress = value.AddressString;
                initialPort = value.Port;
            }
            //
            if (Connected == true) 
            {
                // When connected, the port is closed and then reopened with the new address and
                // port. A failed reconnect is only logged and leaves the port closed with the new
                // values kept.
                Close(className + msg);
                NetworkDeviceEndPoint lastValidEndPoint = remoteEndPoint;
                // Going through the properties means that, once closed, each setter stores its
                // value without reconnecting.
                RemoteIpAddress = initialIpAddress;
                RemotePort = initialPort;
                try
                {
                    Connect();
                }
                catch (Exception e)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning,
                        LogMessageCategory.Warning, className + msg
                        + ": Failed to connect to new RemoteEndPoint: " + value.ToString()
                        + ", old value: " + lastValidEndPoint.ToString()
                        + ", because " + e.ToString());
                }
            }
            else
            {
                RemoteIpAddress = initialIpAddress;
                RemotePort = initialPort;
            }
        } // end setRemoteEndPoint

        private void setRemoteIpAddress(string value)
        {
            string msg = "::setRemoteIpAddress";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                LogMessageCategory.Entry, className + msg);

            if (RemoteEndPoint == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning,
                    LogMessageCategory.Warning,
                    className + msg + ": networkDeviceEndPoint == null");
            }
            else if (Connected == true)
            {
                // Changing the address while connected closes and reconnects the port. On failure
                // the new address stays and the port remains closed. The old address is kept only
                // for the log.
                Close(className + msg);
                string lastValidRemoteIpAddress = RemoteEndPoint.AddressString;
                RemoteEndPoint.AddressString = value;
                try
                {
                    Connect();
                }
                catch (Exception e)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning,
                        LogMessageCategory.Warning, className + msg
                        + ": Failed to connect to new RemoteIpAddress: " + value
                        + ", old value: " + lastValidRemoteIpAddress
                        + ", because " + e.ToString());
                }
            }
            else
            {
                RemoteEndPoint.AddressString = value;
            }
        } // end setRemoteIpAddress

        private void setRemotePort(int value)
        {
            string msg = "::setRemotePort";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                LogMessageCategory.Entry, className + msg + ": " + value);
            //
            if (RemoteEndPoint == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning,
                    LogMessageCategory.Warning,
                    className + msg + ": networkDeviceEndPoint == null");
            }
            else if (Connected == true)
            {
                // Same close, assign and reconnect sequence as for the address. A failure leaves
                // the new port set and the connection closed.
                Close(className + msg);
                int lastValidRemotePort = RemoteEndPoint.Port;
                RemoteEndPoint.Port = value;
                try
                {
                    Connect();
                }
                catch (Exception e)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning,
                        LogMessageCategory.Warning, className + msg
                        + ": Failed to connect to new RemotePort: " + value.ToString()
                        + ", old value: " + lastValidRemotePort.ToString()
                        + ", because " + e.ToString());
                }
            }
            else
            {
                RemoteEndPoint.Port = value;
            }
        } // end setRemotePort

        private void setNetworkProtocol(NetworkProtocolType value)
        {
            string msg = "::setNetworkProtocol";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                LogMessageCategory.Entry, className + msg + ": " + value);
            //
            switch (value)
            {
                case NetworkProtocolType.RTP:
                    DataStats.Protocol = ProtocolTransferStatistics.ProtocolType.UDP;
                    break;
                case NetworkProtocolType.TCP:
                    DataStats.Protocol = ProtocolTransferStatistics.ProtocolType.TCP;
                    break;
                case NetworkProtocolType.UDP:
                    DataStats.Protocol = ProtocolTransferStatistics.ProtocolType.UDP;
                    break;
                case NetworkProtocolType.unknown:
                    DataStats.Protocol = ProtocolTransferStatistics.ProtocolType.unknown;
                    break;
                default:
                    DataStats.Protocol = ProtocolTransferStatistics.ProtocolType.unknown;
                    break;
            }
            //
            if (Connected == true)
            {
                Close(className + msg);
                NetworkProtocolType lastValidProtocol = networkProtocol;
                // The field is written directly because the NetworkProtocol setter would call back
                // into this method.
                networkProtocol = value;
                try
                {
                    Connect();
                }
                catch (Exception e)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning,
                        LogMessageCategory.Warning, className + msg
                        + ": Failed to connect to new NetworkProtocol: " + value.ToString()
                        + ", old value: " + lastValidProtocol.ToString()
                        + ", because " + e.ToString());
                }
            }
            else
            {
                networkProtocol = value;
            }

        } // end setNetworkProtocol

        private void setMulticastAdapterIndex(int value)
        {
            string msg = "::setMulticastAdapterIndex";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                LogMessageCategory.Entry, className + msg);
            //
            // change to a new positive value while connected
            if ((Connected == true) && (value >= 0))
            {
                Close(className + msg);
                int lastValidAdapterIndex = multicastAdapterIndex;
                multicastAdapterIndex = value;
                try
                {
                    Connect();
                }
                catch (Exception e)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning,
                        LogMessageCategory.Warning, className + msg
                        + ": Failed to connect to new MulticastAdapterIndex: " + value.ToString()
                        + ", old value: " + lastValidAdapterIndex.ToString()
                        + ", because " + e.ToString());
                }
            }
            else
            {
                multicastAdapterIndex = value;
            }
        } // end setMulticastAdapterIndex

        private void waitForResetEventAsyncConnectDone(int millisecondsTimeOut)
        {
            string msg = "::waitForResetEventAsyncConnectDone";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                LogMessageCategory.Entry, className + msg);
            if (connectDone == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 
                    LogMessageCategory.Warning,
                    className + msg + ": connectDone == null");
                return;
            }
            // Blocks up to SocketTimeOut ms for connectCallback to signal; the result is not
            // checked, so a timeout is detected afterwards by the Connected test in
            // OpenConnection. With the default of 3000 a silent host fails after about 3 seconds.
            // The event is then disposed and cleared, so the next connect attempt allocates a
            // fresh one.
            connectDone.WaitOne(millisecondsTimeOut, true);
            if (connectDone != null)
            {
                connectDone.Dispose();
                connectDone = null;
            }
        } // end waitForResetEventAsyncConnectDone

        /// <summary>
        /// The ConnectCallback is invoked when the connection attempt
        /// completes or times out.
        /// </summary>
        private void connectCallback(IAsyncResult ar)
        {
            string msg = "::connectCallback";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                LogMessageCategory.Entry, className + msg);
            try
            {
                if (ar == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning,
                        LogMessageCategory.Warning, className + msg + ": ar == null");
                    throw new ArgumentNullException(className + msg + ": ar == null");
                }
                object[] asyncState = ar.AsyncState as object[];
                if (asyncState == null || asyncState.Length != 2)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning,
                        LogMessageCategory.Warning, className + msg
                        + ": asyncState == null || asyncState.Length != 2");
                    throw new ArgumentNullException(className + msg
                        + ": asyncState == null || asyncState.Length != 2");
                }
                System.Net.Sockets.Socket socket = asyncState[0] as System.Net.Sockets.Socket;
                // EndConnect is called only when the socket reports connected. A refused or
                // timed-out attempt is never ended here, so its error never surfaces as an
                // exception from this callback.
                if ((socket != null) && (socket.Connected == true))
                {
                    socket.EndConnect(ar);
                }
                ManualResetEvent resetEvent = asyncState[1] as ManualResetEvent;
                if ((resetEvent != null) &&
                    (resetEvent.SafeWaitHandle != null) &&
                    (resetEvent.SafeWaitHandle.IsClosed == false))
                {
                    // The handle check matters because the waiting thread disposes the event once
                    // its wait times out. A late callback must not signal a closed handle.
                    resetEvent.Set();
                }
                // The stopwatch is shared with CloseConnection, so the elapsed time logged here
                // measures from the most recent Restart by either method.
                stopwatch.Stop();
                Debugging.TRACE_EVENT(TraceEventType.Information,
                    LogMessageCategory.Connect, className + msg
                    + ": " + stopwatch.ElapsedMilliseconds.ToString());
            }
            catch (Exception e)
            {
                string errorMsg = ": Failed to create network connection: " +
                    Environment.NewLine + e.ToString();
                Debugging.TRACE_EVENT(TraceEventType.Error,
                    LogMessageCategory.Error, className + msg + errorMsg);
            }
        } // end connectCallback

        /// <summary>
        /// Writes a sequence of bytes to the current stream and 
        /// advances the current position within this stream by the number of 
        /// bytes written. The current call blocks (thread enters sleep)
        /// until all the requested data is sent or the time-out is reached.
        /// </summary>
        /// <param name="buffer">An array of bytes. This method copies count bytes from buffer to the current stream.</param>
        /// <param name="offset">The zero-based byte offset in buffer at which to begin copying bytes to the current stream.</param>
        /// <param name="count">The number of bytes to be written to the current stream.</param>
        /// <returns>
        /// Returns <see cref="int"/> The number of bytes written or an error
        /// code if an error was found.
        /// </returns>
        private int sendSynchronously(byte[] buffer, int offset, int count)
        {
            string msg = "::sendSynchronously";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                LogMessageCategory.Entry, className + msg);
            //
            int bytes = count;

            lock (SendLock)
            {
                try
                {
                    if (buffer == null)
                    {
                        throw new ArgumentNullException("buffer == null");
                    }
                    if (count < 1)
                    {
                        throw new ArgumentOutOfRangeException("count < 1");
                    }
                    if (Socket == null)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Error,
                            LogMessageCategory.Error,
                            className + msg + ": Socket == null");
                        // A return value of -1 reaches Write, which adds count + 1 to TxLostBytes.
                        // For example, a count of 10 adds 11.
                        return -1;
                    }
                    if (Loopback == true)
                    {
                        // In loopback mode the socket is bound but not connected, so each datagram
                        // needs an explicit destination.
                        bytes = Socket.SendTo(buffer, offset, count, SocketFlags.None, RemoteEndPoint);
                    }
                    else
                    {
                        bytes = Socket.Send(buffer, offset, count, SocketFlags.None);
                    }
                    // A short send is raised as a general Exception so that the handler below logs
                    // it and returns 0. Only SocketException propagates to the caller.
                    if (bytes != count)
                    {
                        // sent less than count bytes
                        throw new Exception("bytes != count");
                    }
                }
                catch (SocketException se)
                {
                    bytes = 0;
                    Debugging.TRACE_EVENT(TraceEventType.Warning,
                        LogMessageCategory.Warning,
                        className + msg + ": " + se.ToString());
                    // Rethrowing with "throw se" resets the stack trace. Callers see it as coming
                    // from this method.
                    throw se;
                }
                catch (Exception e)
                {
                    bytes = 0;
                    Debugging.TRACE_EVENT(TraceEventType.Warning,
                        LogMessageCategory.Warning,
                        className + msg + ": " + e.ToString());
                }
            }
            return bytes;
        } // end sendSynchronously

        /// <summary>
        /// Writes a sequence of bytes to the current stream asynchronously.
        /// Call <code>onAsyncDataSend</code> as callback to receive completion
        /// status.
        /// </summary>
        /// <param name="buffer">An array of bytes. This method copies size bytes from buffer to the current stream.</param>
        /// <param name="offset">The zero-based byte offset in buffer at which to begin copying bytes to the current stream.</param>
        /// <param name="size">The number of bytes to be written to the current stream.</param>
        private void asyncBeginSend(byte[] buffer, int offset, int size)
        {
            string msg = "::asyncBeginSend";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                LogMessageCategory.Entry, className + msg);
            //
            try
            {
                if (sendDone == null)
                {
                    sendDone = new ManualResetEvent(false);
                }
                TxBytes = 0;
                SocketError errorCode;
                Socket.BeginSend(buffer, offset, size, SocketFlags.None, out errorCode,
                    asyncSendCallback, new object[] { Socket, sendDone, TxBytes, size });
                waitForResetEventAsyncSendDone(SendTimeOut);
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning,
                    LogMessageCategory.Warning,
                    className + msg + ": Exception caught - " + e.Message);
                TxBytes = 0;
                // When BeginSend itself throws, the whole request is counted as lost.
                TxLostBytes += size;
            }
        } // end asyncBeginSend

        private void waitForResetEventAsyncSendDone(int millisecondsTimeOut)
        {
            string msg = "::waitForResetEventAsyncSendDone";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                LogMessageCategory.Entry, className + msg);

            if (sendDone == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning,
                    LogMessageCategory.Warning,
                    className + msg + ": sendDone == null");
                return;
            }
            // The result of WaitOne is ignored. When the send does not finish within SendTimeOut
            // ms, Write still returns, and the callback may update TxBytes and TxLostBytes later.
            // A SendTimeOut of 0 makes this wait return at once.
            sendDone.WaitOne(millisecondsTimeOut, false);
            if (sendDone != null)
            {
                sendDone.Dispose();
                sendDone = null;
            }
        } // end waitForResetEventAsyncSendDone

        /// <summary>
        /// Invoked when an asynchronous send operation completes.
        /// </summary>
        private void onAsyncDataSend(IAsyncResult ar)
        {
           string msg = "::onAsyncDataSend";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                LogMessageCategory.Entry, className + msg);

            // call EndSend on the original socket object to get
            // the sent data length (do NOT call EndSend on a different socket object!)
            if (ar == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning,
                    LogMessageCategory.Warning,
                    className + msg + ": IAsyncResult ar is null");
                throw new ArgumentNullException(className + msg + ": ar == null");
            }
            object[] asyncState = ar.AsyncState as object[];
            if (asyncState == null || asyncState.Length != 4)
            {
                throw new ArgumentNullException(className + msg
                    + ": asyncState == null || asyncState.Length != 4");
            }
            Socket socket = asyncState[0] as System.Net.Sockets.Socket;
            if (socket == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning,
                    LogMessageCategory.Warning,
                    className + msg + ": socket == null");
                throw new ArgumentNullException(className + msg + ": socket == null");
            }
            // EndSend must be called on the socket that began the send, which is why that socket
            // travels in the state object rather than being read from the Socket property.
            try
            {
                TxBytes = socket.EndSend(ar);
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning,
                    LogMessageCategory.Warning,
                    className + msg + ": Exception caught - " + e.Message);
                TxBytes = 0;
            }
            asyncState[2] = TxBytes;
            // update public properties
            int bytes = (int)asyncState[3];
            // Lost bytes are the requested size minus the bytes actually sent. For example, with
            // size 1024 and 1000 sent, TxLostBytes grows by 24.
            TxLostBytes += bytes - TxBytes;
            ManualResetEvent resetEvent = asyncState[1] as ManualResetEvent;
            if ((resetEvent != null) &&
                (resetEvent.SafeWaitHandle != null) &&
                (resetEvent.SafeWaitHandle.IsClosed == false))
            {
                resetEvent.Set();
            }
        } // end onAsyncDataSend

        private void asynBeginReceive()
        {
            string msg = "::asynBeginReceive";
            Debugging.TRACE_EVENT(TraceEventType.Verbose,
                LogMessageCategory.Entry, className + msg);
            //
            try
            {
                RxBytes = 0;
                AsyncReceiveBuffer asyncReceiveBuffer = new AsyncReceiveBuffer(Socket);
                Socket.BeginReceive(asyncReceiveBuffer.Buffer, 0, asyncReceiveBuffer.BufferSize,
                    SocketFlags.None, asyncReceiveCallback, asyncReceiveBuffer);
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning,
                    LogMessageCategory.Warning,
                    className + msg + ": Exception caught - " + e.Message);
                RxBytes = 0;
            }
        } // end asynBeginReceive

        /// <summary>
        /// The ReceiveCallback updates members of RemoteEndPoint
        /// NetworkInterface with data received from the interface asynchronously.
        /// </summary>
        private void onAsynDataReceive(IAsyncResult ar)
        {
            // The lock serialises completion callbacks so that RxBytes and the next BeginReceive
            // are not handled concurrently.
            lock (ReceiveLock)
            {
                string msg = "::onAsynDataReceive";
                Debugging.TRACE_EVENT(TraceEventType.Verbose,
                    LogMessageCategory.Entry, className + msg);
                //
                if (ar == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning,
                        LogMessageCategory.Warning,
                        className + msg + ": IAsyncResult ar is null");
                    return;
                }
                if (ar.AsyncState is AsyncReceiveBuffer == false)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning,
                        LogMessageCategory.Warning,
                        className + msg + ": (ar.AsyncState is AsyncReceiveBuffer) == false");
                    return;
                }
                AsyncReceiveBuffer asyncReceiveBuffer =
                    (AsyncReceiveBuffer)ar.AsyncState;
                if (asyncReceiveBuffer == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning,
                        LogMessageCategory.Warning,
                        className + msg + ": AsyncReceiveBuffer object is null.");
                    return;
                }
                if (asyncReceiveBuffer.Buffer.Length == 0)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning,
                        LogMessageCategory.Warning,
                        className + msg + ": AsyncReceiveBuffer.Buffer.Length <= 0.");
                    return;
                }
                if (asyncReceiveBuffer.WorkSocket == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning,
                        LogMessageCategory.Warning,
                        className + msg + ": asyncReceiveBuffer.WorkSocket is null");
                    return;
                }
                // The work socket is checked separately from Connected because a reconnect may
                // have replaced Socket while this receive was pending.
                if (asyncReceiveBuffer.WorkSocket.Connected == false)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Information,
                        LogMessageCategory.Connect,
                        className + msg + ": asyncReceiveBuffer.WorkSocket.Connected is false");
                    return;
                }
                if (Connected == false)
                {
                    string rxErrorMsg = ": Received message when not connected.";
                    Debugging.TRACE_EVENT(TraceEventType.Information,
                        LogMessageCategory.Connect,
                        className + msg + rxErrorMsg);
                    return;
                }
                try
                {
                    // Read data from the client socket. 
                    RxBytes = asyncReceiveBuffer.WorkSocket.EndReceive(ar);
                    // Each completed receive starts the next one, so reading continues until an
                    // error or a disconnect stops the chain. The received bytes are only counted
                    // into RxBytes.
                    asynBeginReceive(); // read more data
                }
                catch (Exception e)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning,
                        LogMessageCategory.Warning,
                        className + msg + ": Exception caught - " + e.Message);
                    return;
                }
            }
        } // end onAsynDataReceive

        class AsyncReceiveBuffer
        {
            const string className = "AsyncReceiveBuffer";
            /// <summary>
            /// This size is used for receive buffers, so each BeginReceive reads at most 1024
            /// bytes.
            /// </summary>
            const int ASYNCHRONOUS_SEND_BUFFER_SIZE = 1024;
            /// <summary>
            /// Gets/sets the workSocket
            /// </summary>
            public Socket WorkSocket { get; set; }
            /// <summary>
            /// Gets/sets the BufferSize
            /// </summary>
            public int BufferSize { get; set; }
            /// <summary>
            /// Gets/sets the byte array buffer used to receive data
            /// </summary>
            public byte[] Buffer { get; set; }
            /// <summary>
            ///  Gets/sets the StringBuilder to receive data
            /// </summary>
            public StringBuilder StringBuffer { get; set; }

            /// <summary>
            /// Default constructor
            /// </summary>
            /// <param name="workSocket">Target socket</param>
            public AsyncReceiveBuffer(Socket workSocket)
            {
                string msg = "::AsyncReceiveBuffer";
                Debugging.TRACE_EVENT(TraceEventType.Verbose,
                    LogMessageCategory.Entry, className + msg);

                BufferSize = ASYNCHRONOUS_SEND_BUFFER_SIZE;
                Buffer = new byte[BufferSize];
                StringBuffer = new StringBuilder();
                WorkSocket = workSocket;
            } // end constructor
        } // end class AsyncReceiveBuffer

        #endregion private methods
    } // end class InterfaceSocket
} // end namespace CommonLibrary.IO
