/*
 * Exposes a network listener device whose connection settings live in a socket listener reached by
 * casting the inherited InterfacePort; only MacAddress and WebPagePort are stored on the device
 * itself and written to or read from XML. InitializeProperties creates the three handler
 * delegates, installs an InterfaceSocketListener when the port is missing or disposed, and applies
 * defaults. SubscribeInterfacePortEvents attaches those handlers to a listener port. Port events
 * then flow through small forwarders: sent messages update LastMessageSent and raise MessageSent,
 * timeouts are classified and raised as DeviceCommunicationTimeout, and unsolicited bytes go to an
 * overridable hook.
 */
using System;
using System.Diagnostics;
using System.Xml;
using System.Xml.Serialization;
using System.Net;

using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Protocol;
using CommonLibrary.BaseTypes;

namespace CommonLibrary.Simulators
{
	/// <summary>
	/// Base class for a Network Interface Device of the trasnport type CI-Net using sockets
    /// in a Listener/Server configuration.
	/// </summary>
	[XmlRoot("NetworkControlListenerInterfaceDevice")]
	public abstract class NetworkControlListenerInterfaceDevice : InterfaceDevice, INetworkControlListenerInterfaceDevice
	{
		#region --- Class Members ---

		private const string className = "NetworkControlListenerInterfaceDevice";

		private const string DEFAULT_DEVICE_DESCRIPTION = "generic network listener device";

		public const NetworkProtocolType DEFAULT_NETWORK_PROTOCOL = NetworkProtocolType.TCP;
		public const int DEFAULT_SOCKET_TIMEOUT = 3000;
		public const int DEFAULT_SOCKET_SEND_BUFFER_SIZE = 1024;

		protected const string XML_MacAddress = "MacAddress";
		protected const string XML_WebPagePort = "WebPagePort";

		/// <summary>
		/// These handlers are created once in InitializeProperties and then attached and detached
		/// by the subscription overrides; if subscription runs while a field is still null, adding
		/// a null handler subscribes nothing.
		/// </summary>
		private EventHandler<DeviceMessageEventArgs> eventHandlerDeviceMessageSent;
		private EventHandler<InterfaceTimeoutEventArgs> eventHandlerResponseTimeout;
		private EventHandler<UnsolicitedDataReceivedEventArgs> eventHandlerUnsolicitedDataReceived;

		#endregion // Class Members

		#region --- INetworkControlListenerInterfaceDevice Members ---

        /// <summary>
        /// This event is dispatched whenever the protocol engine tries to send a message
        /// and the communications port throws a timeout exception. By subscribing to this
        /// event, a higher-level class can take information necessary for fielded system
        /// to attempt retries based on unreliable networks, such as telephone lines.
        /// </summary>
        /// <event cref="CommunicationPort.DeviceCommunicationTimeoutsEventHandler">DeviceCommunicationTimeouts</event>
        public event EventHandler<DeviceCommunicationTimeoutEventArgs> DeviceCommunicationTimeout;

        /// <remarks>
        /// This event is dispatched after a message is received from a remote device.
        /// </remarks>
        /// <event cref="DeviceMessageEventHandler">MessageReceived</event>
        public event EventHandler<DeviceMessageEventArgs> MessageReceived;

        /// <remarks>
        /// This event is dispatched after a message is sent to a remote device.
        /// </remarks>
        /// <event cref="DeviceMessageEventHandler">MessageSent</event>
        public event EventHandler<DeviceMessageEventArgs> MessageSent;

        /// <summary>
        /// Holds the most recent message reported sent by the port, set in OnDeviceMessageSent
        /// before MessageSent is raised and cleared to null in InitializeProperties.
        /// </summary>
        protected IDeviceMessage LastMessageSent;

        /// <summary>
        /// Re-evaluated on every access, so it tracks whatever InterfacePort currently holds and is
        /// null when that port is absent or does not implement IInterfaceSocketListener.
        /// </summary>
        [XmlIgnore]
        protected IInterfaceSocketListener ListenerSocket { get { return InterfacePort as IInterfaceSocketListener; } }
        #endregion

        #region --- INetworkControlListenerInterfaceDevice Members ---

