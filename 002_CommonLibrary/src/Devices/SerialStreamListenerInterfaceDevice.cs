/*
 * A serial-port listener device on InterfaceDevice that wraps an IInterfaceSerialListener port.
 * Its line settings are exposed as pass-through properties, and received unsolicited data goes on
 * to its own subscribers. InitializeProperties creates handler delegates once, builds a one-second
 * timer and supplies an InterfaceSerialListener when no usable port exists. Subscribe and
 * unsubscribe attach and detach those same delegate instances. Each unsolicited chunk is copied
 * into a new zero-based buffer, raised on UnsolicitedDataReceived and restarts the timer. When a
 * full second passes with no new chunk, the timer stops and tells the port to consume its pending
 * unsolicited data.
 */
using System;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Timers;
using System.Xml;
using System.IO;
using System.IO.Ports;

using CommonLibrary.IO;
using CommonLibrary.Protocol;


namespace CommonLibrary.Devices
{
    [XmlRoot("SerialStreamListenerInterfaceDevice")]
	public class SerialStreamListenerInterfaceDevice :
    InterfaceDevice, ISerialStreamListenerInterfaceDevice
	{
		private const string className = "SerialStreamListenerInterfaceDevice";
		private const string DEFAULT_DEVICE_DESCRIPTION = "serial stream listener";
		private const int DEFAULT_SOCKET_SEND_BUFFER_SIZE = 1024;
		private const int ASYNCHRONOUS_SEND_BUFFER_SIZE = 1024;
		/// <summary>
		/// These delegates are built once in InitializeProperties and kept in fields so that
		/// unsubscribing removes exactly the instances that were added; they are null until that
		/// method runs.
		/// </summary>
		private EventHandler<UnsolicitedDataReceivedEventArgs> eventHandlerUnsolicitedDataReceived;
		private EventHandler<DeviceMessageEventArgs> eventHandlerDeviceMessageSent;
		private EventHandler<InterfaceTimeoutEventArgs> eventHandlerResponseTimeout;
		/// <summary>
		/// Kept so the timer's Elapsed subscription uses the same instance created in
		/// InitializeProperties.
		/// </summary>
		private ElapsedEventHandler eventHandlerTimerElapsed;
		/// <summary>
		/// Restarted on every unsolicited chunk and stopped when it elapses; set to null by
		/// Dispose, which the handlers below check for.
		/// </summary>
		private Timer clearUnsolicitedDataReceivedTimer;

        #region public events...

        /// <summary>
        /// Subscribers receive a copy of only the received range, starting at index zero.
        /// </summary>
        public event EventHandler<UnsolicitedDataReceivedEventArgs> UnsolicitedDataReceived;

#endregion 

#region protected properties...

        /// <summary>
        /// Null when there is no port or the port does not implement IInterfaceSerialListener;
        /// every property below checks for this before using it.
        /// </summary>
        [XmlIgnore]
        protected IInterfaceSerialListener InterfaceSerial
        {
            get
            {
                return InterfacePort as IInterfaceSerialListener;
            }
        }

#endregion

#region public properties...

        /// <summary>
        /// Like the properties after it, the getter returns a fallback value when there is no
        /// serial port: -1 for ints, None for enums, empty for PortName and false for booleans. The
        /// setter then silently does nothing.
        /// </summary>
        [XmlIgnore]
        public virtual int BaudRate
        {
            get 
            {
                if (this.InterfaceSerial == null)
                {
                    return -1;
                }
                return this.InterfaceSerial.BaudRate; 
            }
            set 
            {
                if (this.InterfaceSerial == null)
                {
                    return;
                }
                this.InterfaceSerial.BaudRate = value;
            }
        }

        [XmlIgnore]
        public bool Connected
        {
            // False both when no serial port exists and when the port reports it is not connected.
            get
            {
                if (this.InterfaceSerial == null)
                {
                    return false;
                }
                return this.InterfaceSerial.Connected;
            }
        }

        [XmlIgnore]
        public virtual int ConnectTimeout
        {
            get 
            {
                if (this.InterfaceSerial == null)
                {
                    return -1;
                }
                return this.InterfaceSerial.ConnectTimeout; 
            }
            set 
            {
                if (this.InterfaceSerial == null)
                {
                    return;
                }
                this.InterfaceSerial.ConnectTimeout = value;
            }
        }

        [XmlIgnore]
        public virtual int DataBits
        {
            get 
            {
                if (this.InterfaceSerial == null)
                {
                    return -1;
                }
                return this.InterfaceSerial.DataBits;
            }
            set 
            {
                if (this.InterfaceSerial == null)
                {
                    return;
                }
                this.InterfaceSerial.DataBits = value;
            }
        }

        [XmlIgnore]
        public virtual Handshake Handshake
        {
            get 
            {
                if (this.InterfaceSerial == null)
                {
                    return Handshake.None;
                }
                return this.InterfaceSerial.Handshake;
            }
            set 
            {
                if (this.InterfaceSerial == null)
                {
                    return;
                }
                this.InterfaceSerial.Handshake = value;
            }
        }

        [XmlIgnore]
        public virtual Parity Parity
        {
            get 
            {
                if (this.InterfaceSerial == null)
                {
                    return Parity.None;
                }
                return this.InterfaceSerial.Parity;
            }
            set 
            {
                if (this.InterfaceSerial == null)
                {
                    return;
                }
                this.InterfaceSerial.Parity = value;
            }
        }

        [XmlIgnore]
        public virtual string PortName
        {
            get 
            {
                if (this.InterfaceSerial == null)
                {
                    return string.Empty;
                }
                return this.InterfaceSerial.PortName;
            }
            set 
            {
                if (this.InterfaceSerial == null)
                {
                    return;
                }
                this.InterfaceSerial.PortName = value;
            }
        }

        [XmlIgnore]
        public virtual StopBits StopBits
        {
            get 
            {
                if (this.InterfaceSerial == null)
                {
                    return StopBits.None;
                }
                return this.InterfaceSerial.StopBits;
            }
            set 
            {
                if (this.InterfaceSerial == null)
                {
                    return;
                }
                this.InterfaceSerial.StopBits = value;
            }
        }

        [XmlIgnore]
        public virtual bool DtrEnable
        {
            get 
            {
                if (this.InterfaceSerial == null)
                {
                    return false;
                }
                return this.InterfaceSerial.DtrEnable;
            }
            set 
            {
                if (this.InterfaceSerial == null)
                {
                    return;
                }
                this.InterfaceSerial.DtrEnable = value;
            }
        }

        [XmlIgnore]
        public bool RtsEnable
        {
            get 
            {
                if (this.InterfaceSerial == null)
                {
                    return false;
                }
                return this.InterfaceSerial.RtsEnable;
            }
            set 
            {
                if (this.InterfaceSerial == null)
                {
                    return;
                }
                this.InterfaceSerial.RtsEnable = value;
            }
        }

#endregion

#region public methods...

        public SerialStreamListenerInterfaceDevice():
        base()
        {
            const string methodName = className + "::SerialStreamListenerInterfaceDevice()";

            Debugging.TRACE_EVENT
            (
                TraceEventType.Verbose,
                FunctionTraceId,
                methodName
            );
        }

        public SerialStreamListenerInterfaceDevice(ISerialStreamListenerInterfaceDevice device):
        base(device)
        {
            const string methodName = className + "::SerialStreamListenerInterfaceDevice(ISerialStreamListenerInterfaceDevice)";

            Debugging.TRACE_EVENT
            (
                TraceEventType.Verbose,
                FunctionTraceId,
                methodName
            );

            // Each setting is copied through this class's setters, so it reaches the port only if
            // one exists by now; otherwise the assignment is ignored.
            this.BaudRate = device.BaudRate;
            this.ConnectTimeout = device.ConnectTimeout;
            this.DataBits = device.DataBits;
            this.Handshake = device.Handshake;
            this.Parity = device.Parity;
            this.PortName = device.PortName;
            this.StopBits = device.StopBits;
            this.DtrEnable = device.DtrEnable;
            this.RtsEnable = device.RtsEnable;
        }

        /// <summary>
        /// With no explicit initializer this calls the parameterless base constructor first; the
        /// two settings reach the port only if one exists by then.
        /// </summary>
        public SerialStreamListenerInterfaceDevice(string portName, int baudRate)
        {
            const string methodName = className + "::SerialStreamListenerInterfaceDevice(String, int)";

            Debugging.TRACE_EVENT
            (
                TraceEventType.Verbose,
                FunctionTraceId,
                methodName
            );

            this.PortName = portName;
            this.BaudRate = baudRate;
        }

		public override void Dispose()
		{
            const string methodName = className + "::Dispose";

            Debugging.TRACE_EVENT
            (
                TraceEventType.Verbose,
                FunctionTraceId,
                methodName
            );

			// The base is disposed first; the timer is then stopped, disposed and set to null so
			// the Elapsed and data handlers skip it.
			base.Dispose();

            if (this.clearUnsolicitedDataReceivedTimer != null)
            {
                this.clearUnsolicitedDataReceivedTimer.Stop();
                this.clearUnsolicitedDataReceivedTimer.Dispose();
                this.clearUnsolicitedDataReceivedTimer = null;
            }
		}

        /// <summary>
        /// Requires a serial port that is not yet connected; both checks throw before
        /// ConnectionState changes.
        /// </summary>
        public virtual void Connect(string portName, int baudRate)
        {
            const string methodName = className + "::Connect(String, int)";

            Debugging.TRACE_EVENT
            (
                TraceEventType.Verbose,
                FunctionTraceId,
                methodName
            );

            if (this.InterfaceSerial == null)
            {
                throw new NullReferenceException
                (
                    methodName + ": " + nameof(InterfaceSerial) + " == null"
                );
            }

            if (this.InterfaceSerial.Connected)
            {
                throw new InvalidOperationException
                (
                    methodName + ": " + nameof(InterfaceSerial) + "." + nameof(InterfaceSerial.Connected) + " == true" 
                );
            }

            // Set before the attempt so observers see Connecting while the port opens.
            this.ConnectionState = ConnectionStateType.Connecting;
            try
            {
                this.InterfaceSerial.Connect(portName, baudRate);

                // If the port's Connect returns without error but still reports not connected, the
                // state stays Connecting.
                if (this.InterfaceSerial.Connected)
                {
                    this.ConnectionState = ConnectionStateType.Connected;
                }
            }
            catch (Exception exc)
            {
                // On any failure the state becomes Cannot_Connect before the exception goes to the
                // caller.
                this.ConnectionState = ConnectionStateType.Cannot_Connect;
                throw exc;
            }
        }

        /// <summary>
        /// Accepts only SerialStreamListenerInterfaceDevice instances and leaves the comparison to
        /// the base class; the serial-setting comparison lives in the interface overload.
        /// </summary>
        public override bool Equals(object obj)
        {
            const string methodName = className + "::Equals";

            Debugging.TRACE_EVENT
            (
                TraceEventType.Verbose,
                FunctionTraceId,
                methodName
            );

            if (obj == null)
            {
                return false;
            }
            SerialStreamListenerInterfaceDevice device = obj as SerialStreamListenerInterfaceDevice;
            if (device == null)
            {
                return false;
            }
            return base.Equals(device);
        }

        public virtual bool Equals(ISerialStreamListenerInterfaceDevice value)
        {
            const string methodName = className + "::Equals";

            Debugging.TRACE_EVENT
            (
                TraceEventType.Verbose,
                FunctionTraceId,
                methodName
            );

            if (value == null)
            {
                return false;
            }
            // Resolves to the protected two-argument Equals below, which compares the serial
            // settings one by one.
            return Equals(this, value);
        }

        public override int GetHashCode()
        {
            const string methodName = className + "::GetHashCode";

            Debugging.TRACE_EVENT
            (
                TraceEventType.Verbose,
                FunctionTraceId,
                methodName
            );

            // Uses only the base hash, matching Equals(object), which also defers to the base.
            return base.GetHashCode();
        }

        public override string ToString()
        {
            const string methodName = className + "::ToString";

            Debugging.TRACE_EVENT
            (
                TraceEventType.Verbose,
                FunctionTraceId,
                methodName
            );

            // Underscores become spaces, so Cannot_Connect prints as "Cannot Connect".
            string connectionState =
                this.ConnectionState.ToString().Replace('_', ' ');

            string deviceName = DeviceName;
            if (deviceName == null)
            {
                // A null name is written as two double-quote characters so the comma-separated
                // fields stay in position.
                deviceName = "\"\"";
            }

            // Example: base text, then ",pump,COM3,9600,Connected,serial stream listener". With no
            // serial port, PortName is empty and BaudRate is -1.
            return base.ToString() + "," +
                deviceName + "," +
                PortName + "," +
                BaudRate.ToString() + "," +
                connectionState + "," +
                DeviceDescription;
        }

        public override void LoadOptionSettings()
        {
            const string methodName = className + "::LoadOptionSettings";

            Debugging.TRACE_EVENT
            (
                TraceEventType.Verbose,
                FunctionTraceId,
                methodName
            );

            throw new NotImplementedException();
        }

        /// <summary>
        /// Throws for a null buffer or a length under one; otherwise writes the first dataLength
        /// bytes from index 0 and returns the port's Write result.
        /// </summary>
        public virtual int Send(byte[] dataToSend, int dataLength)
        {
            const string methodName = className + "::Send(byte[], int)";

            Debugging.TRACE_EVENT
            (
                TraceEventType.Verbose,
                FunctionTraceId,
                methodName
            );

            if (dataToSend == null)
            {
                throw new ArgumentNullException
                (
                    methodName + ": Null data buffer."
                );
            }
            if (dataLength < 1)
            {
                throw new ArgumentOutOfRangeException
                (
                    methodName + ": Data length less than one."
                );
            }

            int result = this.InterfaceSerial.Write(dataToSend, 0, dataLength);
            return result;
        }

        public override void WriteXml(XmlWriter writer)
        {
            const string methodName = className + "::WriteXml";

            Debugging.TRACE_EVENT
            (
                TraceEventType.Verbose,
                FunctionTraceId,
                methodName
            );

            // Adds only a trace; everything written comes from the base implementation.
            base.WriteXml(writer);
        }

#endregion

#region protected methods...

        protected override void InitializeProperties()
        {
            const string methodName = className + "::" + nameof(InitializeProperties);

            Debugging.TRACE_EVENT
            (
                TraceEventType.Verbose,
                FunctionTraceId,
                methodName
            );

            // The default description is applied before the base call, so the base initialization
            // already sees a non-empty description.
            if (String.IsNullOrEmpty(this.DeviceDescription))
            {
               this.DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            }

            base.InitializeProperties();

            // The delegates and timer are created before a new InterfaceSerialListener is assigned
            // below, so any subscription triggered by that assignment attaches non-null handlers.
            this.eventHandlerUnsolicitedDataReceived =
                new EventHandler<UnsolicitedDataReceivedEventArgs>
                (
                    this.interfaceSerial_UnsolicitedDataReceived
                );

            this.eventHandlerDeviceMessageSent =
                new EventHandler<DeviceMessageEventArgs>
                (
                    this.interfaceSerial_DeviceMessageSent
                );

            this.eventHandlerResponseTimeout =
                new EventHandler<InterfaceTimeoutEventArgs>
                (
                    this.interfaceSerial_ResponseTimeout
                );

            this.eventHandlerTimerElapsed =
                new ElapsedEventHandler
                (
                    this.clearUnsolicitedDataReceivedTimer_Elapsed
                );

            this.clearUnsolicitedDataReceivedTimer = new Timer();
            this.clearUnsolicitedDataReceivedTimer.Elapsed += this.eventHandlerTimerElapsed;
            // Interval is in milliseconds, so pending unsolicited data is consumed one second
            // after the last chunk arrives.
            this.clearUnsolicitedDataReceivedTimer.Interval = 1000;

            // A missing or disposed port is replaced with a new InterfaceSerialListener; an
            // existing live port is kept.
            if
            (
                (this.InterfacePort == null) ||
                (this.InterfacePort.Disposed)
            )
            {
                this.InterfacePort = new InterfaceSerialListener();
            }

            this.ReadXmlEndElementName = className;
        }

        protected override void AssertConnection()
        {
            const string methodName = className + "::" + nameof(AssertConnection);

            Debugging.TRACE_EVENT
            (
                TraceEventType.Verbose,
                FunctionTraceId,
                methodName
            );

            // Throws NullReferenceException when there is no serial port and IOException when the
            // port is not connected; both messages start with DeviceDescription.
            if (this.InterfaceSerial == null)
            {
                throw new NullReferenceException
                (
                    DeviceDescription + ": " + nameof(this.InterfaceSerial) + " == null"
                );
            }

            if (!this.InterfaceSerial.Connected)
            {
                throw new IOException
                (
                    DeviceDescription + ": " + nameof(this.InterfaceSerial) + "." + nameof(this.InterfaceSerial.Connected) + " == false"
                );
            }
        }

        protected override void OpenConnection()
        {
            const string methodName = className + "::" + nameof(OpenConnection);

            Debugging.TRACE_EVENT
            (
                TraceEventType.Verbose,
                FunctionTraceId,
                methodName
            );

            // The base opens the connection first; this override only adds Start traces with id
            // 256.
            base.OpenConnection();

            // The second branch logs when Connected is false yet NotConnected is also false.
            if (this.Connected)
            {
                Debugging.TRACE_EVENT
                (
                    TraceEventType.Start,
                    256,
                    EndpointDescription + ": " + methodName + ": Opened connection to remote end point."
                );
            }
            else if (!this.NotConnected)
            {
                Debugging.TRACE_EVENT
                (
                    TraceEventType.Start,
                    256,
                    EndpointDescription + ": " + methodName + ": Opened connection to remote end point. " + nameof(this.NotConnected) + " == false"
                );
            }
        }

        protected override void CloseConnection(string reason)
        {
            const string methodName = className + "::" + nameof(CloseConnection);

            Debugging.TRACE_EVENT
            (
                TraceEventType.Verbose,
                FunctionTraceId,
                methodName
            );

            // A disposed device returns at once and skips the base close as well as the trace.
            if (this.Disposed == true)
            {
                return;
            }
            // The Stop trace with id 512 and the given reason is written only when NotConnected is
            // false; the base close still runs either way.
            if (!this.NotConnected)
            {
                Debugging.TRACE_EVENT
                (
                    TraceEventType.Stop,
                    512,
                    EndpointDescription + ": " + methodName + ": Closed connection to remote end point: " + reason
                );
            }

            base.CloseConnection(reason);
        }

        protected bool Equals(SerialStreamListenerInterfaceDevice a, ISerialStreamListenerInterfaceDevice b)
        {
            const string methodName = className + "::Equals";

            Debugging.TRACE_EVENT
            (
                TraceEventType.Verbose,
                FunctionTraceId,
                methodName
            );

            // Two nulls count as equal and a single null as unequal.
            if ((a == null) && (b == null)) return true;
            if ((a == null) || (b == null)) return false;

            // Compares ConnectTimeout, DataBits, Handshake, Parity, PortName, StopBits, DtrEnable
            // and RtsEnable, returning false at the first difference. PortName uses ordinal string
            // equality, so "COM1" and "com1" differ.
            if (a.ConnectTimeout != b.ConnectTimeout) return false; 

            if (a.DataBits != b.DataBits) return false; 

            if (a.Handshake != b.Handshake) return false; 

            if (a.Parity != b.Parity) return false; 

            if (a.PortName != b.PortName) return false; 

            if (a.StopBits != b.StopBits) return false;

            if (a.DtrEnable != b.DtrEnable) return false;

            if (a.RtsEnable != b.RtsEnable) return false;

            return true;
        }

        protected override void SubscribeInterfacePortEvents(IInterfacePort value)
        {
            const string methodName = className + "::OnSubscribeInterfacePortEvents";

            Debugging.TRACE_EVENT
            (
                TraceEventType.Verbose,
                FunctionTraceId,
                methodName
            );

            // Base subscriptions come first; ports that are not IInterfaceSerialListener get only
            // those.
            base.SubscribeInterfacePortEvents(value);

            var interfaceSerial = value as IInterfaceSerialListener;
            if (interfaceSerial != null)
            {
                // Adds the cached instances so the unsubscribe override can remove exactly these
                // delegates.
                interfaceSerial.UnsolicitedDataReceived += this.eventHandlerUnsolicitedDataReceived;
                interfaceSerial.DeviceMessageSent += this.eventHandlerDeviceMessageSent;
                interfaceSerial.ResponseTimeout += this.eventHandlerResponseTimeout;
            }
        }

        protected override void UnsubscribeInterfacePortEvents(IInterfacePort value)
        {
            const string methodName = className + "::OnUnsubscribeInterfacePortEvents";

            Debugging.TRACE_EVENT
            (
                TraceEventType.Verbose,
                FunctionTraceId,
                methodName
            );

            base.UnsubscribeInterfacePortEvents(value);

            var interfaceSerial = value as IInterfaceSerialListener;
            if (interfaceSerial != null)
            {
                // Removes the same instances added in SubscribeInterfacePortEvents, which stops
                // further relays from this port.
                interfaceSerial.UnsolicitedDataReceived -= this.eventHandlerUnsolicitedDataReceived;
                interfaceSerial.DeviceMessageSent -= this.eventHandlerDeviceMessageSent;
                interfaceSerial.ResponseTimeout -= this.eventHandlerResponseTimeout;
            }
        }

        // handle interface port PropertyChanged event...
        protected override void HandleInterfacePortPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Null args or an empty property name are ignored. The eight serial settings are
            // raised again under the same name as this device's PropertyChanged, and any other
            // name, BaudRate included, goes to the base handler.
            const string methodName = className + "::" + nameof(HandleInterfacePortPropertyChanged);

            Debugging.TRACE_EVENT
            (
                TraceEventType.Verbose,
                FunctionTraceId,
                methodName
            );

            if (e == null)
            {
                return;
            }

            // if the property name is null or empty...
            if (string.IsNullOrEmpty(e.PropertyName))
            {
                return;
            }

            // switch on property name...
            switch (e.PropertyName)
            {
                case "ConnectTimeout":
                    OnPropertyChanged("ConnectTimeout");
                    break;
                case "DataBits":
                    OnPropertyChanged("DataBits");
                    break;
                case "Handshake":
                    OnPropertyChanged("Handshake");
                    break;
                case "Parity":
                    OnPropertyChanged("Parity");
                    break;
                case "PortName":
                    OnPropertyChanged("PortName");
                    break;
                case "StopBits":
                    OnPropertyChanged("StopBits");
                    break;
                case "DtrEnable":
                    OnPropertyChanged("DtrEnable");
                    break;
                case "RtsEnable":
                    OnPropertyChanged("RtsEnable");
                    break;
                default:
                    base.HandleInterfacePortPropertyChanged(sender, e);
                    break;
            }
        }

