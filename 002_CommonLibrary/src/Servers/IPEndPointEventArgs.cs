using System;
using System.Diagnostics;
using System.Net;

namespace CommonLibrary.Servers
{
    /// <summary>
    /// Carries the remote end point of a client that connected or disconnected; the end point is
    /// stored as passed, including null.
    /// </summary>
    public class IPEndPointEventArgs : EventArgs
    {
        private const string className = "IPEndPointEventArgs";

        /// <summary>
        /// Initializes a new instance of the <see cref="IPEndPointEventArgs"/> class.
        /// </summary>
        /// <param name="ipEndPoint">The IP end point.</param>
        public IPEndPointEventArgs(IPEndPoint ipEndPoint)
        {
            string methodName = "::" + "IPEndPointEventArgs";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.EventIdEnum.GenericData, className + methodName);

            this.RemoteIpEndPoint = ipEndPoint;            
        }

        /// <summary>
        /// Gets the remote IP end point.
        /// </summary>
        /// <value>The remote IP end point.</value>
        public IPEndPoint RemoteIpEndPoint { get; private set; }
    } // public class IPEndPointEventArgs : EventArgs
}