        /// <summary>
        /// Stored on the device rather than in the socket, so WriteXml and ParseXml carry it and
        /// InitializeProperties resets it to an empty string.
        /// </summary>
        [XmlElement(XML_MacAddress, IsNullable = false)]
        public string MacAddress { get; set; }

        /// <summary>
        /// Kept locally and serialized as decimal text; nothing shown passes it to the socket
        /// listener.
        /// </summary>
        [XmlElement(XML_WebPagePort, IsNullable = false)]
        public virtual int WebPagePort { get; set; }

        /// <summary>
        /// Gets or sets the EndPoint associated with the Remote device by the Socket.
        /// </summary>
        /// <remarks>
        /// Since this is not supported on all platforms, it is not serialized.
        /// </remarks>
        [XmlIgnore]
        public virtual NetworkDeviceEndPoint RemoteEndPoint
        {
            get
            {
                // Without a socket listener the getter yields null and the setter drops the value;
                // the cast also yields null when the socket's endpoint is not a
                // NetworkDeviceEndPoint.
                if (ListenerSocket == null)
                    return null;

                return ListenerSocket.RemoteEndPoint as NetworkDeviceEndPoint;
            }
            set
            {
                if (ListenerSocket == null)
                    return;

                ListenerSocket.RemoteEndPoint = value;
            }
        }

        /// <summary>
        /// Gets or sets a valid IP Address as datatype string.
        /// </summary>
        [XmlIgnore]
        public virtual String RemoteIpAddress
        {
            get
            {
                // Returns an empty string instead of null when there is no listener, so callers
                // such as ToString can concatenate it directly.
                if (ListenerSocket == null)
                    return String.Empty;

                return ListenerSocket.RemoteIpAddress;
            }
            set
            {
                if (ListenerSocket == null)
                    return;

                ListenerSocket.RemoteIpAddress = value;
            }
        }

        /// <summary>
        /// Gets the Port that the device is sending data on.
        /// </summary>
        /// <remarks>
        /// Since this is not supported on all platforms, it is not serialized.
        /// </remarks>
        [XmlIgnore]
        public Int32 RemotePort
        {
            get
            {
                // Zero stands in for an unknown port when there is no listener; writes are ignored
                // in that case.
                if (ListenerSocket == null)
                    return 0;

                return ListenerSocket.RemotePort;
            }
            set
            {
                if (ListenerSocket == null)
                    return;

                ListenerSocket.RemotePort = value;
            }
        }

        /// <summary>
        /// Protected and not copied by the copy constructor, so a copied device keeps whatever
        /// loopback setting its own listener starts with.
        /// </summary>
        [XmlIgnore]
        protected bool Loopback
        {
            get
            {
                if (ListenerSocket == null)
                    return false;

                return ListenerSocket.Loopback;
            }
            set
            {
                if (ListenerSocket == null)
                    return;

                ListenerSocket.Loopback = value;
            }
        }

        [XmlIgnore]
        public virtual NetworkProtocolType NetworkProtocol
        {
            get
            {
                // Reports unknown rather than a default such as TCP when there is no listener to
                // ask.
                if (ListenerSocket == null)
                    return NetworkProtocolType.unknown;

                return ListenerSocket.NetworkProtocol;
            }
            set
            {
                if (ListenerSocket == null)
                    return;

                ListenerSocket.NetworkProtocol = value;
            }
        }

        [XmlIgnore]
        public int SocketTimeOut
        {
            get
            {
                // Minus one marks the absence of a listener for both this property and
                // SendBufferSize; assignments made then are discarded.
                if (ListenerSocket == null)
                    return -1;

                return ListenerSocket.SocketTimeOut;
            }
            set
            {
                if (ListenerSocket == null)
                    return;

                ListenerSocket.SocketTimeOut = value;
            }
        }

        [XmlIgnore]
        public int SendBufferSize
        {
            get
            {
                if (ListenerSocket == null)
                    return -1;

                return ListenerSocket.SendBufferSize;
            }
            set
            {
                if (ListenerSocket == null)
                    return;

                ListenerSocket.SendBufferSize = value;
            }
        }