        // handle serial interface port UnsolicitedDataReceived event...
        protected virtual void HandleInerfaceSerialUnsolicitedDataReceived(
            object sender,
            UnsolicitedDataReceivedEventArgs e)
        {
            // Runs only for a range the port reports. When StopIndex is below StartIndex it traces
            // a warning and returns early, which also skips restarting the timer.
            const string methodName = className + "::" + nameof(HandleInerfaceSerialUnsolicitedDataReceived);

            Debugging.TRACE_EVENT
            (
                TraceEventType.Verbose,
                FunctionTraceId,
                methodName
            );

            // Copying and raising happen only when someone is subscribed, but the timer restart
            // below runs either way.
            if (this.UnsolicitedDataReceived != null)
            {
                if (e.StopIndex < e.StartIndex)
                {
                    Debugging.TRACE_EVENT
                    (
                        TraceEventType.Warning,
                        4,
                        methodName + ": StopIndex < StartIndex"
                    );
                    return;
                }

                // StopIndex is exclusive. With StartIndex 4 and StopIndex 10, six bytes from
                // DataBuffer[4] to DataBuffer[9] are copied and raised as (buffer, 0, 6). Equal
                // indexes raise an empty buffer.
                byte[] dataBuffer = new byte[e.StopIndex - e.StartIndex];
                Buffer.BlockCopy(e.DataBuffer, e.StartIndex, dataBuffer, 0, dataBuffer.Length);

                var unsolicitedDataReceivedEventArgs = new UnsolicitedDataReceivedEventArgs(dataBuffer, 0, dataBuffer.Length);

                this.UnsolicitedDataReceived.Invoke(this, unsolicitedDataReceivedEventArgs);
            }
            if (this.clearUnsolicitedDataReceivedTimer != null)
            {
                // Stop then Start resets the countdown, so the timer elapses a full interval after
                // the most recent chunk and not after the first.
                this.clearUnsolicitedDataReceivedTimer.Stop();
                this.clearUnsolicitedDataReceivedTimer.Start();
            }
        }

