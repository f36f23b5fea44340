/*
 * Bundles what one HttpListener exchange needs: the listener, its request context, the request
 * text, a start time and a completion handler. Dispose tears down the listener and the response.
 * Its buffer-size constant also sizes the FTP receive buffer in WebRequestClient.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Net;
using System.Diagnostics;

namespace CommonLibrary.Servers
{
    //--------------------------------------------------------------------------
    public class HttpListenerState : IDisposable
    {
        const string className = "HttpListenerState";

        public const int DEFAULT_BUFFER_SIZE = 1448;

        bool disposed = false;

        public string RequestString { get; set; }

        public virtual HttpListener HttpListener { get; set; }
        public virtual HttpListenerContext HttpListenerContext { get; set; }

        public DateTime TransferStart { get; set; }

        public RunWorkerCompletedEventHandler RunWorkerCompleted;

        //-----------------------------------
        public HttpListenerState()
        {
            String trace = "::HttpListenerState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + trace);

            disposed = false;

            RequestString = string.Empty;
        }

        //-----------------------------
        public void Dispose()
        {
            String trace = "::Dispose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + trace);

             // The flag makes every Dispose call after the first do nothing.
             if (disposed) return;
 
            disposed = true;

            if (HttpListener != null)
            {
                HttpListener.Abort();

                HttpListener = null;
            }
            // The context is cleared only when it has a Response to close; otherwise it stays set.
            if ((HttpListenerContext != null) &&
                (HttpListenerContext.Response != null))
            {
                HttpListenerContext.Response.Close();

                HttpListenerContext = null;
            }
        }
    }
}