        /// <summary>
        /// Read-only pass-through; null when there is no listener.
        /// </summary>
        [XmlIgnore]
        public EndPoint LocalEndPoint
        {
            get
            {
                if (ListenerSocket == null)
                    return null;

                return ListenerSocket.LocalEndPoint;
            }
        }

        #endregion // --- INetworkControlListenerInterfaceDevice Members ---

        #region --- Constructors ---

        /// <summary>
        /// Leaves all setup to the base class; the socket listener and defaults come from
        /// InitializeProperties.
        /// </summary>
        public NetworkControlListenerInterfaceDevice()
		{

			const string MethodName = "::NetworkControlListenerInterfaceDevice()";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERIC_MESSAGE, className + MethodName);
		}

		/// <summary>
		/// Copies settings from another device; device must be non-null since its members are read
		/// without a check.
		/// </summary>
		public NetworkControlListenerInterfaceDevice(INetworkControlListenerInterfaceDevice device)
            : base(device as IControlInterfaceDevice)
		{
			const string MethodName = "::NetworkControlListenerInterfaceDevice(IControlInterfaceDevice)";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERIC_MESSAGE, className + MethodName);

            // MacAddress and WebPagePort are plain stored properties, so they copy regardless of
            // the socket state.
            MacAddress = device.MacAddress;
            WebPagePort = device.WebPagePort;

            // These go through ListenerSocket, so they are silently dropped when the base
            // constructor has left no socket listener in InterfacePort; they are applied in this
            // order, with the endpoint assigned after the address and port.
            RemoteIpAddress = device.RemoteIpAddress;
            RemotePort = device.RemotePort;
            RemoteEndPoint = device.RemoteEndPoint;