        // handle Response Timeout event
        protected virtual void HandleInerfaceSerialResponseTimeout(object sender, InterfaceTimeoutEventArgs e)
        {
            // Overridable hook for port response timeouts; by default it only traces.
            const string methodName = className + "::" + nameof(HandleInerfaceSerialResponseTimeout);

            Debugging.TRACE_EVENT
            (
                TraceEventType.Verbose,
                FunctionTraceId,
                methodName
            );
        }

        /// <summary>
        /// Overridable hook for messages the port reports as sent; by default it only traces.
        /// </summary>
        protected virtual void HandleInerfaceSerialMessageSent(object sender, DeviceMessageEventArgs e)
        {
            const string methodName = className + "::" + nameof(HandleInerfaceSerialMessageSent);

            Debugging.TRACE_EVENT
            (
                TraceEventType.Verbose,
                FunctionTraceId,
                methodName
            );
        }

        protected override void ParseXml(XmlReader reader)
        {
            const string methodName = className + "::" + nameof(ParseXml);

            Debugging.TRACE_EVENT
            (
                TraceEventType.Verbose,
                FunctionTraceId,
                methodName
            );

            // Adds only a trace; all XML parsing comes from the base implementation.
            base.ParseXml(reader);
        }

#endregion

#region private methods...

