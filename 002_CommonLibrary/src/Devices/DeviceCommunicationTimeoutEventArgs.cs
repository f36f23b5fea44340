using System;

namespace CommonLibrary.Devices
{
    /// <summary>
    /// Used for delegates to describe device communication event arguments.
    /// </summary>
    public class DeviceCommunicationTimeoutEventArgs : EventArgs
    {
        #region private constants

        /// <summary>
        /// Combined with the method name to form the trace source text, so a search of the trace
        /// output must use this exact spelling rather than the type name.
        /// </summary>
        private const string className = "DeviceCommunicationsTimeoutEventArgs";

        #endregion
        #region public enumerations

        /// <summary>
        /// Enumerations that describe the communications errors that may occure when communicating with the device.
        /// </summary>
        public enum CommunicationTimeoutTypes
        {
            /// <summary>
            /// Failure occurred opening the device socket.
            /// </summary>
            Socket_Open_Failure,

            /// <summary>
            /// Failure occurred while attempting to initialize the device.
            /// </summary>
            Device_Initialization_Failure,

            /// <summary>
            /// The device did not answer a query in the allotted time.
            /// </summary>
            Response_Timeout,

            /// <summary>
            /// The device (server application) closed the socket connection.
            /// </summary>
            Remote_Socket_Connection_Closed,

            /// <summary>
            /// A socket exception occurred while communicating with the device.
            /// </summary>
            Socket_Exception,

            /// <summary>
            /// An unknown exception was thrown while communicating with the device.
            /// </summary>
            Unknown
        }

        #endregion

        #region public properties

        /// <summary>
        /// The device communication type where the error occurred.
        /// </summary>
        public CommunicationTimeoutTypes CommunicationTimeoutType { get; private set; }

        /// <summary>
        /// The device where the communications error occurred.
        /// </summary>
        public ICommunicationsDevice CommunicationsDevice { get; private set; }

        /// <summary>
        /// An exception that may have been recorded at the time the error occurred.
        /// </summary>
        public Exception Exception { get; private set; }

        #endregion
        #region public methods

        /// <summary>
        /// Constructor for the DeviceCommunicationTimeoutEventArgs class.
        /// </summary>
        /// <param name="communicationTimeoutType">The device communication type where the error occurred.</param>
        /// <param name="communicationsDevice">The device where the communications error occurred.</param>
        /// <param name="exception">An exception that may have been recorded at the time the error occurred.</param>
        public DeviceCommunicationTimeoutEventArgs(CommunicationTimeoutTypes communicationTimeoutType, ICommunicationsDevice communicationsDevice,
            Exception exception)
        {
            // With className this gives
            // "DeviceCommunicationsTimeoutEventArgs::DeviceCommunicationsTimeoutEventArgs" in the
            // trace entry.
            const string MethodName = "::DeviceCommunicationsTimeoutEventArgs";
            // Every instance writes one verbose trace entry when it is created, so raising this
            // event often also adds to the trace output.
            Debugging.TRACE_EVENT(
                System.Diagnostics.TraceEventType.Verbose,
                16,
                className + MethodName);

            // The setters are private and only this constructor assigns them, so listeners see
            // values that stay fixed for the life of the object.
            this.CommunicationTimeoutType = communicationTimeoutType;
            // Stored as given with no null check; a handler must allow for a null device.
            this.CommunicationsDevice = communicationsDevice;
            // May be null, for example when the device simply did not answer in time and nothing
            // was thrown.
            this.Exception = exception;
        }

        #endregion
    }
}