            NetworkProtocol = device.NetworkProtocol;
            SocketTimeOut = device.SocketTimeOut;
            SendBufferSize = device.SendBufferSize;
		}

        #endregion // --- Constructors ---

        #region --- INetworkControlListenerInterfaceDevice Methods ---

		/// <summary>
		/// Requires a socket listener that is not yet connected, otherwise it throws before
		/// changing ConnectionState.
		/// </summary>
		public virtual void Connect(String ipAddress, Int32 port)
		{
			const string MethodName = "::Connect(String, int)";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERIC_MESSAGE, className + MethodName);

			if (ListenerSocket == null)
			{
				throw new NullReferenceException(className + MethodName + ": ControlSocket == null");
			}
			if (ListenerSocket.Connected)
			{
				throw new InvalidOperationException(className + MethodName + ": ControlSocket.Connected == true");
			}

			// State moves to Connecting first and becomes Connected only if the socket reports a
			// connection after Connect returns; if Connect returns without connecting, the state
			// stays Connecting.
			ConnectionState = ConnectionStateType.Connecting;
			try
			{
				ListenerSocket.Connect(ipAddress, port);
				if (ListenerSocket.Connected)
				{
					ConnectionState = ConnectionStateType.Connected;
				}
			}
			catch (Exception ex)
			{
				// Any exception from the socket marks the device Cannot_Connect before it
				// propagates to the caller.
				ConnectionState = ConnectionStateType.Cannot_Connect;
				throw ex;
			}

		}

		public void Connect(String ipAddress, Int32 port, NetworkProtocolType networkProtocolType)
		{
			const string MethodName = "::Connect(String, int, NetworkProtocolType)";
			Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.EVENT_COMPLETED_OK, className + MethodName);

			throw new NotImplementedException();
		}

		#endregion // --- INetworkControlListenerInterfaceDevice Methods ---

        #region --- Base Overrides ---

		/// <summary>
        /// Return a string that represents the state of this instance,
        /// suitable for logging or debugging purposes.
        /// 
        /// This override method provides additional funcationality that
        /// relates only to this derived objet (protected ivars/properties).  
        /// This allows for human readable output.
		/// </summary>
		public override String ToString()
		{
			const string MethodName = "::ToString";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERIC_MESSAGE, className + MethodName);
			// Appends the remote address, remote port and MAC address to the base text, comma
			// separated; with no listener and an empty MAC address the tail is ",,0,".
			return base.ToString() + "," +
                RemoteIpAddress + "," +
                RemotePort.ToString() + "," +
                MacAddress;
		}

        /// <summary>
        /// When passed an IDiscoveryResponse object, this checks to see if
        /// this device matches a device described by the passed parameter.
        /// </summary>
        public virtual Boolean Equals(IDiscoveryResponse value)
        {
			const string MethodName = "::Equals(IDiscoveryResponse)";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERIC_MESSAGE, className + MethodName);
			throw new NotImplementedException(className + MethodName);
		}

		/// <summary>
		/// Returns false for null, otherwise compares this device with value through the
		/// two-argument Equals below.
		/// </summary>
		public virtual Boolean Equals(INetworkDevice value)
		{
			const string MethodName = "::Equals";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERIC_MESSAGE, className + MethodName);

			if (value == null)
			{
				return false;
			}
			INetworkDevice _this = this;
			if (_this == null)
			{
				return false;
			}
			return Equals(_this, value);
		}

        /// <summary>
        /// Base elements are written first, then MacAddress and WebPagePort as text; ParseXml must
        /// accept the same element names to read them back.
        /// </summary>
        public override void WriteXml(System.Xml.XmlWriter writer)
        {
			const string MethodName = "::WriteXml";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERIC_MESSAGE, className + MethodName);

            base.WriteXml(writer);

            WriteString(writer, XML_MacAddress, MacAddress);
            WriteString(writer, XML_WebPagePort, WebPagePort.ToString());
        }

        #endregion // --- Base Overrides ---

        #region --- Protected Base overrides ---

		/// <summary>
		/// Calls the base first, then fills in this class's defaults; LoadOptionSettings runs last,
		/// after every default here has been set.
		/// </summary>
		protected override void InitializeProperties()
		{
			const string MethodName = "::InitializeProperties";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERIC_MESSAGE, className + MethodName);

			base.InitializeProperties();

			if (String.IsNullOrEmpty(DeviceDescription))
			{
				DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
			}

			// Initialization
			LastMessageSent = null;

			// Delegates are created before the port is checked or replaced below, so they exist
			// whenever the subscription override needs them.
			eventHandlerDeviceMessageSent = new EventHandler<DeviceMessageEventArgs>(controlPort_DeviceMessageSent);
			eventHandlerResponseTimeout = new EventHandler<InterfaceTimeoutEventArgs>(controlPort_ResponseTimeout);
			eventHandlerUnsolicitedDataReceived = new EventHandler<UnsolicitedDataReceivedEventArgs>(controlPort_UnsolicitedDataReceived);

			ReadXmlEndElementName = className;

			if (String.IsNullOrEmpty(DeviceDescription))
			{
				DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
			}

			// A disposed port is replaced as well as a missing one, so a reused device gets a
			// fresh socket listener.
			if (InterfacePort == null || InterfacePort.Disposed)
			{
				InterfacePort = new InterfaceSocketListener();
			}
			// Applied through ListenerSocket, so it takes effect only if the port now in
			// InterfacePort implements IInterfaceSocketListener.
			NetworkProtocol = NetworkProtocolType.TCP;

			MacAddress = String.Empty;

			ReadXmlEndElementName = className;

			this.LoadOptionSettings();
		}

        /// <summary>
        /// Rejects a null message with ArgumentNullException, then calls AssertConnection before
        /// handing the message to the listener's transmit queue.
        /// </summary>
        protected void AddMessageToTransmitQueue(IDeviceMessage deviceMessage)
        {
			const string MethodName = "::AddResponseToTransmitQueue";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERIC_MESSAGE, className + MethodName);

			if (deviceMessage == null)
			{
                throw new ArgumentNullException(className + MethodName);
			}

			Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.EVENT_COMPLETED_OK, className + MethodName + ": adding message to  queue: " + deviceMessage.ToString() + ": " + deviceMessage.Message);

            this.AssertConnection();
            ListenerSocket.AddMessageToTransmitQueue(deviceMessage);
        }

		/// <summary>
		/// Handles the two elements this class owns and passes every other element name to the base
		/// parser.
		/// </summary>
		protected override void ParseXml(XmlReader reader)
		{
			const string MethodName = "::ParseXml";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERIC_MESSAGE, className + MethodName);

			String element = String.Empty;

			switch (reader.Name)
			{
				case XML_MacAddress:
					MacAddress = GetXmlText(reader);
					Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.EVENT_GENERIC_MESSAGE, className + MethodName + ": " + reader.Name + ": " + MacAddress);
					break;

				case XML_WebPagePort:
					element = GetXmlText(reader);
					// Int32.Parse throws on non-numeric text or a value outside the Int32 range,
					// so a bad WebPagePort element aborts parsing.
					WebPagePort = Int32.Parse(element);
					Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.EVENT_GENERIC_MESSAGE, className + MethodName + ": " + reader.Name + ": " + element);
					break;

				default:
					base.ParseXml(reader);
					break;
			}
		}
        #endregion
        
        #region --- Privates, Privates... ---

        /// <summary>
        /// Two nulls are equal and one null is not; otherwise devices match when remote IP address,
        /// MAC address, description and name are all equal as ordinal strings. The remote port is
        /// not compared, so two devices that differ only in port are equal.
        /// </summary>
        protected Boolean Equals(INetworkDevice a, INetworkDevice b)
        {
			const string MethodName = "::Equals";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERIC_MESSAGE, className + MethodName);

			if ((a == null) && (b == null))
			{
				return true;
			}
			if ((a == null) || (b == null))
			{
				return false;
			}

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
        /// This routine handles unsolicited response data received from the
        /// remote device.  You can exam the data to see what or why data was
        /// received.
        /// This implementation does nothing. Override it.
        /// </summary>
        protected virtual void ProcessUnsolicitedResponse(Byte[] dataBuffer, Int32 startIndex, Int32 stopIndex)
        {
			const string MethodName = "::ProcessUnsolicitedResponse";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERIC_MESSAGE, className + MethodName);
		}

		/// <summary>
		/// Base timeout notifications are routed into the same classification path as the
		/// listener's ResponseTimeout event.
		/// </summary>
		protected override void HandleInterfacePortTimeout(Object sender, InterfaceTimeoutEventArgs e)
		{
			const string MethodName = "::HandleInterfacePortTimeout";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERIC_MESSAGE, className + MethodName);

			this.HandleControlPortResponseTimeout(e);
		}

		/// <summary>
		/// Raises DeviceCommunicationTimeout with this device as the source and a type derived from
		/// the exception carried by e.
		/// </summary>
		protected virtual void HandleControlPortResponseTimeout(InterfaceTimeoutEventArgs e)
		{
			const string MethodName = "::HandleControlPortResponseTimeout";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERIC_MESSAGE, className + MethodName);

            DeviceCommunicationTimeoutEventArgs.CommunicationTimeoutTypes deviceCommunicationTimeoutType = DeviceCommunicationTimeoutEventArgs.CommunicationTimeoutTypes.Unknown;
            Exception ex = e.Exception;

            // A NullReferenceException is wrapped in a TimeoutException, so it is reported as a
            // response timeout with the original as inner exception.
            if (ex is NullReferenceException)
            {
                ex = new TimeoutException("NullReferenceException", e.Exception);
            }

            // Only timeouts, direct or wrapped, get Response_Timeout; any other exception type, or
            // a null exception, stays Unknown and is passed through unchanged, for example an
            // IOException is raised as Unknown.
            if (ex is TimeoutException)
            {
                deviceCommunicationTimeoutType = DeviceCommunicationTimeoutEventArgs.CommunicationTimeoutTypes.Response_Timeout;
            }
            OnDeviceCommunicationTimeout(new DeviceCommunicationTimeoutEventArgs(deviceCommunicationTimeoutType, this, ex));
		}

        /// <summary>
        /// Raises MessageReceived with this device as sender; does nothing when no handler is
        /// subscribed.
        /// </summary>
        protected virtual void OnDeviceMessageReceived(IDeviceMessage message)
        {
			const string MethodName = "::OnDeviceMessageReceived";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERIC_MESSAGE, className + MethodName);

            if (MessageReceived != null)
            {
                MessageReceived.Invoke(this, new DeviceMessageEventArgs(message));
            }
        }

        protected virtual void OnDeviceMessageSent(IDeviceMessage message)
        {
			const string MethodName = "::OnDeviceMessageSent";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERIC_MESSAGE, className + MethodName);

			// LastMessageSent is updated before subscribers run, so a MessageSent handler reading
			// it sees this message.
			LastMessageSent = message;
            if (MessageSent != null)
            {
                MessageSent.Invoke(this, new DeviceMessageEventArgs(message));
            }
        }

        /// <summary>
        /// Raises DeviceCommunicationTimeout with this device as sender; a no-op without
        /// subscribers.
        /// </summary>
        protected virtual void OnDeviceCommunicationTimeout(DeviceCommunicationTimeoutEventArgs e)
        {
			const string MethodName = "::OnDeviceCommunicationTimeout";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERIC_MESSAGE, className + MethodName);

            if (DeviceCommunicationTimeout != null)
            {
                DeviceCommunicationTimeout.Invoke(this, e);
            }
        }

        /// <summary>
        /// The base subscription runs first; the three listener handlers are attached only when the
        /// port implements IListenerPort, so other ports get just the base events.
        /// </summary>
        protected override void SubscribeInterfacePortEvents(IInterfacePort value)
        {
			const string MethodName = "::OnSubscribeInterfacePortEvents";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERIC_MESSAGE, className + MethodName);

            base.SubscribeInterfacePortEvents(value);
            IListenerPort port = value as IListenerPort;
            if (port != null)
            {
                port.DeviceMessageSent += this.eventHandlerDeviceMessageSent;
                port.ResponseTimeout += this.eventHandlerResponseTimeout;
                port.UnsolicitedDataReceived += this.eventHandlerUnsolicitedDataReceived;
            }
        }

        /// <summary>
        /// Mirrors SubscribeInterfacePortEvents, detaching the same stored handlers from an
        /// IListenerPort after the base unsubscription.
        /// </summary>
        protected override void UnsubscribeInterfacePortEvents(IInterfacePort value)
        {
			const string MethodName = "::OnUnsubscribeInterfacePortEvents";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERIC_MESSAGE, className + MethodName);

            base.UnsubscribeInterfacePortEvents(value);
            IListenerPort port = value as IListenerPort;
            if (port != null)
            {
                port.DeviceMessageSent -= this.eventHandlerDeviceMessageSent;
                port.ResponseTimeout -= this.eventHandlerResponseTimeout;
                port.UnsolicitedDataReceived -= this.eventHandlerUnsolicitedDataReceived;
            }
        }

        #region --- Event Handlers ---

        /// <summary>
        /// Forwards the port's sent message so OnDeviceMessageSent records it and raises
        /// MessageSent.
        /// </summary>
        private void controlPort_DeviceMessageSent(Object sender, DeviceMessageEventArgs e)
        {
			const string MethodName = "::controlPort_DeviceMessageSent";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERIC_MESSAGE, className + MethodName);

			this.OnDeviceMessageSent(e.Message);
        }

        /// <summary>
        /// Sends listener response timeouts down the same path as HandleInterfacePortTimeout.
        /// </summary>
        private void controlPort_ResponseTimeout(Object sender, InterfaceTimeoutEventArgs e)
        {
			const string MethodName = "::controlPort_ResponseTimeout";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERIC_MESSAGE, className + MethodName);

			this.HandleControlPortResponseTimeout(e);
        }

        /// <summary>
        /// Unpacks the event's buffer and index range into the overridable
        /// ProcessUnsolicitedResponse hook.
        /// </summary>
        private void controlPort_UnsolicitedDataReceived(Object sender, UnsolicitedDataReceivedEventArgs e)
        {
			const string MethodName = "::controlPort_UnsolicitedDataReceived";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EVENT_GENERIC_MESSAGE, className + MethodName);

			this.ProcessUnsolicitedResponse(e.DataBuffer, e.StartIndex, e.StopIndex);
        }

		# endregion

		#endregion // --- Protected Base overrides ---
	}
}
