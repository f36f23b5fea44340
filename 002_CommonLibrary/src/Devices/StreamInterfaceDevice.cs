using System;
using System.Diagnostics;
using System.Collections.Specialized;
using System.Xml.Serialization;
using System.Diagnostics.Contracts;

using CommonLibrary.IO;


namespace CommonLibrary.Devices
{
    /// <summary>This class implements a stream device such as a serial port, socket connection, or
    /// any other IInterfaceStream derived class, for ICommunicationsDevice.</summary>
    /// <remarks>Requires the use of external objects that implement the IInterfaceStream 
    /// interface such as SocketPort, or UartPort, which are end-point communications devices that 
    /// are expected to deliver standard character streams such as ASCII character data or binary 
    /// byte streams to the remote end-point.
    /// </remarks>
    [XmlRoot("StreamInterfaceDevice")]
    public class StreamInterfaceDevice:
        InterfaceDevice, IStreamInterfaceDevice
    {
        //Constants:
        private const string className = "StreamInterfaceDevice";

        //Definitions:
        private const string DEFAULT_DEVICE_DESCRIPTION = "stream device";

        //Properties:
        /// <summary>Gets the IControlPort interface for the InterfacePort property.</summary>
        [XmlIgnore]
        protected IControlPort StreamPort
        {
            // Null when InterfacePort is unset or does not implement IControlPort, so every caller
            // must check before use.
            get { return InterfacePort as IControlPort; }
        }//StreamPort

        //Event Handlers:
        private EventHandler<UnsolicitedDataReceivedEventArgs> eventHandlerUnsolicitedDataReceived;

        //Constructors:
        /// <summary>Default constructor.</summary>
        public StreamInterfaceDevice()
            : base()
        {
            // Construction work happens in the base constructor; this body only traces the
            // creation.
            string MethodName = "::StreamInterfaceDevice()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceCreated, className + MethodName);
            return;
        }//Constructor

        /// <summary>This constructor implements the copy constructor for this class. If an exception 
        /// occurs during initialization, then default properties will be set.</summary>
        /// <param name="device">StreamInterfaceDevice object.</param>
        public StreamInterfaceDevice(IStreamInterfaceDevice device)
            : base(device as ICommunicationsDevice)
        {
            // The argument is passed to the base as ICommunicationsDevice; a null or non-matching
            // device reaches the base as null.
            string MethodName = "::StreamInterfaceDevice(IStreamInterfaceDevice)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceCreated, className + MethodName);
            return;
        }//Constructor

        //Methods:
        /// <summary>Overloads the Equals method to support comparing two StreamInterfaceDevice 
        /// objects.</summary>
        /// <param name="obj">The Object value.</param>
        /// <returns>True if equal, false otherwise.</returns>
        public override bool Equals(Object obj)
        {
            string MethodName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceDebug, className + MethodName);

            // The null test is repeated by the cast below, since "as" also yields null for a null
            // object.
            if (obj == null) { return false; }

            // Only StreamInterfaceDevice or a subclass can compare equal; any other
            // IStreamInterfaceDevice implementation returns false here.
            StreamInterfaceDevice nc = obj as StreamInterfaceDevice;
            if (nc == null) { return false; }

            // Equality adds no fields of its own, so it rests entirely on the base comparison.
            return base.Equals(nc);
        }//Equals

        /// <summary>Overloads the Equals method to support comparing this object to a IStreamInterfaceDevice 
        /// object.</summary>
        /// <param name="value">The value to compare with this instance.</param>
        /// <returns>True if equal, otherwise false.</returns>
        public virtual bool Equals(IStreamInterfaceDevice value)
        {
            string MethodName = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceDebug, className + MethodName);

