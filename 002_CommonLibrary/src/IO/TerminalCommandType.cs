using System;

namespace CommonLibrary.IO
{
    /// <summary>
    /// Pairs an expected incoming string with the reply to send once it is seen.
    /// </summary>
    public class TerminalCommandType
    {
        /// <summary>
        /// Static and not readonly, unlike the constant names in the other classes.
        /// </summary>
        private static string   className = "TerminalCommandType";

        public string Expect { get; set; }  // String to receive

        public string Send   { get; set; }  // String to send when Expect is received.

        /// <param name="expect"></param>
        /// <param name="send"></param>
        public TerminalCommandType(string expect, string send)
        {
            string  mn = "::" + className + "()";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn);

            this.Expect = expect;
            this.Send   = send;
        }
    }
}
