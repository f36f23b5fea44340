using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Timers;
using System.Xml;
using System.Xml.Serialization;

using CommonLibrary;
using CommonLibrary.IO;
using CommonLibrary.Utilities;

namespace CommonLibrary.Devices
{
    /// <summary>This class implements a command communications control device using an object 
    /// implementing IInterfaceTerminal as its InterfacePort.</summary>
    [XmlRoot("TerminalInterfaceDevice")]
    public abstract class TerminalInterfaceDevice : 
        InterfaceDevice, ITerminalInterfaceDevice
    {
        #region Fields and Constants
        //Constants:
        private const string className = "TerminalInterfaceDevice";
        /// <summary>
        /// Used only when the base leaves DeviceDescription null or empty.
        /// </summary>
        private const string DEFAULT_DEVICE_DESCRIPTION = "generic control device";
        /// <summary>Defines the XML parsing name for the StatusTimerInterval XML element.</summary>
        private const string XML_StatusTimerInterval = "Status";
        /// <summary>Defines the XML parsing name for the DeviceResetTimerInterval XML element.</summary>
        private const string XML_DeviceResetTimerInterval = "Reset";
        /// <summary>Defines the XML parsing name for the ReconnectLostConnection XML element.</summary>
        private const string XML_ReconnectLostConnection = "Reconnect";
        /// <summary>Defines the XML parsing name for the ReconnectLostConnectionDelay XML element.</summary>
        private const string XML_ReconnectLostConnectionDelay = "ReconnectDelay";

        /// <summary>The default time (in milli-seconds) that the responseTimer waits for a 
        /// response to a communication before raising an Elapsed event and retrying or resending 
        /// a request. Default = 1000 milliseconds or 1 second.</summary>
        protected const double DEFAULT_RESPONSE_TIMEOUT_TIMER_INTERVAL = 1000;
        /// <summary>The default number of times to retry a communication after receiving a 
        /// response timeout condition. Default = 3.</summary>
        protected const int DEFAULT_RESPONSE_TIMEOUT_COUNT_MAX = 3;
        /// <summary>This constant specifies the default time (in milli-seconds) that the 
        /// statusTimer waits between issuing periodic status requests to the connected device.
        /// </summary>
        /// <remarks>The default interval is set to 20 seconds, every 20 seconds
        /// this object will request a status update from the connected device as a keep-alive
        /// polling strategy.</remarks>
        protected const double DEFAULT_STATUS_TIMER_INTERVAL = 20000;
        /// <summary>This constant specifies the time (in milli-seconds) between device reset
        /// events.</summary>
        /// <remarks>The DeviceResetTimer fires an event after this amount of time has 
        /// elapsed, which will cause the device to reconnect if it is not connected.</remarks>
        private const int DEFAULT_DEVICE_RESET_TIMER_INTERVAL = 10000;
        /// <summary>This constant routes the ResponseTimeoutRetries property to default to one
        /// response timeout retry attempt while started up.</summary>
        private const int DEFAULT_RESPONSE_TIMEOUT_COUNT_DURING_STARTUP = 1;

        //Fields:
        private bool startupComplete;
        /// <summary>
        /// Measures the time from StartupQuery to StartupComplete becoming true, and is logged in
        /// setStartupComplete.
        /// </summary>
        private System.Diagnostics.Stopwatch startupQueryStopwatch;
        /// <summary>
        /// Changing this through DeviceResetInProgress starts or stops deviceResetTimer; assigning
        /// the field directly skips that.
        /// </summary>
        private bool deviceResetInProgress;
        private string deviceVersion;
        /// <summary>
        /// A single-shot timer: it fires once per start, and statusTimerReset rearms it after
        /// received data or a poll.
        /// </summary>
        private Timer statusTimer;
        private double statusTimerInterval;
        private double deviceResetTimerInterval;
        private Timer deviceResetTimer;
        /// <summary>
        /// Non-null only while the matching timer is armed; the start and stop methods use this as
        /// the "running" flag.
        /// </summary>
        private ElapsedEventHandler eventHandlerDeviceResetTimerElapsed;
        private ElapsedEventHandler eventHandlerStatusTimerElapsed;
        private EventHandler<TerminalDataEventArgs> eventHandlerTerminalDataReceived;
        private EventHandler<TerminalDataEventArgs> eventHandlerTerminalDataSent;
        private EventHandler<InterfaceTimeoutEventArgs> eventHandlerResponseTimeout;

        //Events:
        /// <summary>Defines an event for notifying clients of a device communication timeout.</summary>
        public event EventHandler<DeviceCommunicationTimeoutEventArgs> DeviceCommunicationTimeout;

        /// <summary>Defines an event for notifying clients of terminal data sent.</summary>
        public event EventHandler<TerminalDataEventArgs> TerminalDataSent;

        /// <summary>Defines an event for notifying clients of terminal data received.</summary>
        public event EventHandler<TerminalDataEventArgs> TerminalDataReceived;        
        #endregion

        #region Properties
        /// <summary>Gets the IInterfaceTerminal interface for the InterfacePort property.</summary>
        [XmlIgnore]
        protected IInterfaceTerminal TerminalInterface
        {
            // Null when no port is attached or it does not implement IInterfaceTerminal; the
            // properties below then return defaults.
            get { return InterfacePort as IInterfaceTerminal; }
        }//TerminalInterface

        /// <summary>This property sets or gets the communication state of the device (error, 
        /// online, offline).</summary>
        /// <remarks>By overriding the InterfaceDevice class's ConnectionState property setter
        /// we are able to set the determine the connection state of the device once we detect the
        /// port is connected, or we determine that the device has been completely connected and 
        /// started up.</remarks>
        [XmlIgnore]
        public override ConnectionStateType ConnectionState
        {
            get { return base.ConnectionState; }
            // The setter may change the requested value; see setConnectionState.
            protected set { setConnectionState(value); }
        }//ConnectionState

        /// <summary>Sets or gets the ITerminalInterface response timeout interval.</summary>
        /// <value>Specifies the amount of time in milliseconds to wait for a response
        /// before attempting to retry the transmission.</value>
        [XmlIgnore]
        public double ResponseTimeoutTimerInterval
        {
            get 
            {
                // Returns 0.0 when no terminal port is attached; a setter call in that state is
                // dropped.
                if (TerminalInterface == null) { return 0.0; }

                return TerminalInterface.ResponseTimeoutTimerInterval;
            }//get
            set
            {
                if (TerminalInterface == null) { return; }

                TerminalInterface.ResponseTimeoutTimerInterval = value;
            }//set
        }//ResponseTimeoutTimerInterval

        /// <summary>Sets or gets the ITerminalInterface response timeout retry count.</summary>
        /// <remarks>Specifies the the number of times to retry a communications when the 
        /// device responseTimer_Elapsed event is received.</remarks>
        [XmlIgnore]
        public int ResponseTimeoutRetries
        {
            get 
            {
                // -1 means no terminal port is attached, not a real retry count.
                if (TerminalInterface == null) { return -1; }

                return TerminalInterface.ResponseTimeoutRetries;
            }//get
            set 
            {
                // Without a terminal port the value is dropped, so a default set in
                // InitializeProperties is lost if no port is attached yet.
                if (TerminalInterface == null) { return; }

                TerminalInterface.ResponseTimeoutRetries = value;
            }//set
        }//ResponseTimeoutRetries

        /// <summary>This property allows the status timer to be disabled upon startup so that
        /// statuses that are not changing are not retrieved by the querying device.</summary>
        [XmlIgnore]
        protected bool StatusTimerDisabled { get; set; }

        /// <summary>Indicates whether the device startup has completed.</summary>
        [XmlIgnore]
        public virtual bool StartupComplete 
        {
            get { return startupComplete; }
            protected set
            {
                // Reassigning the same value does nothing, so the startup log and the Connected
                // state are raised once per change.
                if (startupComplete != value)
                {
                    setStartupComplete(value);
                }//End if startupComplete is changing.
            }//set
        }//StartupComplete

        /// <summary>XML element for device time between device reconnect attempts (in milli-seconds).
        /// </summary>
        /// <remarks>This property specifies how long to wait between device reconnect attempts 
        /// when losing connectivity with the device.</remarks>
        [XmlElement(XML_DeviceResetTimerInterval, IsNullable = false)]
        public double DeviceResetTimerInterval
        {
            get { return deviceResetTimerInterval; }

            protected set
            {
                // The value is always stored, but the timer takes it only when it is positive,
                // because Timer.Interval rejects zero or less.
                deviceResetTimerInterval = value;

                if (deviceResetTimer != null && deviceResetTimerInterval > 0)
                { deviceResetTimer.Interval = value; }
                return;
            }//set
        }//DeviceResetTimerInterval

        /// <summary>Indicates whether the device has recently been reset.</summary>
        [XmlIgnore]
        public bool DeviceResetInProgress
        {
            get { return deviceResetInProgress; }

            protected set
            {
                // Only a change of value starts or stops the reset timer; repeating the same value
                // has no effect.
                if (deviceResetInProgress != value)
                {
                    deviceResetInProgress = value;

                    if (deviceResetInProgress)
                    { deviceResetTimerStart(); }
                    else
                    { deviceResetTimerStop(); }
                    return;
                }//End if value has changed
            }//set
        }//DeviceResetInProgress

        /// <summary>XML element for the device status timer interval (in milli-seconds).</summary>
        /// <remarks>This property specifies how long the device should wait between establishing a
        /// connection and requesting a status update from the device.</remarks>
        [XmlElement(XML_StatusTimerInterval, IsNullable = false)]
        public double StatusTimerInterval
        {
            get { return statusTimerInterval; }

            set
            {
                // 0 disables status polling; see setStatusTimerInterval.
                if (statusTimerInterval != value)
                { setStatusTimerInterval(value); }
            }//set
        }//StatusTimerInterval

        /// <summary>XML element for reconnect device when lost connection.</summary>
        /// <remarks>This property indicates whether to reconnect the device when connection is 
        /// lost because of errors or other reasons.</remarks>
        [XmlElement(XML_ReconnectLostConnection, IsNullable = false)]
        public bool ReconnectLostConnection { get; set; }

        /// <summary>XML element for the device reconnect time delay (in seconds).</summary>
        /// <remarks>This property specifies the time delay before attempting to reconnect to the
        /// controlled device after communications have been lost because of an error.</remarks>
        [XmlElement(XML_ReconnectLostConnectionDelay, IsNullable = false)]
        public int ReconnectLostConnectionDelay { get; set; }

        /// <summary>Gets the interface's data statistics.</summary>
        /// <value>Interface's data statistics.</value>
        public IVpnTranscieverStatistics DataStats
        {
            get
            {
                // Returns null when no port is attached.
                if (InterfacePort == null) { return null; }

                return InterfacePort.DataStats;
            }//get
        }//DataStats

        /// <summary>Gets or sets the data statistics timer interval (in milli-seconds).</summary>
        /// <value>The data statistics timer interval in milli-seconds.</value>
        public double DataStatsTimerInterval
        {
            get
            {
                // Returns 0.0 when no port is attached; a setter call in that state is dropped.
                if (InterfacePort == null) { return 0.0; }

                return InterfacePort.DataStatsTimerInterval;
            }
            set
            {
                if (InterfacePort == null) { return; }

                InterfacePort.DataStatsTimerInterval = value;
            }
        }//DataStatsTimerInterval
        #endregion //Properties

        #region Abstract Methods
        /// <summary>This method writes the buffer to the lower level device.</summary>
        /// <param name="terminalData">The buffer to send.</param>
        public abstract void WriteTerminalData(string terminalData);
        #endregion //Abstract Methods

        #region Constructors
        /// <summary>Default constructor.</summary>
        public TerminalInterfaceDevice()
            : base()
        {
            string MethodName = "::TerminalInterfaceDevice()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceCreated, className + MethodName);
        }//Constructor

        /// <summary>This constructor implements the copy constructor for this class. If an exception 
        /// occurs during initialization, then default properties will be set.</summary>
        public TerminalInterfaceDevice(ITerminalInterfaceDevice device)
            : base(device as ICommunicationsDevice)
        {
            string MethodName = "::TerminalInterfaceDevice(ITerminalInterfaceDevice)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceCreated, className + MethodName);
            return;
        }//Constructor
        #endregion //Constructors

        #region Methods
        ///<summary>Performs the disposal of this object and all class-owned objects.</summary>
        public override void Dispose()
        {
            string MethodName = "::Dispose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceDebug, className + MethodName);

            //Clean up our timers:
            deviceResetTimerDispose();
            // The timers stop before the base disconnects, so no Elapsed callback can start a
            // reconnect on a disposed object.
            statusTimerDispose();

            //Cancel our reconnect timer:
            ReconnectTaskCancel();

            //Call our base object's Dispose method, which disconnects our device and cleans up our
            // member objects
            base.Dispose();
            return;
        }//Dispose

        /// <summary>This method updates the XML element for those stored in the OptionSettings 
        /// object.</summary>
        /// <param name="writer">The XmlWriter to store ouput.</param>
        /// <remarks>This method will update any setting in the OptionSettings which was changed 
        /// during run-time.</remarks>
        public override void WriteXml(XmlWriter writer)
        {
            string MethodName = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceDebug, className + MethodName);

            // The base elements are written first and these four follow. ToString uses the current
            // culture, while ParseXml reads the values with Int32.Parse.
            base.WriteXml(writer);

            WriteString(writer, XML_StatusTimerInterval, StatusTimerInterval.ToString());
            WriteString(writer, XML_DeviceResetTimerInterval, DeviceResetTimerInterval.ToString());
            WriteString(writer, XML_ReconnectLostConnection, ReconnectLostConnection.ToString());
            WriteString(writer, XML_ReconnectLostConnectionDelay, ReconnectLostConnectionDelay.ToString());

            return;
        }//WriteXml

