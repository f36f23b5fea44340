/*
 * Extends the interval timer with the average, longest and shortest interval. The stored
 * statistics are refreshed only in Stop, after the base class has added the finished interval to
 * the total; while running, each statistic getter instead combines the stored value with the live
 * interval, so readings stay current mid-interval. Reset, the deserialize constructor, equality,
 * the difference table and the display table all carry the three extra values alongside the base
 * state.
 */
using System;
using System.Diagnostics;
using CommonLibrary.Protocol.JSON;
using System.Collections;


namespace CommonLibrary.Utilities
{
    public class IntervalStatistics : IntervalBase
    {
        private const string className = "IntervalStatistics";

        private const string XML_AverageIntervalTicks = "AverageIntervalTicks";
        private const string XML_AverageIntervalTime = "AverageIntervalTime";
        private const string XML_AverageIntervalTimeString = "AverageIntervalTimeString";
        private const string XML_MaxIntervalTicks = "MaxIntervalTicks";
        private const string XML_MaxIntervalTime = "MaxIntervalTime";
        private const string XML_MaxIntervalTimeString = "MaxIntervalTimeString";
        private const string XML_MinIntervalTicks = "MinIntervalTicks";
        private const string XML_MinIntervalTime = "MinIntervalTime";
        private const string XML_MinIntervalTimeString = "MinIntervalTimeString";

        /// <summary>
        /// Stored statistics, valid while stopped; the getters substitute live values while
        /// running.
        /// </summary>
        private long averageIntervalTicks;
        private long maxIntervalTicks;
        private long minIntervalTicks;

        /// <summary>
        /// While running with more than one interval counted, divides the live total by the count
        /// and rounds half up: a total of 451 over 2 intervals gives 225.5 + 0.5, truncated to 226.
        /// With a count of one or less the live interval itself is the average.
        /// </summary>
        public long AverageIntervalTicks
        {
            get
            {
                if (!IsRunning)
                {
                    return averageIntervalTicks;
                }

                if (!(Count > 1))
                {
                    return IntervalTicks;
                }

                double timespan = (double)Ticks;

                timespan /= ((double)Count);

                // Round to nearest
                timespan += 0.5;
                return (long)timespan;
            }
            // Deserialize
            protected set
            {
                averageIntervalTicks = value;
            }
        }

        public TimeSpan AverageIntervalTime
        {
            get
            {
                return new TimeSpan(AverageIntervalTicks);
            }
        }

        // useful for UI
        public string AverageIntervalTimeString
        {
            get
            {
                if (AverageIntervalTime.TotalDays >= 1.0)
                {
                    return AverageIntervalTime.ToString(@"dd\:hh\:mm\:ss");
                }
                else
                    if (AverageIntervalTime.TotalHours >= 1.0)
                    {
                        return AverageIntervalTime.ToString(@"hh\:mm\:ss");
                    }
                    else
                        if (AverageIntervalTime.TotalMinutes >= 1.0)
                        {
                            return AverageIntervalTime.ToString(@"mm\:ss");
                        }
                        else
                            if (AverageIntervalTime.TotalSeconds < 10.0)
                            {
                                return ((int)AverageIntervalTime.TotalSeconds).ToString() + " sec";
                            }
                            else return AverageIntervalTime.ToString(@"ss") + " sec";
            }
        }

        /// <summary>
        /// While running this is the larger of the stored maximum and the live interval, so the
        /// maximum never appears to drop mid-interval.
        /// </summary>
        public long MaxIntervalTicks
        {
            get
            {
                if (!IsRunning)
                {
                    return maxIntervalTicks;
                }

                if (IntervalTicks > maxIntervalTicks)
                {
                    return IntervalTicks;
                }
                else return maxIntervalTicks;
            }
            // Deserialize
            protected set
            {
                maxIntervalTicks = value;
            }
        }

        public TimeSpan MaxIntervalTime
        {
            get
            {
                return new TimeSpan(MaxIntervalTicks);
            }
        }

        // useful for UI
        public string MaxIntervalTimeString
        {
            get
            {
                if (MaxIntervalTime.TotalDays >= 1.0)
                {
                    return MaxIntervalTime.ToString(@"dd\:hh\:mm\:ss");
                }
                else
                    if (MaxIntervalTime.TotalHours >= 1.0)
                    {
                        return MaxIntervalTime.ToString(@"hh\:mm\:ss");
                    }
                    else
                        if (MaxIntervalTime.TotalMinutes >= 1.0)
                        {
                            return MaxIntervalTime.ToString(@"mm\:ss");
                        }
                        else
                            if (MaxIntervalTime.TotalSeconds < 10.0)
                            {
                                return ((int)MaxIntervalTime.TotalSeconds).ToString() + " sec";
                            }
                            else return MaxIntervalTime.ToString(@"ss") + " sec";
            }
        }

