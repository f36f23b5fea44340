/*
 * Describes a window of received bytes: StartIndex is the first byte to read and StopIndex is one
 * past the last, so the count is StopIndex minus StartIndex. For example, StartIndex 4 and
 * StopIndex 10 cover six bytes, indices 4 through 9; bytes outside the window are not part of this
 * event.
 */
using System;

namespace CommonLibrary.IO
{
    public class UnsolicitedDataReceivedEventArgs : EventArgs
    {
        #region Private, Protected, Internal Methods and Properties

        private const string    className = "UnsolicitedDataReceivedEventArgs";


        #endregion  // Private, Protected, Internal Methods and Properties

        #region   Public Methods and Properties

        public byte[]   DataBuffer { get; private set; }
        public int      StartIndex { get; private set; }
        public int      StopIndex  { get; private set; }

        #endregion  // Public Methods and Properties

        public UnsolicitedDataReceivedEventArgs(byte[] dataBuffer, int startIndex, int stopIndex)
        {
            string  mn = "::UnsolicitedDataReceivedEventArgs";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, (int)Traces.IO_EVENTS, className + mn);
            this.DataBuffer = dataBuffer;
            this.StartIndex = startIndex;
            this.StopIndex  = stopIndex;
        }
    }
}
