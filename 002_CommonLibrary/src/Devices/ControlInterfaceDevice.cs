#region Using Directives

using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Timers;
using System.Xml;
using System.Xml.Serialization;

using CommonLibrary.IO;
using CommonLibrary.Protocol;
using CommonLibrary.Utilities;

#endregion

namespace CommonLibrary.Devices
{
    //============================================================================================
    // ControlInterfaceDevice
    //
    /// <summary>
    /// <para>
    /// (INTERNAL NOTE: Placement in architecture = device management logical layer.)
    /// </para>
    /// <para>
    /// This class serves as the abstract base class of all classes that implement control 
    /// interface devices. A control interface device is one where I/O is managed using a 
    /// "control port" to transmit control messages and surface asynchronous events both of which
    /// are of the request/response type.
    /// </para>
    /// <para>
    /// INTERNAL DESIGN NOTES:
    /// </para>
    /// <para>
    /// [1] Status polling (e.g., some sort of periodic query to assert that device is responding)
    ///     has been hard-wired into the communication sequence, not as something that the user 
    ///     configures when he/she starts communications or that another derived class configures 
    ///     as part of its startup sequence. This status query defaults to the DeviceCommand
    ///     base class as an abstract base class and the type of command that might be overridden
    ///     is left up to derived classes.
    /// </para> 
    /// </summary>
    [XmlRoot("ControlInterfaceDevice")]
    public abstract class ControlInterfaceDevice : InterfaceDevice, IControlInterfaceDevice
    {
        //========================================================================================
        // CONSTANTS

        #region Constants

        //****************************************************************************************
        // CONSTANTS: DEVICE DEFAULTS

        private const string className = "ControlInterfaceDevice";

        private const string DEFAULT_DEVICE_DESCRIPTION = "generic control device";

        protected const double DEFAULT_RESPONSE_TIMEOUT_TIMER_INTERVAL = 1000;
        protected const int DEFAULT_RESPONSE_TIMEOUT_COUNT_MAX = 3;
        protected const double DEFAULT_STATUS_TIMER_INTERVAL = 9000;
        private const int DEFAULT_DEVICE_RESET_TIMER_INTERVAL = 10000;
        protected const int DEFAULT_RESPONSE_TIMEOUT_COUNT_DURING_STARTUP = 1;

        //****************************************************************************************
        // CONSTANTS: XML NOTATION

        private const string XML_ResponseTimeoutRetries = "Retries";
        private const string XML_ResponseTimeoutRetriesDuringStartup = "StartupRetries";
        private const string XML_ResponseTimeoutTimerInterval = "Timeout";
        private const string XML_StatusTimerInterval = "Status";
        private const string XML_DeviceResetTimerInterval = "Reset";
        private const string XML_ReconnectLostConnection = "Reconnect";
        private const string XML_ReconnectLostConnectionDelay = "ReconnectDelay";

        #endregion // End of Constants section

        //========================================================================================
        // MEMBER VARIABLES

        #region Member Variables

        //****************************************************************************************
        // MEMBER VARIABLES: INTERNAL STATE

        private object controlPortResponseTimeoutLock;

        //****************************************************************************************
        // MEMBER VARIABLES: CONNECTION STATISTICS

        private int disconnects;
        private int failedConnects;
        private int responseTimeouts;

        //****************************************************************************************
        // MEMBER VARIABLES: DATA MEMBERS
 
        protected double DefaultResetTimerInterval; 

        private bool assertConnectionHandleControlPortResponseTimeoutEventRaised;
        private int responseTimeoutRetries;
        private bool reconnectLostConnection;
        private int reconnectLostConnectionDelay;

        private string deviceVersion;
        private bool startupComplete;
        private Stopwatch startupQueryStopwatch;

        private bool deviceResetInProgress;
        protected bool powerState;
        private Timer statusTimer;
        private double statusTimerInterval;
        private double deviceResetTimerInterval;
        protected IDeviceMessage LastMessageSent;

        //****************************************************************************************
        // MEMBER VARIABLES: ASYNCHRONOUS TIMERS AND THEIR EVENTS

        private Timer deviceResetTimer;

        private ElapsedEventHandler eventHandlerDeviceResetTimerElapsed;
        private ElapsedEventHandler eventHandlerStatusTimerElapsed;
        private EventHandler<DeviceMessageEventArgs> eventHandlerDeviceMessageReceived;
        private EventHandler<DeviceMessageEventArgs> eventHandlerDeviceMessageSent;
        private EventHandler<InterfaceTimeoutEventArgs> eventHandlerResponseTimeout;
        private EventHandler eventHandlerTransmitQueueEmpty;
        private EventHandler<UnsolicitedDataReceivedEventArgs> eventHandlerUnsolicitedDataReceived;

        #endregion // End of Member Variables section

        //========================================================================================
        // EVENTS

        #region Events

        //****************************************************************************************
        // EVENTS: NOTIFIERS OTHER THAN PROPERTY OBSERVERS

        /// <summary>
        /// This event occurs when an unexpected communication timeout is encountered. These
        /// include such things as timeouts during transmission, timeouts waiting response to
        /// control message, etc.
        /// </summary>
        public event EventHandler<DeviceCommunicationTimeoutEventArgs> DeviceCommunicationTimeout;

        /// <summary>
        /// This event occurs for successful outgoing transmissions. 
        /// </summary>
        public event EventHandler<DeviceMessageEventArgs> MessageSent;

        /// <summary>
        /// This event occurs for all incoming transmissions. 
        /// </summary>
        public event EventHandler<DeviceMessageEventArgs> MessageReceived;

        /// <summary>
        /// This event occurs when the transmit queue becomes empty. 
        /// </summary>
        public event EventHandler TransmitQueueEmpty;

        #endregion // End of Events section

        //========================================================================================
        // PROPERTIES

        #region Properties

        //****************************************************************************************
        // PROPERTIES: SPECIALIZED ACCESS

        /// <summary>
        /// This property provides specialized access to the control port.
        /// </summary>
        [XmlIgnore]
        protected IControlPort ControlPort
        {
            get { return InterfacePort as IControlPort; }
        }

        /// <summary>
        /// This property provides specialized access to the control port's response timeout
        /// retries count.
        /// </summary>
        [XmlIgnore]
        protected int ControlPortResponseTimeoutRetries
        {
            get
            {
                if (ControlPort == null)
                {
                    // -1 means there is no control port. The setter silently does nothing in that
                    // case.
                    return -1;
                }
                return ControlPort.ResponseTimeoutRetries;
            }
            set
            {
                if (ControlPort == null)
                {
                    return;
                }
                ControlPort.ResponseTimeoutRetries = value;
            }
        }

        //****************************************************************************************
        // PROPERTIES: INTERFACE DEVICE STATE

        /// <summary>
        /// This property provides the current connection state of the device's interface port. We 
        /// need a special call back to discover transitions of these states.
        /// </summary>
        [XmlIgnore]
        public override ConnectionStateType ConnectionState
        {
            get { return base.ConnectionState; }
            protected set { setConnectionState(value); }
        }

