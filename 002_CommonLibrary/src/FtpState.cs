namespace CommonLibrary

{
    using System;
    using System.Diagnostics;
    using System.Net;
    using System.Net.Cache;
    using System.Security.Cryptography.X509Certificates;
    using System.Threading;

    /// <summary>
    /// Holds the state of one asynchronous FTP upload: the local file, the request, the server's
    /// reply and any failure.
    /// </summary>
    public class FtpState
    {

        private const string className = "FtpState";

        /// <summary>
        /// Created unset in the constructor, so waiters block until some code signals it; nothing
        /// in this class ever sets or resets it.
        /// </summary>
        private ManualResetEvent wait;

        public string LocalFilePath
        { get; set; }

        //
        // Summary:
        //     The remote file's size in bytes, against which a download's progress is reckoned.
        public long RemoteFileSize
        { get; set; }

        //
        // Summary:
        //     A System.Threading.ManualResetEvent object that can be used to synchronize
        //     access to the data stream that is the result of an asynchronous operation.
        //
        // Returns:
        //     A System.Threading.ManualResetEvent object.
        public ManualResetEvent OperationComplete
        {
            get { return wait; }
        }

        //
        // Summary:
        //     A System.Exception object.
        //
        // Returns:
        //     A System.Exception containing information about a failed asynchronous operation.
        public Exception OperationException
        { get; set; }

        //
        // Summary:
        //     A System.Net.WebRequest object.
        //
        // Returns:
        //     A System.Net.WebRequest object used to send the asynchronous request for
        //     a resource.
        public FtpWebRequest Request
        { get; set; }

        //
        // Summary:
        //     Description of the server response.
        //
        // Returns:
        //     A string that is the server response associated with the status code.
        public string StatusDescription
        { get; set; }

        //
        // Summary:
        //     Create new instance.
        //
        public FtpState() 
        {
            const string methodName = "::FtpState";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, new StackTrace(new StackFrame(true)), className + methodName);
            // Null means no failure so far; callers can test it after the wait to tell success
            // from error.
            this.OperationException = null;
            this.wait = new ManualResetEvent(false);
        }

        //
        // Summary:
        //     Get string with class details.
        //
        // Returns:
        //     Details listed as string.
        public override string ToString()
        {
            const string methodName = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, new StackTrace(new StackFrame(true)), className + methodName);

            string ans = string.Empty;

            ans += "LocalFilePath=" + this.LocalFilePath;

            // OperationComplete is assigned in the constructor and never cleared, so this branch
            // does not run.
            if (this.OperationComplete == null)
            {
                ans += ", OperationComplete=null";
            }
            else
            {
                ans += ", OperationComplete=" + this.OperationComplete.ToString();
            }

            if (this.OperationException == null)
            {
                ans += ", OperationException=null";
            }
            else
            {
                ans += ", OperationException=" + this.OperationException.ToString();
            }

            if (this.Request == null)
            {
                ans += ", Request=null";
            }
            else
            {
                ans += ", Request=" + this.Request.ToString();
            }

            ans += ", StatusDescription=" + this.StatusDescription;

            return ans;
        }
    }
}
