/*
 * Keeps byte statistics for one receive and one transmit direction at two levels: the payload
 * counts held by the inherited Rx and Tx data, and a pair of ProtocolTransferStatistics objects
 * that add an estimated header overhead for the chosen protocol. When an inherited data object
 * reports a new Bytes or LostBytes value, the matching handler override copies it into the
 * protocol object on the same side, whose setter adds the overhead. Changes raised by the two
 * protocol objects are relayed to this object's own listeners, and Protocol pushes one protocol
 * type into both sides. Totals and averages sum the two sides over the inherited elapsed Time.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Xml.Serialization;

namespace CommonLibrary.Utilities
{
    /// <summary>
    /// Protocol Transceiver Statistics aggregates DataTranscieverStatistics (Rx/Tx) and ProtocolTransferStatistics (Rx/Tx)
    /// </summary>
    public class ProtocolTranscieverStatistics : DataTranscieverStatistics, IProtocolTranscieverStatistics
    {
        /// <summary>
        /// Prefix for the trace text written by each member of this class.
        /// </summary>
        private const string className = nameof(ProtocolTranscieverStatistics);

        // private fields
        private ProtocolTransferStatistics.ProtocolType protocol;
        /// <summary>
        /// Receive-side protocol counters; assign them through RxProtocolData so the change handler
        /// moves with the object.
        /// </summary>
        private ProtocolTransferStatistics rxProtocolData;
        private ProtocolTransferStatistics txProtocolData;

        /// <summary>
        /// Get/Set a Protocol type used in transceiver statistics
        /// </summary>
        [XmlIgnore]
        public virtual ProtocolTransferStatistics.ProtocolType Protocol
        {
            get => protocol;

            // The value is written into both sides before the equality check, so the sides are
            // brought into line even when this object's field already holds it. Both sides are
            // null while the default constructor assigns Protocol, which is why each is tested.
            set
            {
                if (RxProtocolData != null)
                {
                    RxProtocolData.Protocol = value;
                }
                if (TxProtocolData != null)
                {
                    TxProtocolData.Protocol = value;
                }
                // Only a real change of this object's field raises PropertyChanged.
                if (protocol == value)
                {
                    return;
                }
                protocol = value;

                OnPropertyChanged(nameof(Protocol));
            }
        }

        /// <summary>
        /// Get aggregated total protocol bytes (Rx and Tx) this represents the packet bytes
        /// </summary>
        [XmlIgnore]
        public long TotalProtocolBytes
        {
            // Sums the TotalBytes of both sides, which carry the header overhead added by
            // ProtocolTransferStatistics; for example 1,540 received plus 590 sent gives 2,130.
            get => RxProtocolData.TotalBytes + TxProtocolData.TotalBytes;

            // The value is only derived from the two sides, so writing it throws
            // NotSupportedException.
            protected set => throw new NotSupportedException();
        }

        /// <summary>
        /// Get the aggregated lost protocol bytes
        /// </summary>
        [XmlIgnore]
        public long LostProtocolBytes
        {
            // Uses LostBytes of each side rather than TotalLostBytes, and the public setter only
            // throws.
            get => RxProtocolData.LostBytes + TxProtocolData.LostBytes;

            set => throw new NotSupportedException();
        }

        /// <summary>
        /// Get the average bytes per second
        /// </summary>
        [XmlIgnore]
        public double AverageProtocolBytesPerSecond
        {
            get
            {
                // Time comes from the inherited statistics; a zero or negative span returns 0
                // instead of dividing by zero. For example 3,000 protocol bytes over 60 seconds
                // gives 50.0.
                double dt = Time.TotalSeconds;
                if (dt <= 0.0)
                {
                    return 0.0;
                }

                return ((double)TotalProtocolBytes / dt);
            }
        }

        /// <summary>
        /// Get the total average bytes per day
        /// </summary>
        [XmlIgnore]
        public double AverageProtocolBytesPerDay
        {
            get
            {
                // Same guard per day: 3,000 protocol bytes over 12 hours (0.5 days) gives 6,000.0.
                double dt = Time.TotalDays;
                if (dt <= 0.0)
                {
                    return 0.0;
                }

                return ((double)TotalProtocolBytes / dt);
            }
        }

        /// <summary>
        /// Get the receive data transfer protocol statistics
        /// </summary>
        [XmlIgnore]
        public ProtocolTransferStatistics RxProtocolData
        {
            get => rxProtocolData;

            // The handler is detached from the old object before it is attached to the new one, so
            // a replaced object stops relaying changes, and assigning the same object again leaves
            // a single subscription.
            protected set
            {
                if (rxProtocolData != null)
                {
                    rxProtocolData.PropertyChanged -= new PropertyChangedEventHandler(rxProtocolData_PropertyChanged);
                }
                rxProtocolData = value;
                if (rxProtocolData != null)
                {
                    rxProtocolData.PropertyChanged += new PropertyChangedEventHandler(rxProtocolData_PropertyChanged);
                }
            }
        }

        /// <summary>
        /// Get the transmit data transfer protocol statistics
        /// </summary>
        [XmlIgnore]
        public ProtocolTransferStatistics TxProtocolData
        {
            get => txProtocolData;

            protected set
            {
                if (txProtocolData != null)
                {
                    txProtocolData.PropertyChanged -= new PropertyChangedEventHandler(txProtocolData_PropertyChanged);
                }
                txProtocolData = value;
                if (txProtocolData != null)
                {
                    txProtocolData.PropertyChanged += new PropertyChangedEventHandler(txProtocolData_PropertyChanged);
                }
            }
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public ProtocolTranscieverStatistics() : base()
        {
            string doFunction = "::" + className;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            // Assigned before the protocol objects exist, so the setter skips them. The backing
            // field starts at TCP, the enum's zero value, so this assignment is a change and
            // raises PropertyChanged; the new protocol objects start as unknown on their own and
            // add no overhead.
            Protocol = ProtocolTransferStatistics.ProtocolType.unknown;
            RxProtocolData = new ProtocolTransferStatistics();
            TxProtocolData = new ProtocolTransferStatistics();
        }

        /// <summary>
        /// Constructor with rx and tx transfer data
        /// </summary>
        public ProtocolTranscieverStatistics(ProtocolTransferStatistics rxData, ProtocolTransferStatistics txData) : base(rxData, txData)
        {
            string doFunction = "::" + className;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            // Copies of the given data, rebuilt through the full constructor.
            RxProtocolData = new ProtocolTransferStatistics(
                rxData.Bytes, rxData.TotalBytes, rxData.TotalPackets,
                rxData.LostBytes, rxData.TotalLostBytes, rxData.TotalLostPackets,
                rxData.Ticks, rxData.Protocol);

            // The full constructor stores Bytes and LostBytes through the base setters, so values
            // that already include overhead are not raised again, and it turns the elapsed Ticks
            // back into a start time measured from now. Each copy keeps the protocol of its
            // source.
            TxProtocolData = new ProtocolTransferStatistics(
                txData.Bytes, txData.TotalBytes, txData.TotalPackets,
                txData.LostBytes, txData.TotalLostBytes, txData.TotalLostPackets,
                txData.Ticks, txData.Protocol);
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        public ProtocolTranscieverStatistics(
            DataTransferStatistics rxData,
            DataTransferStatistics txData,
            ProtocolTransferStatistics rxProtocolData,
            ProtocolTransferStatistics txProtocolData
            ) : base(rxData, txData)
        {
            string doFunction = "::" + className;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            // Clones are stored, so later changes to the passed objects do not reach this
            // instance; the setters subscribe to the clones.
            this.RxProtocolData = rxProtocolData.Clone() as ProtocolTransferStatistics;
            this.TxProtocolData = txProtocolData.Clone() as ProtocolTransferStatistics;

            // The transmit side's protocol wins when it is known, else the receive side's; the
            // setter then writes that type into both sides, overwriting the other side's value.
            // When both are unknown, Protocol is not assigned here.
            if (this.TxProtocolData.Protocol != ProtocolTransferStatistics.ProtocolType.unknown)
            {
                this.Protocol = this.TxProtocolData.Protocol;
            }
            else if (this.RxProtocolData.Protocol != ProtocolTransferStatistics.ProtocolType.unknown)
            {
                this.Protocol = this.RxProtocolData.Protocol;
            }

        }

        /// <summary>
        /// Clear all statistics fields to default values
        /// </summary>
        public override void Clear()
        {
            string doFunction = "::" + nameof(Clear);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            RxProtocolData.Clear();
            TxProtocolData.Clear();

            base.Clear();
        }

        /// <summary>
        /// Produce a deep copy of this object. (shallow copy nuance)
        /// </summary>
        public override IDataTransfer Clone()
        {
            string doFunction = "::" + className + "::" + nameof(Clone);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            // Starts from a default instance and replaces every part with a clone through the
            // setters, which moves the change handlers onto the clones. Each cloned side keeps its
            // own protocol; nothing here copies this object's Protocol field into the copy.
            ProtocolTranscieverStatistics item = new ProtocolTranscieverStatistics();
            item.RxData = RxData.Clone() as DataTransferStatistics;
            item.TxData = TxData.Clone() as DataTransferStatistics;
            item.RxProtocolData = RxProtocolData.Clone() as ProtocolTransferStatistics;
            item.TxProtocolData = TxProtocolData.Clone() as ProtocolTransferStatistics;

            return item;
        }

        /// <summary>
        /// Get Hash code of public readable fields
        /// </summary>
        public override int GetHashCode()
        {
            string doFunction = "::" + nameof(GetHashCode);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            // Only the inherited hash is used; this matches Equals, because every equal pair must
            // also pass the inherited comparison.
            return base.GetHashCode();
        }

        /// <summary>
        /// Compare public fields of this object to param obj
        /// </summary>
        public override bool Equals(Object obj)
        {
            string doFunction = "::" + nameof(Equals);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            // If parameter is null return false.
            if (obj == null)
            {
                return false;
            }

            // Convert to ProtocolTranscieverStatistics type
            ProtocolTranscieverStatistics item = obj as ProtocolTranscieverStatistics;

            // If cast was unsuccessfull return false.
            if (item == null)
                return false;

            // Return the results of the equals function
            return equals(this, item);
        }

        /// <summary>
        /// Compare public fields for equality
        /// </summary>
        public virtual bool Equals(ProtocolTranscieverStatistics value)
        {
            string doFunction = "::" + nameof(Equals);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            // If parameter is null return false.
            if (value == null)
            {
                return false;
            }

            // Compare the parent fields for equality
            if (!base.Equals(value as DataTranscieverStatistics))
            {
                return false;
            }

            // Return the results of the equals function
            return equals(this, value);
        }

        /// <summary>
        /// Output object as string
        /// </summary>
        public override string ToString()
        {
            string doFunction = "::" + nameof(ToString);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            // Delegates to ToShortString, so both give the same text.
            return ToShortString();
        }

        /// <summary>
        /// Specialized data members output 
        /// </summary>
        public override string ToShortString()
        {
            string doFunction = "::" + nameof(ToShortString);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            // Lists the summed protocol figures, then each side with transmit before receive, then
            // the inherited summary; the averages use the N format, which groups thousands and
            // shows the culture's default number of decimals.
            return "ProtocolBytes: " + TotalProtocolBytes.ToString() +
                ", LostProtocolBytes: " + LostProtocolBytes.ToString() +
                ", AvgProtocolBps: " + AverageProtocolBytesPerSecond.ToString("N") +
                ", AvgProtocolBpd: " + AverageProtocolBytesPerDay.ToString("N") +
                ", TxProtocol[" + TxProtocolData.ToShortString() + "], RxProtocol[" + RxProtocolData.ToShortString() + "], " +
                base.ToShortString();
        }

        protected override void RxData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string doFunction = "::" + nameof(RxData_PropertyChanged);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            // A new Bytes or LostBytes value on the receive data is copied into RxProtocolData,
            // whose setter adds overhead when the value is positive: with TCP, 100 becomes 154
            // (100 + 14 + 20 + 20); with unknown it stays 100. Packet counts and other properties
            // are not mirrored.
            switch (e.PropertyName)
            {
                case nameof(RxData.Bytes):
                    RxProtocolData.Bytes = RxData.Bytes;
                    break;

                case nameof(RxData.LostBytes):
                    RxProtocolData.LostBytes = RxData.LostBytes;
                    break;

                case nameof(RxData.TotalPackets):
                    break;

                case nameof(RxData.TotalLostPackets):
                    break;

                default:
                    break;
            }
            ;

            // The inherited handling runs only after RxProtocolData holds the new value.
            base.RxData_PropertyChanged(sender, e);
        }

        protected override void TxData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string doFunction = "::" + nameof(TxData_PropertyChanged);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            // Same mirroring for the transmit side; a zero or negative value is passed on without
            // overhead.
            switch (e.PropertyName)
            {
                case nameof(TxData.Bytes):
                    TxProtocolData.Bytes = TxData.Bytes;
                    break;

                case nameof(TxData.LostBytes):
                    TxProtocolData.LostBytes = TxData.LostBytes;
                    break;

                case nameof(TxData.TotalPackets):
                    break;

                case nameof(TxData.TotalLostPackets):
                    break;

                default:
                    break;
            }
            ;

            base.TxData_PropertyChanged(sender, e);
        }

        private bool equals(ProtocolTranscieverStatistics a, ProtocolTranscieverStatistics b)
        {
            string doFunction = "::" + nameof(equals);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            // The inherited comparison runs first against b; a is this at each shown call site.
            // The protocol sides are then compared with ProtocolTransferStatistics.Equals, which
            // checks their counters through its own base and then their Protocol.
            if (!base.Equals(b as DataTranscieverStatistics)) { return false; }

            // If both are null, or both are same instance, return true.
            if (a == null && b == null) { return true; }

            // If one is null, but not both, return false.
            if (a == null || b == null) { return false; }

            if (!a.RxProtocolData.Equals(b.RxProtocolData)) { return false; }
            if (!a.TxProtocolData.Equals(b.TxProtocolData)) { return false; }

            return true;
        }


        private void rxProtocolData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string doFunction = "::" + nameof(rxProtocolData_PropertyChanged);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            // TotalBytes and LostBytes changes are relayed under their own names, with
            // RxProtocolData as the source, through the inherited two-argument OnPropertyChanged.
            // Any other change, such as Bytes or Protocol, is reported as one RxProtocolData
            // change.
            if ((e.PropertyName != nameof(RxProtocolData.TotalBytes)) && (e.PropertyName != nameof(RxProtocolData.LostBytes)))
            {
                OnPropertyChanged(nameof(RxProtocolData));
                return;
            }
            OnPropertyChanged(RxProtocolData, e.PropertyName);
        }

        /// <summary>
        /// Transmit counterpart of rxProtocolData_PropertyChanged, with the same filtering.
        /// </summary>
        private void txProtocolData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string doFunction = "::" + nameof(txProtocolData_PropertyChanged);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            if ((e.PropertyName != nameof(TxProtocolData.TotalBytes)) && (e.PropertyName != nameof(TxProtocolData.LostBytes)))
            {
                OnPropertyChanged(nameof(TxProtocolData));
                return;
            }
            OnPropertyChanged(TxProtocolData, e.PropertyName);
        }

    } // end class ProtocolTranscieverStatistics
} // end namespace CommonLibrary.Utilities
