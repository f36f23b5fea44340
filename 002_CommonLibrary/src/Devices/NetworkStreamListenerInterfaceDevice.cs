/*
 * A network listener device built on NetworkStreamInterfaceDevice that uses an
 * IInterfaceSocketListener as its interface port and passes that port's unsolicited data on to its
 * own subscribers. InitializeProperties makes sure a usable listener port exists before the base
 * initialization runs. It then fixes the XML end element name and a default description. The
 * subscribe and unsubscribe overrides attach and detach the relay handler alongside the base
 * wiring. Port timeouts go through HandleInterfacePortTimeout into the overridable
 * HandleControlPortResponseTimeout hook.
 */
using System;
using System.Diagnostics;
using System.Xml.Serialization;

using CommonLibrary.IO;


namespace CommonLibrary.Devices
{
    [XmlRoot("NetworkStreamListenerInterfaceDevice")]
	public class NetworkStreamListenerInterfaceDevice :
    NetworkStreamInterfaceDevice, INetworkStreamListenerInterfaceDevice
	{
		#region constants...

		private const string className = "NetworkStreamListenerInterfaceDevice";
		private const string DEFAULT_DEVICE_DESCRIPTION = "generic network stream listener device";

		#endregion
        #region public events...

        /// <summary>
        /// Raised with this device as sender and the port's own event args passed through
        /// unchanged, so indexes refer to the port's buffer.
        /// </summary>
        public event EventHandler<UnsolicitedDataReceivedEventArgs> UnsolicitedDataReceived;

        #endregion

        #region protected properties...

        /// <summary>
        /// Null when InterfacePort is null or is a port type that does not implement
        /// IInterfaceSocketListener.
        /// </summary>
        [XmlIgnore]
        protected IInterfaceSocketListener ListenerSocket
        {
            get
            {
                return InterfacePort as IInterfaceSocketListener;
            }
        }

        #endregion

        #region public properties...

        [XmlIgnore]
        public bool LoopBack
        {
            get
            {
                // With no listener port the getter reports false instead of throwing.
                if (this.ListenerSocket == null)
                {
                    return false;
                }
                return this.ListenerSocket.Loopback;
            }
            set
            {
                this.ListenerSocket.Loopback = value;
            }
        }

        #endregion

        #region public methods...

        /// <summary>
        /// constructor
        /// </summary>
        public NetworkStreamListenerInterfaceDevice():base()
        {
            const string methodName = className + "::NetworkStreamListenerInterfaceDevice()";

            Debugging.TRACE_EVENT
            (
                TraceEventType.Verbose,
                FunctionTraceId,
                methodName
            );
        }

        public NetworkStreamListenerInterfaceDevice(INetworkStreamListenerInterfaceDevice device)
            :base(device)
        {
            const string methodName = className + "::NetworkStreamListenerInterfaceDevice(INetworkStreamInterfaceDevice)";

            Debugging.TRACE_EVENT
            (
                TraceEventType.Verbose,
                FunctionTraceId,
                methodName
            );
        }

        public void Connect(string ipAddress, int port, NetworkProtocolType networkProtocolType)
        {
            const string methodName = className + "::Connect(String, int, NetworkProtocolType)";

            Debugging.TRACE_EVENT
            (
                TraceEventType.Information,
                8,
                methodName
            );

            throw new NotImplementedException();
        }

        #endregion

        #region protected methods...

        protected override void InitializeProperties()
        {
            const string methodName = className + "::InitializeProperties";

            Debugging.TRACE_EVENT
            (
                TraceEventType.Verbose,
                FunctionTraceId,
                methodName
            );

            // A missing or already disposed port is replaced before base.InitializeProperties
            // runs, so the base step works with a fresh InterfaceSocketListener.
            if
            (
                (this.InterfacePort == null) ||
                (this.InterfacePort.Disposed)
            )
            {
                this.InterfacePort = new InterfaceSocketListener();
            }

            base.InitializeProperties();

            // Assigned after the base call, so this class name is the value left in place.
            this.ReadXmlEndElementName = className;

            // Only an empty or null description is replaced, so a non-empty description already
            // set is kept.
            if (String.IsNullOrEmpty(this.DeviceDescription))
            {
                this.DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            }
        }

        /// <summary>
        /// Overridable hook for one received range between startIndex and stopIndex; by default it
        /// only writes a trace.
        /// </summary>
        protected virtual void ProcessUnsolicitedResponse(byte[] dataBuffer, int startIndex, int stopIndex)
        {
            const string methodName = className + "::ProcessUnsolicitedResponse";

            Debugging.TRACE_EVENT
            (
                TraceEventType.Verbose,
                FunctionTraceId,
                methodName
            );
        }

        // handle the interface port timeout event...
        protected override void HandleInterfacePortTimeout(object sender, InterfaceTimeoutEventArgs e)
        {
            const string methodName = className + "::HandleInterfacePortTimeout"; 

            Debugging.TRACE_EVENT 
            ( 
                TraceEventType.Verbose, 
                FunctionTraceId, 
                methodName
            );

            // Forwards to the virtual hook, which by default only traces; derived classes override
            // it to act on the timeout.
            this.HandleControlPortResponseTimeout(e);
        }

        protected virtual void HandleControlPortResponseTimeout(InterfaceTimeoutEventArgs e)
        {
            const string methodName = className + "::HandleControlPortResponseTimeout";

            Debugging.TRACE_EVENT
            (
                TraceEventType.Verbose,
                FunctionTraceId,
                methodName
            );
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

            // Base subscriptions are made first, then the listener-specific one.
            base.SubscribeInterfacePortEvents(value);

            // The as-cast skips ports that are not socket listeners, so those get only the base
            // subscriptions.
            var interfaceSocketListener = value as IInterfaceSocketListener;
            if (interfaceSocketListener != null)
            {
                interfaceSocketListener.UnsolicitedDataReceived +=
                    new EventHandler<UnsolicitedDataReceivedEventArgs>(interfaceSocket_UnsolicitedDataReceived);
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

            var interfaceSocketListener = value as IInterfaceSocketListener;
            if (interfaceSocketListener != null)
            {
                // A new delegate still removes the earlier one, because delegate equality compares
                // target and method.
                interfaceSocketListener.UnsolicitedDataReceived -=
                    new EventHandler<UnsolicitedDataReceivedEventArgs>(interfaceSocket_UnsolicitedDataReceived);
            }
        }

        #endregion

        #region private methods...

        private void interfaceSocket_UnsolicitedDataReceived(object sender, UnsolicitedDataReceivedEventArgs e)
        {
            const string methodName = className + "::interfaceSocket_UnsolicitedDataReceived"; 

            Debugging.TRACE_EVENT 
            ( 
                TraceEventType.Verbose, 
                FunctionTraceId, 
                methodName
            );

            // The null check covers the case of no subscribers; without it Invoke would throw.
            if (this.UnsolicitedDataReceived != null)
            {
                this.UnsolicitedDataReceived.Invoke(this, e);
            }
        }

        #endregion
	}
}
