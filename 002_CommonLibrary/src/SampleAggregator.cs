#pragma warning disable 1591
#pragma warning disable 0465
namespace CommonLibrary
{
    using System;
    using System.Diagnostics;

    /// <summary>
    /// Class that is responsible to calculate the maximum and
    /// minimum value from a set of samples.
    /// When the NotificationCount has been reached the event
    /// MaximumCalculated is raised.
    /// </summary>
    public class SampleAggregatorType
    {
        private const string className = "SampleAggregatorType";

        /// <summary>
        /// Default time (in ms) between notifications
        /// </summary>
        private const int DEFAULT_NOTIFICATION_TIME_MSEC = 250;

        /// <summary>
        /// The Notification Time value that will be used if the value 
        /// is not defined in the XML configuration file
        /// </summary>
        public const int DEFAULT_NOTIFICATION_TIME = 4; // [s]


        /// <summary>
        /// Zero (the constructor's value) or below turns off automatic notification; only Clear
        /// then raises the event.
        /// </summary>
        private int notificationCount;
        /// <summary>
        /// Both start at 0 and return to 0 after each reset, so the reported range always includes
        /// 0: samples 3, 5, 7 give min 0, max 7.
        /// </summary>
        private float maxValue;
        private float minValue;
        private int count = 0;

        /// <summary>
        /// Event raised when the restart is called
        /// </summary>
        public event EventHandler Restart;

        /// <summary>
        /// Eventhandler that is raised when the MaximumCalculated event occurs.
        /// </summary>
        public event EventHandler<MaxSampleEventArgs> MaximumCalculated;

        /// <summary>
        /// Gets and sets the number of samples after which a notification is sent.
        /// </summary>
        public int NotificationCount
        {
            get { return this.notificationCount; }
            set 
            {
                // The equality check has no effect beyond skipping an identical assignment.
                if (this.notificationCount != value)
                {
                    this.notificationCount = value;
                }
            }
        }
        
        /// <summary>
        /// Create new instance.
        /// </summary>
        public SampleAggregatorType()
        {
            const string methodName = "::SampleAggregatorType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, new StackTrace(new StackFrame(true)), className + methodName);

            this.NotificationCount = 0;
        }

        /// <summary>
        /// Add a sample to the set of samples to be able to calculate the minimun and
        /// maximum value.
        /// </summary>
        /// <param name="value"></param>
        public virtual void Add(float value)
        {
            this.maxValue = Math.Max(this.maxValue, value);
            this.minValue = Math.Min(this.minValue, value);

            // With NotificationCount 4, the fourth Add raises the event and then starts a new
            // batch from zero.
            count++;

            if ((count >= this.NotificationCount) && (this.NotificationCount > 0))
            {
                OnMaximumCalculated();
                Reset();
            }
        }

        /// <summary>
        /// Clean out local members. Sends max and min sample notification even if NotificationCount has
        /// not yet be reached.
        /// </summary>
        public void Clear()
        {
            const string methodName = "::Clear";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, new StackTrace(new StackFrame(true)), className + methodName);

            OnMaximumCalculated();

            Reset();
        }

        /// <summary>
        /// Clears the stored values maxVal and minVal and resets internal counters.
        /// </summary>
        protected void Reset()
        {
            const string methodName = "::Reset";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, new StackTrace(new StackFrame(true)), className + methodName);
            this.count = 0;
            this.maxValue = this.minValue = 0;
        }

        /// <summary>
        /// Called when 'restart' is triggered.
        /// </summary>
        protected void OnRestart()
        {
            const string methodName = "::OnRestart";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, new StackTrace(new StackFrame(true)), className + methodName);

            /* Invoke the EventHandler */
            if (Restart != null)
            {
                Restart(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called each time a maximum value has been calculated.
        /// </summary>
        protected void OnMaximumCalculated()
        {
            const string methodName = "::OnMaximumCalculated";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, new StackTrace(new StackFrame(true)), className + methodName);

            // A failing subscriber is logged and swallowed so Add and Clear still reach Reset.
            try
            {
                /* Invoke the EventHandler */
                if (MaximumCalculated != null)
                {
                    MaximumCalculated(this, new MaxSampleEventArgs(this.minValue, this.maxValue));
                }
            }
            catch (Exception e)
            {
                /* Log any errors from the event handling. */
                Debugging.TRACE_EVENT(TraceEventType.Warning, new StackTrace(new StackFrame(true)), className + methodName + ": " + e.ToString());
            }
        }

    }

    public class MaxSampleEventArgs : EventArgs
    {
        private const string className = "SampleAggregatorType";

        public float MaxSample
        {
            get;
            private set;
        }

        public float MinSample
        {
            get;
            private set;
        }

        /// <summary>
        /// Parameters come min first, max second; swapping them would invert the reported range.
        /// </summary>
        public MaxSampleEventArgs(float minValue, float maxValue)
        {
            const string methodName = "::SampleAggregatorType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, new StackTrace(new StackFrame(true)), className + methodName);
            this.MaxSample = maxValue;
            this.MinSample = minValue;
        }
    }
}
