/*
 * Times a series of start/stop intervals, keeping a running total in ticks, the length of the
 * current or last interval, and a count of intervals begun. Start(long) records the start tick and
 * counts the interval, Stop(long) records the end tick, and Stop then adds the finished interval
 * to the total. While running, the total and interval getters add the time since the start tick,
 * read from DateTime.Now. The same state feeds display strings, equality, a hash code, a table of
 * changed values and a JSON form.
 */
using System;
using System.Diagnostics;
using CommonLibrary.Protocol.JSON;
using System.Collections;
using System.Reflection;


namespace CommonLibrary.Utilities
{
    public partial class IntervalBase : IJsonSerializable
    {
        private const string className = "IntervalBase";

        /// <summary>
        /// Key that wraps the table in Stringify output and that ParseJson looks up; the base
        /// constructor sets it to the class-name constant.
        /// </summary>
        protected string ReadXmlEndElementName { get; set; }
  
        // IsRunning
        public bool IsRunning { get; protected set; }


        private const string XML_IsRunning = "IsRunning";
        private const string XML_Ticks = "Ticks";
        private const string XML_Time = "Time";
        private const string XML_TimeString = "TimeString";
        private const string XML_Count = "Count";
        private const string XML_StartTicks = "StartTicks";
        private const string XML_StopTicks = "StopTicks";
        private const string XML_IntervalTicks = "IntervalTicks";
        private const string XML_IntervalTime = "IntervalTime";
        private const string XML_IntervalTimeString = "IntervalTimeString";

        /// <summary>
        /// A random value fixed at construction.
        /// </summary>
        private int hash;

        /// <summary>
        /// Total of finished intervals only; the Ticks getter adds the live interval on top while
        /// running.
        /// </summary>
        protected long _ticks;
        /// <summary>
        /// Example: 700 stored with a running interval of 50 reads 750; once stopped it reads the
        /// stored total, which Stop may have raised.
        /// </summary>
        public long Ticks
        {
            get
            {
                if (!IsRunning)
                {
                    return _ticks;
                }
                else return _ticks + IntervalTicks;
            }
            protected set
            {
                _ticks = value;
            }
        }
      
        public TimeSpan Time
        {
            get
            {
                return new TimeSpan(Ticks);
            }
        }

        /// <summary>
        /// Format depends on magnitude: a day or more gives dd:hh:mm:ss, an hour or more hh:mm:ss,
        /// a minute or more mm:ss, under ten seconds the truncated whole seconds (7.9 s gives "7
        /// sec"), and otherwise the two-digit seconds field, such as "42 sec". Each check reads
        /// Time afresh, so while running the branches see slightly later values.
        /// </summary>
        public string TimeString
        {
            get
            {
                if (Time.TotalDays >= 1.0)
                {
                    return Time.ToString(@"dd\:hh\:mm\:ss");
                }
                else
                    if (Time.TotalHours >= 1.0)
                    {
                        return Time.ToString(@"hh\:mm\:ss");
                    }
                    else
                        if (Time.TotalMinutes >= 1.0)
                        {
                            return Time.ToString(@"mm\:ss");
                        }
                        else
                            if (Time.TotalSeconds < 10.0)
                            {
                                return ((int)Time.TotalSeconds).ToString() + " sec";
                            }
                            else return Time.ToString(@"ss") + " sec";
            }
        }

        public int Count { get; protected set; }

        /// <summary>
        /// Zero means no start tick was recorded, and Stop then skips adding the interval.
        /// </summary>
        public long StartTicks { get; protected set; }

        public long StopTicks { get; protected set; }

        /// <summary>
        /// While running, the live length DateTime.Now.Ticks minus StartTicks, so StartTicks must
        /// be on that tick scale; when stopped, the length stored by Stop or the deserialize
        /// constructor. The setter writes the stored field even while running.
        /// </summary>
        public virtual long IntervalTicks
        {
            get
            {
                if (IsRunning)
                {
                    return (DateTime.Now.Ticks - StartTicks);
                }
                else return intervalTicks;
            }
            set
            {
                intervalTicks = value;
            }
        }

        public TimeSpan IntervalTime
        {
            get
            {
                return new TimeSpan(IntervalTicks);
            }
        }

        public string IntervalTimeString
        {
            get
            {
                if (IntervalTime.TotalDays >= 1.0)
                {
                    return IntervalTime.ToString(@"dd\:hh\:mm\:ss");
                }
                else
                    if (IntervalTime.TotalHours >= 1.0)
                    {
                        return IntervalTime.ToString(@"hh\:mm\:ss");
                    }
                    else
                        if (IntervalTime.TotalMinutes >= 1.0)
                        {
                            return IntervalTime.ToString(@"mm\:ss");
                        }
                        else
                            if (IntervalTime.TotalSeconds < 10.0)
                            {
                                return ((int)IntervalTime.TotalSeconds).ToString() + " sec";
                            }
                            else return IntervalTime.ToString(@"ss") + " sec";
            }
        }

        private long intervalTicks;

        // Base constructor

        public IntervalBase()
        {
            const string methodName = className + "::" + "IntervalBase";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);
            