        /// <summary>
        /// While running with a count of one or less the live interval is returned, since no
        /// earlier interval exists for the stored minimum to describe; otherwise the smaller of the
        /// stored and live values.
        /// </summary>
        public long MinIntervalTicks
        {
            get
            {
                if (!IsRunning)
                {
                    return minIntervalTicks;
                }

                if (!(Count > 1))
                {
                    return IntervalTicks;
                }

                if (IntervalTicks < minIntervalTicks)
                {
                    return IntervalTicks;
                }
                else return minIntervalTicks;
            }
            // Deserialize
            protected set
            {
                minIntervalTicks = value;
            }
        }

        public TimeSpan MinIntervalTime
        {
            get
            {
                return new TimeSpan(MinIntervalTicks);
            }
        }

        // useful for UI
        public string MinIntervalTimeString
        {
            get
            {
                if (MinIntervalTime.TotalDays >= 1.0)
                {
                    return MinIntervalTime.ToString(@"dd\:hh\:mm\:ss");
                }
                else
                    if (MinIntervalTime.TotalHours >= 1.0)
                    {
                        return MinIntervalTime.ToString(@"hh\:mm\:ss");
                    }
                    else
                        if (MinIntervalTime.TotalMinutes >= 1.0)
                        {
                            return MinIntervalTime.ToString(@"mm\:ss");
                        }
                        else
                            if (MinIntervalTime == new TimeSpan(0))
                            {
                                // A zero length gives the same text the under-ten-seconds branch
                                // would give.
                                return "0 sec";
                            }
                            else
                                if (MinIntervalTime.TotalSeconds < 10.0)
                                {
                                    return ((int)MinIntervalTime.TotalSeconds).ToString() + " sec";
                                }
                                else return MinIntervalTime.ToString(@"ss") + " sec";
            }
        }

        /// <summary>
        /// The base constructor has already run this override of Reset through virtual dispatch;
        /// calling it again here repeats the same zeroing.
        /// </summary>
        public IntervalStatistics()
        {
            const string methodName = className + "::" + "IntervalStatistics";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            Reset();
        }

        
        /// <summary>
        /// Chains to the base deserialize constructor, which first runs the base default
        /// constructor and thus this class's Reset, then sets count, total and last interval before
        /// this body runs.
        /// </summary>
        public IntervalStatistics(int intervalCount, int totalSeconds, int currentIntervalSeconds, int maxIntervalSeconds, int minIntervalSeconds) : base(intervalCount, totalSeconds, currentIntervalSeconds)
        {
            const string methodName = className + "::" + "IntervalStatistics";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            // Integer division truncates here, unlike the rounding in Stop: 10 seconds over 3
            // intervals gives 100,000,000 / 3 = 33,333,333 ticks. A count of zero yields an
            // average of zero instead of dividing by zero.
            if (Count == 0)
            {
                AverageIntervalTicks = 0L;
            }
            else
            {
                AverageIntervalTicks = this._ticks / Count;
            }

            MaxIntervalTicks = TimeSpan.FromSeconds(maxIntervalSeconds).Ticks;
            MinIntervalTicks = TimeSpan.FromSeconds(minIntervalSeconds).Ticks;
        }


        /// <summary>
        /// A full copy of the state, the running interval included; ToHashtable keeps only display
        /// strings.
        /// </summary>
        public IntervalStatistics Clone()
        {
            const string methodName = className + "::" + "Clone";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            // MemberwiseClone copies every field, and all of them are value types or strings, so
            // the copy shares no mutable state; a running clone keeps the same start tick and
            // measures against the same clock.
            return (IntervalStatistics)MemberwiseClone();
        }

        public override void Stop()
        {

            const string methodName = className + "::" + "Stop";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);
            // The guard skips everything when already stopped, so repeated stops never recompute
            // the average or extremes.
            if (!IsRunning)
            {
                return;
            }

            // After base.Stop the flag is off, so Ticks and IntervalTicks below read the stored
            // total and the just-finished interval rather than live clock values.
            base.Stop();
    
            // Average rounds half up: a total of 1,001 over 2 intervals gives 500.5 + 0.5,
            // truncated to 501.
            double timespan = (double)Ticks;

            timespan /= ((double)Count);

            // Round to nearest
            timespan += 0.5;

            AverageIntervalTicks = (long)timespan;

            if (MaxIntervalTicks < IntervalTicks)
            {
                MaxIntervalTicks = IntervalTicks;
            }

            // A count of one or less forces the first interval in as the minimum, since the stored
            // minimum after Reset is zero and no interval would be smaller. Example: intervals of
            // 500 then 300 leave a minimum of 500 and then 300, and a maximum of 500.
            if (MinIntervalTicks > IntervalTicks || (!(Count > 1)))
            {
                MinIntervalTicks = IntervalTicks;
            }

        }

        public override void Reset()
        {
            const string methodName = className + "::" + "Reset";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            // Base state is cleared first, then the three statistics.
            base.Reset();

            AverageIntervalTicks = 0L;

            MaxIntervalTicks = 0L;
            MinIntervalTicks = 0L;
        }

