/*
 * Adds to the standard property-changed event arguments the index of the device whose property
 * changed, so one handler can tell devices apart.
 */
using System.ComponentModel;
using System.Diagnostics;

namespace CommonLibrary.Devices
{
    public class DevicePropertyChangedEventArgs : PropertyChangedEventArgs
    {
        private const string className = "DevicePropertyChangedEventArgs";

        /// <summary>
        /// Set only by the constructor.
        /// </summary>
        public int DeviceIndex { get; private set; }

        public DevicePropertyChangedEventArgs(int index, string propertyName)
            : base(propertyName)
        {
            string methodName = "::DevicePropertyChangedEventArgs";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            this.DeviceIndex = index;
        }

        public override string ToString()
        {
            string methodName = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

            // For index 3 and property "Name" this yields "DeviceIndex,3PropertyName,Name".
            return "DeviceIndex," + this.DeviceIndex.ToString() + "PropertyName," + this.PropertyName;
        }
    }
}