            if (value == null) { return false; }
            // This calls the static Object.Equals(object, object), which after reference and null
            // checks routes back to the override above.
            return StreamInterfaceDevice.Equals(this, value);
        }//Equals

        /// <summary>Gets a hash code for this instance for hashing algorithms and data structures.
        /// </summary> 
        /// <returns>A 32-bit signed integer hash code.</returns>
        public override int GetHashCode()
        {
            string MethodName = "::GetHashCode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceDebug, className + MethodName);

            // Kept in step with Equals: both defer to the base, so equal objects hash alike.
            return base.GetHashCode();
        }//GetHashCode

        /// <summary>This method loads the OptionSettings collection so that the device's settings 
        /// coincide with the values specified in the collection.</summary>
        public override void LoadOptionSettings()
        {
            string MethodName = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceDebug, className + MethodName);

            // Every call throws; a caller that loads settings on this type must catch
            // NotImplementedException.
            throw new NotImplementedException();
        }//LoadOptionSettings

        /// <summary>Sends byte data to the InterfacePort.</summary>
        /// <param name="dataToSend">The byte array containing the data to send.</param>
        /// <param name="dataLength">The number of bytes to copy from dataToSend to send.</param>
        /// <returns>The number of bytes sent.</returns>
        public virtual int Send(byte[] dataToSend, int dataLength)
        {
            string MethodName = "::Send(byte[], int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceDebug, className + MethodName);

            // The checks run before any write, so a bad argument never reaches the port.
            if (dataToSend == null)
            {
                throw new ArgumentNullException(className + MethodName + ": Null data buffer.");
            }
            else if (dataLength < 1)
            {
                // Zero is rejected as well as negatives, so an empty send is an error rather than
                // a no-op.
                throw new ArgumentOutOfRangeException(className + MethodName + ": Data length less than one.");
            }

            // Always writes from offset 0; a dataLength larger than the buffer is left to the
            // port's Write to reject. A null InterfacePort is not checked here.
            return InterfacePort.Write(dataToSend, 0, dataLength);
        }//Send

        /// <summary>Converts the contents of the device to an array of strings, used for printing. 
        /// </summary>
        /// <returns>The array of strings that represent the contents of this object.</returns>
        /// <remarks>This function has been deprecated. Please utilize Stringify instead.</remarks>
        [Obsolete("ToStringArray is deprecated, please use Stringify instead.")]
        public override string[] ToStringArray()
        {
            string MethodName = "::ToStringArray";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceDebug, className + MethodName);

            // Kept only to satisfy the override; every call throws.
            throw new NotImplementedException(className + MethodName);
        }//ToStringArray

        /// <summary>Extract the device properties from a string collection.</summary>
        /// <param name="propertiesList">The collection of message strings that represent the device 
        /// properties.</param>
        /// <param name="startIndex">The index of the first device property entry in the 
        /// propertiesList array.</param>
        /// <returns>The number of items in the propertiesList that were used to initialize the 
        /// device.</returns>
        /// <remarks>This function has been deprecated. Please utilize ParseJson instead.</remarks>
        [Obsolete("InitializeProperties is deprecated, please use ParseJson instead.")]
        public override int InitializeProperties(StringCollection propertiesList, int startIndex)
        {
            string MethodName = "::InitializeProperties(System.Collections.Specialized.StringCollection, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceDebug, className + MethodName);

            // Every call throws NotImplementedException.
            throw new NotImplementedException(className + MethodName);
        }//InitializeProperties

        /// <summary>This method initializes the private data of the object, sets all properties to 
        /// their default values. If an exception occurs during initialization, then default 
        /// properties will be set.</summary>
        protected override void InitializeProperties()
        {
            string MethodName = "::InitializeProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceDebug, className + MethodName);

            // The base runs first so the defaults below override or fill in what it set.
            base.InitializeProperties(); //Call base object's InitializeProperties.

            //Set Device Description to default, if empty or null:
            if (String.IsNullOrEmpty(DeviceDescription))
            { DeviceDescription = DEFAULT_DEVICE_DESCRIPTION; }

            //Create event handler subscriptions:
            eventHandlerUnsolicitedDataReceived = 
                new EventHandler<UnsolicitedDataReceivedEventArgs>(controlPort_UnsolicitedDataReceived);

            //Set default XML parsing element name according to this class's name:
            ReadXmlEndElementName = className;

            // Runs only if a port is already attached; zero retries and a zero interval leave this
            // device with no response-timeout retry behavior.
            if (StreamPort != null)
            {
                StreamPort.ResponseTimeoutRetries = 0;
                StreamPort.ResponseTimeoutTimerInterval = 0.0;
            }
        }//InitializeProperties

        /// <summary>Override the OnSubscribe method so that we can add our event handlers for a 
        /// particular instance of a InterfacePort.</summary>
        protected override void SubscribeInterfacePortEvents(IInterfacePort value)
        {
            string MethodName = "::OnSubscribeInterfacePortEvents";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceDebug, className + MethodName);

            // The base subscriptions are added first; the handler below is added only when the
            // port also implements IControlPort.
            base.SubscribeInterfacePortEvents(value);

            IControlPort port = value as IControlPort;
            if (port != null)
            {
                // The same delegate instance is stored so the matching "-=" in
                // UnsubscribeInterfacePortEvents can remove it. It is created in
                // InitializeProperties, which must run before a port is attached, or a null
                // handler is added.
                port.UnsolicitedDataReceived += eventHandlerUnsolicitedDataReceived;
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

            IControlPort port = value as IControlPort;
            if (port != null)
            {
                // Removal works only because this is the same delegate instance that was added.
                port.UnsolicitedDataReceived -= eventHandlerUnsolicitedDataReceived;
            }//End if we have an event control port

            return;
        }//UnsubscribeInterfacePortEvents

        //Events:
        /// <summary>An event that routes an unsolicited data received notification through 
        /// this object.</summary>
        public event EventHandler<UnsolicitedDataReceivedEventArgs> UnsolicitedDataReceived;

        /// <summary>Called when unsolicited data is received from the communications device.</summary>
        /// <param name="e">CommonLibrary.IO.UnsolicitedDataReceivedEventArgs></param>
        protected virtual void OnUnsolicitedDataReceived(UnsolicitedDataReceivedEventArgs e)
        {
            string MethodName = "::OnUnsolicitedDataReceived";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceDebug, className + MethodName);

            // The handler is read twice, so a subscriber removed between the test and the call can
            // still be invoked or leave a null.
            if (UnsolicitedDataReceived != null)
            { UnsolicitedDataReceived(this, e); }
            return;
        }//OnUnsolicitedDataReceived

        /// <summary>Called when the InterfacePort.UnsolicitedDataReceived event is received from the 
        /// communications device.</summary>
        private void controlPort_UnsolicitedDataReceived(object sender, UnsolicitedDataReceivedEventArgs e)
        {
            string MethodName = "::controlPort_UnsolicitedDataReceived";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Enums.TraceEventID.DeviceDebug, className + MethodName);

            // Re-raises the port's event with this device as sender, so clients need only
            // subscribe to the device.
            OnUnsolicitedDataReceived(e);
            return;
        }//controlPort_UnsolicitedDataReceived
    }
}