        /// <summary>
        /// This property provides the time interval in milliseconds that is used as a timeout 
        /// while waiting for the device to respond to a control command, after which the device 
        /// communicator's response timeout handler will be invoked. 
        /// </summary>
        [XmlElement("Timeout", IsNullable=false)]
        public double ResponseTimeoutTimerInterval
        {
            get
            {
                if (ControlPort == null)
                {
                    // 0 means there is no control port. The interval itself lives on the port, so
                    // it is not kept when the port is replaced.
                    return 0;
                }
                return ControlPort.ResponseTimeoutTimerInterval;
            }
            set
            {
                if (ControlPort == null)
                {
                    return;
                }
                ControlPort.ResponseTimeoutTimerInterval = value;
            }
        }

        /// <summary>
        /// This property provides the number of retries the communication process 
        /// will make in response timeout encounters. This value is used after startup.
        /// </summary>
        [XmlElement("Retries", IsNullable=false)]
        public int ResponseTimeoutRetries
        {
            get { return responseTimeoutRetries; }
            set
            {
                if (responseTimeoutRetries == value)
                {
                    return;
                }
                responseTimeoutRetries = value;
                OnPropertyChanged("ResponseTimeoutRetries");
            }
        }

        /// <summary>
        /// This property provides the number of retries the communication process 
        /// will make in response timeout encounters during the device start-up phase. 
        /// Start-up means the period after the interface port connects and before
        /// the ConnectionState property returns as ConnectionState.Connected.
        /// </summary>
        [XmlElement("StartupRetries", IsNullable=false)]
        protected int ResponseTimeoutRetriesDuringStartup { get; set; }

        /// <summary>
        /// This property returns whether status timer should always be disabled. This could be 
        /// used for devices (e.g., DS3 matrices) that do not return status until polled. Otherwise 
        /// the ConnectionState is left in Connecting until the ResponseTimeout timer over-rides 
        /// and sets the connectio state Cannot_Connect.
        /// </summary>
        protected bool StatusTimerDisabled
        {
            get;
            set;
        }

        /// <summary>
        /// This property provides whether or not the interface is in its startup window (e.g., 
        /// the only window during which input is allowed).  
        /// </summary>
        [XmlIgnore]
        public virtual bool StartupComplete
        {
            get { return startupComplete; }
            protected set
            {
                if (startupComplete == value)
                {
                    return;
                }

                startupComplete = value;
                OnPropertyChanged("StartupComplete");

                if (startupComplete)
                {
                    // After startup the port goes back to the normal retry count. OpenConnection
                    // lowered it to the startup count while the device was still being queried.
                    ControlPortResponseTimeoutRetries = ResponseTimeoutRetries;
                    startupQueryStopwatch.Stop();
                    Debugging.TRACE_EVENT(TraceEventType.Stop, (int)TraceEventType.Stop,
                        EndpointDescription + ": ControlInterfaceDeviceStartupComplete.set: " +
                        "Startup sequence complete in " + startupQueryStopwatch.ElapsedMilliseconds.ToString() + " msec.");

                    // We now finally declare this device true-blue connected.

                    ConnectionState = ConnectionStateType.Connected;
                }
            }
        }

        /// <summary>
        /// This property provides a cached version of the device's "version" read from the device.
        /// It can be used as part of the device's description or help in identifiing the kinds of
        /// commands this particular device will allow use to send.
        /// </summary>
        [XmlIgnore]
        public string DeviceVersion
        {
            get { return deviceVersion; }
            protected set
            {
                if (deviceVersion == value)
                {
                    return;
                }

                deviceVersion = value;
                
                Debugging.TRACE_EVENT(TraceEventType.Critical, (int)TraceEventType.Information, EndpointDescription + ": ControlInterfaceDevice::DeviceVersion.set: " + deviceVersion );
                
                OnPropertyChanged("DeviceVersion");
            }
        }

        /// <summary>
        /// This property provides the time interval in milliseconds that is used as a timeout 
        /// while waiting for the device to reset.
        /// </summary>
        [XmlElement("Reset", IsNullable=false)]
        public double DeviceResetTimerInterval
        {
            get { return deviceResetTimerInterval; }
            protected set
            {
                if (deviceResetTimerInterval == value)
                {
                    return;
                }
                deviceResetTimerInterval = value;

                // The new interval reaches the timer only when it is positive. The stored value is
                // still updated, and deviceResetTimerStart applies it later.
                if (deviceResetTimer != null && deviceResetTimerInterval > 0)
                {
                    deviceResetTimer.Interval = value;
                }

                OnPropertyChanged("DeviceResetTimerInterval");
            }
        }

        /// <summary>
        /// This property provides whether a device is under going a reset. It is reset when the
        /// reset timer expires.
        /// </summary>
        [XmlIgnore]
        public bool DeviceResetInProgress
        {
            get { return deviceResetInProgress; }
            protected set
            {
                if (deviceResetInProgress == value)
                {
                    return;
                }

                deviceResetInProgress = value;
                if (deviceResetInProgress)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Start, (int)TraceEventType.Start,
                        "ControlInterfaceDeviceDeviceResetInProgress.set: " + DeviceDescription + " reset initiated.");
                    
                    // Setting the flag true starts the reset countdown. Setting it false,
                    // including from the timer itself, stops and unsubscribes the timer.
                    deviceResetTimerStart();
                }
                else
                {
                    deviceResetTimerStop();

                    Debugging.TRACE_EVENT(TraceEventType.Stop, (int)TraceEventType.Stop,
                        "ControlInterfaceDeviceDeviceResetInProgress.set: " + DeviceDescription + " reset complete.");
                }

