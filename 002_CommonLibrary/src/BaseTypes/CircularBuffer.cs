/*
 * Holds a fixed byte array of DEFAULT_BUFFER_SIZE bytes with a start and a stop index that callers
 * move themselves; the class neither copies data nor wraps the indexes. Both index setters reject
 * values above BufferSize and, whenever a change makes the two indexes equal, reset both to zero,
 * so an emptied region restarts at the front of the array. Clear resets the indexes and zeroes
 * bytes from the front.
 */
using System;
using System.Linq;
using System.Diagnostics;

namespace CommonLibrary.BaseTypes
{
    public class CircularBuffer
    {
        private const string className = "CircularBuffer";

        #region Constants
        public const int DEFAULT_BUFFER_SIZE = 8192;
        #endregion

        #region Properties
        /// <summary>
        /// BufferSize and Buffer are set once by the constructor; callers can write the array's
        /// bytes but cannot replace the array.
        /// </summary>
        public int BufferSize { get; private set; }
        public Byte[] Buffer { get; private set; }
        #endregion

        #region Methods
        #region Start Index
        private int startIndex;
        public int StartIndex
        {
            get { return startIndex; }
            set { setStartIndex(value); }
        }
        #endregion

        #region Stop Index
        private int stopIndex;
        public int StopIndex
        {
            get { return stopIndex; }
            set { setStopIndex(value); }
        }
        #endregion
        #endregion

        #region Constructors
        public CircularBuffer()
        {
            string TRACE_TAG = className + "::CircularBuffer";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ID_METHOD, TRACE_TAG);

            BufferSize = CircularBuffer.DEFAULT_BUFFER_SIZE;

            Buffer = new Byte[BufferSize];

            StartIndex = 0;

            StopIndex = 0;
        }
        #endregion

        #region Methods
        public void Clear()
        {
            string TRACE_TAG = className + "::Clear";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ID_METHOD, TRACE_TAG);

            Clear(BufferSize);
        }

        public void Clear(Int32 count)
        {
            string TRACE_TAG = className + "::Clear(int)";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ID_METHOD, TRACE_TAG);

            // keeps this from overflowing the buffer
            if (count > BufferSize)
            {
                count = BufferSize;
            }

            StartIndex = 0;

            StopIndex = 0;

            // Only the first count bytes are zeroed; a zero or negative count clears nothing but
            // the indexes are still reset.
            for (int index = 0; index < count; ++index)
            {
                Buffer[index] = 0;
            }
        }
        #endregion

        #region Privates Methods
        #region setStartIndex
        private void setStartIndex(int value)
        {
            string TRACE_TAG = className + "::setStartIndex";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ID_METHOD, TRACE_TAG);

            // BufferSize itself is accepted, marking the position just past the last byte.
            if (value > BufferSize)
            {
                throw new System.IndexOutOfRangeException();
            }

            startIndex = value;

            // Equal indexes mean nothing lies between them, so both snap to zero: with start 0 and
            // stop 100, setting StartIndex to 100 leaves both at 0.
            if (startIndex == stopIndex)
            {
                startIndex = 0;
                stopIndex = 0;
            }
        }
        #endregion

        #region setStopIndex
        private void setStopIndex(int value)
        {
            string TRACE_TAG = className + "::setStopIndex";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.ID_METHOD, TRACE_TAG);

            if (value > BufferSize)
            {
                throw new System.IndexOutOfRangeException();
            }

            stopIndex = value;
            
            // Same reset as setStartIndex, so moving StopIndex onto StartIndex also empties the
            // buffer back to the front.
            if (startIndex == stopIndex)
            {
                startIndex = 0;
                stopIndex = 0;
            }
        }
        #endregion
        #endregion
    }
}
