/*
 * Wraps one string of terminal data for an event handler; the value is set once in the
 * constructor, and its protected setter lets only this class or a subclass change it afterwards.
 */
using System;

namespace CommonLibrary.IO
{
    public class TerminalDataEventArgs : EventArgs
    {
        #region Variables and Properties

        private const string    className = "TerminalDataEventArgs";

        #endregion

        #region Public Methods and Properties

        public string   TerminalData { get; protected set; }

        #endregion  // Public Methods and Properties

        /// <param name="terminalData"></param>
        public TerminalDataEventArgs(string terminalData)
        {
            string  mn = "::TerminalDataEventArgs";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn);
            this.TerminalData = terminalData;
        }
    }
}
