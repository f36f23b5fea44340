/*
 * Counts the bytes and packets sent or received in one direction, together with the bytes and
 * packets lost, and keeps the start time. Assigning a positive value to Bytes or LostBytes records
 * one packet and adds it to the running totals, whose setters are protected. Every change raises
 * PropertyChanged; a total raises it only when its value actually changes. The elapsed time is
 * measured against DateTime.Now from StartTicks, and the averages and TimeString are worked out
 * from it on each read. Clone and the full constructor carry the elapsed time over by moving
 * StartTicks back.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace CommonLibrary.Utilities
{
    /// <summary>
    /// Counts the data moved in one direction. Each positive Bytes (or LostBytes) assignment is
    /// one packet: it is added to TotalBytes and TotalPackets (TotalLostBytes and
    /// TotalLostPackets). The time runs from construction or Clear, and the averages are taken
    /// over it.
    /// </summary>
    public class DataTransferStatistics : IDataTransferStatistics, INotifyPropertyChanged
    {
        private const string className = nameof(DataTransferStatistics);

        // private fields
        private int bytes;
        /// <summary>
        /// The totals are long while the per-packet sizes are int, since a total grows with each
        /// packet counted.
        /// </summary>
        private long totalBytes;
        private int totalPackets;
        private int lostBytes;
        private long totalLostBytes;
        private int totalLostPackets;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Bytes of the latest packet; setting a positive value counts a packet.
        /// </summary>
        public virtual int Bytes
        {
            get => bytes;

            set
            {
                // The value is stored even when it is 0 or negative; such a value counts no packet
                // and changes no total.
                bytes = value;
                if (value > 0)
                {
                    // E.g. assigning 100 and then 50 gives TotalBytes 150 and TotalPackets 2.
                    // Events are raised in the order TotalBytes, TotalPackets, then Bytes.
                    TotalBytes = totalBytes + value;
                    TotalPackets = totalPackets + 1;
                }
                // Raised on every assignment, even when the value is unchanged, because each
                // assignment is a new packet.
                OnPropertyChanged(nameof(Bytes));
            }
        }

        public long TotalBytes
        {
            get => totalBytes;

            protected set
            {
                // An unchanged total raises no event, so Clear on a counter that is already zero
                // stays silent for that total.
                if (totalBytes == value)
                {
                    return;
                }
                totalBytes = value;
                OnPropertyChanged(nameof(TotalBytes));
            }
        }

        public int TotalPackets
        {
            get => totalPackets;

            protected set
            {
                if (totalPackets == value)
                {
                    return;
                }
                totalPackets = value;
                OnPropertyChanged(nameof(TotalPackets));
            }
        }

        /// <summary>
        /// Bytes of the latest lost packet; setting a positive value counts a lost packet.
        /// </summary>
        public virtual int LostBytes
        {
            get => lostBytes;

            set
            {
                // Works like Bytes, but adds to the lost totals.
                lostBytes = value;
                if (value > 0)
                {
                    TotalLostBytes = totalLostBytes + value;
                    TotalLostPackets = totalLostPackets + 1;
                }
                // Raised on every assignment, like Bytes.
                OnPropertyChanged(nameof(LostBytes));
            }
        }

        public long TotalLostBytes
        {
            get => totalLostBytes;

            // Changed only by the counting in LostBytes, by Clear, or by a subclass.
            protected set
            {
                if (totalLostBytes == value)
                {
                    return;
                }
                totalLostBytes = value;
                OnPropertyChanged(nameof(TotalLostBytes));
            }
        }

        public int TotalLostPackets
        {
            get => totalLostPackets;

            protected set
            {
                if (totalLostPackets == value)
                {
                    return;
                }
                totalLostPackets = value;
                OnPropertyChanged(nameof(TotalLostPackets));
            }
        }

        /// <summary>
        /// DateTime.Now ticks at which counting began; 0 when no time is being measured.
        /// </summary>
        [XmlIgnore]
        public long StartTicks { get; protected set; }

        /// <summary>
        /// Elapsed ticks since StartTicks, 0 while StartTicks is 0.
        /// </summary>
        [XmlIgnore]
        public long Ticks => (StartTicks > 0L) ? (DateTime.Now.Ticks - StartTicks) : 0L;

        [XmlIgnore]
        public TimeSpan Time => new TimeSpan(Ticks);

        /// <summary>
        /// Same format as IntervalBase.TimeString, e.g. "7 sec", "01:15", "02:00:00".
        /// </summary>
        [XmlIgnore]
        public string TimeString
        {
            get
            {
                // Time is read once so that every branch tests the same span.
                TimeSpan time = Time;
                // E.g. 1 day 3 hours gives "01:03:00:00", 2 hours gives "02:00:00", 75 seconds
                // gives "01:15".
                if (time.TotalDays >= 1.0)
                {
                    return time.ToString(@"dd\:hh\:mm\:ss");
                }
                if (time.TotalHours >= 1.0)
                {
                    return time.ToString(@"hh\:mm\:ss");
                }
                if (time.TotalMinutes >= 1.0)
                {
                    return time.ToString(@"mm\:ss");
                }
                // The int cast truncates, so 7.9 seconds shows as "7 sec".
                if (time.TotalSeconds < 10.0)
                {
                    return ((int)time.TotalSeconds).ToString() + " sec";
                }
                // Reached only for 10 up to just under 60 seconds, which gives two digits, e.g.
                // "42 sec".
                return time.ToString(@"ss") + " sec";
            }
        }

        [XmlIgnore]
        public double AverageBytesPerSecond
        {
            get
            {
                // TotalBytes counts only delivered data, so lost bytes do not raise the average.
                double seconds = Time.TotalSeconds;
                // StartTicks 0 gives a zero span; returning 0 here avoids a division by zero.
                if (seconds <= 0.0)
                {
                    return 0.0;
                }
                return (TotalBytes / seconds);
            }
        }

        [XmlIgnore]
        public double AverageBytesPerDay
        {
            get
            {
                // E.g. 86,400 bytes over 12 hours (0.5 days) gives 172,800.
                double days = Time.TotalDays;
                if (days <= 0.0)
                {
                    return 0.0;
                }
                return (TotalBytes / days);
            }
        }

        // constructors
        public DataTransferStatistics()
        {
            string doFunction = "::" + className;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            // Starts timing now, so Ticks grows from 0.
            StartTicks = DateTime.Now.Ticks;
        }

        /// <summary>
        /// Takes the counters as they are (no packet is counted) and an elapsed time; ticks of 0
        /// or less leave StartTicks at 0.
        /// </summary>
        public DataTransferStatistics(
            int bytes, long totalBytes, int totalPackets,
            int lostBytes, long totalLostBytes, int totalLostPackets,
            long ticks)
        {
            string doFunction = "::" + className;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            // The fields are set directly, so no packet is counted and no event is raised.
            this.bytes = bytes;
            this.totalBytes = totalBytes;
            this.totalPackets = totalPackets;
            this.lostBytes = lostBytes;
            this.totalLostBytes = totalLostBytes;
            this.totalLostPackets = totalLostPackets;
            // Moves the start back by the given elapsed time, e.g. ticks 50,000,000 (5 seconds)
            // gives a Time of about 5 seconds right away.
            StartTicks = (ticks > 0L) ? (DateTime.Now.Ticks - ticks) : 0L;
        }

        /// <summary>
        /// Sets every counter to 0 and restarts the time.
        /// </summary>
        public virtual void Clear()
        {
            string doFunction = "::" + nameof(Clear);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            // Bytes and LostBytes go first: 0 counts no packet but still raises their events. The
            // totals then raise events only where they were nonzero. StartTicks is set last and
            // raises no event.
            Bytes = 0;
            LostBytes = 0;
            TotalBytes = 0L;
            TotalPackets = 0;
            TotalLostBytes = 0L;
            TotalLostPackets = 0;
            StartTicks = DateTime.Now.Ticks;
        }

        public virtual IDataTransfer Clone()
        {
            string doFunction = "::" + nameof(Clone);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            // Passing Ticks rather than StartTicks lets the clone work out its own start from the
            // elapsed time; a source with StartTicks 0 gives a clone with StartTicks 0.
            return new DataTransferStatistics(Bytes, TotalBytes, TotalPackets, LostBytes, TotalLostBytes, TotalLostPackets, Ticks);
        }

        public override int GetHashCode()
        {
            // Bytes and LostBytes are left out, but Equals compares the totals too, so equal
            // instances still hash equally.
            return TotalBytes.GetHashCode() ^ TotalPackets.GetHashCode() ^ TotalLostBytes.GetHashCode() ^ TotalLostPackets.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // Any object that is not a DataTransferStatistics becomes null and compares unequal.
            return Equals(obj as DataTransferStatistics);
        }

        /// <summary>
        /// Compares the counters; the running time is not compared.
        /// </summary>
        public virtual bool Equals(DataTransferStatistics value)
        {
            string doFunction = "::" + nameof(Equals);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            if ((object)value == null)
            {
                return false;
            }
            // Both the latest-packet values and the totals must match; StartTicks and the time do
            // not count.
            return (Bytes == value.Bytes) &&
                (TotalBytes == value.TotalBytes) &&
                (TotalPackets == value.TotalPackets) &&
                (LostBytes == value.LostBytes) &&
                (TotalLostBytes == value.TotalLostBytes) &&
                (TotalLostPackets == value.TotalLostPackets);
        }

        /// <summary>
        /// The counters of this instance that differ from data's, by property name; all of them
        /// when data is null.
        /// </summary>
        public Hashtable GetDifferences(DataTransferStatistics data)
        {
            string doFunction = "::" + nameof(GetDifferences);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            // Keys are property names and values are this instance's boxed counters; the table is
            // empty when every counter matches.
            Hashtable differences = new Hashtable();
            if (data == null || Bytes != data.Bytes)
            {
                differences.Add(nameof(Bytes), Bytes);
            }
            if (data == null || TotalBytes != data.TotalBytes)
            {
                differences.Add(nameof(TotalBytes), TotalBytes);
            }
            if (data == null || TotalPackets != data.TotalPackets)
            {
                differences.Add(nameof(TotalPackets), TotalPackets);
            }
            if (data == null || LostBytes != data.LostBytes)
            {
                differences.Add(nameof(LostBytes), LostBytes);
            }
            if (data == null || TotalLostBytes != data.TotalLostBytes)
            {
                differences.Add(nameof(TotalLostBytes), TotalLostBytes);
            }
            if (data == null || TotalLostPackets != data.TotalLostPackets)
            {
                differences.Add(nameof(TotalLostPackets), TotalLostPackets);
            }
            return differences;
        }

        public virtual string ToShortString()
        {
            // Reports the totals only, not the size of the latest packet.
            return "Bytes: " + TotalBytes.ToString() +
                ", Packets: " + TotalPackets.ToString() +
                ", LostBytes: " + TotalLostBytes.ToString() +
                ", LostPackets: " + TotalLostPackets.ToString();
        }

        public override string ToString()
        {
            // The "N" format uses the current culture's group separators and two decimals.
            return ToShortString() +
                ", AvgBps: " + AverageBytesPerSecond.ToString("N") +
                ", AvgBpd: " + AverageBytesPerDay.ToString("N") +
                ", Time: " + TimeString;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the handler to a local keeps an unsubscription that happens between the null
            // check and the call from causing a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    } // end class DataTransferStatistics
} // end namespace CommonLibrary.Utilities