            ReadXmlEndElementName = className;
            // Reset is virtual, so in a derived class this runs the derived override before the
            // derived constructor body.
            Reset();

            hash = new Random().Next();
        }

        // Deserialize constructor
        public IntervalBase(int intervalCount, int totalSeconds, int currentIntervalSeconds) : this()
        {
            const string methodName = className + "::" + "IntervalBase";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);
            // Rebuilds a stopped state from whole seconds after this() has reset everything: 90
            // total seconds gives 900,000,000 ticks at 10,000,000 per second, and StartTicks stays
            // zero.
            Count = intervalCount;

            Ticks = TimeSpan.FromSeconds(totalSeconds).Ticks;
            StartTicks = 0L; 

            IntervalTicks = TimeSpan.FromSeconds(currentIntervalSeconds).Ticks;
        }


        /// <summary>
        /// Only raises the running flag; counting the interval and recording the start tick happen
        /// in Start(long), which calls this afterwards. A repeated start changes nothing.
        /// </summary>
        public virtual void Start()
        {
            const string methodName = className + "::" + "Start";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);
            if (IsRunning)
            {
                return;
            }

            IsRunning = true;
        }

        public void Start(long startIntervalTicks)
        {

            const string methodName = className + "::" + "Start";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);
            if (IsRunning)
            {
                return;
            }

            // Count rises before the flag, so while running it includes the interval in progress.
            Count++;
            StartTicks = startIntervalTicks;

            Start();
        }

        /// <summary>
        /// The interval is added only when both a start and a stop tick were recorded; otherwise
        /// the stored interval and total stay as they were. Both markers are zeroed either way.
        /// </summary>
        public virtual void Stop()
        {

            const string methodName = className + "::" + "Stop";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);
            if (!IsRunning)
            {
                return;
            }

            // The flag is cleared first so the IntervalTicks read below returns the value just
            // stored, not the live clock difference.
            IsRunning = false;

            // Example: start 1,000 and stop 1,500 with 200 already stored give an interval of 500
            // and a total of 700.
            if (StopTicks > 0 && StartTicks > 0)
            {
                IntervalTicks = StopTicks - StartTicks;

                Ticks = IntervalTicks + _ticks;
            }

            StopTicks = 0L;
            StartTicks = 0L;
        }

        /// <summary>
        /// Supplies the end tick Stop() needs; after Reset or a previous Stop, StopTicks is zero,
        /// so Stop() alone would not add the interval.
        /// </summary>
        public void Stop(long endIntervalTicks)
        {

            const string methodName = className + "::" + "Stop";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);
            if (!IsRunning)
            {
                return;
            }
            StopTicks = endIntervalTicks;

            Stop();
        }



        /// <summary>
        /// The stored last-interval length is not cleared here, so IntervalTicks still reports it
        /// after a Reset.
        /// </summary>
        public virtual void Reset()
        {
            const string methodName = className + "::" + "Reset";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);
            IsRunning = false;

            StartTicks = 0L;
            StopTicks = 0L;

            Ticks = 0L;
            Count = 0;
        }

        /// <summary>
        /// Null or any object that is not an IntervalBase is unequal; otherwise equals compares the
        /// state.
        /// </summary>
        public override bool Equals(object obj)
        {
            const string methodName = className + "::" + "Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);
            if (obj == null)
            {
                return false;
            }


            IntervalBase nvContainer = obj as IntervalBase;
            if (nvContainer == null)
            {
                return false;
            }
            else return equals(this, nvContainer);

        }

        public virtual bool Equals(IntervalBase value)
        {
            const string methodName = className + "::" + "Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);
            if (value == null)
            {
                return false;
            }

            // The same instance is always equal to itself; otherwise the state is compared.
            if (ReferenceEquals(this, value))
            {
                return true;
            }

            return equals(this, value);
        }

        /// <summary>
        /// The inner table holds display strings, not raw ticks.
        /// </summary>
        public string Stringify()
        {
            const string methodName = className + "::" + "Stringify";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);
            Hashtable hashtable = new Hashtable();
            // The wrapping key is ReadXmlEndElementName; ParseJson looks for the same key.
            hashtable.Add(ReadXmlEndElementName, ToHashtable());

            return Json.JsonEncode(hashtable);

        }

        /// <summary>
        /// A missing table or wrapping key is logged as a warning and leaves the object unchanged;
        /// a decoded value that is not a Hashtable makes the cast throw.
        /// </summary>
        public void ParseJson(string json)
        {
            const string methodName = className + "::" + "ParseJson";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);
            Hashtable hashtable = (Hashtable)Json.JsonDecode(json);
            if (hashtable == null || !hashtable.ContainsKey(ReadXmlEndElementName))
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, 4, methodName);
                return;
            }

            this.FromHashtable((Hashtable)hashtable[ReadXmlEndElementName]);
        }

        /// <summary>
        /// Fills a fresh table through the protected virtual overload, so a derived class's keys
        /// are included.
        /// </summary>
        public Hashtable ToHashtable()
        {
            const string methodName = className + "::" + "ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);
            Hashtable hashtable = new Hashtable();
            this.ToHashtable(hashtable);
            return hashtable;
        }

        /// <summary>
        /// A null table is logged and ignored. An exception from any entry is logged and rethrown,
        /// and entries handled before it are not undone here.
        /// </summary>
        public virtual void FromHashtable(Hashtable hashtable)
        {
            const string methodName = className + "::" + "FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);
            if (hashtable == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, methodName);
                return;
            }

            try
            {

                foreach (DictionaryEntry entry in hashtable)
                {
                    // Each entry goes to the overload that takes a DictionaryEntry, in
                    // IntervalBase.Hashtable.cs.
                    FromHashtable(entry);
                }
                
                
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, 2, e.ToString());
                throw e;
            }


        }

        /// <summary>
        /// Looks up a public property of the runtime type by exact, case-sensitive name, so derived
        /// properties are found; an unknown name gives null.
        /// </summary>
        public Type GetPropertyType(string name)
        {
            const string methodName = className + "::" + "GetPropteryType";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            PropertyInfo propInfo = GetType().GetProperty(name);
            if (propInfo == null)
            {
                return null;
            }
            else return propInfo.PropertyType;
        }

        /// <summary>
        /// Reads through the getter, so time-based properties reflect the clock at the moment of
        /// the call.
        /// </summary>
        public object GetPropertyValue(string name)
        {
            const string methodName = className + "::" + "GetPropteryValue";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            PropertyInfo propInfo = GetType().GetProperty(name);
            if (propInfo == null)
            {
                return null;
            }
            else return propInfo.GetValue(this, null);
        }


        /// <summary>
        /// Adds each property whose value differs from data, keyed by the XML_ names and holding
        /// this instance's value in its own type. A null data returns ToHashtable instead, with
        /// different keys and string values. Derived values are compared separately: a one-tick
        /// change in Ticks adds Ticks and Time, and TimeString only if the text changes.
        /// </summary>
        public Hashtable GetDifferences(IntervalBase data)
        {
            const string methodName = className + "::" + "GetDifferences";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);
            if (data == null)
            {
                return this.ToHashtable();
            }

            Hashtable hashtable = new Hashtable();

            // run
            if (!(IsRunning == data.IsRunning))
            {
                hashtable.Add(XML_IsRunning, IsRunning);
            }

            // Ticks
            if (!(Ticks == data.Ticks))
            {
                hashtable.Add(XML_Ticks, Ticks);
            }

     
            if (Time != data.Time)
            {
                hashtable.Add(XML_Time, Time);
            }

     
            if (TimeString != data.TimeString)
            {
                hashtable.Add(XML_TimeString, TimeString);
            }

            
            if (!(Count == data.Count))
            {
                hashtable.Add(XML_Count, Count);
            }

            if (!(StartTicks == data.StartTicks))
            {
                hashtable.Add(XML_StartTicks, StartTicks);
            }
            if (!(StopTicks == data.StopTicks))
            {
                hashtable.Add(XML_StopTicks, StopTicks);
            }

            if (!(IntervalTicks == data.IntervalTicks))
            {
                hashtable.Add(XML_IntervalTicks, IntervalTicks);
            }
            if (IntervalTime != data.IntervalTime)
            {
                hashtable.Add(XML_IntervalTime, IntervalTime);
            }
            if (IntervalTimeString != data.IntervalTimeString)
            {
                hashtable.Add(XML_IntervalTimeString, IntervalTimeString);
            }
            return hashtable;
        }
        

        /// <summary>
        /// Multiply-by-31 combination of the compared fields; unchecked lets overflow wrap rather
        /// than throw. It reads the stored _ticks, not the live Ticks, so a running instance's hash
        /// does not move with the clock.
        /// </summary>
        public override int GetHashCode()
        {
            const string methodName = className + "::" + "GetHashCode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            unchecked
            {
                int result = _ticks.GetHashCode();
                result = result * 31 + Count;
                result = result * 31 + StartTicks.GetHashCode();
                result = result * 31 + StopTicks.GetHashCode();
                result = result * 31 + IsRunning.GetHashCode();
                return result;
            }
        }

        /// <summary>
        /// Example: [Total: 42 sec, Current:7 sec, Count: 3].
        /// </summary>
        public override string ToString()
        {
            return "[Total: " + TimeString + ", Current:" + IntervalTimeString + ", Count: " + Count.ToString() + "]";
        }

        /// <summary>
        /// Overrides call this first and then add their own keys; reusing a key would make
        /// Hashtable.Add throw.
        /// </summary>
        protected virtual void ToHashtable(Hashtable hashtable)
        {
            const string methodName = className + "::" + "ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            hashtable.Add("Total", TimeString);
            hashtable.Add("Current", IntervalTimeString);
            hashtable.Add(XML_Count, Count.ToString());
          }

        /// <summary>
        /// Compares flag, total, count and both markers; the stored last-interval length is not
        /// compared, and Ticks is read through its getter, so running instances include the live
        /// interval at the moment of reading.
        /// </summary>
        private bool equals(IntervalBase a, IntervalBase b)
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

            return true;
        }
    }
}