                OnPropertyChanged("DeviceResetInProgress");
            }
        }

        /// <summary>
        /// This property provides the time interval in milliseconds that is used to query the 
        /// device's status every so often. Note: Starting with present implementation of timer, 
        /// setting its interval to zero shuts its Elapsed event handler off.
        /// </summary>
        [XmlElement("Status", IsNullable=false)]
        public double StatusTimerInterval
        {
            get { return statusTimerInterval; }
            set
            {
                if (statusTimerInterval == value)
                {
                    return;
                }

                setStatusTimerInterval(value);

                OnPropertyChanged("StatusTimerInterval");
            }
        }

        /// <summary>
        /// This property provides whether a device has power (e.g., is turned on).
        /// </summary>
        [XmlIgnore]
        public virtual bool PowerState
        {
            get { return powerState; }
            set
            {
                if (powerState == value)
                {
                    return;
                }
                powerState = value;
                OnPropertyChanged("PowerState");
            }
        }

        /// <summary>
        /// This property provides whether the device should reconnect after an unexpected 
        /// connection loss. 
        /// </summary>
        [XmlElement("Reconnect", IsNullable=false)]
        public bool ReconnectLostConnection
        {
            get { return reconnectLostConnection; }
            set
            {
                if (reconnectLostConnection == value)
                {
                    return;
                }

                reconnectLostConnection = value;

                OnPropertyChanged("ReconnectLostConnection");
            }
        }

        /// <summary>
        /// This property provides the number of seconds the device should wait to reconnect after
        /// an unexpected connection loss.
        /// </summary>
        [XmlElement("ReconnectDelay", IsNullable=false)]
        public int ReconnectLostConnectionDelay
        {
            get { return reconnectLostConnectionDelay; }
            set
            {
                if (reconnectLostConnectionDelay == value)
                {
                    return;
                }

                reconnectLostConnectionDelay = value;
                OnPropertyChanged("ReconnectLostConnectionDelay");
            }
        }

        //****************************************************************************************
        // PROPERTIES: CONNECTION STATISTICS AND PORT-BASED PROPERTY OBSERVERS

        /// <summary>
        /// This property reports the number of disconnects encountered. This property is not
        /// persistent between runs of an application.
        /// </summary>
        [XmlIgnore]
        public int Disconnects
        {
            get { return disconnects; }
            protected set
            {
                if (disconnects == value)
                {
                    return;
                }

                disconnects = value;
                OnPropertyChanged("Disconnects");
            }
        }

        /// <summary>
        /// This property reports the number of connect failures encountered. This property is not
        /// persistent between runs of an application.
        /// </summary>
        [XmlIgnore]
        public int FailedConnects
        {
            get { return failedConnects; }
            protected set
            {
                if (failedConnects == value)
                {
                    return;
                }

                failedConnects = value;
                OnPropertyChanged("FailedConnects");
            }
        }

        /// <summary>
        /// This property reports the total number of response timeouts encountered. This property 
        /// is not persistent between runs of an application.
        /// </summary>
        [XmlIgnore]
        public int ResponseTimeouts
        {
            get { return responseTimeouts; }
            protected set
            {
                if (responseTimeouts == value)
                {
                    return;
                }

                responseTimeouts = value;
                OnPropertyChanged("ResponseTimeouts");
            }
        }

        //****************************************************************************************
        // PROPERTIES: DATA TRANSFER STATISTICS

        /// <summary>
        /// This property provides the communication port's data statistics, to be used for 
        /// specialized components that wish to "look under the hood" at bytes sent or received
        /// by a communication port.
        /// </summary>
        public IVpnTranscieverStatistics DataStats
        {
            get
            {
                if (ControlPort == null)
                {
                    return null;
                }
                return ControlPort.DataStats;
            }
        }

        /// <summary>
        /// This property provides a timer interval that initiates an outgoing data statistics
        /// query to be shown in a user interface (e.g., for display in a status bar). Setting
        /// the interval to zero stops the timer.
        /// </summary>
        public double DataStatsTimerInterval
        {
            get
            {
                if (ControlPort == null)
                {
                    return 0;
                }
                return ControlPort.DataStatsTimerInterval;
            }
            set
            {
                if (ControlPort == null)
                {
                    return;
                }

                ControlPort.DataStatsTimerInterval = value;
            }
        }

        #endregion // End of Properties section

        //========================================================================================
        // CONSTRUCTORS, DESTRUCTOR, INITIALIZERS, AND CLONERS

        //****************************************************************************************
        // CONSTRUCTORS, DESTRUCTOR, INITIALIZERS, AND CLONERS: CONSTRUCTORS

        #region Constructors

        //========================================================
        /// <summary>
        /// The class' default constructor.
        /// </summary>
        public ControlInterfaceDevice()
        {
            string item = "::ControlInterfaceDevice()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);
        }

        //========================================================
        /// <summary>
        /// The class' copy constructor.
        /// </summary>
        /// <param name="device">A reference to a device from which properties are copied into the 
        /// instance being instantiated.</param>
        public ControlInterfaceDevice(IControlInterfaceDevice device) : base(device)
        {
            string item = "::ControlInterfaceDevice(ICommunicationsDevice)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);

            // The retry counts and reconnect settings are not copied from the source device. They
            // keep their initialized defaults.
            DeviceResetTimerInterval = device.DeviceResetTimerInterval;
            DeviceVersion = device.DeviceVersion;
            PowerState = device.PowerState;
            // This assignment is ignored until a control port exists.
            ResponseTimeoutTimerInterval = device.ResponseTimeoutTimerInterval;
            StatusTimerInterval = device.StatusTimerInterval;
        }

        #endregion  // End of Constructors, Destructor, Initializers, and Cloners

        //****************************************************************************************
        // CONSTRUCTORS, DESTRUCTOR, INITIALIZERS, AND CLONERS: DESTRUCTORS

        #region Destructors

        //========================================================
        /// <summary>
        /// Releases the device's timers, cancels any pending reconnection and then disposes the
        /// base device. Each instance must be disposed by the code that creates it.
        /// </summary>
        public override void Dispose()
        {
            string item = "::Dispose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);

            // Both timers stop and unsubscribe before the base dispose, so no tick can reach a
            // disposed device.
            deviceResetTimerDispose();
            statusTimerDispose();

            ReconnectTaskCancel();

            base.Dispose();
        }

        #endregion  // End of Destructors section

        //****************************************************************************************
        // CONSTRUCTORS, DESTRUCTOR, INITIALIZERS, AND CLONERS: INITIALIZERS

        #region Initializers

        //========================================================
        /// <summary>
        /// This method clears the internal transmit message queue.
        /// </summary>
        public virtual void ClearTransmitBuffer()
        {
            string item = "::ClearTransmitBuffer";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);

            // The clear is ignored until startup completes, so the startup sequence's queued
            // commands are never dropped here.
            if (!startupComplete)
            {
                return;
            }

            if (ControlPort == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + item + ": ControlPort == null");
                return;
            }
            ControlPort.ClearTransmitBuffer();
        }

        //========================================================
        /// <summary>
        /// The method provides a back door for user to send a custom command to the device. Note,
        /// this command is placed into the port's transmit queue.
        /// </summary>
        /// <param name="text">The string value of the command the user wishes to send, usually of 
        /// the form that the device will include an ending terminator appropriate for the device's 
        /// data stream.
        /// </param>
        /// <returns>A bool value where true means successful processing and false means failure.
        /// </returns>
        public virtual bool SendCustomCommand(string text)
        {
            string item = "::SendCustomCommand";
            Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + item);

            // This throws if there is no connected port. The command is not queued in that case.
            AssertConnection();

            IDeviceCommand command = new DeviceCommand(text, false);
            AddCommandToTransmitQueue(command);
            // True only means the command was handed over. A failed enqueue is handled inside
            // AddCommandToTransmitQueue and still returns true here.
            return true;
        }

        //========================================================
        /// <summary>
        /// This method enforces a reload of option settings into their respective properties.
        /// </summary>
        public override void LoadOptionSettings()
        {
            string item = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);

            ReconnectLostConnection = DataManager.Instance.SettingReconnectLostConnection;
            ReconnectLostConnectionDelay = DataManager.Instance.SettingReconnectLostConnectionDelay;
        }

        //========================================================
        /// <summary>
        /// This method resets the accumulated connection statistics.
        /// </summary>
        public void ResetConnectionStatistics()
        {
            string item = "::ResetConnectionStatistics";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);

            Disconnects = 0;
            FailedConnects = 0;
            ResponseTimeouts = 0;

            // This line has no null check on ControlPort, unlike the other port accessors.
            ControlPort.ResetConnectionStatistics();
        }

        //========================================================
        /// <summary>
        /// This method writes the inheritable XML settings for this device.
        /// </summary>
        /// <param name="writer">The XML writer where the settings are to be written.
        /// </param>
        public override void WriteXml(XmlWriter writer)
        {
            string item = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);

            base.WriteXml(writer);

            WriteString(writer, XML_ResponseTimeoutRetries, ResponseTimeoutRetries.ToString());
            WriteString(writer, XML_ResponseTimeoutRetriesDuringStartup, ResponseTimeoutRetriesDuringStartup.ToString());
            // Values are written with the current culture's number format, and ParseXml reads them
            // back the same way.
            WriteString(writer, XML_ResponseTimeoutTimerInterval, ResponseTimeoutTimerInterval.ToString());
            WriteString(writer, XML_StatusTimerInterval, StatusTimerInterval.ToString());
            WriteString(writer, XML_DeviceResetTimerInterval, DeviceResetTimerInterval.ToString());
            WriteString(writer, XML_ReconnectLostConnection, ReconnectLostConnection.ToString());
            WriteString(writer, XML_ReconnectLostConnectionDelay, ReconnectLostConnectionDelay.ToString());
        }

        #endregion  // End of Initializers section

        //========================================================================================
        // METHODS
        
        #region Methods

        //========================================================
        protected override void InitializeProperties()
        {
            string item = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);

            base.InitializeProperties();

            if (string.IsNullOrEmpty(DeviceDescription))
            {
                DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            }

            // The lock is created here rather than at declaration, so InitializeProperties must
            // run before any port timeout event arrives.
            controlPortResponseTimeoutLock = new Object();

            ResponseTimeoutRetriesDuringStartup = DEFAULT_RESPONSE_TIMEOUT_COUNT_DURING_STARTUP;
            // The backing fields are set directly, so no change notifications fire during
            // initialization.
            responseTimeoutRetries = DEFAULT_RESPONSE_TIMEOUT_COUNT_MAX;
            assertConnectionHandleControlPortResponseTimeoutEventRaised = false;
            deviceResetInProgress = false;
            deviceVersion = string.Empty;
            startupComplete = false;
            startupQueryStopwatch = new Stopwatch();
            powerState = true;
            reconnectLostConnection = false;
            // The reconnect delay defaults to 5, in seconds according to the property's
            // description.
            reconnectLostConnectionDelay = 5;
            LastMessageSent = null;

            statusTimerInitialize();
            deviceResetTimerInitialize();

            // The handlers are stored once, so each unsubscribe removes the same delegate instance
            // that was subscribed.
            eventHandlerDeviceMessageReceived = controlPort_DeviceMessageReceived;
            eventHandlerDeviceMessageSent = controlPort_DeviceMessageSent;
            eventHandlerResponseTimeout = controlPort_ResponseTimeout;
            eventHandlerTransmitQueueEmpty = controlPort_TransmitQueueEmpty;
            eventHandlerUnsolicitedDataReceived = controlPort_UnsolicitedDataReceived;

            ReadXmlEndElementName = className;
        }

        //========================================================
        protected override void OpenConnection()
        {
            string item = "::OpenConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);

            try
            {
                base.OpenConnection();
            }
            catch (Exception ex)
            {
                OnDeviceCommunicationTimeout(new DeviceCommunicationTimeoutEventArgs(
                    DeviceCommunicationTimeoutEventArgs.CommunicationTimeoutTypes.Socket_Open_Failure, this, ex));

                // Raising the event first counts the failure in FailedConnects. The exception is
                // then thrown again to the caller. Rethrowing the exception object this way resets
                // its stack trace.
                throw ex;
            }

            // Commands queued before the connection opened are dropped before the startup sequence
            // is queued.
            ClearTransmitQueue();

            if (!StartupComplete)
            {
                // During startup the port uses the smaller startup retry count, 1 by default, so
                // an unresponsive device fails quickly. StartupComplete later restores
                // ResponseTimeoutRetries, 3 by default.
                ControlPortResponseTimeoutRetries = ResponseTimeoutRetriesDuringStartup;
                StartupQuery();
            }
        }

        //========================================================
        protected override void CloseConnection(string reason)
        {
            string item = "::CloseConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);

            // The status timer and any pending reconnect are stopped before the base close.
            // Neither can then fire against a port that is closing.
            statusTimerStop();
            ReconnectTaskCancel();
            base.CloseConnection(reason);
            ClearTransmitQueue();
            // Setting this false makes the next OpenConnection run StartupQuery again with the
            // startup retry count.
            StartupComplete = false;
        }

        //========================================================
        protected override void AssertConnection()
        {
            string item = "::AssertConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);

            if (InterfacePort == null)
            {
                throw new NullReferenceException(DeviceDescription + ": InterfacePort == null");
            }

            if (!InterfacePort.Connected)
            {
                throw new IOException(DeviceDescription + ": InterfacePort.Connected == false");
            }
        }

        //========================================================
        protected virtual void AddCommandToTransmitQueue(IDeviceCommand deviceCommand)
        {
            string item = "::AddCommandToTransmitQueue";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);

            if (deviceCommand == null)
            {
                throw new ArgumentNullException(className + item);
            }

            Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Information, className + item + ": adding command to  queue: " + deviceCommand.ToString() + ": " + deviceCommand.Message);

            try
            {
                // The connection to the control interface provider may have gone away since we 
                // checked it last time. But, most likely this time it's present and accounted
                // for.

                AssertConnection();
                // The flag is cleared only after the connection is confirmed, which re-arms the
                // one-time failure handling above.
                assertConnectionHandleControlPortResponseTimeoutEventRaised = false;
                ControlPort.AddCommandToTransmitQueue(deviceCommand);
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + item + ": " + ex.Message);
                
                // A failed enqueue is promoted to a connection failure only while the device
                // counts as Connected. It happens only once until the next successful
                // AssertConnection clears the flag, so a burst of commands against a dead port
                // causes a single close and reconnect.
                if (ConnectionState == ConnectionStateType.Connected && !assertConnectionHandleControlPortResponseTimeoutEventRaised)
                {
                    assertConnectionHandleControlPortResponseTimeoutEventRaised = true;
                    HandleControlPortResponseTimeout(new InterfaceTimeoutEventArgs(ex));
                }
            }
        }

        //========================================================
        protected void ClearTransmitQueue()
        {
            string item = "::ClearTransmitQueue";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);

            if (ControlPort == null)
            {
                return;
            }

            ControlPort.ClearTransmitQueue();
        }

        //========================================================
        protected virtual void StartupQuery()
        {
            string item = "::StartupQuery";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);

            // A restart of the query keeps the original start time, so the traced startup duration
            // covers all attempts.
            if (!startupQueryStopwatch.IsRunning)
            {
                RestartStartupQueryStopwatch();
            }

            Debugging.TRACE_EVENT(TraceEventType.Start, (int)TraceEventType.Start, EndpointDescription + ": ControlInterfaceDevice" + item + ": Initiating startup sequence.");

            ClearTransmitQueue();
            // The backing field is set directly, so clearing the version raises no change
            // notification or trace.
            deviceVersion = string.Empty;
            LastMessageSent = null;
        }

        //========================================================
        protected virtual void ProcessReceivedMessage(IDeviceCommand command)
        {
            string item = "::ProcessReceivedMessage";
            Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + item + ": Processing received message: " +
                ((command == null || command.Response == null) ? "null response" : command.Response.ToString() + ": " + command.Response.Message));
        }

        //========================================================
        /// <returns>Returns the number of bytes accepted for processing. This return value is
        /// very important in instructing calling code how much of the buffer to discard in the 
        /// case of a parse error.</returns>
        protected virtual int ProcessUnsolicitedResponse(byte[] dataBuffer, int startIndex, int stopIndex)
        {
            string item = "::ProcessUnsolicitedResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);

            // This method is intended to be overridden.

            return 0;
        }

        //========================================================
        // Child types must handle this in toto! It is a skeleton setup for device keep alive
        // command.
        protected virtual void HandleStatusTimerElapsed(ElapsedEventArgs e)
        {
            string item = "::HandleStatusTimerElapsed";
            Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + item);
        }

        //========================================================
        /// <summary>
        /// This method handles the device's reset action from the reset timer.
        /// </summary>
        protected virtual void HandleResetTimerElapsed(ElapsedEventArgs e)
        {
            string item = "::HandleResetTimerElapsed";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);

            try
            {
                // When the reset period ends, the device reconnects only if it is not already
                // connected. Connect failures are traced and not thrown, because this runs on a
                // timer thread.
                if (NotConnected)
                {
                    Connect();
                }
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + item + ": " + ex.ToString());
            }
        }

        //========================================================
        protected override void HandleInterfacePortTimeout(object sender, InterfaceTimeoutEventArgs e)
        {
            string item = "::HandleInterfacePortTimeout";
            Debugging.TRACE_EVENT(TraceEventType.Critical, (int)TraceEventType.Verbose, className + item);

            base.HandleInterfacePortTimeout(sender, e);

            HandleControlPortResponseTimeout(e);
        }

        //========================================================
        protected virtual void HandleControlPortResponseTimeout(InterfaceTimeoutEventArgs e)
        {
            string item = "::HandleControlPortResponseTimeout";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);

            DeviceCommunicationTimeoutEventArgs.CommunicationTimeoutTypes communicationTimeoutType =
                DeviceCommunicationTimeoutEventArgs.CommunicationTimeoutTypes.Unknown;

            Exception ex = e.Exception;

            // A NullReferenceException lands here when AssertConnection finds no port, and
            // the port may also report one. While the port's timeout count is below its retry
            // limit, the status handler runs again as a retry and the connection stays open. Once
            // the retries are used up, the error is wrapped as a TimeoutException and falls
            // through to the close. Its timeout type stays Unknown.
            if (ex is NullReferenceException)
            {
                // If response timeout retry count is defined, simply call the elapsed event
                // handler to retry.

                if (ControlPort.ResponseTimeoutCount < ControlPort.ResponseTimeoutRetries)
                {
                    // The status handler is used as a keep-alive, so a derived override re-sends
                    // its poll. It is passed null, so overrides must not rely on the event args.
                    HandleStatusTimerElapsed(null);
                    return;
                }

                ex = new TimeoutException("NullReferenceException", e.Exception);
            }
            else if (ex is TimeoutException)
            {
                // The same timeout is reported as an initialization failure before startup
                // completes and as a response timeout afterwards. Subscribers can tell a device
                // that never came up from one that stopped answering.
                if (!StartupComplete)
                {
                    communicationTimeoutType = DeviceCommunicationTimeoutEventArgs.CommunicationTimeoutTypes.Device_Initialization_Failure;
                }
                else
                {
                    communicationTimeoutType = DeviceCommunicationTimeoutEventArgs.CommunicationTimeoutTypes.Response_Timeout;
                }
            }
            else if (ex is SocketException)
            {
                switch (((SocketException)ex).SocketErrorCode)
                {
                    case SocketError.ConnectionAborted:
                        communicationTimeoutType = DeviceCommunicationTimeoutEventArgs.CommunicationTimeoutTypes.Remote_Socket_Connection_Closed;
                        break;
                    case SocketError.ConnectionRefused:
                        communicationTimeoutType = DeviceCommunicationTimeoutEventArgs.CommunicationTimeoutTypes.Socket_Open_Failure;
                        break;
                    default:
                        communicationTimeoutType = DeviceCommunicationTimeoutEventArgs.CommunicationTimeoutTypes.Socket_Exception;
                        break;
                }
            }

            // If the device is already disconnected, the method returns before the close, the
            // Cannot_Connect state, the timeout event and the reconnect. A second timeout for the
            // same loss therefore does not count twice or schedule a second reconnect.
            if (NotConnected)
            {
                // If it's already closed, we need not do all this extra work!
                Debugging.TRACE_EVENT(TraceEventType.Critical, (int)TraceEventType.Information, className + item + ": Already closed: " + communicationTimeoutType.ToString());
                return;
            }

            try
            {
                // IMPORTANT: Use desired instance which calls the correct method in the derived 
                // class (not this one!) so its record-keeping is run.

                // Call all of the base classes that the connection is now "gone."
                CloseConnection(className + item + ": Connection failed: " + communicationTimeoutType.ToString());
            }
            catch (Exception thrownEx)
            {
                Debugging.TRACE_EVENT(TraceEventType.Critical, (int)TraceEventType.Information, className + item + ": Error closing connection: " + thrownEx.Message);
            }

            // Set the falls off-line event only after close connection has had a chance to
            // inspect the communication lost handler also to insure that the interface instance
            // is truly closed in case reconnection is being attempted.

            ConnectionState = ConnectionStateType.Cannot_Connect;

            // OnDeviceCommunicationTimeout can itself start a reconnect when
            // ReconnectLostConnection is set. ReconnectInBackground below then runs a second time
            // unless Reconnecting already reports an attempt in progress.
            OnDeviceCommunicationTimeout(new DeviceCommunicationTimeoutEventArgs(communicationTimeoutType, this, ex));

            ReconnectInBackground();
        }

        //========================================================
        protected virtual void OnDeviceMessageReceived(IDeviceMessage message)
        {
            string item = "::OnDeviceMessageReceived";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);

            string text = string.Empty;
            IDeviceCommand command = message as IDeviceCommand;
            if (command == null)
            {
                text = "null command";
            }
            else
            {
                if (command.Response == null)
                {
                    text = "null response";
                }
                else
                {
                    text = command.Response.Message;
                }
            }
            Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Information, 
                className + item + ": " + EndpointDescription + ": " + text);

            if ( MessageReceived != null )
            {
                MessageReceived(this, new DeviceMessageEventArgs(message));
            }
        }

        //========================================================
        protected virtual void OnDeviceMessageSent(IDeviceMessage message)
        {
            string item = "::OnDeviceMessageSent";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);

            string text = string.Empty;

            IDeviceCommand command = message as IDeviceCommand;
            if (command == null)
            {
                text = "null command";
            }
            else
            {
                text = command.Message + " : " + command.ToString();
            }

            Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Information, 
                className + item + ": " + EndpointDescription + ": " + text);
            
            // This records the last message the port actually sent, not the last one queued.
            // StartupQuery clears it.
            LastMessageSent = message;

            if ( MessageSent != null )
            {
                MessageSent(this, new DeviceMessageEventArgs(message));
            }
        }

        //========================================================
        protected virtual void OnDeviceCommunicationTimeout(DeviceCommunicationTimeoutEventArgs e)
        {
            string item = "::OnDeviceCommunicationTimeout";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);

            switch (e.CommunicationTimeoutType)
            {
                case DeviceCommunicationTimeoutEventArgs.CommunicationTimeoutTypes.Socket_Open_Failure:
                    // A refused or failed socket open counts as a failed connect. Every other
                    // timeout type counts as a disconnect.
                    FailedConnects++;
                    break;

                case DeviceCommunicationTimeoutEventArgs.CommunicationTimeoutTypes.Remote_Socket_Connection_Closed:
                    Debugging.TRACE_EVENT(TraceEventType.Critical, (int)TraceEventType.Information, className + item + ": " + e.CommunicationTimeoutType.ToString());
                    Disconnects++;
                    break;

                default:
                    Debugging.TRACE_EVENT(TraceEventType.Critical, (int)TraceEventType.Information, className + item + ": " + e.CommunicationTimeoutType.ToString());
                    Disconnects++;
                    break;
            }

            if ( DeviceCommunicationTimeout != null )
            {
                DeviceCommunicationTimeout(this, e);
            }

            // Counters and subscribers are always updated first. A reconnect is attempted only if
            // the setting is on.
            if (!ReconnectLostConnection)
            {
                return;
            }

            // Although we should have already been disconnected, ignore this outside call in this
            // case because it could come from operations in the process of reconnecting after 
            // retries were exhausted.
            if (Reconnecting)
            {
                return;
            }

            ReconnectInBackground();
        }

        //========================================================
        /// <summary>
        /// This method broadcasts the message transmit queue empty condition.
        /// </summary>
        protected virtual void OnTransmitQueueEmpty(EventArgs e)
        {
            string item = "::OnTransmitQueueEmpty";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);

            if ( TransmitQueueEmpty != null )
            {
                TransmitQueueEmpty( this, e );
            }
        }

        //========================================================
        protected override void SubscribeInterfacePortEvents(IInterfacePort value)
        {
            string item = "::SubscribeInterfacePortEvents";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);

            base.SubscribeInterfacePortEvents(value);

            IControlPort controlPort = value as IControlPort;
            if (controlPort != null)
            {
                controlPort.DeviceMessageReceived += eventHandlerDeviceMessageReceived;
                controlPort.DeviceMessageSent += eventHandlerDeviceMessageSent;
                controlPort.ResponseTimeout += eventHandlerResponseTimeout;
                controlPort.TransmitQueueEmpty += eventHandlerTransmitQueueEmpty;
                controlPort.UnsolicitedDataReceived += eventHandlerUnsolicitedDataReceived;
            }
            else if (value is IListenerPort)
            {
                ((IListenerPort)value).UnsolicitedDataReceived += eventHandlerUnsolicitedDataReceived;
            }
        }

        //========================================================
        protected override void UnsubscribeInterfacePortEvents(IInterfacePort value)
        {
            string item = "::OnUnsubscribeInterfacePortEvents";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);

            base.UnsubscribeInterfacePortEvents(value);

            IControlPort controlPort = value as IControlPort;
            if (controlPort != null)
            {
                controlPort.DeviceMessageReceived -= eventHandlerDeviceMessageReceived;
                controlPort.DeviceMessageSent -= eventHandlerDeviceMessageSent;
                controlPort.ResponseTimeout -= eventHandlerResponseTimeout;
                controlPort.TransmitQueueEmpty -= eventHandlerTransmitQueueEmpty;
                controlPort.UnsolicitedDataReceived -= eventHandlerUnsolicitedDataReceived;
            }
            else if (value is IListenerPort)
            {
                ((IListenerPort)value).UnsolicitedDataReceived -= eventHandlerUnsolicitedDataReceived;
            }
        }

        //========================================================
        protected void RestartStartupQueryStopwatch()
        {
            string item = "::RestartStartupQueryStopwatch";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);

            if (startupQueryStopwatch != null)
            {
                startupQueryStopwatch.Restart();
            }
        }

        //========================================================
        protected virtual void StatusTimerReset()
        {
            string item = "::StatusTimerReset";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);

            statusTimerStop();
            statusTimerStart();
        }

        //========================================================
        protected void ReconnectInBackground()
        {
            string item = "::ReconnectInBackground";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);
            // When reconnecting is turned off, this method does nothing, whatever the caller is.
            if (!ReconnectLostConnection)
            {
                return;
            }

            // The delay passed here is ReconnectLostConnectionDelay, 5 by default.
            ReconnectInBackground(ReconnectLostConnectionDelay);
        }

        //========================================================
        protected override void HandleInterfacePortPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e )
        {
            string item = "::HandleInterfacePortPropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);

            if (e == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(e.PropertyName))
            {
                return;
            }

            switch (e.PropertyName)
            {
                case "ResponseTimeoutTimerInterval":
                    OnPropertyChanged("ResponseTimeoutTimerInterval");
                    break;

                // This is deliberately ignored: the port's retry count changes during startup, and
                // the device's own ResponseTimeoutRetries is the persisted value.
                case "ResponseTimeoutRetries":
                    break;

                case "ResponseTimeoutCount":
                    // The port raises this both when its count rises and when it resets to zero.
                    // Only a positive count adds to the total, so resets are not counted as
                    // timeouts.
                    if (ControlPort.ResponseTimeoutCount > 0)
                    {
                        ResponseTimeouts++;
                    }
                    else
                    {
                        Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, 
                            className + item);
                    }

                    Debugging.TRACE_EVENT(TraceEventType.Critical, (int)TraceEventType.Information,
                        EndpointDescription + ": ResponseTimeouts: " + ResponseTimeouts.ToString() +
                        ", ResponseTimeoutTimerInterval: " + ResponseTimeoutTimerInterval.ToString());

                    break;

                case "DataStats":
                    // The sender is forwarded, so listeners see the port that changed.
                    OnPropertyChanged(sender, "DataStats");
                    break;

                default:
                    base.HandleInterfacePortPropertyChanged(sender, e);
                    break;
            }
        }

        //========================================================
        protected override void ParseXml(XmlReader reader)
        {
            string item = "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);

            string text = string.Empty;
            switch (reader.Name)
            {
                case XML_ResponseTimeoutRetries:
                    text = GetXmlText(reader);
                    ResponseTimeoutRetries = Int32.Parse(text);
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Verbose, className + item + ": " + reader.Name + ": " + text);
                    break;

                case XML_ResponseTimeoutRetriesDuringStartup:
                    text = GetXmlText(reader);
                    ResponseTimeoutRetriesDuringStartup = Int32.Parse(text);
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Verbose, className + item + ": " + reader.Name + ": " + text);
                    break;

                case XML_ResponseTimeoutTimerInterval:
                    text = GetXmlText(reader);
                    // These values are parsed as integers, so a fractional interval such as
                    // "1500.5" written by WriteXml makes Int32.Parse throw.
                    ResponseTimeoutTimerInterval = Int32.Parse(text);
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Verbose, className + item + ": " + reader.Name + ": " + text);
                    break;

                case XML_StatusTimerInterval:
                    text = GetXmlText(reader);
                    StatusTimerInterval = Int32.Parse(text);
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Verbose, className + item + ": " + reader.Name + ": " + text);
                    break;

                case XML_DeviceResetTimerInterval:
                    text = GetXmlText(reader);
                    DeviceResetTimerInterval = Int32.Parse(text);
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Verbose, className + item + ": " + reader.Name + ": " + text);
                    break;

                case XML_ReconnectLostConnection:
                    text = GetXmlText(reader);
                    ReconnectLostConnection = Boolean.Parse(text);
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Verbose, className + item + ": " + reader.Name + ": " + text);
                    break;

                case XML_ReconnectLostConnectionDelay:
                    text = GetXmlText(reader);
                    ReconnectLostConnectionDelay = Int32.Parse(text);
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Verbose, className + item + ": " + reader.Name + ": " + text);
                    break;

                default:
                    base.ParseXml(reader);
                    break;
            }
        }

        //========================================================
        protected override void ToHashtable(Hashtable hashtable)
        {
            string item = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);

            base.ToHashtable(hashtable);
            // Hashtable.Add throws if a key is already present, so the base class must not use
            // these same key names.
            hashtable.Add(XML_ResponseTimeoutRetries, ResponseTimeoutRetries);
            hashtable.Add(XML_ResponseTimeoutRetriesDuringStartup, ResponseTimeoutRetriesDuringStartup);
            hashtable.Add(XML_ResponseTimeoutTimerInterval, ResponseTimeoutTimerInterval);
            hashtable.Add(XML_StatusTimerInterval, StatusTimerInterval);
            hashtable.Add(XML_DeviceResetTimerInterval, DeviceResetTimerInterval);
            hashtable.Add(XML_ReconnectLostConnection, ReconnectLostConnection);
            hashtable.Add(XML_ReconnectLostConnectionDelay, ReconnectLostConnectionDelay);
        }

        //========================================================
        // NOTE: This method is reachable by JsonParser only.
        protected override void FromHashtable(DictionaryEntry entry)
        {
            string item = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);

            switch ((string)entry.Key)
            {
                case XML_ResponseTimeoutRetries:
                    // Numbers arrive as double from this table, so whole-number settings are cast
                    // through double. A fractional value is truncated, so 3.9 becomes 3. A value
                    // of any other boxed type throws InvalidCastException.
                    ResponseTimeoutRetries = (int)(double)entry.Value;
                    break;

                case XML_ResponseTimeoutRetriesDuringStartup:
                    ResponseTimeoutRetriesDuringStartup = (int)(double)entry.Value;
                    break;

                case XML_ResponseTimeoutTimerInterval:
                    ResponseTimeoutTimerInterval = (double)entry.Value;
                    break;

                case XML_StatusTimerInterval:
                    StatusTimerInterval = (double)entry.Value;
                    break;

                case XML_DeviceResetTimerInterval:
                    DeviceResetTimerInterval = (double)entry.Value;
                    break;

                case XML_ReconnectLostConnection:
                    ReconnectLostConnection = (bool)entry.Value;
                    break;

                case XML_ReconnectLostConnectionDelay:
                    ReconnectLostConnectionDelay = (int)(double)entry.Value;
                    break;

                default:
                    base.FromHashtable(entry);
                    break;
            }
        }

        //========================================================
        private void setConnectionState(ConnectionStateType value)
        {
            string item = "::setConnectionState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);

            // A more interesting connection state comes into the picture when our interface port
            // connects with the device. The device then sets about the knitting the communications
            // sequence which lets the device know its up and running.

            if (value == ConnectionStateType.Connected || value == ConnectionStateType.Connecting)
            {
                // Connected and Connecting are not taken as given. While the interface port is
                // connected, the state depends only on StartupComplete, so a caller cannot mark
                // the device Connected before startup finishes. Any other state is passed through
                // unchanged.
                if (InterfacePortConnected)
                {
                    if (StartupComplete)
                    {
                        value = ConnectionStateType.Connected;
                    }
                    else
                    {
                        value = ConnectionStateType.Connecting;
                    }
                }
            }

            base.ConnectionState = value;
        }

        //========================================================
        // Set the period of the status timer. The timer is always stopped first and restarted
        // only when it is not disabled. A timer interval setting of zero disables the timer.
        private void setStatusTimerInterval(double value)
        {
            string item = "::setStatusTimerInterval";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);

            // The stored interval changes first. A value of 0 then disables polling, and any other
            // value re-enables it even if it was disabled before. A negative value is not applied
            // to the timer but still counts as enabled.
            statusTimerInterval = value;
            if (statusTimer != null)
            {
                statusTimerStop();
                // Interval 0 is never written to the timer, because System.Timers.Timer rejects
                // intervals of zero or less.
                if (statusTimerInterval > 0)
                {
                    statusTimer.Interval = statusTimerInterval;
                }
            }

            if (statusTimerInterval == 0)
            {
                StatusTimerDisabled = true;
            }
            else if (StatusTimerDisabled)
            {
                StatusTimerDisabled = false;
            }

            if (!StatusTimerDisabled)
            {
                statusTimerStart();
            }
        }

        //========================================================
        private void statusTimerInitialize()
        {
            string item = "::statusTimerInitialize";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);

            // A setting of 0 here means no interval was loaded, so the 9000 ms default is applied
            // through the property.
            if (StatusTimerInterval == 0)
            {
                StatusTimerInterval = DEFAULT_STATUS_TIMER_INTERVAL;
            }

            statusTimer = new Timer(StatusTimerInterval);
            // Single-shot timers: each tick fires once. The status timer is re-armed only by
            // StatusTimerReset, when the transmit queue empties.
            statusTimer.AutoReset = false;
            // Enabled is set and then stopped right away, so the timer exists but does not tick
            // until statusTimerStart or deviceResetTimerStart subscribes and starts it.
            statusTimer.Enabled = true; // Enable the event.
            statusTimer.Stop();
            eventHandlerStatusTimerElapsed = null;

            // The timer is stopped for now. We shall start it later when a communications
            // sequence to which it could relate has been initiated.
        }

        //========================================================
        private void statusTimerDispose()
        {
            string item = "::statusTimerDispose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);

            if (statusTimer == null)
            {
                return;
            }

            statusTimerStop();
            statusTimer.Dispose();
            statusTimer = null;
        }

        //========================================================
        private void statusTimerStart()
        {
            string item = "::statusTimerStart";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);

            // A non-null handler means the timer is already armed, so a second start cannot
            // subscribe Elapsed twice. Polling also never starts while disabled or disconnected.
            if (eventHandlerStatusTimerElapsed != null || StatusTimerDisabled || NotConnected)
            {
                return;
            }

            if (statusTimer == null)
            {
                statusTimerInitialize();
            }

            eventHandlerStatusTimerElapsed =
                new ElapsedEventHandler(statusTimer_Elapsed);

            // This uses the property's current value. If StatusTimerInterval is negative,
            // assigning it throws.
            statusTimer.Interval = StatusTimerInterval;
            statusTimer.Enabled = true;

            // Subscribe once to the elapsed event.
            statusTimer.Elapsed += eventHandlerStatusTimerElapsed;

            statusTimer.Start();
        }

        //========================================================
        private void statusTimerStop()
        {
            string item = "::statusTimerStop";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);

            if (statusTimer == null)
            {
                eventHandlerStatusTimerElapsed = null;
                return;
            }

            // The handler is removed along with stopping the timer. A tick already queued on a
            // pool thread may still be delivered, but a later restart subscribes a fresh handler
            // only once.
            if (eventHandlerStatusTimerElapsed != null)
            {
                statusTimer.Elapsed -= eventHandlerStatusTimerElapsed;
                eventHandlerStatusTimerElapsed = null;
            }

            statusTimer.Stop();
        }

        //========================================================
        private void statusTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            string item = "::statusTimer_Elapsed";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);

            HandleStatusTimerElapsed(e);
        }

        //========================================================
        private void deviceResetTimerInitialize()
        {
            string item = "::deviceResetTimerInitialize";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);

            deviceResetTimer = new Timer(DEFAULT_DEVICE_RESET_TIMER_INTERVAL);
            deviceResetTimer.AutoReset = false;
            deviceResetTimer.Enabled = true; // Enable the event.
            deviceResetTimer.Stop();
            eventHandlerDeviceResetTimerElapsed = null;
        }

        //========================================================
        private void deviceResetTimerDispose()
        {
            string item = "::deviceResetTimerDispose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);

            deviceResetTimerStop();
            if (deviceResetTimer == null)
            {
                return;
            }

            deviceResetTimer.Dispose();
            deviceResetTimer = null;
        }

        //========================================================
        private void deviceResetTimerStart()
        {
            string item = "::deviceResetTimerStart";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);

            if (eventHandlerDeviceResetTimerElapsed != null)
            {
                return;
            }

            if (deviceResetTimer == null)
            {
                deviceResetTimerInitialize();
            }

            // DeviceResetTimerInterval is 0 unless it is set or loaded, and the initializer's
            // 10000 ms default does not reach it. A 0 or negative interval falls back to that
            // default here.
            deviceResetTimer.Interval = DeviceResetTimerInterval > 0 ? DeviceResetTimerInterval : DEFAULT_DEVICE_RESET_TIMER_INTERVAL;
            deviceResetTimer.Enabled = true;

            // Subscribe once to the elapsed event.
            eventHandlerDeviceResetTimerElapsed = new ElapsedEventHandler(deviceResetTimer_Elapsed);
            deviceResetTimer.Elapsed += eventHandlerDeviceResetTimerElapsed;
            deviceResetTimer.Start();
        }

        //========================================================
        private void deviceResetTimerStop()
        {
            string item = "::deviceResetTimerStop";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);

            if (deviceResetTimer == null)
            {
                eventHandlerDeviceResetTimerElapsed = null;
                return;
            }

            if (eventHandlerDeviceResetTimerElapsed != null)
            {
                deviceResetTimer.Elapsed -= eventHandlerDeviceResetTimerElapsed;
                eventHandlerDeviceResetTimerElapsed = null;
            }

            deviceResetTimer.Enabled = false;
            deviceResetTimer.Stop();
        }

        //========================================================  
        private void deviceResetTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            string item = "::deviceResetTimer_Elapsed";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);
            // The flag is cleared before the handler runs. Clearing it also stops the timer and
            // unsubscribes, so HandleResetTimerElapsed can start a new reset without seeing the
            // old one still in progress.
            DeviceResetInProgress = false;
            HandleResetTimerElapsed(e);
        }

        //========================================================
        private void controlPort_DeviceMessageReceived(object sender, DeviceMessageEventArgs e)
        {
            string item = "::controlPort_DeviceMessageReceived";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);
            ProcessReceivedMessage(e.Message as IDeviceCommand);
        }

        //========================================================
        private void controlPort_DeviceMessageSent(object sender, DeviceMessageEventArgs e)
        {
            string item = "::controlPort_DeviceMessageSent";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);
            OnDeviceMessageSent(e.Message);
        }

        //========================================================
        private void controlPort_ResponseTimeout(object sender, InterfaceTimeoutEventArgs e)
        {
            string item = "::controlPort_ResponseTimeout";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);

            // Port timeout events may arrive on timer threads. The lock makes sure only one close,
            // state change and reconnect sequence runs at a time.
            lock (controlPortResponseTimeoutLock)
            {
                HandleControlPortResponseTimeout(e);
            }
        }

        //========================================================
        private void controlPort_TransmitQueueEmpty(object sender, EventArgs e)
        {
            string item = "::controlPort_TransmitQueueEmpty";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);

            // After a disconnect, an empty queue neither restarts polling nor notifies listeners.
            if (NotConnected)
            {
                return;
            }

            // An empty transmit queue restarts the status countdown. Polling therefore happens
            // only after the line has been idle for StatusTimerInterval, 9000 ms by default.
            StatusTimerReset();
            OnTransmitQueueEmpty(e);
        }

        //========================================================
        private void controlPort_UnsolicitedDataReceived(object sender, UnsolicitedDataReceivedEventArgs e)
        {
            string item = "::controlPort_UnsolicitedDataReceived";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + item);

            int processedDataCount;
            int startIndex = e.StartIndex;
            // Each pass hands the rest of the buffer to ProcessUnsolicitedResponse and advances by
            // the count it accepted. A return of zero or less ends the loop, so a parser that
            // accepts nothing cannot spin forever. An exception skips exactly one byte and tries
            // again, so a bad byte is dropped instead of stalling the buffer. For example, with
            // StartIndex 0 and StopIndex 10, a return of 4 moves to 4. A throw at 4 moves to 5. A
            // return of 0 at 5 stops with bytes 5 to 9 unused.
            while (startIndex < e.StopIndex)
            {
                try
                {
                    processedDataCount = ProcessUnsolicitedResponse(e.DataBuffer, startIndex, e.StopIndex);
                    startIndex += processedDataCount;
                    if (processedDataCount <= 0)
                    {
                        // The base ProcessUnsolicitedResponse always returns 0, so without an
                        // override the first pass ends the loop.
                        return;
                    }
                }
                catch (Exception)
                {
                    startIndex++;
                }
            }
        }
        #endregion
    }
}
