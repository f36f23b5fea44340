/*
 * Restores an interval's state from one hashtable entry at a time. The entry's key picks the
 * target: time texts go through parseTimeString, and the tick count of the resulting TimeSpan is
 * stored.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;

namespace CommonLibrary.Utilities
{
    public partial class IntervalBase
    {
        /// <summary>
        /// Reads back one entry written by ToHashtable(Hashtable): "Total" and "Current" as
        /// TimeString texts ("7 sec", "mm:ss", "hh:mm:ss", "dd:hh:mm:ss") and "Count". Other keys
        /// are logged and skipped.
        /// </summary>
        protected virtual void FromHashtable(DictionaryEntry entry)
        {
            const string methodName = className + "::" + "FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            // The key is cast, so an entry whose key is not a string throws InvalidCastException
            // instead of reaching the default branch.
            switch ((string)entry.Key)
            {
                case "Total":
                    Ticks = parseTimeString((string)entry.Value).Ticks;
                    break;
                case "Current":
                    IntervalTicks = parseTimeString((string)entry.Value).Ticks;
                    break;
                case XML_Count:
                    Count = Convert.ToInt32(entry.Value, CultureInfo.InvariantCulture);
                    break;
                default:
                    Debugging.TRACE_EVENT(TraceEventType.Warning, 4, methodName + ": unknown key: " + (string)entry.Key);
                    break;
            }
        }

        /// <summary>
        /// Accepts whole seconds with a " sec" suffix, or two to four colon-separated integers.
        /// Anything else fails the length check or int.Parse and throws FormatException, so "1.5
        /// sec" or a bare "45" are rejected.
        /// </summary>
        private static TimeSpan parseTimeString(string text)
        {
            const string SECONDS = " sec";
            if (text.EndsWith(SECONDS))
            {
                return TimeSpan.FromSeconds(int.Parse(text.Substring(0, text.Length - SECONDS.Length), CultureInfo.InvariantCulture));
            }

            string[] parts = text.Split(':');
            int[] values = new int[4];
            if (parts.Length < 2 || parts.Length > 4)
            {
                throw new FormatException(className + "::parseTimeString: " + text);
            }
            // right-aligned: seconds last, days first
            for (int i = 0; i < parts.Length; i++)
            {
                // For "12:05" there are two parts. With i=0, values[2] (minutes) becomes 12, and
                // with i=1, values[3] (seconds) becomes 5, while days and hours stay 0.
                values[4 - parts.Length + i] = int.Parse(parts[i], CultureInfo.InvariantCulture);
            }
            // Parts beyond their usual range carry over, so "90:00" gives 1 hour 30 minutes.
            return new TimeSpan(values[0], values[1], values[2], values[3]);
        }
    }
}