        /// <summary>This method initializes the private data of the object and sets all properties
        /// to their default values.</summary>
        protected override void InitializeProperties()
        {
            string MethodName = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceDebug, className + MethodName);

            base.InitializeProperties(); //Call the base object's InitializeProperties.

            //Set default Device Description if empty or null:
            if (String.IsNullOrEmpty(DeviceDescription))
            { DeviceDescription = DEFAULT_DEVICE_DESCRIPTION; }

            //Set our other default values:
            ResponseTimeoutRetries = DEFAULT_RESPONSE_TIMEOUT_COUNT_MAX;
            // The field is set directly so that InitializeProperties does not stop the reset timer
            // through the property setter.
            deviceResetInProgress = false;
            deviceVersion = String.Empty;
            startupComplete = false;
            // Must exist before StartupQuery or setStartupComplete, which use it without a null
            // check.
            startupQueryStopwatch = new Stopwatch();

            // Defaults: no automatic reconnect. When enabled, the delay is 5 seconds (not
            // milliseconds).
            ReconnectLostConnection = false; //Default to false.
            ReconnectLostConnectionDelay = 5; //Default to five seconds.

            //Create and set the default class timers:
            statusTimerInitialize();
            deviceResetTimerInitialize();

            //Create event handler subscriptions:
            eventHandlerTerminalDataReceived =
                new EventHandler<TerminalDataEventArgs>(controlPort_TerminalDataReceived);
            eventHandlerTerminalDataSent = 
                new EventHandler<TerminalDataEventArgs>(controlPort_TerminalDataSent);
            eventHandlerResponseTimeout =
                new EventHandler<InterfaceTimeoutEventArgs>(controlPort_ResponseTimeout);
        }//InitializeProperties

        /// <summary>This method attempts to establish a connection to the communications device 
        /// if currently disconnected.</summary>
        protected override void OpenConnection()
        {
            string MethodName = "::OpenConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceDebug, className + MethodName);

            // A failed open raises a Socket_Open_Failure timeout, which may schedule a background
            // reconnect, and then rethrows. "throw ex" resets the stack trace.
            try { base.OpenConnection(); }
            catch(Exception ex)
            {
                OnDeviceCommunicationTimeout(
                    new DeviceCommunicationTimeoutEventArgs(
                        DeviceCommunicationTimeoutEventArgs.CommunicationTimeoutTypes.Socket_Open_Failure,
                        this,
                        ex));
                throw ex;
            }//End try-catch
            
            // After a reconnect where startup was already finished, StartupQuery is skipped.
            if (StartupComplete == false)
            {
                StartupQuery();
            }//End if we should startup the device

            return;
        }//OpenConnection

        /// <summary>This method attempts to close the connection to the communications device 
        /// peripheral if currently connected.</summary>
        /// <param name="reason">Description of why the connection is being closed.</param>
        protected override void CloseConnection(string reason)
        {
            string MethodName = "::CloseConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceDebug, className + MethodName);

            //Kill the status timer:
            statusTimerStop();

            //Also stop our reconnect timer:
            ReconnectTaskCancel();

            //Close the connection.
            base.CloseConnection(reason);

            // Cleared after the base close, so the next OpenConnection restarts StartupQuery.
            // Because it was true before, this transition raises no state change.
            StartupComplete = false;
            return;
        }//CloseConnection

        /// <summary>Asserts that the device has a valid connection.</summary>
        protected override void AssertConnection()
        {
            string MethodName = "::AssertConnection";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceDebug, className + MethodName);

            if (TerminalInterface == null)
            {
                // Both failures are thrown as exceptions, not returned, so callers rely on the
                // exception type to tell a missing port from a disconnected one.
                throw new NullReferenceException(DeviceDescription + ": TerminalInterface == null");
            }

            if (TerminalInterface.Connected == false)
            {
                throw new System.IO.IOException(DeviceDescription + ": TerminalInterface.Connected == false");
            }

            return;
        }//AssertConnection

        /// <summary>This method starts timing the device startup.</summary>
        protected virtual void StartupQuery()
        {
            string MethodName = "::StartupQuery";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceDebug, className + MethodName);

            //Start the startup stopwatch if it is not already running:
            if (startupQueryStopwatch.IsRunning == false)
            { RestartStartupQueryStopwatch(); }

            String tempString = EndpointDescription + ": Initiating startup";
            Debugging.TRACE_EVENT(TraceEventType.Start, Enums.TraceEventID.DeviceStartup, tempString);
            return;
        }//StartupQuery

        /// <summary>Processes received terminal data.</summary>
        /// <param name="terminalData">Terminal data received from the device.</param>
        protected virtual void ProcessReceivedTerminalData(string terminalData)
        {
            string MethodName = "::ProcessReceivedTerminalData";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceDebug, className + MethodName);

            //Restart the status timer.
            statusTimerReset();
            return;
        }//ProcessReceivedTerminalData

        /// <summary>Handles the status timer elapsed event.</summary>
        /// <param name="e">Provides access to the timer data.</param>
        protected virtual void HandleStatusTimerElapsed(ElapsedEventArgs e)
        {
            string MethodName = "::HandleStatusTimerElapsed";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceDebug, className + MethodName);

            //Default implementation restarts the status timer.
            statusTimerReset();
            return;
        }//HandleStatusTimerElapsed

        /// <summary>Handles the reset timer elapsed event.</summary>
        /// <param name="e">Provides access to the timer data.</param>
        protected virtual void HandleResetTimerElapsed(ElapsedEventArgs e)
        {
            string MethodName = "::HandleResetTimerElapsed";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceDebug, className + MethodName);

            //Reconnect our device if it is disconnected.
            try
            {
                //Reconnect if not connected:
                if (NotConnected)
                { Connect(); }
            }//End of try
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Enums.TraceEventID.Exceptions,
                    className + MethodName + ": " + ex.ToString());
            }

            return;
        }//HandleResetTimerElapsed

        /// <summary>Raises the TerminalDataReceived event.</summary>
        /// <param name="terminalString">The terminal message to send back to the client.</param>
        protected virtual void OnTerminalDataReceived(string terminalString)
        {
            string MethodName = "::OnTerminalDataReceived";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceDebug, className + MethodName);

            //Raise the TerminalDataReceived event.
            if (TerminalDataReceived != null)
            { TerminalDataReceived(this, new TerminalDataEventArgs(terminalString)); }

            return;
        }//OnTerminalDataReceived

        /// <summary>Raises the TerminalDataSent event.</summary>
        /// <param name="e">The terminal data sent to the device.</param>
        protected virtual void OnTerminalDataSent(TerminalDataEventArgs e)
        {
            string MethodName = "::OnTerminalDataSent";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceDebug, className + MethodName);

            //Raise the TerminalDataSent event.
            if (TerminalDataSent != null)
            { TerminalDataSent(this, e); }

            return;
        }//OnTerminalDataSent

        /// <summary>This method raises the DeviceCommunicationTimeout event.</summary>
        /// <param name="e">Event argument containing TimeoutType, and exception.</param>
        protected virtual void OnDeviceCommunicationTimeout(DeviceCommunicationTimeoutEventArgs e)
        {
            string MethodName = "::OnDeviceCommunicationTimeout";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceDebug, className + MethodName);

            //Raise event to subscribing sources.
            if (DeviceCommunicationTimeout != null)
            { DeviceCommunicationTimeout(this, e); }

            // Runs even with no subscribers, and returns at once unless ReconnectLostConnection is
            // set.
            ReconnectInBackground();
        }//OnDeviceCommunicationTimeout

        /// <summary>Override the OnSubscribe method so that we can add our event handlers for a 
        /// particular instance of a InterfacePort.</summary>
        protected override void SubscribeInterfacePortEvents(IInterfacePort value)
        {
            string MethodName = "::SubscribeInterfacePortEvents";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceDebug, className + MethodName);

            base.SubscribeInterfacePortEvents(value);

            IInterfaceTerminal port = value as IInterfaceTerminal;
            if (port != null)
            {
                // UnknownTimeout and ResponseTimeout share one handler, so both close the
                // connection and report.
                port.UnknownTimeout += eventHandlerResponseTimeout;
                port.TerminalDataSent += eventHandlerTerminalDataSent;
                port.TerminalDataReceived += eventHandlerTerminalDataReceived;
                port.ResponseTimeout += eventHandlerResponseTimeout;
            }//End if we have an event control port

            return;
        }//SubscribeInterfacePortEvents

        /// <summary>Override the OnUnsubscribe method so we can remove our event handlers for a 
        /// particular instance of a InterfacePort.</summary>
        protected override void UnsubscribeInterfacePortEvents(IInterfacePort value)
        {
            string MethodName = "::UnsubscribeInterfacePortEvents";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceDebug, className + MethodName);

            base.UnsubscribeInterfacePortEvents(value);

            IInterfaceTerminal port = value as IInterfaceTerminal;
            if (port != null)
            {
                // The removal order mirrors subscription; each one needs the same delegate
                // instances created in InitializeProperties.
                port.UnknownTimeout -= eventHandlerResponseTimeout;
                port.TerminalDataSent -= eventHandlerTerminalDataSent;
                port.TerminalDataReceived -= eventHandlerTerminalDataReceived;
                port.ResponseTimeout -= eventHandlerResponseTimeout;
            }//End if we have an event control port

            return;
        }//UnsubscribeInterfacePortEvents

        /// <summary>Restarts the StartupQueryStopwatch that records how long it takes to startup 
        /// the device.</summary>
        protected void RestartStartupQueryStopwatch()
        {
            string MethodName = "::RestartStartupQueryStopwatch";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceDebug, className + MethodName);

            if (startupQueryStopwatch != null)
            { startupQueryStopwatch.Restart(); }
        }//RestartStartupQueryStopwatch

        /// <summary>This method reconnects the device if connection is lost using background
        /// Task routine.</summary>
        protected void ReconnectInBackground()
        {
            string MethodName = "::ReconnectInBackground";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceDebug, className + MethodName);

            // Uses the delay in seconds (default 5). The overload that takes the delay is in
            // InterfaceDevice.
            if(ReconnectLostConnection == false) { return; }

            ReconnectInBackground(ReconnectLostConnectionDelay);
            return;
        }//ReconnectInBackground

        /// <summary>Parses the XML node for an element name and inner value.</summary>
        /// <param name="reader">An XmlReader instance.</param>
        protected override void ParseXml(XmlReader reader)
        {
            string MethodName = "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceDebug, className + MethodName);

            string tempString = String.Empty;
            switch (reader.Name)
            {
                case XML_StatusTimerInterval:
                    tempString = GetXmlText(reader);
                    // Whole numbers only: a fractional value such as "1500.5" throws
                    // FormatException, even though the property is a double.
                    StatusTimerInterval = Int32.Parse(tempString);
                    Debugging.TRACE_EVENT(TraceEventType.Information, Enums.TraceEventID.DeviceDebug,
                        className + MethodName + ": " + reader.Name + ": " + tempString);
                    break;

                case XML_DeviceResetTimerInterval:
                    tempString = GetXmlText(reader);
                    // The protected setter also resizes a live timer when the value is positive.
                    DeviceResetTimerInterval = Int32.Parse(tempString);
                    Debugging.TRACE_EVENT(TraceEventType.Information, Enums.TraceEventID.DeviceDebug,
                        className + MethodName + ": " + reader.Name + ": " + tempString);
                    break;

                case XML_ReconnectLostConnection:
                    tempString = GetXmlText(reader);
                    // Boolean.Parse accepts "True" or "False" in any case, which matches what
                    // WriteXml writes.
                    ReconnectLostConnection = Boolean.Parse(tempString);
                    Debugging.TRACE_EVENT(TraceEventType.Information, Enums.TraceEventID.DeviceDebug,
                        className + MethodName + ": " + reader.Name + ": " + tempString);
                    break;

                case XML_ReconnectLostConnectionDelay:
                    tempString = GetXmlText(reader);
                    ReconnectLostConnectionDelay = Int32.Parse(tempString);
                    Debugging.TRACE_EVENT(TraceEventType.Information, Enums.TraceEventID.DeviceDebug,
                        className + MethodName + ": " + reader.Name + ": " + tempString);
                    break;

                default:
                    //Execute the base object's parsing code
                    base.ParseXml(reader);
                    break;
            }//End switch element name.
        }// ParseXml
        #endregion //Methods

        #region Private Methods
        /// <summary>Sets the startup complete state.</summary>
        /// <param name="value">True if startup is complete.</param>
        private void setStartupComplete(bool value)
        {
            string MethodName = "::setStartupComplete";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceDebug, className + MethodName);

            startupComplete = value;

            if (startupComplete == true)
            {
                // Stopped before logging so the reported time covers only startup, e.g. 1234 msec.
                startupQueryStopwatch.Stop();
                String tempString = EndpointDescription + ": Successfully completed startup in " +
                    startupQueryStopwatch.ElapsedMilliseconds.ToString() + " msec, for the " +
                    DeviceDescription;
                Debugging.TRACE_EVENT(TraceEventType.Stop, Enums.TraceEventID.DeviceStopped, tempString);

                //Set our connection state
                ConnectionState = ConnectionStateType.Connected;
            }//End if startup is complete.
            return;
        }//setStartupComplete

        /// <summary>Sets the connection state.</summary>
        /// <param name="value">Specifies the state of the device.</param>
        private void setConnectionState(ConnectionStateType value)
        {
            string MethodName = "::setConnectionState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceDebug, className + MethodName);

            //Check our value to set.
            if (value == ConnectionStateType.Connected
                || value == ConnectionStateType.Connecting)
            {
                // While the port is connected, a request for Connected or Connecting is mapped to
                // Connected or Connecting based on startup. If the port is down, the value passes
                // through unchanged.
                if (InterfacePortConnected == true)
                {
                    //Set connected.
                    if (StartupComplete)
                    { value = ConnectionStateType.Connected; }

                    //Set connecting
                    else { value = ConnectionStateType.Connecting; }
                }//End if InterfacePort is connected...
            }//End if we are connected...            

            //Set value.
            base.ConnectionState = value;
            return;
        }//setConnectionState

        /// <summary>Sets the time interval for the status timer.</summary>
        /// <param name="value">The time interval.</param>
        /// <remarks>If StatusTimerInterval is set to zero, the timer will be disabled.
        /// </remarks>
        private void setStatusTimerInterval(double value)
        {
            string MethodName = "::setStatusTimerInterval";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceDebug, className + MethodName);

            statusTimerInterval = value;
            // The timer is updated before the disabled flag is set. Only a positive interval is
            // passed to Timer.Interval, which rejects zero or less.
            if (statusTimer != null && statusTimerInterval > 0)
            { statusTimer.Interval = statusTimerInterval; }

            // 0 disables polling; any other value re-enables it.
            if (statusTimerInterval == 0)
            { StatusTimerDisabled = true; }
            else if(StatusTimerDisabled)
            { StatusTimerDisabled = false; }                
        }//setStatusTimerInterval

        /// <summary>Initializes the statusTimer with time interval specified in the XML configuration
        /// file.</summary>
        private void statusTimerInitialize()
        {
            string MethodName = "::statusTimerInitialize";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceDebug, className + MethodName);

            //Initialize the status timer's interval.
            if (StatusTimerInterval == 0)
            { StatusTimerInterval = DEFAULT_STATUS_TIMER_INTERVAL; }

            statusTimer = new Timer(StatusTimerInterval);
            // A single-shot timer means a slow handler can never overlap the next tick; each
            // handler must rearm it.
            statusTimer.AutoReset = false; //We'll keep enabling ourselves to prevent overlap.
            statusTimer.Enabled = true; //Stage for turn-on.
            // Enabled then Stop leaves the timer created but idle, with no handler attached;
            // statusTimerStart arms it.
            statusTimer.Stop();
            eventHandlerStatusTimerElapsed = null;
            return;
        }//statusTimerInitialize

        /// <summary>Perform disposal of the status timer and routines in order to exit the
        /// object gracefully.</summary>
        private void statusTimerDispose()
        {
            string MethodName = "::statusTimerDispose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceDebug, className + MethodName);

            if (statusTimer == null) { return; }
            statusTimerStop();

            //Dispose of the timer:
            statusTimer.Dispose();
            statusTimer = null;
            return;
        }//statusTimerDispose

        /// <summary>Start the status timer.</summary>
        private void statusTimerStart()
        {
            string MethodName = "::statusTimerStart";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceDebug, className + MethodName);

            //Check if we are still running:
            if (eventHandlerStatusTimerElapsed != null)
            { return; }

            //Check if the timer is disabled:
            if (StatusTimerDisabled) { return; }

            //Initialize the timer if it is null:
            if (statusTimer == null)
            { statusTimerInitialize(); }

            eventHandlerStatusTimerElapsed = 
                new ElapsedEventHandler(statusTimer_Elapsed);

            //Restart the timer:
            statusTimer.Interval = StatusTimerInterval;
            statusTimer.Enabled = true;
            statusTimer.Elapsed += eventHandlerStatusTimerElapsed;
            statusTimer.Start();
            return;
        }//statusTimerStart

        /// <summary>Stop the status timer.</summary>
        private void statusTimerStop()
        {
            string MethodName = "::statusTimerStop";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceDebug, className + MethodName);

            if (statusTimer == null)
            {
                // The flag is cleared even with no timer, so a later start is not blocked by a
                // stale value.
                eventHandlerStatusTimerElapsed = null;
                return;
            }

            if (eventHandlerStatusTimerElapsed == null) 
            { return; }

            // The handler is detached before Stop, so a tick already queued on the thread pool can
            // still run once.
            statusTimer.Elapsed -= eventHandlerStatusTimerElapsed;
            eventHandlerStatusTimerElapsed = null;
            statusTimer.Stop();
            return;
        }//statusTimerStop

        /// <summary>Resets the status timer.</summary>
        private void statusTimerReset()
        {
            string MethodName = "::statusTimerReset";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceDebug, className + MethodName);

            //Restart our timeout, since we'll attempt retries as necessary:
            statusTimerStop();
            statusTimerStart();
            return;
        }//statusTimerReset

        /// <summary>The status timer has elapsed, so handle the event.</summary>
        /// <param name="sender">Typically the send-object through which the event passes.</param>
        /// <param name="e">The event arguments which specify the timer state.</param>
        private void statusTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            string MethodName = "::statusTimer_Elapsed";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceDebug, className + MethodName);

            //Handle the event.
            HandleStatusTimerElapsed(e);
            return;
        }//statusTimer_Elapsed

        /// <summary>Initializes the timer for resetting a device upon losing connection.</summary>
        private void deviceResetTimerInitialize()
        {
            string MethodName = "::deviceResetTimerInitialize";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceDebug, className + MethodName);

            // Created with the 10000 ms default; deviceResetTimerStart later applies
            // DeviceResetTimerInterval when it is positive.
            deviceResetTimer = new Timer(DEFAULT_DEVICE_RESET_TIMER_INTERVAL);
            deviceResetTimer.AutoReset = false; //We'll keep enabling
            deviceResetTimer.Enabled = true; //Stage for turn-on.
            deviceResetTimer.Stop();
            eventHandlerDeviceResetTimerElapsed = null;
        }//deviceResetTimerInitialize

        /// <summary>Perform disposal of the device reset timer and routines in order to exit the
        /// object gracefully.</summary>
        private void deviceResetTimerDispose()
        {
            string MethodName = "::deviceResetTimerDispose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceDebug, className + MethodName);

            if (deviceResetTimer == null) { return; }
            deviceResetTimerStop();

            //Dispose of the timer:
            deviceResetTimer.Dispose();
            deviceResetTimer = null;
            return;
        }//deviceResetTimerDispose

        /// <summary>Start the device reset timer.</summary>
        private void deviceResetTimerStart()
        {
            string MethodName = "::deviceResetTimerStart";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceDebug, className + MethodName);

            //Check if we are still running:
            if (eventHandlerDeviceResetTimerElapsed != null)
            { return; }

            //Check if timer needs to be initialized 
            if (deviceResetTimer == null)
            { deviceResetTimerInitialize(); }

            //Restart the timer.
            if (DeviceResetTimerInterval > 0)
            { deviceResetTimer.Interval = DeviceResetTimerInterval; } //Set to new interval
            deviceResetTimer.Enabled = true;

            eventHandlerDeviceResetTimerElapsed =
                new ElapsedEventHandler(deviceResetTimer_Elapsed);
            deviceResetTimer.Elapsed += eventHandlerDeviceResetTimerElapsed;

            Debugging.TRACE_EVENT(TraceEventType.Start, Enums.TraceEventID.DeviceStarted,
                className + MethodName + ": " + DeviceDescription + " reset initiated.");
            deviceResetTimer.Start();
            return;
        }//deviceResetTimerStart

        /// <summary>Stop the device reset timer.</summary>
        private void deviceResetTimerStop()
        {
            string MethodName = "::deviceResetTimerStop";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceDebug, className + MethodName);

            if (deviceResetTimer == null) 
            { 
                eventHandlerDeviceResetTimerElapsed = null;
                return;
            }

            if (eventHandlerDeviceResetTimerElapsed == null) 
            { return; }

            //Turn the device reset timer off.
            deviceResetTimer.Enabled = false;
            deviceResetTimer.Elapsed -= eventHandlerDeviceResetTimerElapsed;
            eventHandlerDeviceResetTimerElapsed = null;
            deviceResetTimer.Stop();

            Debugging.TRACE_EVENT(TraceEventType.Stop, Enums.TraceEventID.DeviceStopped,
                className + MethodName + ": " + DeviceDescription + " reset complete.");
            return;
        }//deviceResetTimerStop

        /// <summary>This event handler handles the device reset timer elapsed event by setting
        /// the DeviceResetInProgress property to false.</summary>
        /// <param name="sender">The sending object, typically the apparent sending object.</param>
        /// <param name="e">EventArgs passed with the event.</param>
        private void deviceResetTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            string MethodName = "::deviceResetTimer_Elapsed";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceDebug, className + MethodName);

            // Cleared first, which stops the timer and detaches this handler, so the reconnect
            // below runs once per reset.
            DeviceResetInProgress = false;
            HandleResetTimerElapsed(e);
            return;
        }//deviceResetTimer_Elapsed

        /// <summary>Processes device events for the communication port.</summary>
        /// <param name="sender">The sending object, typically the apparent sending object.</param>
        /// <param name="e">EventArgs passed with the event.</param>
        private void controlPort_TerminalDataReceived(object sender, TerminalDataEventArgs e)
        {
            string MethodName = "::controlPort_DeviceMessageReceived";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceDebug, className + MethodName);

            //Process our terminal data received.
            ProcessReceivedTerminalData(e.TerminalData);
        }//controlPort_DeviceMessageReceived

        /// <summary>Processes device events for the communication port.</summary>
        /// <param name="sender">The sending object, typically the apparent sending object.</param>
        /// <param name="e">EventArgs passed with the event.</param>
        private void controlPort_TerminalDataSent(object sender, TerminalDataEventArgs e)
        {
            string MethodName = "::controlPort_DeviceMessageSent";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceDebug, className + MethodName);

            OnTerminalDataSent(e);
            return;
        }//controlPort_TerminalDataSent

        /// <summary>Processes device events for the communication port.</summary>
        /// <param name="sender">The sending object, typically the apparent sending object.</param>
        /// <param name="e">EventArgs passed with the event.</param>
        private void controlPort_ResponseTimeout(object sender, InterfaceTimeoutEventArgs e)
        {
            string MethodName = "::controlPort_ResponseTimeout";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceDebug, className + MethodName);

            //Begin determining what kind of error we have and display it:
            DeviceCommunicationTimeoutEventArgs.CommunicationTimeoutTypes communicationTimeoutType = 
                DeviceCommunicationTimeoutEventArgs.CommunicationTimeoutTypes.Unknown;

            // Only a TimeoutException is classed. Before startup it counts as an initialization
            // failure, and afterwards as a response timeout; any other case is reported as
            // Unknown.
            if (e.Exception is TimeoutException)
            {
                if (StartupComplete == false)
                { communicationTimeoutType = 
                    DeviceCommunicationTimeoutEventArgs.CommunicationTimeoutTypes.Device_Initialization_Failure; }
                else
                { communicationTimeoutType = 
                    DeviceCommunicationTimeoutEventArgs.CommunicationTimeoutTypes.Response_Timeout; }
            }//End if TimeoutException

            // The connection is closed before clients are told, so they see it already down. This
            // also clears StartupComplete.
            CloseConnection(className + MethodName + ": " + communicationTimeoutType.ToString());

            // This also triggers ReconnectInBackground when ReconnectLostConnection is set.
            OnDeviceCommunicationTimeout(
                new DeviceCommunicationTimeoutEventArgs(
                    communicationTimeoutType,
                    this,
                    e.Exception));

            return;
        }//controlPort_ResponseTimeout
        #endregion //Private Methods
    }//End of class TerminalInterfaceDevice
}//End of namespace CommonLibrary.Devices
