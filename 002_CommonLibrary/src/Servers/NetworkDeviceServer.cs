/*
 * Runs a network server that either receives UDP datagrams or accepts TCP connections on a
 * configured address and port. It passes every received block of bytes to the ClientDataReceived
 * event, and it can send data to one client, a list of clients or all TCP clients. For TCP,
 * StartListening starts one background task that binds a TcpListener, retrying every ten seconds,
 * then accepts clients in a loop and starts one reading task per client through listen. Three
 * parallel lists hold each client's connection, its address text and its statistics at the same
 * index, and the send, accept and removal paths change them under tcpListenerClientListLock. One
 * cancellation token, replaced on each TCP start, is checked by the accept task and by the reading
 * tasks; StopListening cancels it and waits a bounded time. Changing the address, port, protocol
 * or endpoint while running stops and restarts listening, and the settings round-trip through XML
 * and hashtables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;  
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using CommonLibrary.BaseTypes;
using CommonLibrary.IO;
using CommonLibrary.Protocol;
using CommonLibrary.Utilities;

namespace CommonLibrary.Servers
{
    /// <summary>
    /// Builds on InformationServer, which supplies IsRunning and the base StartListening and
    /// StopListening. This class owns the UDP and TCP sockets, the client lists and the background
    /// tasks. Its members can be called from any thread while the accept task and the reading tasks
    /// are running.
    /// </summary>
    public class NetworkDeviceServer :
        InformationServer
    {
        #region fields

        /// <summary>
        /// Appears in every trace message. InitializeProperties also uses it as the XML end element
        /// name and as the default Description.
        /// </summary>
        private const string className = nameof( NetworkDeviceServer );

        /// <summary>
        /// The names in this group are both XML element names and hashtable keys. WriteXml,
        /// ParseXml, ToHashtable and FromHashtable stay in step only while all four use the same
        /// constant for each setting.
        /// </summary>
        private const string XML_IpAddress = "IpAddr";

        /// <summary>
        /// Protected, unlike its neighbours, so derived classes can use it. The Port setter also
        /// passes it to OnPropertyChanged, and that works because its text is the same as the
        /// property name.
        /// </summary>
        protected const string XML_Port = "Port";

        private const string XML_NetworkProtocol = "Prtcl";

        private const string XML_AllowSameIpMultipleConnections = "AllowSameIpMultiple";

        private const string XML_Encoding = "Encoding";

        private const string XML_Description = "Description";

        /// <summary>
        /// Holds one statistics object per accepted TCP client. Its index matches the client's
        /// index in tcpListenerClientList and tcpListenerClients. Removal by index in the send
        /// paths, RemoveClient and removeTcpListenerClient takes the same index from all three
        /// lists, so that a later getTcpListenerClientIndex result points at the right entry.
        /// </summary>
        private List< IDataTranscieverStatistics > dataStats;

        /// <summary>
        /// InitializeProperties creates it unbound. For UDP, StartListening replaces it with a
        /// socket bound to EndPoint. StopListening, Dispose and a failing receive callback close it
        /// and set it to null, and udpClientDataReceived checks for that null before using it.
        /// </summary>
        private UdpClient udpClient;

        /// <summary>
        /// Only the listener task creates and starts this listener. StopListening stops it and
        /// drops it; stopping makes a blocked AcceptTcpClient throw SocketException, which ends the
        /// accept loop.
        /// </summary>
        private TcpListener tcpListener;

        /// <summary>
        /// Connections accepted by the listener task, appended in arrival order.
        /// </summary>
        private List< TcpClient > tcpListenerClientList;

        /// <summary>
        /// Address text of each client, without its port, at the same index as the connection. The
        /// TcpListenerClients property shows this list, and ToString prints it.
        /// </summary>
        private List< string > tcpListenerClients;

        /// <summary>
        /// Guards the three client lists. C# lock is re-entrant on one thread, so
        /// sendStreamData(byte[], TcpClient) can take it again while a broadcast or targeted send
        /// already holds it.
        /// </summary>
        private object tcpListenerClientListLock;

        /// <summary>
        /// The accept task started by StartListening for TCP. IsListening is true while this task
        /// has not completed.
        /// </summary>
        private Task taskTcpListener;

        /// <summary>
        /// One reading task per accepted client. The accept task adds them through listen;
        /// disposeTcpClientListenerTasks waits for them and then clears the list.
        /// </summary>
        private List<Task> tcpClientListenerTasks;

        /// <summary>
        /// Created anew on each TCP start. Cancelling it ends the accept loop and the reading loops
        /// at their next checkForCancellation.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;

        /// <summary>
        /// Copied from the source at each TCP start. The accept task and the reading tasks read
        /// this field on every check, and it is also passed to Task.Factory.StartNew.
        /// </summary>
        private CancellationToken cancellationTokenSourceToken;

        /// <summary>
        /// Backing field for NetworkProtocol. StartListening only starts for UDP or TCP; any other
        /// value throws NotSupportedException there.
        /// </summary>
        private NetworkProtocolType networkProtocol;

        /// <summary>
        /// Holds the address and port. IpAddress and Port read and write through it, and
        /// StartListening and RemoveClient use it where an IPEndPoint is expected.
        /// </summary>
        private NetworkDeviceEndPoint endPoint;

        #endregion Fields

        #region events

        /// <summary>
        /// Raised from the TCP reading tasks and from the UDP receive callback. Handlers therefore
        /// run on those background threads, and a slow handler delays the next read from that
        /// client.
        /// </summary>
        public event EventHandler< ClientDataReceivedEventArgs > ClientDataReceived;

        /// <summary>
        /// Raised by the accept loop after the client is stored in the lists, and before its
        /// reading task starts.
        /// </summary>
        public event EventHandler< IPEndPointEventArgs > ClientAdded;

        /// <summary>
        /// Raised by RemoveClient at most once per call, after the lock is released.
        /// </summary>
        public event EventHandler< IPEndPointEventArgs > ClientRemoved;

        #endregion

        #region properties

        /// <summary>
        /// Ignored by the XML serializer because IpAddress and Port carry its parts.
        /// </summary>
        [ XmlIgnore ]
        public virtual NetworkDeviceEndPoint EndPoint
        {
            get
            {
                return endPoint;
            }
            set
            {
                if ( endPoint != value )
                {
                    // setEndPoint copies the address and port of value into the endpoint object
                    // already held, so value itself is not kept. A null value clears the address
                    // to empty text and sets the port to 0.
                    setEndPoint( value );
                    OnPropertyChanged(nameof(EndPoint));
                }
            }
        }

        /// <summary>
        /// Reads empty text when there is no endpoint. After InitializeProperties, it reads the any
        /// address, 0.0.0.0.
        /// </summary>
        [ XmlElement( XML_IpAddress, IsNullable = false ) ]
        public virtual string IpAddress
        {
            get
            {
                if ( EndPoint == null )
                {
                    Debugging.TRACE_EVENT( TraceEventType.Warning, ( int ) Debugging.PermissionLevel.Warning,
                        $"{className}::{nameof(IpAddress)}.get: {Description} EndPoint == null" );
                    return string.Empty;
                }
                return EndPoint.AddressString;
            }
            set
            {
                if ( EndPoint == null )
                {
                    Debugging.TRACE_EVENT( TraceEventType.Warning, ( int ) Debugging.PermissionLevel.Warning,
                        $"{className}::{nameof(IpAddress)}.set: {Description} EndPoint == null" );
                    return;
                }
                // Acts only when the text changes. setIpAddress restarts listening if the server
                // is running.
                if ( EndPoint.AddressString != value )
                {
                    setIpAddress( value );
                    OnPropertyChanged(nameof(IpAddress));
                }
            }
        }

        /// <summary>
        /// Reads -1 when there is no endpoint. StartListening rejects -1 as out of range.
        /// </summary>
        [ XmlElement( XML_Port, IsNullable = false ) ]
        public virtual int Port
        {
            get
            {
                if ( EndPoint == null )
                {
                    Debugging.TRACE_EVENT( TraceEventType.Warning, ( int ) Debugging.PermissionLevel.Warning,
                        $"{className}::{nameof(Port)}.get: {Description} EndPoint == null" );
                    return -1;
                }
                return EndPoint.Port;
            }
            set
            {
                if ( EndPoint == null )
                {
                    Debugging.TRACE_EVENT( TraceEventType.Warning, ( int ) Debugging.PermissionLevel.Warning,
                        $"{className}::{nameof(Port)}.set: {Description} EndPoint == null" );
                    return;
                }
                // Acts only on a change. setPort restarts listening if the server is running.
                if ( EndPoint.Port != value )
                {
                    setPort( value );
                    OnPropertyChanged( XML_Port );
                }
            }
        }

        [ XmlElement( XML_NetworkProtocol, IsNullable = false ) ]
        public virtual NetworkProtocolType NetworkProtocol
        {
            get
            {
                return networkProtocol;
            }
            set
            {
                // setNetworkProtocol restarts listening when running, so switching between UDP and
                // TCP takes effect at once.
                if ( networkProtocol != value )
                {
                    setNetworkProtocol( value );
                    OnPropertyChanged(nameof(NetworkProtocol));
                }
            }
        }

        /// <summary>
        /// Ignored by the XML serializer.
        /// </summary>
        [ XmlIgnore ]
        public bool IsListening
        {
            get
            {
                // Once a TCP listener task has been created, it alone decides the result. The
                // result is true during the bind retries as well, before the listener has actually
                // bound.
                if ( taskTcpListener != null )
                {
                    return !taskTcpListener.IsCompleted;
                }
                // UDP has no task, so the result follows the base IsRunning flag.
                if ( NetworkProtocol == NetworkProtocolType.UDP )
                {
                    if ( IsRunning )
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// True by default. When false, a new TCP connection first closes the existing connections
        /// from the same address, and RemoveClient and getTcpListenerClientIndex match remote hosts
        /// by address alone.
        /// </summary>
        [ XmlElement( XML_AllowSameIpMultipleConnections, IsNullable = false ) ]
        public bool AllowSameIpMultipleConnections { get; set; }

        /// <summary>
        /// A read-only wrapper over the live list rather than a snapshot. It shows later changes,
        /// and enumerating it does not take the lock.
        /// </summary>
        [ XmlIgnore ]
        public ReadOnlyCollection< string > TcpListenerClients
        {
            get
            {
                return tcpListenerClients.AsReadOnly();
            }
        }

        /// <summary>
        /// Used by the string SendStreamData overloads to turn text into bytes. It is saved as its
        /// web name and read back with Encoding.GetEncoding.
        /// </summary>
        [ XmlElement( XML_Encoding, IsNullable = false ) ]
        public Encoding Encoding { get; set; }

        /// <summary>
        /// Read-only view of the statistics, in the same order as TcpListenerClients.
        /// </summary>
        [ XmlIgnore ]
        public ReadOnlyCollection< IDataTranscieverStatistics > DataStats
        {
            get
            {
                return dataStats.AsReadOnly();
            }
        }

        /// <summary>
        /// Prefixed into most trace and event log messages so that several servers can be told
        /// apart. It defaults to the class name.
        /// </summary>
        [ XmlElement( XML_Description, IsNullable = false ) ]
        public string Description { get; set; }

        [ XmlIgnore ]
        public virtual string EndpointDescription
        {
            get
            {
                if ( tcpListener == null )
                {
                    return "endpoint," + Description;
                }
                return tcpListener.LocalEndpoint + "," + Description;
            }
        }

        #endregion properties

        #region construction

        /// <summary>
        /// Only traces. The fields are set up in InitializeProperties.
        /// </summary>
        public NetworkDeviceServer()
        {
            string methodName = $"::{nameof(NetworkDeviceServer)}";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                $"{className}{methodName}" );
        }

        #endregion

        #region methods

        /// <summary>
        /// Closes the UDP socket, drops the listener reference, closes every TCP client and then
        /// waits for the reading tasks. Closing the clients first lets reading tasks that are
        /// polling their sockets see the close. disposeTcpClientListenerTasks cancels the token
        /// through cancellationTokenSource, which is why the source is disposed only at the end;
        /// Cancel on a disposed source throws ObjectDisposedException.
        /// </summary>
        public override void Dispose()
        {
            string methodName = $"::{nameof(Dispose)}";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                $"{className}{methodName}" );
            base.Dispose();
            if ( udpClient != null )
            {
                udpClient.Close();
                udpClient = null;
            }
            if ( tcpListener != null )
            {
                tcpListener = null;
            }
            closeTcpListenerClients();
            disposeTcpClientListenerTasks();
            if ( taskTcpListener != null )
            {
                taskTcpListener.Dispose();
                taskTcpListener = null;
            }
            if ( cancellationTokenSource != null )
            {
                cancellationTokenSource.Dispose();
                cancellationTokenSource = null;
            }
        }

        /// <summary>
        /// Encodes the text with Encoding and sends it to every TCP client. It returns silently
        /// when not listening. Under UDP, it reaches only the TCP client list, which the UDP path
        /// does not fill. Null data makes GetBytes throw ArgumentNullException.
        /// </summary>
        public void SendStreamData( string data )
        {
            string methodName = $"::{nameof(SendStreamData)}(String)";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                $"{className}{methodName}" );
            if ( !IsListening )
            {
                return;
            }
            var bytes = Encoding.GetBytes( data );
            sendStreamData( bytes );
        }

        public void SendStreamData( string data, IPEndPoint endPoint )
        {
            string methodName = $"::{nameof(SendStreamData)}(String, TcpClient)";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                $"{className}{methodName}" );
            if ( !IsListening )
            {
                return;
            }
            var bytes = Encoding.GetBytes( data );
            // The byte overload checks IsListening again and chooses between UDP and TCP.
            SendStreamData( bytes, endPoint );
        }

        /// <summary>
        /// Under UDP, sends one datagram to endPoint. Under TCP, writes to the client whose remote
        /// endpoint equals endPoint; IPEndPoint equality compares both address and port. A client
        /// whose write fails is dropped from the lists, and a missing client is only traced.
        /// </summary>
        public void SendStreamData( byte[] data, IPEndPoint endPoint )
        {
            string methodName = $"::{nameof(SendStreamData)}(String, IPEndPoint)";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                $"{className}{methodName}" );
            if ( !IsListening )
            {
                Debugging.TRACE_EVENT( TraceEventType.Warning, ( int ) Debugging.PermissionLevel.Warning,
                    $"{className}{methodName}: not listening" );
                return;
            }
            if ( NetworkProtocol == NetworkProtocolType.UDP )
            {
                sendStreamData( data, endPoint );
                return;
            }
            Exception exception = null;
            var isClientFound = false;
            var isChanged = false;
            // Held for the whole search and write, so no accept or removal can shift the indices
            // in the meantime.
            lock ( tcpListenerClientListLock )
            {
                Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                    $"{className}{methodName}: {Description} taking tcpListenerClientListLock" );
                // With no clients, it returns without tracing that the client was not found.
                if ( tcpListenerClientList == null || tcpListenerClientList.Count <= 0 )
                {
                    Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                        $"{className}{methodName}: {Description} releasing tcpListenerClientListLock" );
                    return;
                }
                try
                {
                    // Walks from the end so that a RemoveAt in the catch below does not move the
                    // entries still to be visited.
                    for ( var index = tcpListenerClientList.Count - 1; index >= 0; index-- )
                    {
                        try
                        {
                            var remoteEndPoint = tcpListenerClientList[ index ].Client.RemoteEndPoint as IPEndPoint;
                            if ( Equals( remoteEndPoint, endPoint ) )
                            {
                                isClientFound = true;
                                // When the write fails, this call traces the error and then throws
                                // InvalidOperationException. The catch below turns that into
                                // removal of the client at this index from all three lists,
                                // without calling Close on it.
                                sendStreamData( data, tcpListenerClientList[ index ] );
                                break;
                            }
                        }
                        catch ( Exception exception2 )
                        {
                            try
                            {
                                Debugging.TRACE_EVENT( TraceEventType.Critical,
                                    ( int ) Debugging.PermissionLevel.Critical,
                                    $"{className}{methodName}: {Description} {exception2.Message}" );
                                // Once removal has succeeded, isChanged makes TcpListenerClients
                                // raise a change after the lock is released. If removal itself
                                // fails, the error is only traced.
                                tcpListenerClientList.RemoveAt( index );
                                tcpListenerClients.RemoveAt( index );
                                dataStats.RemoveAt( index );
                                isChanged = true;
                                continue;
                            }
                            catch ( Exception exception3 )
                            {
                                Debugging.TRACE_EVENT( TraceEventType.Critical,
                                    ( int ) Debugging.PermissionLevel.Critical,
                                    $"{className}{methodName}: {Description} {exception3.Message}" );
                                continue;
                            }
                        }
                    }
                }
                catch ( Exception exception3 )
                {
                    Debugging.TRACE_EVENT( TraceEventType.Error, ( int ) Debugging.PermissionLevel.Error,
                        $"{className}{methodName}: {Description} exception: {exception3.Message}" );
                    exception = exception3;
                }
                Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                    $"{className}{methodName}: {Description} releasing tcpListenerClientListLock" );
            }
            // The exception is rethrown only after the lock has been released, so other threads
            // are not blocked while the caller handles it.
            if ( exception != null )
            {
                throw exception;
            }
            if ( !isClientFound )
            {
                Debugging.TRACE_EVENT( TraceEventType.Warning, ( int ) Debugging.PermissionLevel.Warning,
                    $"{className}{methodName}: {Description} TcpClient not found: {endPoint}" );
            }
            if ( isChanged )
            {
                OnPropertyChanged(nameof(TcpListenerClients));
            }
        }

        public override string ToString()
        {
            string methodName = $"::{nameof(ToString)}";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                $"{className}{methodName}" );
            var localEndpoint = string.Empty;
            if ( tcpListener != null && tcpListener.LocalEndpoint != null )
            {
                localEndpoint = tcpListener.LocalEndpoint.ToString();
            }
            else
            {
                localEndpoint += Port;
            }
            // Encoding does not override ToString, so this gives the type name, such as
            // "System.Text.ASCIIEncoding". Everything after the last dot is kept, which leaves
            // "ASCIIEncoding".
            var encodingName = Encoding.ToString();
            if ( encodingName.Contains( '.' ) )
            {
                var startIndex = encodingName.LastIndexOf( '.' ) + 1;
                encodingName = encodingName.Substring( startIndex );
            }
            var connectMode = "multi-connect";
            if ( !AllowSameIpMultipleConnections )
            {
                connectMode = "single-connect";
            }
            var clients = string.Empty;
            // Each client's address text is appended after a comma, so with no clients the result
            // ends at the connect mode.
            foreach ( var client in tcpListenerClients )
            {
                clients = clients + "," + client;
            }
            return $"{localEndpoint},{encodingName},{connectMode}{clients}";
        }

        /// <summary>
        /// The base writes its elements first; this method then adds its own six elements, in a
        /// fixed order.
        /// </summary>
        public override void WriteXml( XmlWriter writer )
        {
            string methodName = $"::{nameof(WriteXml)}";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                $"{className}{methodName}" );
            base.WriteXml( writer );
            WriteString( writer, XML_IpAddress, IpAddress );
            // Port is written as decimal text, and ParseXml reads it back with int.Parse. Without
            // an endpoint, -1 is written.
            WriteString( writer, XML_Port, Port.ToString() );
            WriteString( writer, XML_NetworkProtocol, NetworkProtocol.ToString() );
            WriteString( writer, XML_AllowSameIpMultipleConnections, AllowSameIpMultipleConnections.ToString() );
            // The encoding is written as its web name, which ParseXml reads back through
            // GetEncoding.
            WriteString( writer, XML_Encoding, Encoding.WebName );
            WriteString( writer, XML_Description, Description.ToString() );
        }

        /// <summary>
        /// The order matters. The lists and the lock must exist before EndPoint is assigned,
        /// because the EndPoint setter runs setEndPoint, which assigns IpAddress and Port. The
        /// endpoint must exist before IpAddress is set, or that setter only traces a warning.
        /// </summary>
        protected override void InitializeProperties()
        {
            string methodName = $"::{nameof(InitializeProperties)}";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                $"{className}{methodName}" );
            ReadXmlEndElementName = className;
            Description = ReadXmlEndElementName;
            tcpClientListenerTasks = new List< Task >();
            // Unbound until StartListening creates a bound one for UDP.
            udpClient = new UdpClient();
            AllowSameIpMultipleConnections = true;
            tcpListenerClients = new List< string >();
            tcpListenerClientList = new List< TcpClient >();
            tcpListenerClientListLock = new object();
            // The new endpoint's address and port are copied into a freshly created endpoint by
            // setEndPoint.
            EndPoint = new NetworkDeviceEndPoint();
            IpAddress = IPAddress.Any.ToString();
            // The protocol starts as unknown. StartListening throws NotSupportedException until
            // UDP or TCP is chosen.
            NetworkProtocol = NetworkProtocolType.unknown;
            dataStats = new List< IDataTranscieverStatistics >();
            Encoding = Encoding.Default;
        }

        /// <summary>
        /// Returns at once when already running. Otherwise it validates the address and port and
        /// then starts either the UDP receive chain or the TCP listener task.
        /// </summary>
        protected override void StartListening()
        {
            string method = $"::{nameof(StartListening)}";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                $"{className}{method}" );
            if ( IsRunning )
            {
                return;
            }
            // IPAddress.Parse is used only as a check. It throws FormatException for text that is
            // not an address, and the parsed result is discarded.
            if ( IpAddress != IPAddress.Any.ToString() )
                IPAddress.Parse (IpAddress);
            // The range is 0 to 65535. The -1 read when there is no endpoint fails here with
            // ArgumentOutOfRangeException.
            if ( Port < 0 || Port > 65535 )
            {
                throw new ArgumentOutOfRangeException($"Port: {Port}");
            }
            if ( NetworkProtocol == NetworkProtocolType.UDP )
            {
                // Binding happens on the calling thread, so a port that is already in use throws
                // here, before base.StartListening is called.
                udpClient = new UdpClient( ( IPEndPoint ) EndPoint );
                // Starts one asynchronous receive. udpClientDataReceived starts the next one each
                // time it completes, so at most one receive is pending.
                udpClient.BeginReceive( new AsyncCallback( udpClientDataReceived ), null );
                Debugging.TRACE_EVENT( TraceEventType.Critical, ( int ) Debugging.PermissionLevel.Critical,
                    $"{className}{method}: {Description} UDP server has started on {EndPoint}. Waiting for a connection..." );
                base.StartListening();
                return;
            }
            if ( NetworkProtocol != NetworkProtocolType.TCP )
            {
                // Reached for unknown or any other value that is neither UDP nor TCP.
                throw new NotSupportedException();
            }
            // A source from an earlier start is disposed before being replaced. Tasks started
            // earlier read the token field, and they see the new token from now on.
            if ( cancellationTokenSource != null )
            {
                cancellationTokenSource.Dispose();
            }
            cancellationTokenSource = new CancellationTokenSource();
            cancellationTokenSourceToken = cancellationTokenSource.Token;
            // Passing the token means that if it is already cancelled before the task is
            // scheduled, the task body never runs.
            taskTcpListener = Task.Factory.StartNew( () =>
            {
                try
                {
                    Debugging.TRACE_EVENT( TraceEventType.Start, ( int ) Debugging.PermissionLevel.Start,
                        $"{className}{method}: taskTcpListener starting" );
                    // Repeats the bind until it succeeds or a stop is requested. An address that
                    // is in use or not available is retried rather than reported to the caller.
                    var complete = false;
                    while ( !complete )
                    {
                        try
                        {
                            // Binds to IpAddress on Port, as the UDP client does; the default
                            // IpAddress is the any address, which takes all interfaces.
                            tcpListener = new TcpListener( IPAddress.Parse( IpAddress ), Port );
                            tcpListener.Start();
                            Debugging.TRACE_EVENT( TraceEventType.Critical, ( int ) Debugging.PermissionLevel.Critical,
                                $"{className}{method}: {Description} TCP server has started on {tcpListener.LocalEndpoint}. Waiting for a connection..." );
                            complete = true;
                            // Raised once the listener is actually bound. IsListening was already
                            // true, because it only looks at whether the task has completed.
                            OnPropertyChanged(nameof(IsListening));
                        }
                        catch ( Exception exception )
                        {
                            if ( tcpListener != null )
                            {
                                tcpListener.Stop();
                                tcpListener = null;
                            }
                            Debugging.TRACE_EVENT( TraceEventType.Error, ( int ) Debugging.PermissionLevel.Error,
                                className + method + ": " + Description + " EndPoint: " + EndPoint + ", Exception: " +
                                exception );
                            // Waits ten seconds between bind attempts. A cancel during the wait is
                            // seen only afterwards, by the check that follows.
                            Thread.Sleep( 10000 );
                            if ( checkForCancellation( cancellationTokenSourceToken ) )
                            {
                                return;
                            }
                        }
                    }
                    while ( true )
                    {
                        // Checked before each accept, so a cancel between two clients ends the
                        // loop before another accept starts.
                        if ( checkForCancellation( cancellationTokenSourceToken ) )
                        {
                            return;
                        }
                        TcpClient client = null;
                        try
                        {
                            // Blocks until a client connects. StopListening stops the listener,
                            // and that makes this call throw SocketException.
                            client = tcpListener.AcceptTcpClient();
                        }
                        catch ( SocketException exception )
                        {
                            Debugging.TRACE_EVENT( TraceEventType.Information, ( int ) Debugging.PermissionLevel.Information,
                                $"{className}{method}: {Description} EndPoint: {EndPoint}, Exception: {exception.Message}" );
                            // If a stop was requested, this throws OperationCanceledException,
                            // which the outer catch treats as a normal stop. If not, a plain
                            // socket error ends the task. In both cases the finally block closes
                            // every client.
                            cancellationTokenSourceToken.ThrowIfCancellationRequested();
                            return;
                        }
                        if ( client == null )
                        {
                            Debugging.TRACE_EVENT( TraceEventType.Warning, ( int ) Debugging.PermissionLevel.Warning,
                                $"{className}{method}: {Description} client == null" );
                            return;
                        }
                        // Checked again because the accept may have completed just as a stop was
                        // requested.
                        if ( checkForCancellation( cancellationTokenSourceToken ) )
                        {
                            return;
                        }
                        // Drops clients whose peers have gone before the new one is added. This
                        // keeps the index-aligned lists from filling with dead connections.
                        var isChanged = updateClientList();
                        if ( !AllowSameIpMultipleConnections )
                        {
                            if ( removeClient( client ) )
                            {
                                isChanged = true;
                            }
                        }
                        // All three lists gain their entry inside one lock, so the new client has
                        // the same index in each.
                        lock ( tcpListenerClientListLock )
                        {
                            Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                                $"{className}{method}: {Description} taking tcpListenerClientListLock" );
                            try
                            {
                                tcpListenerClientList.Add( client );
                                tcpListenerClients.Add( ( ( IPEndPoint ) client.Client.RemoteEndPoint ).Address
                                    .ToString() );
                                // Each client gets its own statistics object. The handler forwards
                                // only its total and lost byte changes as a DataStats change.
                                var transcieverStatistics = new DataTranscieverStatistics();
                                transcieverStatistics.PropertyChanged +=
                                    dataTranscieverStatistics_PropertyChanged;
                                dataStats.Add( transcieverStatistics );
                                OnPropertyChanged(nameof(DataStats));
                            }
                            catch ( Exception exception2 )
                            {
                                Debugging.TRACE_EVENT( TraceEventType.Error,
                                    ( int ) Debugging.PermissionLevel.Error,
                                    $"{className}{method}: {Description} EndPoint: {EndPoint}, Exception: {exception2.Message}" );
                            }
                            Debugging.TRACE_EVENT( TraceEventType.Verbose,
                                ( int ) Debugging.PermissionLevel.Verbose,
                                $"{className}{method}: {Description} releasing tcpListenerClientListLock" );
                        }
                        // Set unconditionally, so the change notification and the client log below
                        // run for every accepted client.
                        isChanged = true;
                        var messageToLog = $"{Description} adding tcp client: {client.Client.RemoteEndPoint}, EndPoint: {EndPoint}, client count: {tcpListenerClientList.Count}";
                        if ( EventLogger != null )
                        {
                            EventLogger.WriteLine( messageToLog);
                        }
                        Debugging.TRACE_EVENT( TraceEventType.Critical, ( int ) Debugging.PermissionLevel.Critical,
                            $"{className}{method}: {Description} {messageToLog}" );
                        if ( isChanged )
                        {
                            OnPropertyChanged(nameof(TcpListenerClients));
                            logTcpClients();
                        }
                        // ClientAdded is raised before the reading task starts. A handler can
                        // therefore send to the client before any of its data has been read.
                        OnClientAdded( ( IPEndPoint ) client.Client.RemoteEndPoint );
                        // Starts the client's reading task and returns, so the loop goes straight
                        // back to accepting.
                        listen( client );
                    }
                }
                catch ( OperationCanceledException exception )
                {
                    Debugging.TRACE_EVENT( TraceEventType.Information, ( int ) Debugging.PermissionLevel.Information,
                        $"{className}{method}: {Description} EndPoint: {EndPoint}, Exception: {exception.Message}" );
                }
                catch ( Exception exception )
                {
                    Debugging.TRACE_EVENT( TraceEventType.Error, ( int ) Debugging.PermissionLevel.Error,
                        $"{className}{method}: {Description} EndPoint: {EndPoint}, Exception: {exception.Message}" );
                }
                finally
                {
                    // Runs on every exit of the task. It closes every client socket and waits for
                    // the reading tasks, so stopping the listener also ends the client
                    // connections.
                    var isChanged = false;
                    lock ( tcpListenerClientListLock )
                    {
                        Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                            $"{className}{method}: {Description} taking tcpListenerClientListLock" );
                        try
                        {
                            // Also cancels the shared token, through
                            // disposeTcpClientListenerTasks. Each reading task is waited on for up
                            // to five seconds while the lock is held.
                            isChanged = closeTcpListenerClients();
                            disposeTcpClientListenerTasks();
                        }
                        catch ( Exception exception )
                        {
                            Debugging.TRACE_EVENT( TraceEventType.Error, ( int ) Debugging.PermissionLevel.Error,
                                $"{className}{method}: {Description} EndPoint: {EndPoint}, Exception: {exception.Message}" );
                        }
                        Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                            $"{className}{method}: {Description} releasing tcpListenerClientListLock" );
                    }
                    if ( isChanged )
                    {
                        OnPropertyChanged(nameof(TcpListenerClients));
                    }
                    Debugging.TRACE_EVENT( TraceEventType.Stop, ( int ) Debugging.PermissionLevel.Stop,
                        $"{className}{method}: {Description} taskTcpListener stopped" );
                }
            }, cancellationTokenSourceToken );
            // Called as soon as the task is queued, not after the listener binds. Bind failures
            // are retried inside the task and never reach the caller.
            base.StartListening();
        }

        /// <summary>
        /// Closes and removes every client matching the endpoint's address, and for loopback or in
        /// multi-connect mode its port as well. Raises ClientRemoved once, with the endpoint passed
        /// in, if anything was removed. A null endpoint returns false.
        /// </summary>
        protected bool RemoveClient( IPEndPoint remoteIpEndPoint )
        {
            string methodName = $"::{nameof(RemoveClient)}";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                $"{className}{methodName}" );
            if ( remoteIpEndPoint == null )
            {
                return false;
            }
            var isChanged = false;
            lock ( tcpListenerClientListLock )
            {
                Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                    $"{className}{methodName}: {Description} taking tcpListenerClientListLock" );
                try
                {
                    // Walks from the end so that each RemoveAt leaves the entries still to be
                    // visited at their indices. A single call can remove several clients.
                    for ( var index = tcpListenerClientList.Count - 1; index >= 0; index-- )
                    {
                        var address = ( ( IPEndPoint ) tcpListenerClientList[ index ].Client.RemoteEndPoint ).Address;
                        var remoteAddress = remoteIpEndPoint.Address;
                        if ( address.ToString() == remoteAddress.ToString() )
                        {
                            // Loopback connections all share one address, and in multi-connect mode
                            // so may several connections from one host, so these are told apart by
                            // port. In single-connect mode, every connection from any other address
                            // matches, whatever its port.
                            if (AllowSameIpMultipleConnections || address .ToString() == "127.0.0.1" )
                            {
                                var port =
                                    ( ( IPEndPoint ) tcpListenerClientList[ index ].Client.RemoteEndPoint ).Port;
                                var remotePort = remoteIpEndPoint.Port;
                                if ( port != remotePort )
                                {
                                    continue;
                                }
                            }
                            Debugging.TRACE_EVENT( TraceEventType.Critical, ( int ) Debugging.PermissionLevel.Critical,
                                $"{className}{methodName}: {Description} removing client: {tcpListenerClientList[ index ].Client.RemoteEndPoint}" );
                            // Each list's length is checked separately, and a short list is traced
                            // instead of throwing. That way one list out of step does not stop the
                            // others from being trimmed.
                            if ( index < tcpListenerClientList.Count )
                            {
                                // Closing the client makes its reading task see the socket as not
                                // connected, or fail, and then end.
                                tcpListenerClientList[ index ].Close();
                                tcpListenerClientList.RemoveAt( index );
                            }
                            else
                            {
                                Debugging.TRACE_EVENT( TraceEventType.Error, ( int ) Debugging.PermissionLevel.Error,
                                    $"{className}{methodName}: {Description} index >= this.tcpListenerClientList.Count" );
                            }
                            if ( index < tcpListenerClients.Count )
                            {
                                tcpListenerClients.RemoveAt( index );
                            }
                            else
                            {
                                Debugging.TRACE_EVENT( TraceEventType.Error, ( int ) Debugging.PermissionLevel.Error,
                                    $"{className}{methodName}: {Description} index >= this.tcpListenerClients.Count" );
                            }
                            if ( index < dataStats.Count )
                            {
                                dataStats.RemoveAt( index );
                            }
                            else
                            {
                                Debugging.TRACE_EVENT( TraceEventType.Error, ( int ) Debugging.PermissionLevel.Error,
                                    $"{className}{methodName}: {Description} index >= this.dataStats.Count" );
                            }
                            isChanged = true;
                        }
                    }
                }
                catch ( Exception exception )
                {
                    // An exception, such as reading the RemoteEndPoint of a disposed socket, ends
                    // the scan early. Clients removed before that point stay removed, and
                    // isChanged still reports them.
                    Debugging.TRACE_EVENT( TraceEventType.Error, ( int ) Debugging.PermissionLevel.Error,
                        $"{className}{methodName}: {Description} EndPoint: {EndPoint}, Exception: {exception.Message}" );
                }
                Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                    $"{className}{methodName}: {Description} releasing tcpListenerClientListLock" );
            }
            if ( isChanged )
            {
                if ( EventLogger != null )
                {
                    EventLogger.WriteLine( $"removing tcp client: {remoteIpEndPoint}");
                }
                logTcpClients();
                // Raised once per call, outside the lock, with the endpoint that was passed in
                // rather than those of the removed clients.
                OnClientRemoved( remoteIpEndPoint );
            }
            return isChanged;
        }

        /// <summary>
        /// Returns at once when not running. Otherwise it closes the sockets, cancels the tasks and
        /// waits a bounded time for the accept task.
        /// </summary>
        protected override void StopListening()
        {
            string methodName = $"::{nameof(StopListening)}";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                $"{className}{methodName}" );
            if ( !IsRunning )
            {
                return;
            }
            // base.StopListening runs first and clears IsRunning before the sockets are closed.
            base.StopListening();
            if ( udpClient != null )
            {
                udpClient.Close();
                udpClient = null;
            }
            // Stopping the listener unblocks AcceptTcpClient with a SocketException. The accept
            // task then sees the cancel that follows and ends through its finally block.
            if ( tcpListener != null )
            {
                tcpListener.Stop();
                tcpListener = null;
            }
            if ( cancellationTokenSource != null )
            {
                // Cancelling reaches the accept task and every reading task, because they all
                // check the same token field. The 10 ms pause gives them a moment to notice before
                // the waiting starts.
                cancellationTokenSource.Cancel();
                Thread.Sleep( 10 );
            }
            if ( taskTcpListener != null )
            {
                var loopCounter = 0;
                // Waits at most five times for one second each. After about five seconds it goes
                // on even if the task is still running, for example during its ten-second bind
                // retry pause.
                while ( !taskTcpListener.IsCompleted && !taskTcpListener.IsCanceled && !taskTcpListener.IsFaulted &&
                        loopCounter < 5 )
                {
                    try
                    {
                        Debugging.TRACE_EVENT( TraceEventType.Critical, ( int ) Debugging.PermissionLevel.Critical,
                            $"{className}{methodName}: {Description} taskTcpListenerStart.IsCompleted == false, waiting 1000 msec..." );
                        taskTcpListener.Wait( 1000 );
                        ++loopCounter;
                    }
                    catch ( AggregateException aex )
                    {
                        foreach ( var exception in aex.InnerExceptions )
                        {
                            // Inner exceptions that report a cancelled task are expected during a
                            // stop and are skipped. Any other inner exception is traced as a
                            // warning.
                            if ( exception.Message == "A task was canceled." )
                            {
                                continue;
                            }
                            Debugging.TRACE_EVENT( TraceEventType.Warning, ( int ) Debugging.PermissionLevel.Warning,
                                $"{className}{methodName}: {Description} EndPoint: {EndPoint}, Exception: {exception.Message}" );
                        }
                    }
                    catch ( Exception exception )
                    {
                        Debugging.TRACE_EVENT( TraceEventType.Error, ( int ) Debugging.PermissionLevel.Error,
                            $"{className}{methodName}: {Description} EndPoint: {EndPoint}, Exception: {exception.Message}" );
                    }
                }
            }
            // Raised even if the task has not finished yet.
            OnPropertyChanged("IsListening");
        }

        protected virtual void AddMessageToTransmitQueue( IDeviceMessage deviceMessage, bool localEndpointsOnly = false )
        {
            string methodName = "::AddCommandToTransmitQueue";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                $"{className}{methodName}" );
            if ( deviceMessage == null )
            {
                throw new ArgumentNullException($"{className}{methodName}");
            }
            Debugging.TRACE_EVENT( TraceEventType.Information, ( int ) Debugging.PermissionLevel.Information,
                $"{className}{methodName}: {Description} adding command to  queue: {deviceMessage}: {deviceMessage.Message}" );
            // This overload covers TCP clients only. Under UDP the client list stays empty, so
            // nothing is sent.
            sendStreamData( deviceMessage.Data, localEndpointsOnly );
        }

        /// <summary>
        /// The sender must be an IPEndPoint, and it picks the single target. Under UDP, the data
        /// goes out as a datagram to that endpoint; under TCP, it goes to the client with that
        /// address and port.
        /// </summary>
        protected virtual void AddMessageToTransmitQueue( IDeviceMessage deviceMessage, object sender )
        {
            string methodName = "::AddCommandToTransmitQueue";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                $"{className}{methodName}" );
            if ( deviceMessage == null )
            {
                throw new ArgumentNullException($"{className}{methodName}" );
            }
            if ( !( sender is IPEndPoint ) )
            {
                throw new ArgumentException($"{className}{methodName}");
            }
            Debugging.TRACE_EVENT( TraceEventType.Information, ( int ) Debugging.PermissionLevel.Information,
                $"{className}{methodName}: {Description} adding command to  queue: {deviceMessage}: {deviceMessage.Message}" );
            // Resolves to the EndPoint overload, which handles both UDP and TCP. Unlike the public
            // SendStreamData, it does not check IsListening first.
            sendStreamData( deviceMessage.Data, sender as IPEndPoint );
        }

        /// <summary>
        /// Sends to each listed endpoint that matches a connected TCP client. Entries with no match
        /// are skipped without a trace.
        /// </summary>
        protected virtual void AddMessageToTransmitQueue( IDeviceMessage deviceMessage, List< EndPoint > endPoints )
        {
            string methodName = "::AddCommandToTransmitQueue";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                $"{className}{methodName}" );
            if ( deviceMessage == null )
            {
                throw new ArgumentNullException($"{className}{methodName}");
            }
            Debugging.TRACE_EVENT( TraceEventType.Information, ( int ) Debugging.PermissionLevel.Information,
                $"{className}{methodName}: {Description} adding command to  queue: {deviceMessage}: {deviceMessage.Message}" );
            sendStreamData( deviceMessage.Data, endPoints );
        }

        /// <summary>
        /// Only traces. The AddMessageToTransmitQueue overloads write at once, so there is no queue
        /// to empty.
        /// </summary>
        protected void ClearTransmitQueue()
        {
            string methodName = $"::{nameof(ClearTransmitQueue)}";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                $"{className}{methodName}" );
        }

        /// <summary>
        /// Runs on the thread that received the data, either a TCP reading task or the UDP receive
        /// callback. It is virtual, so derived classes can handle data before or instead of the
        /// event.
        /// </summary>
        protected virtual void OnClientDataReceived( ClientDataReceivedEventArgs e )
        {
            string methodName = $"::{nameof( OnClientDataReceived )}";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                $"{className}{methodName}" );
            ClientDataReceived?.Invoke( this, e );
        }

        /// <summary>
        /// Wraps the endpoint in new event arguments. A derived override that does not call this
        /// method stops the event from being raised.
        /// </summary>
        protected virtual void OnClientAdded( IPEndPoint ipEndPoint )
        {
            string methodName = $"::{nameof( OnClientAdded )}";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                $"{className}{methodName}" );
            ClientAdded?.Invoke( this, new IPEndPointEventArgs( ipEndPoint ) );
        }

        /// <summary>
        /// Wraps the endpoint in new event arguments. Only RemoveClient calls it; removal through
        /// updateClientList does not raise it.
        /// </summary>
        protected virtual void OnClientRemoved( IPEndPoint ipEndPoint )
        {
            string methodName = $"::{nameof( OnClientRemoved )}";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                $"{className}{methodName}" );
            ClientRemoved?.Invoke( this, new IPEndPointEventArgs( ipEndPoint ) );
        }

        /// <summary>
        /// Handles one element per call, chosen by its name, and passes unknown names to the base.
        /// Each value goes through its property setter, so a server that is already running
        /// restarts on an address, port or protocol change.
        /// </summary>
        protected override void ParseXml( XmlReader reader )
        {
            string methodName = $"::{nameof(ParseXml)}";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                $"{className}{methodName}" );
            var valueString = string.Empty;
            switch ( reader.Name )
            {
                case XML_IpAddress:
                // The IpAddress setter needs the endpoint created in InitializeProperties, or the
                // value is dropped with a warning.
                IpAddress = GetXmlText( reader );
                    Debugging.TRACE_EVENT( TraceEventType.Information,
                        ( int ) Debugging.PermissionLevel.Verbose,
                        $"{className}{methodName}: {reader.Name}: {IpAddress}" );
                    break;

                case XML_Port:
                valueString = GetXmlText( reader );
                // int.Parse throws FormatException on text that is not a number, and that
                // exception goes to the caller of the XML read.
                Port = int.Parse( valueString );
                    Debugging.TRACE_EVENT( TraceEventType.Information,
                        ( int ) Debugging.PermissionLevel.Verbose,
                        $"{className}{methodName}: {reader.Name}: {valueString}" );
                    break;

                case XML_NetworkProtocol:
                valueString = GetXmlText( reader );
                // Enum.Parse needs the member name, as WriteXml writes it, or a number. Unknown
                // text throws ArgumentException.
                NetworkProtocol = ( NetworkProtocolType ) Enum.Parse( typeof ( NetworkProtocolType ), valueString );
                    Debugging.TRACE_EVENT( TraceEventType.Information,
                        ( int ) Debugging.PermissionLevel.Verbose,
                        $"{className}{methodName}: {reader.Name}: {valueString}" );
                    break;
                case XML_AllowSameIpMultipleConnections:
                valueString = GetXmlText( reader );
                AllowSameIpMultipleConnections = Boolean.Parse( valueString );
                    Debugging.TRACE_EVENT( TraceEventType.Information,
                        ( int ) Debugging.PermissionLevel.Verbose,
                        $"{className}{methodName}: {reader.Name}: {valueString}" );
                    break;

                case XML_Encoding:
                valueString = GetXmlText( reader );
                // An empty element falls back to the default encoding and returns before the trace
                // below, so that case is not traced.
                if ( string.IsNullOrEmpty( valueString ) )
                {
                    Encoding = Encoding.Default;
                    break;
                }
                // Takes a web name such as "utf-8", as WriteXml writes it. An unknown name throws
                // ArgumentException.
                Encoding = Encoding.GetEncoding( valueString );
                    Debugging.TRACE_EVENT( TraceEventType.Information,
                        ( int ) Debugging.PermissionLevel.Verbose,
                        $"{className}{methodName}: {reader.Name}: {valueString}" );
                    break;

                case XML_Description:
                valueString = GetXmlText( reader );
                Description = valueString;
                    Debugging.TRACE_EVENT( TraceEventType.Information,
                        ( int ) Debugging.PermissionLevel.Verbose,
                        $"{className}{methodName}: {reader.Name}: {valueString}" );
                    break;

                default:
                base.ParseXml( reader );
                break;
            }
        }

        /// <summary>
        /// The base adds its entries first. Hashtable.Add throws ArgumentException on a duplicate
        /// key, so the base must not use these key names.
        /// </summary>
        protected override void ToHashtable( Hashtable hashtable )
        {
            string methodName = $"::{nameof(ToHashtable)}";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                $"{className}{methodName}" );
            base.ToHashtable( hashtable );
            // Port is stored as an int, the protocol as the enum value and the encoding as its web
            // name.
            hashtable.Add( XML_IpAddress, IpAddress );
            hashtable.Add( XML_Port, Port );
            hashtable.Add( XML_NetworkProtocol, NetworkProtocol );
            hashtable.Add( XML_AllowSameIpMultipleConnections, AllowSameIpMultipleConnections );
            hashtable.Add( XML_Encoding, Encoding.WebName );
            hashtable.Add( XML_Description, Description.ToString() );
        }

        /// <summary>
        /// Sets one property per entry and passes unknown keys to the base. Like ParseXml, it goes
        /// through the setters, so changes take effect, with a restart, while running.
        /// </summary>
        protected override void FromHashtable( DictionaryEntry entry )
        {
            string methodName = $"::{nameof(FromHashtable)}";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                $"{className}{methodName}" );
            switch ( ( string ) entry.Key )
            {
                case XML_IpAddress:
                IpAddress = ( string ) entry.Value;
                break;

                case XML_Port:
                // The value must be a boxed double, because it is unboxed as double and then
                // truncated toward zero. For example, 5000.0 gives 5000 and 5000.9 also gives
                // 5000. A boxed int throws InvalidCastException.
                Port = ( int ) ( double ) entry.Value;
                break;

                case XML_NetworkProtocol:
                // The same rule as Port applies: a boxed double holding the enum's number, such as
                // 1.0, is truncated and then cast to the enum.
                NetworkProtocol = ( NetworkProtocolType ) ( ( int ) (Double) entry.Value) ;
                break;

                case XML_AllowSameIpMultipleConnections:
                // Needs a boxed bool; any other type throws InvalidCastException.
                AllowSameIpMultipleConnections = ( bool ) entry.Value;
                break;

                case XML_Encoding:
                var encodingString = ( string ) entry.Value;
                // Empty or missing text falls back to the default encoding, as in ParseXml.
                if ( string.IsNullOrEmpty( encodingString ) )
                {
                    Encoding = Encoding.Default;
                    break;
                }
                Encoding = Encoding.GetEncoding( encodingString );
                break;

                case XML_Description:
                Description = ( string ) entry.Value;
                break;

                default:
                base.FromHashtable( entry );
                break;
            }
        }

        /// <summary>
        /// Null checks for the client and its socket return false. Otherwise it removes through
        /// RemoveClient by the client's remote endpoint. On a disposed socket, reading
        /// RemoteEndPoint throws ObjectDisposedException, and the caller must handle that.
        /// </summary>
        private bool removeClient( TcpClient client )
        {
            string methodName = $"::{nameof( removeClient )}";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                $"{className}{methodName}" );
            if ( client == null )
            {
                return false;
            }
            if ( client.Client == null )
            {
                return false;
            }
            return RemoveClient( ( IPEndPoint ) client.Client.RemoteEndPoint );
        }

        /// <summary>
        /// Checks that the client is still connected, then starts a task that reads its data until
        /// the peer closes, an error occurs or the shared token is cancelled. The task is recorded
        /// so that disposeTcpClientListenerTasks can wait for it.
        /// </summary>
        private void listen( TcpClient client )
        {
            string method = $"::{nameof(listen)}";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                $"{className}{method}" );
            try
            {
                // Reading the endpoint before the checks means that a closed or disposed socket
                // throws, and it is traced in the catch below. Either way, no task is started for
                // that client.
                var ipEndPoint = client.Client.RemoteEndPoint.ToString();
                if ( client == null || !client.Connected )
                {
                    Debugging.TRACE_EVENT( TraceEventType.Critical, ( int ) Debugging.PermissionLevel.Critical,
                        $"{className}{method}: {Description} client not connected: {ipEndPoint}" );
                    return;
                }
            }
            catch ( Exception exception )
            {
                Debugging.TRACE_EVENT( TraceEventType.Warning, ( int ) Debugging.PermissionLevel.Warning,
                    $"{className}{method}: {Description} {exception.Message}" );
                return;
            }
            // Each client has its own task, but all of them check the single shared token field.
            var task = Task.Factory.StartNew( () =>
            {
                var clientSocketDescription = "unknown";
                try
                {
                    // Kept as text so that, if the socket is later disposed, the fallback removal
                    // below can still find the client by address and port.
                    clientSocketDescription = client.Client.RemoteEndPoint.ToString();
                    Debugging.TRACE_EVENT( TraceEventType.Start, ( int ) Debugging.PermissionLevel.Start,
                        $"{className}{method}: {Description} taskTcpClientListener started: {clientSocketDescription}" );
                    while ( true )
                    {
                        if ( client == null )
                        {
                            return;
                        }
                        // Connected stays true when the peer closes normally. Such a close shows
                        // as a readable socket with nothing to read, and is handled the same way.
                        if ( !client.Connected || ( client.Client.Poll( 0, SelectMode.SelectRead ) && client.Available == 0 ) )
                        {
                            try
                            {
                                Debugging.TRACE_EVENT( TraceEventType.Critical,
                                    ( int ) Debugging.PermissionLevel.Critical,
                                    $"{className}{method}: {Description} client not connected: {clientSocketDescription}" );
                                // In multi-connect mode removal matches the port too, so other
                                // connections from the same host stay. In single-connect mode the
                                // host has no other connection.
                                if ( removeClient( client ) )
                                {
                                    OnPropertyChanged(nameof(TcpListenerClients));
                                }
                            }
                            catch ( Exception exception2 )
                            {
                                Debugging.TRACE_EVENT( TraceEventType.Warning,
                                    ( int ) Debugging.PermissionLevel.Warning,
                                    $"{className}{method}: {Description} {exception2.Message}" );
                                try
                                {
                                    var strArray = clientSocketDescription.Split( new[] {':'} );
                                    RemoveClient( new NetworkDeviceEndPoint( strArray[ 0 ],System.Int32.Parse( strArray[ 1 ] )) );
                                }
                                catch ( Exception exception3 )
                                {
                                    Debugging.TRACE_EVENT( TraceEventType.Warning,
                                        ( int ) Debugging.PermissionLevel.Warning,
                                        $"{className}{method}: {Description} {exception3.Message}" );
                                }
                            }
                            // The task ends after the peer closes, whether or not removal
                            // succeeded. Any entry left in the lists is cleared later by
                            // updateClientList, which runs before each new accept.
                            return;
                        }
                        // Checked once per pass of the outer loop, before the stream is fetched.
                        if ( checkForCancellation( cancellationTokenSourceToken ) )
                        {
                            return;
                        }
                        var stream = client.GetStream();
                        // Polls DataAvailable every 10 ms instead of blocking in Read. A cancel or
                        // a peer close is therefore noticed within about one pause, at the cost of
                        // this short delay on new data.
                        while ( !stream.DataAvailable )
                        {
                            if ( checkForCancellation( cancellationTokenSourceToken ) )
                            {
                                return;
                            }
                            // The peer closed: the next pass of the outer loop removes the client.
                            if ( client.Client.Poll( 0, SelectMode.SelectRead ) && client.Available == 0 )
                            {
                                break;
                            }
                            Thread.Sleep( 10 );
                        }
#pragma warning disable CA1806 // Do not ignore method results
                        // Available is at least 1 here, unless the peer closed, when it is 0 and
                        // the read below returns nothing. Read returns at most this many bytes, and
                        // any bytes that arrive later are picked up on the next pass of the outer
                        // loop.
                        var bytes = new byte[ client.Available ];
#pragma warning restore CA1806 // Do not ignore method results
                        // Reads what was counted as available. For example, if a peer sends 12
                        // bytes, Available is 12, the buffer holds 12 and Read returns 12.
                        var count = stream.Read( bytes, 0, bytes.Length );
                        // An empty read, as after a peer close, is only traced. The outer loop
                        // then finds the close and removes the client.
                        if ( ( count <= 0 ) || ( bytes == null ) || ( bytes.Length == 0 ) )
                        {
                            Debugging.TRACE_EVENT( TraceEventType.Critical, ( int ) Debugging.PermissionLevel.Critical,
                                $"{className}{method}: {Description} count <= 0 || bytes == null || bytes.Length <= 0" );
                        }
                        else if ( dataStats.Count > 0 )
                        {
                            var remoteEndPoint = client.Client.RemoteEndPoint as IPEndPoint;
                            var tcpListenerClientIndex = getTcpListenerClientIndex( remoteEndPoint );
                            // The statistics lookup matches by the same rule as RemoveClient. An
                            // index outside the statistics list is traced and the statistics are
                            // skipped, but the data event is still raised.
                            if ( ( tcpListenerClientIndex >= 0 ) && ( tcpListenerClientIndex < dataStats.Count ) )
                            {
                                ( ( DataTranscieverStatistics ) ( dataStats[ tcpListenerClientIndex ] )).RxData.Bytes =
                                    bytes.Length;
                                if ( remoteEndPoint != null && remoteEndPoint.Address.ToString() != "127.0.0.1" )
                                {
                                    Debugging.TRACE_EVENT( TraceEventType.Information,
                                        ( int ) Debugging.PermissionLevel.Information,
                                        $"{remoteEndPoint}: {Description} RxData: {dataStats[ tcpListenerClientIndex ]}" );
                                }
                            }
                            else
                            {
                                Debugging.TRACE_EVENT( TraceEventType.Error, ( int ) Debugging.PermissionLevel.Error,
                                    $"{className}{method}: {Description} index < 0 || index >= dataStats.Count" );
                            }
                            OnClientDataReceived( new ClientDataReceivedEventArgs( remoteEndPoint, bytes ) );
                        }
                    }
                }
                catch ( Exception exception )
                {
                    Debugging.TRACE_EVENT( TraceEventType.Warning, ( int ) Debugging.PermissionLevel.Warning,
                        $"{className}{method}: {Description} {exception.Message}" );
                }
                finally
                {
                    Debugging.TRACE_EVENT( TraceEventType.Stop, ( int ) Debugging.PermissionLevel.Stop,
                        $"{className}{method}: {Description} taskTcpClientListener stopped: {clientSocketDescription}" );
                }
            }, cancellationTokenSourceToken );
            // Only the accept task calls listen, so tasks are added from that one thread.
            tcpClientListenerTasks.Add( task );
        }

        /// <summary>
        /// Completes a send started by BeginSend. The UdpClient comes from the async state rather
        /// than from the field, so EndSend reaches the instance that started the send even if the
        /// field has since been replaced or set to null.
        /// </summary>
        private void udpClientDataSend( IAsyncResult ar )
        {
            string methodName = $"::{nameof( udpClientDataSend )}";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                $"{className}{methodName}" );
            var client = ( UdpClient ) ar.AsyncState;
            var count = client.EndSend( ar );
            Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                $"{className}{methodName}: number of bytes sent: {count}" );
        }

        /// <summary>
        /// Completes one receive, raises the data event for a non-empty datagram, and starts the
        /// next receive. Any failure closes the socket, which ends the chain.
        /// </summary>
        private void udpClientDataReceived( IAsyncResult res )
        {
            string methodName = $"::{nameof( udpClientDataReceived )}";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                $"{className}{methodName}" );
            try
            {
                // StopListening and Dispose set the field to null. A callback that arrives after
                // that ends the chain here.
                if ( udpClient == null )
                {
                    return;
                }
                // Seeded with the configured endpoint. EndReceive then replaces it with the
                // sender's endpoint, and that is the endpoint given to the data event.
                IPEndPoint remoteEndPoint = EndPoint;
                var receiveBytes = udpClient.EndReceive( res, ref remoteEndPoint );
                if ( ( receiveBytes != null ) && ( receiveBytes.Length != 0 ) )
                {
                    // Statistics are looked up only when the list has entries, and the lookup uses
                    // the TCP client matching rule.
                    if ( dataStats.Count > 0 )
                    {
                        var ipEndPoint = udpClient.Client.RemoteEndPoint as IPEndPoint;
                        var tcpListenerClientIndex = getTcpListenerClientIndex( ipEndPoint );
                        if ( ( tcpListenerClientIndex >= 0 ) && ( tcpListenerClientIndex < dataStats.Count ) )
                        {
                            ( ( DataTranscieverStatistics ) ( dataStats[ tcpListenerClientIndex ] )).RxData.Bytes =
                                receiveBytes.Length;
                            if ( ipEndPoint != null && ipEndPoint.Address.ToString() != "127.0.0.1" )
                            {
                                Debugging.TRACE_EVENT( TraceEventType.Information,
                                    ( int ) Debugging.PermissionLevel.Information,
                                    $": {Description}: {ipEndPoint}: {Description} RxData: {dataStats[ tcpListenerClientIndex ]}" );
                            }
                        }
                        else
                        {
                            Debugging.TRACE_EVENT( TraceEventType.Error, ( int ) Debugging.PermissionLevel.Error,
                                $"{className}{methodName}: {Description} index < 0 || index >= dataStats.Count" );
                        }
                    }
                    OnClientDataReceived( new ClientDataReceivedEventArgs( remoteEndPoint, receiveBytes ) );
                }
                // Starts the next receive, so datagrams keep arriving for as long as the socket
                // stays open.
                udpClient.BeginReceive( udpClientDataReceived, null );
            }
            catch ( Exception exception )
            {
                Debugging.TRACE_EVENT( TraceEventType.Error, ( int ) Debugging.PermissionLevel.Error,
                    $"{className}{methodName}: {Description} {exception.Message}" );
                if ( udpClient != null )
                {
                    udpClient.Close();
                    udpClient = null;
                }
            }
        }

        /// <summary>
        /// Writes data to one client. Null arguments throw ArgumentNullException. A failed write is
        /// traced inside the lock and then reported as InvalidOperationException once the lock is
        /// released. The callers catch that and drop the client from the lists.
        /// </summary>
        private void sendStreamData( byte[] data, TcpClient client )
        {
            string methodName = $"::{nameof(sendStreamData)}(Byte[], TcpClient)";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                $"{className}{methodName}" );
            if ( client == null )
            {
                throw new ArgumentNullException("client==null");
            }
            if ( data == null )
            {
                throw new ArgumentNullException("data==null");
            }
            var isClientFound = false;
            // Re-entrant: the broadcast and targeted sends call this method while they already
            // hold the same lock.
            lock ( tcpListenerClientListLock )
            {
                Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                    $"{className}{methodName}: {Description} taking tcpListenerClientListLock" );
                try
                {
                    var stream = client.GetStream();
                    if ( stream == null )
                    {
                        throw new InvalidOperationException( "stream==null" );
                    }
                    // NetworkStream.Write blocks until the bytes are handed to the socket. A slow
                    // client therefore holds the lock, and with it every other send and accept.
                    stream.Write( data, 0, data.Length );
                    // Set only after a successful write, so an exception above leaves it false and
                    // leads to the throw at the end.
                    isClientFound = true;
                    if ( dataStats.Count > 0 )
                    {
                        var ipEndPoint = client.Client.RemoteEndPoint as IPEndPoint;
                        var tcpListenerClientIndex = getTcpListenerClientIndex( ipEndPoint );
                        // The sent byte count goes to the statistics entry at the client's index.
                        // Loopback sends are not traced, as with received data.
                        if ( ( tcpListenerClientIndex >= 0 ) && ( tcpListenerClientIndex < dataStats.Count ) )
                        {
                            ( ( DataTranscieverStatistics ) ( dataStats[ tcpListenerClientIndex ] )).TxData.Bytes =
                                data.Length;
                            if ( ipEndPoint != null && ipEndPoint.Address.ToString() != "127.0.0.1" )
                            {
                                Debugging.TRACE_EVENT( TraceEventType.Information,
                                    ( int ) Debugging.PermissionLevel.Information,
                                    $"{ipEndPoint}: {Description} TxData: {dataStats[ tcpListenerClientIndex ]}" );
                            }
                        }
                        else
                        {
                            Debugging.TRACE_EVENT( TraceEventType.Error, ( int ) Debugging.PermissionLevel.Error,
                                $"{className}{methodName}: {Description} index < 0 || index >= dataStats.Count" );
                        }
                    }
                }
                catch ( Exception exception )
                {
                    Debugging.TRACE_EVENT( TraceEventType.Error, ( int ) Debugging.PermissionLevel.Error,
                        $"{className}{methodName}: {Description} exception: {exception.Message}" );
                }
                Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                    $"{className}{methodName}: {Description} releasing tcpListenerClientListLock" );
            }
            if ( !isClientFound)
            {
                throw new InvalidOperationException( "stream==null" );
            }
        }

        private void sendStreamData( byte[] data, bool localEndpointsOnly = false )
        {
            string methodName = $"::{nameof(sendStreamData)}(Byte[], Boolean)";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                $"{className}{methodName}" );
            var isChanged = false;
            Exception exception = null;
            lock ( tcpListenerClientListLock )
            {
                Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                    $"{className}{methodName}: {Description} taking tcpListenerClientListLock" );
                // With no clients, it returns without sending or tracing anything further.
                if ( tcpListenerClientList == null || tcpListenerClientList.Count <= 0 )
                {
                    Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                        $"{className}{methodName}: {Description} releasing tcpListenerClientListLock" );
                    return;
                }
                try
                {
                    // Walks from the end so that removal in the catch keeps the indices still to
                    // be visited valid. For example, with three clients and a failure at index 1,
                    // that entry is dropped and index 0 is served next.
                    for ( var index = tcpListenerClientList.Count - 1; index >= 0; index-- )
                    {
                        try
                        {
                            if ( localEndpointsOnly )
                            {
                                var remoteEndPoint = tcpListenerClientList[ index ].Client.RemoteEndPoint as IPEndPoint;
                                // Loopback is recognised only by the text 127.0.0.1. Other local
                                // addresses count as remote and are skipped.
                                if ( ( remoteEndPoint == null ) || ( remoteEndPoint.Address.ToString() != "127.0.0.1" ) )
                                {
                                    continue;
                                }
                            }
                            sendStreamData( data, tcpListenerClientList[ index ] );
                            // Pauses 1 ms between clients while the lock is held. With n clients,
                            // a broadcast keeps other senders and the accept loop waiting for at
                            // least n ms.
                            Thread.Sleep( 1 );
                        }
                        catch ( Exception exception2 )
                        {
                            try
                            {
                                Debugging.TRACE_EVENT( TraceEventType.Critical,
                                    ( int ) Debugging.PermissionLevel.Critical,
                                    $"{className}{methodName}: {Description} {exception2.Message}" );
                                tcpListenerClientList.RemoveAt( index );
                                tcpListenerClients.RemoveAt( index );
                                dataStats.RemoveAt( index );
                                isChanged = true;
                                continue;
                            }
                            catch ( Exception exception3 )
                            {
                                Debugging.TRACE_EVENT( TraceEventType.Critical,
                                    ( int ) Debugging.PermissionLevel.Critical,
                                    $"{className}{methodName}: {Description} {exception3.Message}" );
                                continue;
                            }
                        }
                    }
                }
                catch ( Exception exception2 )
                {
                    Debugging.TRACE_EVENT( TraceEventType.Error, ( int ) Debugging.PermissionLevel.Error,
                        $"{className}{methodName}: {Description} exception: {exception2.Message}" );
                    exception = exception2;
                }
                Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                    $"{className}{methodName}: {Description} releasing tcpListenerClientListLock" );
            }
            if ( exception != null )
            {
                throw exception;
            }
            if ( isChanged )
            {
                OnPropertyChanged(nameof(TcpListenerClients));
            }
        }

        /// <summary>
        /// Under UDP, starts an asynchronous send to the given endpoint without waiting for it to
        /// finish. Under TCP, writes to the first client whose remote endpoint equals endPoint,
        /// comparing address and port, and returns. A failing client is removed and the send ends
        /// there.
        /// </summary>
        private void sendStreamData( byte[] data, EndPoint endPoint )
        {
            string methodName = $"::{nameof(sendStreamData)}(Byte[], System.Net.EndPoint)";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                $"{className}{methodName}" );
            if ( NetworkProtocol == NetworkProtocolType.UDP )
            {
                var remoteEP = endPoint as IPEndPoint;
                // The UdpClient is passed as the async state, and udpClientDataSend uses it to
                // complete the send.
                udpClient.BeginSend( data, data.Length, remoteEP, udpClientDataSend, udpClient );
            }
            else
            {
                Exception exception = null;
                lock ( tcpListenerClientListLock )
                {
                    Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                        $"{className}{methodName}: {Description} taking tcpListenerClientListLock" );
                    // With no TCP clients, the call returns without sending or tracing anything
                    // further.
                    if ( tcpListenerClientList == null || tcpListenerClientList.Count <= 0 )
                    {
                        Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                            $"{className}{methodName}: {Description} releasing tcpListenerClientListLock" );
                        return;
                    }
                    try
                    {
                        for ( var index = tcpListenerClientList.Count - 1; index >= 0; index-- )
                        {
                            try
                            {
                                // Compared with Equals, so both address and port must match. A
                                // client matched only by address, as RemoveClient allows, is not
                                // enough here.
                                if ( Equals( tcpListenerClientList[ index ].Client.RemoteEndPoint, endPoint ) )
                                {
                                    sendStreamData( data, tcpListenerClientList[ index ] );
                                    Thread.Sleep( 1 );
                                    return;
                                }
                            }
                            catch ( Exception exception3 )
                            {
                                Debugging.TRACE_EVENT( TraceEventType.Critical,
                                    ( int ) Debugging.PermissionLevel.Critical,
                                    $"{className}{methodName}: {Description} {exception3.Message}" );
                                tcpListenerClientList.RemoveAt( index );
                                tcpListenerClients.RemoveAt( index );
                                dataStats.RemoveAt( index );
                                // Unlike the other send paths, this raises the change while still
                                // holding the lock and returns without looking for another match.
                                OnPropertyChanged(nameof(TcpListenerClients));
                                return;
                            }
                        }
                    }
                    catch ( Exception exception3 )
                    {
                        Debugging.TRACE_EVENT( TraceEventType.Error, ( int ) Debugging.PermissionLevel.Error,
                            $"{className}{methodName}: {Description} exception: {exception3.Message}" );
                        exception = exception3;
                    }
                    Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                        $"{className}{methodName}: {Description} releasing tcpListenerClientListLock" );
                }
                if ( exception != null )
                {
                    throw exception;
                }
            }
        }

        /// <summary>
        /// For each target in endPoints, scans the clients from the end and writes to the first one
        /// whose endpoint equals it. The cost is the number of targets times the number of clients.
        /// </summary>
        private void sendStreamData( byte[] data, List< EndPoint > endPoints )
        {
            string methodName = $"::{nameof(sendStreamData)}";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                $"{className}{methodName}" );
            var isChanged = false;
            Exception exception = null;
            lock ( tcpListenerClientListLock )
            {
                Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                    $"{className}{methodName}: {Description} taking tcpListenerClientListLock" );
                if ( tcpListenerClientList == null || tcpListenerClientList.Count <= 0 )
                {
                    Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                        $"{className}{methodName}: {Description} releasing tcpListenerClientListLock" );
                    return;
                }
                try
                {
                    // Each item is a single endpoint, despite the name list. A failure drops that
                    // client and moves on to the next target.
                    foreach ( var list in endPoints )
                    {
                        for ( var index = tcpListenerClientList.Count - 1; index >= 0; index-- )
                        {
                            try
                            {
                                if ( Equals( tcpListenerClientList[ index ].Client.RemoteEndPoint, list ) )
                                {
                                    sendStreamData( data, tcpListenerClientList[ index ] );
                                    Thread.Sleep( 1 );
                                    // Stops scanning after one client per target, so a target
                                    // listed twice in endPoints receives the data twice.
                                    break;
                                }
                            }
                            catch ( Exception exception3 )
                            {
                                Debugging.TRACE_EVENT( TraceEventType.Critical,
                                    ( int ) Debugging.PermissionLevel.Critical,
                                    $"{className}{methodName}: {Description} {exception3.Message}" );
                                tcpListenerClientList.RemoveAt( index );
                                tcpListenerClients.RemoveAt( index );
                                dataStats.RemoveAt( index );
                                isChanged = true;
                                break;
                            }
                        }
                    }
                }
                catch ( Exception exception3 )
                {
                    Debugging.TRACE_EVENT( TraceEventType.Error, ( int ) Debugging.PermissionLevel.Error,
                        $"{className}{methodName}: {Description} exception: {exception3.Message}" );
                    exception = exception3;
                }
                Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                    $"{className}{methodName}: {Description} releasing tcpListenerClientListLock" );
            }
            if ( exception != null )
            {
                throw exception;
            }
            if ( isChanged )
            {
                OnPropertyChanged(nameof(TcpListenerClients));
            }
        }

        /// <summary>
        /// Prunes clients whose socket is gone or disconnected, or whose peer has closed, which
        /// shows as readable with nothing to read. It returns whether anything was removed. Removal
        /// goes through removeTcpListenerClient, so ClientRemoved is not raised for these clients.
        /// </summary>
        private bool updateClientList()
        {
            string methodName = $"::{nameof(updateClientList)}";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                $"{className}{methodName}" );
            var isChanged = false;
            lock ( tcpListenerClientListLock )
            {
                Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                    $"{className}{methodName}: {Description} taking tcpListenerClientListLock" );
                try
                {
                    for ( var index = tcpListenerClientList.Count - 1; index >= 0; index-- )
                    {
                        var client = tcpListenerClientList[ index ].Client;
                        if ( client == null || !client.Connected )
                        {
                            Debugging.TRACE_EVENT( TraceEventType.Critical,
                                ( int ) Debugging.PermissionLevel.Critical,
                                $"{className}{methodName}: {Description} removing client: {index}" );
                            removeTcpListenerClient( index );
                            isChanged = true;
                            continue;
                        }
                        // Waits up to 100 microseconds per client. With ten clients, one pass
                        // under the lock can take about one millisecond.
                        var isReadable = client.Poll( 100, SelectMode.SelectRead );
                        Debugging.TRACE_EVENT( TraceEventType.Critical, ( int ) Debugging.PermissionLevel.Verbose,
                            $"{className}{methodName}: {Description} {client.RemoteEndPoint}: poll: {isReadable}, EndPoint: {EndPoint}" );
                        var available = client.Available;
                        Debugging.TRACE_EVENT( TraceEventType.Critical, ( int ) Debugging.PermissionLevel.Verbose,
                            $"{className}{methodName}: {Description} {client.RemoteEndPoint}: available: {available}, EndPoint: {EndPoint}" );
                        // A readable socket with data waiting is healthy. A readable socket with
                        // no data means the peer closed the connection.
                        if ( ( ( isReadable == true ) && ( available == 0 ) ) )
                        {
                            var message = $": {Description} removed client: {client.RemoteEndPoint}, EndPoint: {EndPoint}";
                            removeTcpListenerClient( index );
                            Debugging.TRACE_EVENT( TraceEventType.Critical, ( int ) Debugging.PermissionLevel.Critical,
                                $"{className}{methodName}{message}, client count: {tcpListenerClientList.Count}" );
                            isChanged = true;
                            continue;
                        }
                        Debugging.TRACE_EVENT( TraceEventType.Critical, ( int ) Debugging.PermissionLevel.Critical,
                            $"{className}{methodName}: {Description} client still connected: {client.RemoteEndPoint}, EndPoint: {EndPoint}" );
                    }
                }
                catch ( Exception exception )
                {
                    Debugging.TRACE_EVENT( TraceEventType.Error, ( int ) Debugging.PermissionLevel.Error,
                        $"{className}{methodName}: Exception: {Description} {exception.Message}" );
                }
                Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                    $"{className}{methodName}: {Description} releasing tcpListenerClientListLock" );
            }
            return isChanged;
        }

        /// <summary>
        /// Closes the connection at the given index and removes that index from all three lists.
        /// Errors from Close or from the client list are traced. The removals from the address and
        /// statistics lists are outside the try, so an index out of range there throws to the
        /// caller.
        /// </summary>
        private void removeTcpListenerClient( int index )
        {
            string methodName = $"::{nameof( removeTcpListenerClient )}";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                $"{className}{methodName}" );
            if ( tcpListenerClientList != null && tcpListenerClientList.Count >= index )
            {
                try
                {
                    if ( tcpListenerClientList[ index ] != null )
                    {
                        tcpListenerClientList[ index ].Close();
                    }
                    tcpListenerClientList.RemoveAt( index );
                }
                catch ( Exception exception )
                {
                    Debugging.TRACE_EVENT( TraceEventType.Warning, ( int ) Debugging.PermissionLevel.Warning,
                        $"{className}{methodName}: {Description} {exception.Message}" );
                }
            }
            tcpListenerClients.RemoveAt( index );
            dataStats.RemoveAt( index );
        }

        /// <summary>
        /// Turns a requested cancel into a true result instead of an exception.
        /// ThrowIfCancellationRequested throws OperationCanceledException, and the catch right
        /// below turns it into true, so callers can simply return. Any other exception also counts
        /// as cancelled.
        /// </summary>
        private bool checkForCancellation( CancellationToken token )
        {
            string methodName = $"::{nameof( checkForCancellation )}";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                $"{className}{methodName}" );
            try
            {
                if ( token.IsCancellationRequested )
                {
                    Debugging.TRACE_EVENT( TraceEventType.Warning, ( int ) Debugging.PermissionLevel.Warning,
                        $"{className}{methodName}: {Description}" );
                    token.ThrowIfCancellationRequested();
                }
            }
            catch ( Exception exception )
            {
                Debugging.TRACE_EVENT( TraceEventType.Warning, ( int ) Debugging.PermissionLevel.Warning,
                    $"{className}{methodName}: {Description} {exception.Message}" );
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns false when there is nothing to close. Otherwise it closes every client, tracing
        /// and skipping any Close that throws, and empties the connection and address lists. The
        /// caller decides whether to hold the lock: the listener task's finally block holds it, and
        /// Dispose calls this without it.
        /// </summary>
        private bool closeTcpListenerClients()
        {
            string methodName = $"::{nameof( closeTcpListenerClients )}";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                $"{className}{methodName}" );
            if ( tcpListenerClientList == null || tcpListenerClientList.Count <= 0 )
            {
                return false;
            }
            Debugging.TRACE_EVENT( TraceEventType.Stop, ( int ) Debugging.PermissionLevel.Stop,
                $"{className}{methodName}" );
            foreach ( var client in tcpListenerClientList )
            {
                try
                {
                    client.Close();
                }
                catch ( Exception exception )
                {
                    Debugging.TRACE_EVENT( TraceEventType.Warning, ( int ) Debugging.PermissionLevel.Warning,
                        $"{className}{methodName}: {Description} Caught exception: {exception.Message}" );
                }
            }
            tcpListenerClientList.Clear();
            tcpListenerClients.Clear();
            return true;
        }

        /// <summary>
        /// Cancels the shared token, then waits for each reading task and disposes it. A task that
        /// does not end is waited on at most five times for one second each, so three stuck tasks
        /// can delay the caller by about fifteen seconds.
        /// </summary>
        private void disposeTcpClientListenerTasks()
        {
            string methodName = $"::{nameof( disposeTcpClientListenerTasks )}";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                $"{className}{methodName}" );
            if ( tcpClientListenerTasks == null || tcpClientListenerTasks.Count <= 0 )
            {
                return;
            }
            Debugging.TRACE_EVENT( TraceEventType.Stop, ( int ) Debugging.PermissionLevel.Stop,
                $"{className}{methodName}: {Description}" );
            if ( cancellationTokenSource != null )
            {
                // Cancelling here also reaches the accept task if it is still running, because it
                // checks the same token.
                cancellationTokenSource.Cancel();
                Thread.Sleep( 10 );
            }
            for ( var index = tcpClientListenerTasks.Count - 1; index >= 0; index-- )
            {
                var task = tcpClientListenerTasks[ index ];
                if ( task == null )
                {
                    continue;
                }
                var loopCounter = 0;
                while ( !task.IsCompleted && !task.IsCanceled && !task.IsFaulted && loopCounter < 5 )
                {
                    try
                    {
                        Debugging.TRACE_EVENT( TraceEventType.Critical, ( int ) Debugging.PermissionLevel.Critical,
                            $"{className}{methodName}: {Description} task.IsCompleted == false, waiting 1000 msec..." );
                        task.Wait( 1000 );
                        ++loopCounter;
                    }
                    catch ( AggregateException aex )
                    {
                        foreach ( var exception in aex.InnerExceptions )
                        {
                            if ( exception.Message == "A task was canceled." )
                            {
                                continue;
                            }
                            Debugging.TRACE_EVENT( TraceEventType.Warning, ( int ) Debugging.PermissionLevel.Warning,
                                $"{className}{methodName}: {Description} Caught exception: {exception.Message}" );
                        }
                    }
                    catch ( Exception exception )
                    {
                        Debugging.TRACE_EVENT( TraceEventType.Warning, ( int ) Debugging.PermissionLevel.Warning,
                            $"{className}{methodName}: {Description} {exception.Message}" );
                    }
                }
                try
                {
                    // Task.Dispose throws InvalidOperationException on a task that has not
                    // completed. That is traced, and the task is still dropped when the list is
                    // cleared.
                    task.Dispose();
                }
                catch ( Exception exception )
                {
                    Debugging.TRACE_EVENT( TraceEventType.Warning, ( int ) Debugging.PermissionLevel.Warning,
                        $"{className}{methodName}: {Description} {exception.Message}" );
                }
            }
            tcpClientListenerTasks.Clear();
        }

        /// <summary>
        /// Copies the address and port of value into the held endpoint, creating an endpoint first
        /// if none exists. When running, the server is stopped and restarted around the change. A
        /// restart failure is only traced, so the new values stay in place while the server may be
        /// left stopped.
        /// </summary>
        private void setEndPoint( NetworkDeviceEndPoint value )
        {
            string methodName = $"::{nameof( setEndPoint )}";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                $"{className}{methodName}" );
            if ( endPoint == null )
            {
                endPoint = new NetworkDeviceEndPoint();
            }
            var ipAddress = string.Empty;
            var port = 0;
            // A null value leaves empty text and port 0, which are written to the endpoint below.
            if ( value != null )
            {
                ipAddress = value.AddressString;
                port = value.Port;
            }
            if ( IsRunning )
            {
                StopListening();
                // Kept only for the failure trace; the old endpoint is not restored if the restart
                // fails.
                var oldEndPoint = endPoint;
                IpAddress = ipAddress;
                Port = port;
                try
                {
                    StartListening();
                }
                catch ( Exception exception )
                {
                    Debugging.TRACE_EVENT( TraceEventType.Warning, ( int ) Debugging.PermissionLevel.Warning,
                        $"{className}{methodName}: {Description} Failed to connect to new EndPoint: {value}, old value: {oldEndPoint}, because {exception}" );
                }
            }
            else
            {
                IpAddress = ipAddress;
                Port = port;
            }
        }

        /// <summary>
        /// Writes the address text into the endpoint, stopping and restarting listening around the
        /// change when running. If the restart fails, the new address stays set, the error is
        /// traced, and the old address is used only in the message.
        /// </summary>
        private void setIpAddress( string ipAddress )
        {
            string methodName = $"::{nameof( setIpAddress )}";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                $"{className}{methodName}" );
            if ( EndPoint == null )
            {
                Debugging.TRACE_EVENT( TraceEventType.Warning, ( int ) Debugging.PermissionLevel.Warning,
                    $"{className}{methodName}: EndPoint == null" );
                return;
            }
            if ( IsRunning )
            {
                StopListening();
                var addressString = EndPoint.AddressString;
                EndPoint.AddressString = ipAddress;
                try
                {
                    StartListening();
                }
                catch ( Exception exception )
                {
                    Debugging.TRACE_EVENT( TraceEventType.Warning, ( int ) Debugging.PermissionLevel.Warning,
                        $"{className}{methodName}: {Description} Failed to connect to new IpAddress: {ipAddress}, old value: {addressString}, because {exception}" );
                }
            }
            else
            {
                EndPoint.AddressString = ipAddress;
            }
        }

        /// <summary>
        /// Writes the port into the endpoint, stopping and restarting listening around the change
        /// when running. If the restart fails, the new port stays set and the failure is only
        /// traced. For example, 70000 makes StartListening throw ArgumentOutOfRangeException.
        /// </summary>
        private void setPort( int value )
        {
            string methodName = $"::{nameof( setPort )}";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                $"{className}{methodName}: {value}" );
            if ( EndPoint == null )
            {
                Debugging.TRACE_EVENT( TraceEventType.Warning, ( int ) Debugging.PermissionLevel.Warning,
                    $"{className}{methodName}: {Description} EndPoint == null" );
                return;
            }
            if ( IsRunning )
            {
                StopListening();
                var port = EndPoint.Port;
                EndPoint.Port = value;
                try
                {
                    StartListening();
                }
                catch ( Exception exception )
                {
                    Debugging.TRACE_EVENT( TraceEventType.Warning, ( int ) Debugging.PermissionLevel.Warning,
                        $"{className}{methodName}: {Description} Failed to connect to new Port: {value}, old value: {port}, because {exception}" );
                }
            }
            else
            {
                EndPoint.Port = value;
            }
        }

        /// <summary>
        /// Stores the protocol, stopping and restarting listening around the change when running.
        /// Switching to unknown while running makes the restart throw NotSupportedException, which
        /// is traced, and the server is left stopped with the new value.
        /// </summary>
        private void setNetworkProtocol( NetworkProtocolType value )
        {
            string methodName = $"::{nameof( setNetworkProtocol )}";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                $"{className}{methodName}: {value}" );
            if ( IsRunning )
            {
                StopListening();
                var oldNetworkProtocol = networkProtocol;
                networkProtocol = value;
                try
                {
                    StartListening();
                }
                catch ( Exception exception )
                {
                    Debugging.TRACE_EVENT( TraceEventType.Warning, ( int ) Debugging.PermissionLevel.Warning,
                        $"{className}{methodName}: {Description} Failed to connect to new NetworkProtocol: {value}, old value: {oldNetworkProtocol}, because {exception}" );
                }
            }
            else
            {
                networkProtocol = value;
            }
        }

        /// <summary>
        /// Finds the index of a client for the statistics lookup, or returns -1 when the endpoint
        /// is null or nothing matches. The index is valid for dataStats only while the three lists
        /// stay aligned, which is why every caller also checks it against dataStats.Count.
        /// </summary>
        private int getTcpListenerClientIndex( IPEndPoint remoteIpEndPoint )
        {
            string methodName = $"::{nameof( getTcpListenerClientIndex )}";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                $"{className}{methodName}" );
            if ( remoteIpEndPoint == null )
            {
                Debugging.TRACE_EVENT( TraceEventType.Error, ( int ) Debugging.PermissionLevel.Error,
                    $"{className}{methodName}: {Description} remoteIpEndPoint == null" );
                return -1;
            }
            lock ( tcpListenerClientListLock )
            {
                for ( var index = tcpListenerClientList.Count - 1; index >= 0; index-- )
                {
                    // Inside the lock the list cannot shrink while this loop runs, so this check
                    // only guards the scan.
                    if ( ( index >= tcpListenerClientList.Count ) )
                    {
                        Debugging.TRACE_EVENT( TraceEventType.Error, ( int ) Debugging.PermissionLevel.Error,
                            $"{className}{methodName}: {Description} index >= tcpListenerClientList.Count" );
                        continue;
                    }
                    var address = ( ( IPEndPoint ) tcpListenerClientList[ index ].Client.RemoteEndPoint ).Address;
                    var remoteAddress = remoteIpEndPoint.Address;
                    if ( address.ToString() == remoteAddress.ToString() )
                    {
                        // This is the same matching rule as RemoveClient. Several local
                        // connections, and in multi-connect mode several connections from one
                        // host, can share an address, so they are told apart by port. In
                        // single-connect mode remote hosts are matched by address alone. Returns
                        // the first match found, scanning from the end.
                        if ( AllowSameIpMultipleConnections || address.ToString() == "127.0.0.1" )
                        {
                            var port = ( ( IPEndPoint ) tcpListenerClientList[ index ].Client.RemoteEndPoint ).Port;
                            var remotePort = remoteIpEndPoint.Port;
                            if ( port != remotePort )
                            {
                                continue;
                            }
                        }
                        return index;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Passes on only TotalBytes and LostBytes changes as a DataStats change. Other statistics
        /// changes are ignored, which keeps the number of change events down.
        /// </summary>
        private void dataTranscieverStatistics_PropertyChanged( object sender, PropertyChangedEventArgs e )
        {
            string methodName = $"::{nameof( dataTranscieverStatistics_PropertyChanged )}";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                $"{className}{methodName}" );
            if ( ( e.PropertyName != "TotalBytes" ) && ( e.PropertyName != "LostBytes" ) )
            {
                return;
            }
            OnPropertyChanged(nameof(DataStats));
        }

        private void logTcpClients()
        {
            string methodName = $"::{nameof( logTcpClients )}";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, ( int ) Debugging.PermissionLevel.Verbose,
                $"{className}{methodName}" );
            var messageString = $"{Description} TCP clients: ";
            if ( tcpListenerClientList.Count > 0 )
            {
                foreach ( var client in tcpListenerClientList )
                {
                    try
                    {
                        // A client whose endpoint cannot be read, for example a disposed socket,
                        // is left out, and the error is traced.
                        messageString = $"{messageString}{client.Client.RemoteEndPoint}, ";
                    }
                    catch ( Exception exception )
                    {
                        Debugging.TRACE_EVENT( TraceEventType.Error, ( int ) Debugging.PermissionLevel.Error,
                            $"{className}{methodName}: {Description} exception: {exception.Message}" );
                    }
                }
                // Removes the trailing ", " left by the last entry appended.
                var index = messageString.LastIndexOf( ", " );
                messageString = messageString.Substring( 0, index );
            }
            else
            {
                messageString += "none";
            }
            if ( EventLogger != null )
            {
                EventLogger.WriteLine( messageString );
            }
            Debugging.TRACE_EVENT( TraceEventType.Critical, ( int ) Debugging.PermissionLevel.Critical,
                $"{messageString}" );
        }

        #endregion Methods
    }
}
