/*
 * Pairs a CircularBuffer with a Socket held in WorkSocket; the base constructor allocates the byte
 * array and resets its indexes before the socket reference starts out null.
 */
using System.Net.Sockets;
using System.Diagnostics;

namespace CommonLibrary.BaseTypes
{
    public class AsyncReceiveBuffer: CircularBuffer
    {
        private const string className = "AsyncReceiveBuffer";
        #region Properties
        public Socket WorkSocket { get; set; }
        #endregion

        #region Constructors
        public AsyncReceiveBuffer() : base()
        {
            string TRACE_TAG = className + "::AsyncReceiveBuffer";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ID_METHOD, TRACE_TAG);

            WorkSocket = null;
        }
        #endregion
    }
}