        /// <summary>
        /// Only another IntervalStatistics can be equal here; a plain IntervalBase argument returns
        /// false.
        /// </summary>
        public override bool Equals(object obj)
        {
            const string methodName = className + "::" + "Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);
            if (obj == null)
            {
                return false;
            }


            IntervalStatistics nvContainer = obj as IntervalStatistics;
            if (nvContainer == null)
            {
                return false;
            }
            else return equals(this, nvContainer);

        }

        /// <summary>
        /// Compares the same values as Equals(object), so distinct instances with identical values
        /// are equal.
        /// </summary>
        public virtual bool Equals(IntervalStatistics value)
        {
            const string methodName = className + "::" + "Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);
            if (value == null)
            {
                return false;
            }

            if (ReferenceEquals(this, value))
            {
                return true;
            }

            return equals(this, value);
        }


        /// <summary>
        /// Overloads rather than overrides the base method, so it is chosen only when the
        /// argument's static type is IntervalStatistics. Starts from the base differences and adds
        /// each differing statistic under its XML_ key with this instance's value; a null argument
        /// returns the display table, avg, max and min included.
        /// </summary>
        public Hashtable GetDifferences(IntervalStatistics data)
        {
            const string methodName = className + "::" + "GetDifferences";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);
            if (data == null)
            {
                return this.ToHashtable();
            }

            Hashtable hashtable = base.GetDifferences(data);


            // AverageInterval
            if (!(AverageIntervalTicks == data.AverageIntervalTicks))
            {
                hashtable.Add(XML_AverageIntervalTicks, AverageIntervalTicks);
            }


            if (AverageIntervalTime != data.AverageIntervalTime)
            {
                hashtable.Add(XML_AverageIntervalTime, AverageIntervalTime);
            }


            if (AverageIntervalTimeString != data.AverageIntervalTimeString)
            {
                hashtable.Add(XML_AverageIntervalTimeString, AverageIntervalTimeString);
            }

            if (!(MaxIntervalTicks == data.MaxIntervalTicks))
            {
                hashtable.Add(XML_MaxIntervalTicks, MaxIntervalTicks);
            }


            if (MaxIntervalTime != data.MaxIntervalTime)
            {
                hashtable.Add(XML_MaxIntervalTime, MaxIntervalTime);
            }


            if (MaxIntervalTimeString != data.MaxIntervalTimeString)
            {
                hashtable.Add(XML_MaxIntervalTimeString, MaxIntervalTimeString);
            }

            if (!(MinIntervalTicks == data.MinIntervalTicks))
            {
                hashtable.Add(XML_MinIntervalTicks, MinIntervalTicks);
            }


            if (MinIntervalTime != data.MinIntervalTime)
            {
                hashtable.Add(XML_MinIntervalTime, MinIntervalTime);
            }


            if (MinIntervalTimeString != data.MinIntervalTimeString)
            {
                hashtable.Add(XML_MinIntervalTimeString, MinIntervalTimeString);
            }

            return hashtable;
        }

        /// <summary>
        /// Uses only base fields; instances equal under equals share those, so hash and equality
        /// stay consistent.
        /// </summary>
        public override int GetHashCode()
        {
            const string methodName = className + "::" + "GetHashCode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            return base.GetHashCode();
        }

        public override string ToString()
        {
            // Example: [Total: 42 sec, Current:7 sec, Count: 3, avg:14 sec, max:20 sec, min: 7
            // sec].
            return "[Total: " + TimeString + ", Current:" + IntervalTimeString + ", Count: " + Count.ToString() + ", avg:" + AverageIntervalTimeString
            + ", max:" + MaxIntervalTimeString + ", min: " + MinIntervalTimeString + "]";
        }

        protected override void ToHashtable(Hashtable hashtable)
        {
            const string methodName = className + "::" + "ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            // Base keys are written first, then the three statistics as display strings under
            // short keys.
            base.ToHashtable(hashtable);
            hashtable.Add("avg", AverageIntervalTimeString);
            hashtable.Add("max", MaxIntervalTimeString);
            hashtable.Add("min", MinIntervalTimeString);
        }

        /// <summary>
        /// A separate private method from the base class's equals; it repeats those five checks and
        /// adds the three statistics, read through their getters so running instances compare live
        /// values.
        /// </summary>
        private bool equals(IntervalStatistics a, IntervalStatistics b)
        {
            const string methodName = className + "::" + "equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);
            if (a == null && b == null)
            {
                return true;
            }

            if (a == null || b == null)
            {
                return false;
            }

            if (!(a.IsRunning == b.IsRunning))
            {
                return false;
            }
            if (!(a.Ticks == b.Ticks))
            {
                return false;
            }

            if (!(a.Count == b.Count))
            {
                return false;
            }

            if (!(a.StartTicks == b.StartTicks))
            {
                return false;
            }

            if (!(a.StopTicks == b.StopTicks))
            {
                return false;
            }

            if (!(a.AverageIntervalTicks == b.AverageIntervalTicks))
            {
                return false;
            }

            if (!(a.MaxIntervalTicks == b.MaxIntervalTicks))
            {
                return false;
            }

            if (!(a.MinIntervalTicks == b.MinIntervalTicks))
            {
                return false;
            }

            return true;
        }
    }
}
