using System;
using System.Diagnostics;

namespace CommonLibrary.Servers
{
    /// <summary>
    /// Event data for a block of data received from a client.
    /// </summary>
    public class ClientDataReceivedEventArgs : EventArgs
    {
        #region Variables

        private const string className = "ClientDataReceivedEventArgs";

        #endregion Variables

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ClientDataReceivedEventArgs"/> class.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="data">The data.</param>
        public ClientDataReceivedEventArgs(Object sender, byte[] data)
        {
            string methodName = "::" + "ClientDataReceivedEventArgs";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdEnum.GenericData, className + methodName);

            this.Sender = sender;
            this.Data = data;
            // Length starts at zero so a null Data array yields an empty block rather than a null
            // dereference.
            this.Length = 0;
            if (this.Data != null)
            {
                // Length always equals the full array length here; use the three-argument
                // constructor when only part of the buffer is filled.
                this.Length = this.Data.Length;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClientDataReceivedEventArgs"/> class.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="data">The data.</param>
        /// <param name="length">The length.</param>
        public ClientDataReceivedEventArgs(Object sender, byte[] data, int length)
        {
            string methodName = "::" + "ClientDataReceivedEventArgs";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdEnum.GenericData, className + methodName);

            this.Sender = sender;
            this.Data = data;
            // Length is taken as given and is never checked against Data.Length, so a caller can
            // pass a partly filled receive buffer.
            this.Length = length;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ClientDataReceivedEventArgs"/> class with no data.
        /// </summary>
        /// <param name="sender">The sender.</param>
        protected ClientDataReceivedEventArgs(Object sender)
        {
            string methodName = "::" + "ClientDataReceivedEventArgs";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdEnum.GenericData, className + methodName);

            this.Sender = sender;
            // Callers get an empty array, never null, so Data.Length and Length are both zero.
            this.Data = new byte[0];
            this.Length = 0;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the sender.
        /// </summary>
        /// <value>The sender.</value>
        public Object Sender { get; private set; }

        /// <summary>
        /// Gets the data.
        /// </summary>
        /// <value>The data.</value>
        public byte[] Data { get; private set; }

        /// <summary>
        /// Gets the length of the data array.
        /// </summary>
        /// <value>The length of the data array.</value>
        public int Length { get; private set; }

        #endregion Properties
    } // public class ClientDataReceivedEventArgs : EventArgs
}
