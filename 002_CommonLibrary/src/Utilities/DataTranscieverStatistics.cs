/*
 * Combines a receive side and a transmit side, each a DataTransferStatistics, into one set of
 * connection statistics. Each counter is read live from both sides on every call rather than
 * stored here. The two property setters subscribe to each side's PropertyChanged, and the handlers
 * re-raise those changes on this object, so a listener here sees every change without watching the
 * sides itself. Clear, Clone, Equals and the string methods work by passing the call on to both
 * sides.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace CommonLibrary.Utilities
{
    /// <summary>
    /// Receive (RxData) and transmit (TxData) statistics of one connection; the IDataTransfer
    /// counters are the sums of both sides. A change of TotalBytes or LostBytes on a side is
    /// raised under that name with the side as sender; any other change of a side is raised as a
    /// change of RxData or TxData.
    /// </summary>
    public class DataTranscieverStatistics : IDataTranscieverStatistics, INotifyPropertyChanged
    {
        private const string className = nameof(DataTranscieverStatistics);

        /// <summary>
        /// Reached only through the RxData property, so that the event subscription always follows
        /// the side that is stored here.
        /// </summary>
        private DataTransferStatistics rxData;
        private DataTransferStatistics txData;

        public event PropertyChangedEventHandler PropertyChanged;

        [XmlIgnore]
        public DataTransferStatistics RxData
        {
            get => rxData;

            protected set
            {
                // Detaching the old side first means a replaced side stops forwarding its changes
                // to this object's listeners.
                if (rxData != null)
                {
                    rxData.PropertyChanged -= RxData_PropertyChanged;
                }
                rxData = value;
                if (rxData != null)
                {
                    rxData.PropertyChanged += RxData_PropertyChanged;
                }
            }
        }

        [XmlIgnore]
        public DataTransferStatistics TxData
        {
            get => txData;

            protected set
            {
                if (txData != null)
                {
                    txData.PropertyChanged -= TxData_PropertyChanged;
                }
                txData = value;
                if (txData != null)
                {
                    txData.PropertyChanged += TxData_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Each sum is recomputed on every read from the current side objects, so it always matches
        /// the sides' own counters.
        /// </summary>
        public int Bytes => RxData.Bytes + TxData.Bytes;

        public long TotalBytes => RxData.TotalBytes + TxData.TotalBytes;

        public int TotalPackets => RxData.TotalPackets + TxData.TotalPackets;

        public int LostBytes => RxData.LostBytes + TxData.LostBytes;

        public long TotalLostBytes => RxData.TotalLostBytes + TxData.TotalLostBytes;

        public int TotalLostPackets => RxData.TotalLostPackets + TxData.TotalLostPackets;

        /// <summary>
        /// The longer running of the two sides.
        /// </summary>
        public long Ticks => Math.Max(RxData.Ticks, TxData.Ticks);

        /// <summary>
        /// Built from the longer side's ticks, so a side whose StartTicks is 0 (Ticks 0) does not
        /// shorten the time.
        /// </summary>
        public TimeSpan Time => new TimeSpan(Ticks);

        /// <summary>
        /// Picks the same side as Ticks, with a tie going to RxData, so TimeString and Time
        /// describe the same span.
        /// </summary>
        public string TimeString => (RxData.Ticks >= TxData.Ticks) ? RxData.TimeString : TxData.TimeString;

        public double AverageBytesPerSecond
        {
            get
            {
                // Time is read once, so the check and the division use the same value even though
                // the clock moves between reads.
                double seconds = Time.TotalSeconds;
                // A zero span would make the division return infinity or NaN, so it returns 0
                // instead; e.g. 3,000 bytes over 2 seconds gives 1,500.
                if (seconds <= 0.0)
                {
                    return 0.0;
                }
                return (TotalBytes / seconds);
            }
        }

        public double AverageBytesPerDay
        {
            get
            {
                double days = Time.TotalDays;
                if (days <= 0.0)
                {
                    return 0.0;
                }
                // Long divided by double is a floating division; e.g. 86,400 bytes over 0.5 days
                // gives 172,800.
                return (TotalBytes / days);
            }
        }

        // constructors
        public DataTranscieverStatistics()
        {
            string doFunction = "::" + className;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            // Each new side starts its clock on construction, so the time here runs from when this
            // object was created.
            RxData = new DataTransferStatistics();
            TxData = new DataTransferStatistics();
        }

        /// <summary>
        /// Holds clones of the given sides, so the caller's objects are neither shared nor
        /// subscribed to.
        /// </summary>
        public DataTranscieverStatistics(DataTransferStatistics rxData, DataTransferStatistics txData)
        {
            string doFunction = "::" + className;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            // The exception's parameter name is the class and method text, not the name of the
            // argument that was null.
            if (rxData == null || txData == null)
            {
                throw new ArgumentNullException(className + doFunction);
            }
            // DataTransferStatistics.Clone as shown returns a DataTransferStatistics carrying the
            // counters and the elapsed time, so the cast succeeds.
            RxData = rxData.Clone() as DataTransferStatistics;
            TxData = txData.Clone() as DataTransferStatistics;
        }

        public virtual void Clear()
        {
            string doFunction = "::" + nameof(Clear);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            // Each side raises its own events while it resets, and the handlers below forward
            // them; both clocks restart here.
            RxData.Clear();
            TxData.Clear();
        }

        public virtual IDataTransfer Clone()
        {
            string doFunction = "::" + nameof(Clone);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            // The constructor clones both sides, so the copy shares no side objects with this one
            // and does not forward this object's changes.
            return new DataTranscieverStatistics(RxData, TxData);
        }

        public override int GetHashCode()
        {
            // The shift keeps the two sides from cancelling out symmetrically, so swapping Rx and
            // Tx usually gives a different hash.
            return RxData.GetHashCode() ^ (TxData.GetHashCode() << 1);
        }

        public override bool Equals(object obj)
        {
            // Any object that is not a DataTranscieverStatistics becomes null here and compares
            // unequal.
            return Equals(obj as DataTranscieverStatistics);
        }

        /// <summary>
        /// Equal when both sides are equal.
        /// </summary>
        public virtual bool Equals(DataTranscieverStatistics value)
        {
            string doFunction = "::" + nameof(Equals);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            if ((object)value == null)
            {
                return false;
            }
            return RxData.Equals(value.RxData) && TxData.Equals(value.TxData);
        }

        public virtual string ToShortString()
        {
            // The totals cover both sides; the per-side parts then follow, Tx first and Rx second.
            return "Bytes: " + TotalBytes.ToString() +
                ", Packets: " + TotalPackets.ToString() +
                ", LostBytes: " + TotalLostBytes.ToString() +
                ", LostPackets: " + TotalLostPackets.ToString() +
                ", AvgBps: " + AverageBytesPerSecond.ToString("N") +
                ", AvgBpd: " + AverageBytesPerDay.ToString("N") +
                ", Tx[" + TxData.ToShortString() + "], Rx[" + RxData.ToShortString() + "]";
        }

        public override string ToString()
        {
            return ToShortString();
        }

        protected void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(this, propertyName);
        }

        /// <summary>
        /// Takes the sender as a parameter so that forwarded TotalBytes and LostBytes events can
        /// name the side that changed; the handler is copied to a local before it is checked and
        /// invoked.
        /// </summary>
        protected void OnPropertyChanged(object sender, string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(sender, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected virtual void RxData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string doFunction = "::" + nameof(RxData_PropertyChanged);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            // Only TotalBytes and LostBytes keep their names. E.g. assigning 100 to RxData.Bytes
            // raises TotalBytes (forwarded as TotalBytes, sender RxData), TotalPackets (forwarded
            // as RxData), then Bytes (forwarded as RxData). A listener that gets TotalBytes must
            // check the sender to know which side it came from.
            if ((e.PropertyName != nameof(RxData.TotalBytes)) && (e.PropertyName != nameof(RxData.LostBytes)))
            {
                OnPropertyChanged(nameof(RxData));
                return;
            }
            // The sender is RxData, not the sender argument of this handler.
            OnPropertyChanged(RxData, e.PropertyName);
        }

        protected virtual void TxData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string doFunction = "::" + nameof(TxData_PropertyChanged);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            // The same rule as the receive handler, applied to the transmit side.
            if ((e.PropertyName != nameof(TxData.TotalBytes)) && (e.PropertyName != nameof(TxData.LostBytes)))
            {
                OnPropertyChanged(nameof(TxData));
                return;
            }
            OnPropertyChanged(TxData, e.PropertyName);
        }
    } // end class DataTranscieverStatistics
} // end namespace CommonLibrary.Utilities
