/*
 * Event arguments carrying one boolean fixed by the constructor; the private setter lets handlers
 * read Value but not change it.
 */
using System;
using System.Diagnostics;

namespace CommonLibrary.BaseTypes
{
    public class BooleanEventArgs : EventArgs
    {
        private const string className = "BooleanEventArgs";

        public bool Value { get; private set; }

        public BooleanEventArgs(bool value)
        {
            string TRACE_TAG = className + "::BooleanEventArgs";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ID_METHOD, TRACE_TAG);

            Value = value;
        }
    }
}
