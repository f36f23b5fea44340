/*
 * Carries the exception that explains why a listener raised ResponseTimeout, whether from timer
 * expiry, a failed read or a zero-byte read.
 */
using System;

namespace CommonLibrary.IO
{
    public class InterfaceTimeoutEventArgs : EventArgs
    {
        private const string    className = "InterfaceTimeoutEventArgs";

        public Exception    Exception { get; private set; }

        public InterfaceTimeoutEventArgs(Exception exception)
        {
            string  mn = "::InterfaceTimeoutEventArgs";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn);
            this.Exception = exception;
        }
    }
}
