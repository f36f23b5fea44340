using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Threading;
using System.IO;

namespace CommonLibrary.Servers
{
    /// <summary>
    /// Class WebSocketListener.
    /// </summary>
    public class WebSocketListener : IDisposable
    {
        #region Variables

        /// <summary>
        /// The class name
        /// </summary>
        private const string className = "WebSocketListener";

        /// <summary>
        /// The TCP listener
        /// </summary>
        private TcpListener tcpListener;

        /// <summary>
        /// The TCP listener client list
        /// </summary>
        private List<System.Net.Sockets.TcpClient> tcpListenerClientList;

        /// <summary>
        /// The TCP listener clients
        /// </summary>
        private List<string> tcpListenerClients;


        /// <summary>
        /// The TCP listener client list lock
        /// </summary>
        private Object tcpListenerClientListLock;

        /// <summary>
        /// Task: Start lisenting
        /// </summary>
        private Task taskTcpListenerStart;

        /// <summary>
        /// The cancellation token source
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;

        /// <summary>
        /// The cancellation token
        /// </summary>
        private CancellationToken cancellationToken;

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public PropertyChangedEventHandler PropertyChanged;

        #endregion Variables

        #region Properties

        /// <summary>
        /// Gets or sets the encoding.
        /// </summary>
        /// <value>The encoding.</value>
        public Encoding Encoding { get; set; }

        /// <summary>
        /// Gets or sets the port.
        /// </summary>
        /// <value>The port.</value>
        public Int32 Port { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is listening.
        /// </summary>
        /// <value><c>true</c> if this instance is listening; otherwise, <c>false</c>.</value>
        public bool IsListening
        {
            get
            {
                if (this.taskTcpListenerStart != null)
                {
                    // A finished, faulted or cancelled start task all count as not listening, so
                    // Start may be called again after any of them.
                    return !this.taskTcpListenerStart.IsCompleted;
                }
                else
                    return false;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [allow same IP multiple connections].
        /// </summary>
        /// <value><c>true</c> if [allow same IP multiple connections]; otherwise, <c>false</c>.</value>
        public bool AllowSameIpMultipleConnections { get; set; }

        /// <summary>
        /// Gets the TCP listener clients.
        /// </summary>
        /// <value>The TCP listener clients.</value>
        public ReadOnlyCollection<string> TcpListenerClients
        {
            get
            {
                // Returns a read-only view over the live list rather than a snapshot, so it
                // changes as clients are added or removed.
                return this.tcpListenerClients.AsReadOnly();
            }
        }

        #endregion Properties

        #region Constructor, Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="WebSocketListener"/> class.
        /// </summary>
        public WebSocketListener()
        {
            string methodName = "::" + "WebSocketListener";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdEnum.GenericData, className + methodName);

            // Default settings:
            this.AllowSameIpMultipleConnections = true;
            // tcpListenerClients runs parallel to tcpListenerClientList: entry i holds the address
            // text of client i, so every RemoveAt must hit both lists at the same index.
            this.tcpListenerClients = new List<string>();
            this.tcpListenerClientList = new List<TcpClient>();
            // Guards both client lists; the accept task and SendStreamData run on different
            // threads.
            this.tcpListenerClientListLock = new Object();
        }
        #endregion Constructor, Destructor

        #region Public methods

        /// <summary>
        /// Starts this instance.
        /// </summary>
        public void Start()
        {
            string methodName = "::" + "Start";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdEnum.GenericData, className + methodName);

            // Only one accept task may run at a time; a second Start while listening is ignored.
            if (this.IsListening)
            {
                Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + methodName + ": taskStart.IsCompleted == false, return...");
                return;
            }

            // Start a new task
            if (this.cancellationTokenSource != null)
            {
                // The previous source belongs to a task that has already finished, so it can be
                // disposed before a new one replaces it.
                this.cancellationTokenSource.Dispose();
            }

            // Get a cancellation token before spinning off the task that might use it
            this.cancellationTokenSource = new CancellationTokenSource();
            // The token is copied into a field before the task starts because the lambda and the
            // helpers read the field.
            this.cancellationToken = cancellationTokenSource.Token;

            this.taskTcpListenerStart = Task.Factory.StartNew(

                // Exectute in a task
                () =>
                {
                    // Create a new instance of the listener 
                    bool flag = false;
                    // Binding is retried every 10 seconds until it succeeds, for example while the
                    // port is still held by another process; only cancellation ends the retries.
                    while (flag == false)
                    {
                        // Check if this operation has been cancelled
                        checkForCancellation(cancellationToken);

                        try
                        {
                            this.tcpListener = new TcpListener(System.Net.IPAddress.Any, this.Port);
                            this.tcpListener.Start();
                            Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + methodName + ": Server has started on " + this.tcpListener.LocalEndpoint.ToString() + ". Waiting for a connection...");

                            flag = true;
                            // IsListening changes only after the listener is bound, so subscribers
                            // see true once the port is open.
                            OnPropertyChanged("IsListening");
                        }
                        catch (Exception ex)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Error, (int)Debugging.EventIdEnum.GenericError, className + methodName + ": " + ex.Message);
                            Thread.Sleep((int)new TimeSpan(0, 0, 10).TotalMilliseconds);
                        }
                    } // while (flag == false)