        private void interfaceSerial_UnsolicitedDataReceived(object sender, UnsolicitedDataReceivedEventArgs e)
        {
            const string methodName = className + "::" + nameof(interfaceSerial_UnsolicitedDataReceived);

            Debugging.TRACE_EVENT
            (
                TraceEventType.Verbose,
                FunctionTraceId,
                methodName
            );

            // The private handler forwards to the virtual hook, so derived classes can override
            // the behaviour while the subscribed delegate instance stays fixed.
            this.HandleInerfaceSerialUnsolicitedDataReceived(sender, e);
        }

        private void interfaceSerial_ResponseTimeout(object sender, InterfaceTimeoutEventArgs e)
        {
            const string methodName = className + "::" + nameof(interfaceSerial_ResponseTimeout);

            Debugging.TRACE_EVENT
            (
                TraceEventType.Verbose,
                FunctionTraceId,
                methodName
            );

            // Forwards to the overridable timeout hook.
            this.HandleInerfaceSerialResponseTimeout(sender, e);
        }

        private void interfaceSerial_DeviceMessageSent(object sender, DeviceMessageEventArgs e)
        {
            const string methodName = className + "::" + nameof(interfaceSerial_DeviceMessageSent);

            Debugging.TRACE_EVENT
            (
                TraceEventType.Verbose,
                FunctionTraceId,
                methodName
            );

            // Forwards to the overridable message-sent hook.
            this.HandleInerfaceSerialMessageSent(sender, e);
        }

        private void clearUnsolicitedDataReceivedTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            const string methodName = className + "::" + nameof(clearUnsolicitedDataReceivedTimer_Elapsed);

            Debugging.TRACE_EVENT
            (
                TraceEventType.Verbose,
                FunctionTraceId,
                methodName
            );

            // The timer is null after Dispose; returning here avoids using it after that.
            if (this.clearUnsolicitedDataReceivedTimer == null)
            {
                return;
            }
            // Stopped so the consume below happens once per quiet period and not again every
            // second.
            this.clearUnsolicitedDataReceivedTimer.Stop();

            if (this.InterfaceSerial == null)
            {
                return;
            }
            // Tells the port to consume its pending unsolicited data once no new chunk has arrived
            // for the whole interval.
            this.InterfaceSerial.ConsumeUnsolicitedData();
        }
        #endregion
    }
}