                    // Clients are accepted and handshaken one at a time on this task, so a slow
                    // handshake delays the next accept.
                    while (true)
                    {
                        // Check if this operation has been cancelled
                        checkForCancellation(cancellationToken);

                        TcpClient client = null;
                        try
                        {
                            // Blocks until a client arrives; Stop ends the wait by stopping the
                            // listener, which makes this throw SocketException.
                            client = tcpListener.AcceptTcpClient();
                        }
                        catch (SocketException ex)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + methodName + ": " + ex.Message);
                            // A SocketException caused by Stop ends the task as cancelled; any
                            // other socket error ends the task normally with no cancellation.
                            cancellationToken.ThrowIfCancellationRequested();
                            return;
                        }

                        try
                        {
                            // I/O failures during the handshake drop that client only; the loop
                            // keeps accepting.
                            createWebSocket(client);
                        }
                        catch (OperationCanceledException ex)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + methodName + ": " + ex.Message);
                            return;
                        }
                        catch (Exception ex) when (ex is IOException || ex is SocketException)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.EventIdEnum.GenericWarning, className + methodName + ": " + ex.Message);
                            client.Close();
                        }
                    }
                }, cancellationToken);
        }

        /// <summary>
        /// Creates the web socket.
        /// </summary>
        /// <param name="client">The client.</param>
        private void createWebSocket(TcpClient client)
        {
            string methodName = "::" + "createWebSocket";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdEnum.GenericData, className + methodName);

            if (client == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.EventIdEnum.GenericWarning, className + methodName + ": client == null");
                // After a null client the task ends only if cancellation was requested; otherwise
                // the loop keeps accepting.
                cancellationToken.ThrowIfCancellationRequested();
                return;
            }

            // Check if this operation has been cancelled
            checkForCancellation(cancellationToken);

            // Display to the screen that we've received a request and are in the process of connecting.
            System.Console.WriteLine("A client connected.");
            // Set only when the stored client list is changed, so PropertyChanged fires once after
            // the lock is released.
            bool clientCollectionHasChanged = false;

            // Get the network stream
            NetworkStream networkStream = client.GetStream();

            // Wait for the client's response
            bool flagClientResponse = false;
            // Reads continue until a request beginning with GET arrives; other data is read and
            // discarded and the loop waits again.
            while (flagClientResponse == false)
            {
                // Check if this operation has been cancelled
                checkForCancellation(cancellationToken);

                // Wait for data to be sent.            
                int count = 0;
                while (!networkStream.DataAvailable)
                {
                    // About 1000 polls of 10 ms, roughly 10 seconds, before a silent client is
                    // dropped; the client is returned without being closed or stored.
                    if (count > 1000)
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.EventIdEnum.GenericWarning, className + methodName + ": count: " + count.ToString());
                        return;
                    }
                    count++;
                    // Check if this operation has been cancelled
                    checkForCancellation(cancellationToken);

                    Thread.Sleep(10);
                }

                // Once we've gotten data, we need to convert them to characters using the UTF8 Encoding object.
                byte[] messageBuffer = new Byte[client.Available];
                networkStream.Read(messageBuffer, 0, messageBuffer.Length);

                // The handshake is always read as UTF-8, whatever the Encoding property says; that
                // property applies only to outgoing messages.
                string requestMessage = Encoding.UTF8.GetString(messageBuffer);

                // Determine if the first characters from the beginning of the request is GET. We are not covering other requests
                // such as PUT, UPDATE, DELETE, etc.
                if (new System.Text.RegularExpressions.Regex("^GET").IsMatch(requestMessage))
                {
                    // This is the magic GUID defined by the WebSocket specification. It is not any kind
                    // of strong cryptography.
                    String guid = "258EAFA5-E914-47DA-95CA-C5AB0DC85B11";
                    // Takes the rest of the header line after the key name and trims the trailing
                    // carriage return; an absent header gives an empty key.
                    String secWebSocketKeyWithGuid = new System.Text.RegularExpressions.Regex("Sec-WebSocket-Key: (.*)").Match(requestMessage).Groups[1].Value.Trim() + guid;

                    // Computes the accept key as the Base64 encoded SHA1 hash of the UTF8 key
                    byte[] secWebSocketKeyBytes = Encoding.UTF8.GetBytes(secWebSocketKeyWithGuid);
                    // Accept value = Base64(SHA-1(key + GUID)); for a 24-character key that is 60
                    // bytes hashed into a 20-byte digest, giving 28 Base64 characters.
                    String secWebSocketKeyResponse = Convert.ToBase64String(SHA1.Create().ComputeHash(secWebSocketKeyBytes));

                    // Create the response object that will be sent back to the client.
                    byte[] response = Encoding.UTF8.GetBytes("HTTP/1.1 101 Switching Protocols" + "\r\n"
                        + "Connection: Upgrade" + "\r\n"
                        + "Upgrade: websocket" + "\r\n"
                        + "Sec-WebSocket-Accept: " + secWebSocketKeyResponse + "\r\n" + "\r\n");

                    // Sends back the response towards the client.
                    networkStream.Write(response, 0, response.Length);
                    // The client is added only after the handshake reply is written, so a
                    // broadcast never reaches a socket before it has been upgraded.
                    lock (tcpListenerClientListLock)
                    {
                        // Before connecting a new client, remove clients that are no longer connected
                        updateClientList();

                        // Check if the client already has a connection to the server
                        // from the same IP address
                        if (this.AllowSameIpMultipleConnections == false)
                        {
                            // The scan runs backwards so RemoveAt does not shift entries that have
                            // not been checked yet.
                            for (int i = (this.tcpListenerClientList.Count - 1); i >= 0; i--)
                            {
                                IPAddress remoteIpAddress = (this.tcpListenerClientList[i].Client.RemoteEndPoint as System.Net.IPEndPoint).Address;
                                IPAddress clientIpAddress = (client.Client.RemoteEndPoint as System.Net.IPEndPoint).Address;

                                // Only addresses are compared, not ports, so two tabs on one
                                // machine count as duplicates.
                                if (remoteIpAddress.ToString() == clientIpAddress.ToString())
                                {
                                    // Found another connection from the same IP address
                                    Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + methodName + ": removing duplicate IP address: " + this.tcpListenerClientList[i].Client.RemoteEndPoint.ToString());
                                    // The older connection is only removed from the lists, not
                                    // closed, so its socket stays open and the newer connection is
                                    // kept.
                                    this.tcpListenerClientList.RemoveAt(i);
                                    this.tcpListenerClients.RemoveAt(i);
                                    clientCollectionHasChanged = true;
                                }
                            }
                        }

                        // Remember this client
                        this.tcpListenerClientList.Add(client);
                        // Must be added in the same step as the client list so both lists keep the
                        // same order and count.
                        this.tcpListenerClients.Add((client.Client.RemoteEndPoint as System.Net.IPEndPoint).Address.ToString());
                        clientCollectionHasChanged = true;

                        Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + methodName + ": adding web socket client: " + client.Client.RemoteEndPoint.ToString());
                    }

                    // Ends the wait only after a GET; the stream is left open for broadcasts.
                    flagClientResponse = true;
                }
            } // while (flagClientResponse == false)

            if (clientCollectionHasChanged)
            {
                OnPropertyChanged("TcpListenerClients");
            }
        }

        /// <summary>
        /// Stops this instance and closes all open sockets.
        /// </summary>
        public void Stop()
        {
            string methodName = "::" + "Stop";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdEnum.GenericData, className + methodName);

            if (this.tcpListener == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.EventIdEnum.GenericWarning, className + methodName);
            }
            else
            {
                // Stopping the listener first unblocks AcceptTcpClient so the task can see the
                // cancel and end.
                this.tcpListener.Stop();

                // The wait repeats until the task has ended in any state; Wait rethrows a
                // cancelled or faulted task as an AggregateException, which is only logged.
                while (this.taskTcpListenerStart.IsCompleted == false &&
                       this.taskTcpListenerStart.IsCanceled == false &&
                       this.taskTcpListenerStart.IsFaulted == false)
                {
                    this.cancellationTokenSource.Cancel();

                    try
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + methodName + ": taskTcpListenerStart.IsCompleted == false, waiting indefinitely...");
                        this.taskTcpListenerStart.Wait();
                    }
                    catch (AggregateException ex)
                    {
                        foreach (var item in ex.InnerExceptions)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.EventIdEnum.GenericWarning, className + methodName + "Caught exception: " + item.Message);
                        }
                    }
                }

                OnPropertyChanged("IsListening");
                bool clientCollectionHasChanged = false;

                // Clients are closed under the same lock SendStreamData uses, so a broadcast
                // cannot write to a socket while it is being closed.
                lock (this.tcpListenerClientListLock)
                {
                    if (this.tcpListenerClientList != null &&
                        this.tcpListenerClientList.Count > 0)
                    {
                        foreach (TcpClient item in this.tcpListenerClientList)
                        {
                            item.Close();
                        }

                        this.tcpListenerClientList.Clear();
                        clientCollectionHasChanged = true;
                    }
                    // The address list is cleared in every case so it cannot remain out of step
                    // with the emptied client list.
                    this.tcpListenerClients.Clear();
                }

                if (clientCollectionHasChanged)
                {
                    OnPropertyChanged("TcpListenerClients");
                }
            }
        }

        /// <summary>
        /// Sends the stream data.
        /// </summary>
        /// <param name="data">The data.</param>
        public void SendStreamData(string data)
        {
            string methodName = "::" + "SendStreamData";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdEnum.GenericData, className + methodName);

            // Messages sent while not listening are dropped without any error.
            if (this.IsListening == false)
            {
                return;
            }

            // Encoding must be set first, normally by LoadOptionSettings; the constructor never
            // sets it.
            byte[] bytes = this.Encoding.GetBytes(data);
            sendStreamData(bytes);
        }

        /// <summary>
        /// Loads the option settings.
        /// </summary>
        public virtual void LoadOptionSettings()
        {
            string methodName = "::" + "LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdEnum.GenericData, className + methodName);

            try
            {
                // Any exception thrown while reading stops the remaining assignments, so earlier
                // values stay set and later ones keep their previous values.
                this.AllowSameIpMultipleConnections = DataManager.Instance.SettingInformationServerAllowMultipleConnections;
                int port = DataManager.Instance.SettingInformationStreamPort;
                this.Port = port;

                string encoding = DataManager.Instance.SettingInformationServerEncoding;
                // Both the short name and the type name are accepted because SaveOptionSettings
                // stores Encoding.ToString(), which gives the type name such as
                // System.Text.UTF8Encoding.
                switch (encoding)
                {
                    case "ASCII":
                        this.Encoding = System.Text.Encoding.ASCII;
                        break;
                    case "System.Text.ASCIIEncoding":
                        this.Encoding = System.Text.Encoding.ASCII;
                        break;
                    case "BigEndianUnicode":
                        this.Encoding = System.Text.Encoding.BigEndianUnicode;
                        break;
                    case "System.Text.BigEndianUnicodeEncoding":
                        this.Encoding = System.Text.Encoding.BigEndianUnicode;
                        break;
                    case "Unicode":
                        this.Encoding = System.Text.Encoding.Unicode;
                        break;
                    case "System.Text.UnicodeEncoding":
                        this.Encoding = System.Text.Encoding.Unicode;
                        break;
                    case "UTF32":
                        this.Encoding = System.Text.Encoding.UTF32;
                        break;
                    case "System.Text.UTF32Encoding":
                        this.Encoding = System.Text.Encoding.UTF32;
                        break;
                    case "UTF7":
                        this.Encoding = System.Text.Encoding.UTF7;
                        break;
                    case "System.Text.UTF7Encoding":
                        this.Encoding = System.Text.Encoding.UTF7;
                        break;
                    case "UTF8":
                        this.Encoding = System.Text.Encoding.UTF8;
                        break;
                    case "System.Text.UTF8Encoding":
                        this.Encoding = System.Text.Encoding.UTF8;
                        break;
                    case "Default":
                        this.Encoding = System.Text.Encoding.Default;
                        break;
                    // Stores the type name that Encoding.Default reports on some systems, so a
                    // saved Default value loads back the same way.
                    case "System.Text.SBCSCodePageEncoding":
                        this.Encoding = System.Text.Encoding.Default;
                        break;
                    default:
                        // Unknown names fall back to UTF-8 so sending can still go ahead.
                        this.Encoding = System.Text.Encoding.UTF8;
                        Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.EventIdEnum.GenericWarning, className + methodName + ": Unknown encoding: " + encoding);
                        break;
                }
            } // try
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)Debugging.EventIdEnum.GenericError, className + methodName + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Saves the option settings.
        /// </summary>
        public virtual void SaveOptionSettings()
        {
            string methodName = "::" + "SaveOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdEnum.GenericData, className + methodName);

            try
            {
                DataManager.Instance.SettingInformationServerAllowMultipleConnections = this.AllowSameIpMultipleConnections;
                DataManager.Instance.SettingInformationStreamPort = this.Port;
                // Saves the type name, which the switch in LoadOptionSettings accepts.
                DataManager.Instance.SettingInformationServerEncoding = this.Encoding.ToString();

                DataManager.Instance.Save();
            } // try
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, (int)Debugging.EventIdEnum.GenericError, className + methodName + ": " + ex.Message);
            }
        }

        #endregion Public methods

        #region IDisposable members

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        public void Dispose()
        {
            string methodName = "::" + "Dispose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdEnum.GenericData, className + methodName);

            if (this.tcpListener != null)
            {
                // Stop is called only if the listener was created; that also covers the accept
                // task.
                Stop();

                this.tcpListener = null;
            }

            if (this.cancellationTokenSource != null)
            {
                this.cancellationTokenSource.Dispose();
                this.cancellationTokenSource = null;
            }

            if (this.taskTcpListenerStart != null)
            {
                this.taskTcpListenerStart.Dispose();
                this.taskTcpListenerStart = null;
            }
        }

        #endregion IDisposable members

        #region Overriden methods

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            string methodName = "::" + "ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdEnum.GenericData, className + methodName);

            string localEndPoint = string.Empty;
            if (this.tcpListener != null &&
                this.tcpListener.LocalEndpoint != null)
            {
                localEndPoint = this.tcpListener.LocalEndpoint.ToString();
            }
            else
            {
                // Before the first Start this shows only the port number, for example "8080",
                // without an address.
                localEndPoint += this.Port.ToString();
            }

            string encoding = this.Encoding.ToString();
            if (encoding.Contains('.'))
            {
                // Leaves only the short type name, e.g. System.Text.UTF8Encoding becomes
                // UTF8Encoding.
                encoding = encoding.Substring(encoding.LastIndexOf('.') + 1);
            }

            string allowMultipleConnections = "multi-connect";
            if (this.AllowSameIpMultipleConnections == false)
            {
                allowMultipleConnections = "single-connect";
            }

            string stringOfClients = string.Empty;
            if (this.tcpListenerClients != null)
            {
                foreach (string client in this.tcpListenerClients)
                {
                    stringOfClients += "," + client;
                }
            }

            // Comma-separated: end point, encoding, connection policy, then one field for each
            // client address.
            return localEndPoint + "," + encoding + "," + allowMultipleConnections + stringOfClients;
        }

        #endregion Overriden methods

        #region Private and protected methods

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="properyName">Name of the propery.</param>
        protected virtual
        void OnPropertyChanged(string properyName)
        {
            string methodName = "::" + "OnPropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdEnum.GenericData, className + methodName);

            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(properyName));
            }
        }

        /// <summary>
        /// Send a stream of data back to all listening clients
        /// </summary>
        /// <param name="data"></param>
        private void sendStreamData(byte[] data)
        {
            string methodName = "::" + "sendStreamData";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdEnum.GenericData, className + methodName);

            bool clientCollectionHasChanged = false;
            lock (this.tcpListenerClientListLock)
            {
                // No client connections?
                if (this.tcpListenerClientList == null ||
                    this.tcpListenerClientList.Count <= 0)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + methodName);
                    return;
                }
                try
                {
                    // Initial buffer length, for each bytes
                    byte[] buffer = null;
                    int bufferLength = -1;

                    // Send stream
                    if (data.Length <= 125)
                    {
                        bufferLength = 2;
                        buffer = new byte[data.Length + bufferLength];
                        // Server frames are unmasked, so the mask bit stays 0 and this byte holds
                        // the length directly.
                        buffer[1] = (byte)data.Length;
                    }
                    else if ((data.Length >= 126) & (data.Length <= 65535))
                    {
                        //Uint16
                        bufferLength = 4;
                        buffer = new byte[data.Length + bufferLength];
                        buffer[1] = 126;
                        // Length is big-endian; for 300 bytes this gives 0x01 and 0x2C.
                        buffer[2] = (byte)((data.Length >> 8) & 255);
                        buffer[3] = (byte)((data.Length) & 255);
                    }
                    else
                    {
                        //UInt64
                        bufferLength = 10;
                        buffer = new byte[data.Length + bufferLength];
                        buffer[1] = 127;
                        // The upper four length bytes are zero because an int length never needs
                        // more than 32 bits.
                        buffer[2] = 0;
                        buffer[3] = 0;
                        buffer[4] = 0;
                        buffer[5] = 0;
                        buffer[6] = (byte)((data.Length >> 24) & 255);
                        buffer[7] = (byte)((data.Length >> 16) & 255);
                        buffer[8] = (byte)((data.Length >> 8) & 255);
                        buffer[9] = (byte)((data.Length) & 255);
                    }

                    // Format specification
                    buffer[0] = 129; //FIN=1, OPCODE=1(Text),RSV1=0,RSV2=0,RSV3=0

                    // Copy remaining data
                    for (int i = 0; i < data.Length; i++)
                    {
                        buffer[i + bufferLength] = data[i];
                    }

                    // Before sending, remove clients that are no longer connected
                    updateClientList();

                    // Send the stream of data to all the connections
                    for (int i = (this.tcpListenerClientList.Count - 1); i >= 0; i--)
                    {
                        try
                        {
                            // Get connection
                            NetworkStream networkStream = tcpListenerClientList[i].GetStream();

                            // Stream object found?
                            if (networkStream == null)
                            {
                                this.tcpListenerClientList.RemoveAt(i);
                                this.tcpListenerClients.RemoveAt(i);
                                clientCollectionHasChanged = true;
                            }

                            networkStream.Write(buffer, 0, buffer.Length);
                            // A 1 ms pause after each client, so one broadcast takes at least as
                            // many milliseconds as there are clients.
                            Thread.Sleep(1);
                        }
                        catch (Exception ex)
                        {
                            Debugging.TRACE_EVENT(TraceEventType.Critical, 8, className + methodName + ": " + ex.Message);

                            // Remove client connection
                            this.tcpListenerClientList.RemoveAt(i);
                            this.tcpListenerClients.RemoveAt(i);
                            clientCollectionHasChanged = true;
                        }
                    } // for (int i = (this.tcpListenerClientList.Count - 1); i >= 0; i--)
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)Debugging.EventIdEnum.GenericError, className + methodName);
                    // Rethrowing with throw ex resets the stack trace, and the lock is released as
                    // the exception leaves.
                    throw ex;
                }
            } // lock (this.tcpListenerClientListLock)

            if (clientCollectionHasChanged)
            {
                // Raised outside the lock so handlers that read TcpListenerClients cannot deadlock
                // against the sender.
                OnPropertyChanged("TcpListenerClients");
            }
        }

        /// <summary>
        /// Updates the client list.
        /// </summary>
        private void updateClientList()
        {
            string methodName = "::" + "updateClientList";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdEnum.GenericData, className + methodName);

            // Are there any clients that are no longer connected?
            for (int i = (this.tcpListenerClientList.Count - 1); i >= 0; i--)
            {
                // Closed sockets are removed from both lists at the same index; no property change
                // is raised for them.
                if (this.tcpListenerClientList[i].Client.Connected == false)
                {
                    // Remove client
                    this.tcpListenerClientList.RemoveAt(i);
                    this.tcpListenerClients.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Checks for cancellation.
        /// </summary>
        /// <param name="token">The token.</param>
        private void checkForCancellation(CancellationToken token)
        {
            string methodName = "::" + "checkForCancellation";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdEnum.GenericData, className + methodName);

            // Check if this operation has been cancelled
            if (cancellationToken.IsCancellationRequested == true)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.EventIdEnum.GenericWarning, className + methodName);
                // Cancel as soon as possible
                cancellationToken.ThrowIfCancellationRequested();
            }
        }

        #endregion Private and protected methods
    } // public class WebSocketListener : IDisposable
}
