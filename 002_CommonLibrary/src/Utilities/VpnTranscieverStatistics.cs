/*
 * Adds a third pair of counters for VPN-encapsulated traffic on top of the payload and protocol
 * pairs of ProtocolTranscieverStatistics. The Protocol override maps ICMP, TCP and UDP to their
 * VPN variants for the VPN pair while passing the plain value to the base, so one payload byte
 * count becomes two estimates with different header overhead. Each Bytes or LostBytes change on
 * the inherited Rx or Tx data is mirrored into the VPN side first and then handed to the base
 * override, which mirrors it into the protocol side. Changes raised by the VPN objects are relayed
 * the same way as those of the protocol objects.
 */
using System;
using System.Diagnostics;
using System.ComponentModel;
using System.Xml.Serialization;

namespace CommonLibrary.Utilities
{
    /// <summary>
    /// Vpn Transciever Statistics
    /// </summary>
    public class VpnTranscieverStatistics : ProtocolTranscieverStatistics, IVpnTranscieverStatistics
    {
        private const string className = nameof(VpnTranscieverStatistics);

        // private fields
        private ProtocolTransferStatistics rxVpnData;
        /// <summary>
        /// Transmit VPN counters; like rxVpnData, assign them through TxVpnData so the handler
        /// follows the object.
        /// </summary>
        private ProtocolTransferStatistics txVpnData;

        [XmlIgnore]
        public override ProtocolTransferStatistics.ProtocolType Protocol
        {
            get => base.Protocol;

            set
            {
                ProtocolTransferStatistics.ProtocolType protocol = value;
                // Example: TCP gives the VPN sides VPN_TCP, whose overhead is 106 bytes (a 46-byte
                // UDP carrier plus 6 VPN bytes, then 54 TCP bytes), while the base gives the
                // protocol sides TCP with 54. unknown and values that are already VPN variants
                // pass through unchanged.
                switch (value)
                {
                    case ProtocolTransferStatistics.ProtocolType.ICMP:
                        protocol = ProtocolTransferStatistics.ProtocolType.VPN_ICMP;
                        break;
                    case ProtocolTransferStatistics.ProtocolType.TCP:
                        protocol = ProtocolTransferStatistics.ProtocolType.VPN_TCP;
                        break;
                    case ProtocolTransferStatistics.ProtocolType.UDP:
                        protocol = ProtocolTransferStatistics.ProtocolType.VPN_UDP;
                        break;
                    default:
                        break;
                }
                // The VPN sides are null while the base constructor assigns Protocol, because this
                // override already runs then, before they are created.
                if (RxVpnData != null)
                {
                    RxVpnData.Protocol = protocol;
                }
                if (TxVpnData != null)
                {
                    TxVpnData.Protocol = protocol;
                }
                // The base receives the unmapped value, so Protocol reads back what was assigned,
                // not the VPN variant, and the base pushes it into the protocol sides. The VPN
                // sides are updated even when the base finds no change.
                base.Protocol = value;
            }
        }


        [XmlIgnore]
        public long TotalVpnBytes
        {
            // Sums both VPN sides' TotalBytes; the setter exists only to throw.
            get => RxVpnData.TotalBytes + TxVpnData.TotalBytes;

            protected set => throw new NotSupportedException();
        }

        [XmlIgnore]
        public long LostVpnBytes
        {
            // Uses LostBytes of each VPN side rather than TotalLostBytes, and writing it throws.
            get => RxVpnData.LostBytes + TxVpnData.LostBytes;

            set => throw new NotSupportedException();
        }

        [XmlIgnore]
        public double AverageVpnBytesPerSecond
        {
            get
            {
                // Same zero-time guard as the protocol averages: 0 or less returns 0, and 5,300
                // VPN bytes over 100 seconds gives 53.0.
                double dt = Time.TotalSeconds;
                if (dt <= 0.0)
                {
                    return 0.0;
                }

                return ((double)TotalVpnBytes / dt);
            }
        }

        [XmlIgnore]
        public double AverageVpnBytesPerDay
        {
            get
            {
                // Per day: 5,300 VPN bytes over 2 days gives 2,650.0.
                double dt = Time.TotalDays;
                if (dt <= 0.0)
                {
                    return 0.0;
                }

                return ((double)TotalVpnBytes / dt);
            }
        }

        [XmlIgnore]
        public ProtocolTransferStatistics RxVpnData
        {
            get => rxVpnData;

            // The handler is detached from the old object before it is attached to the new one, so
            // a replaced object stops relaying changes.
            protected set
            {
                if (rxVpnData != null)
                {
                    rxVpnData.PropertyChanged -= new PropertyChangedEventHandler(rxVpnData_PropertyChanged);
                }
                rxVpnData = value;
                if (rxVpnData != null)
                {
                    rxVpnData.PropertyChanged += new PropertyChangedEventHandler(rxVpnData_PropertyChanged);
                }
            }
        }

        [XmlIgnore]
        public ProtocolTransferStatistics TxVpnData
        {
            get => txVpnData;

            protected set
            {
                if (txVpnData != null)
                {
                    txVpnData.PropertyChanged -= new PropertyChangedEventHandler(txVpnData_PropertyChanged);
                }
                txVpnData = value;
                if (txVpnData != null)
                {
                    txVpnData.PropertyChanged += new PropertyChangedEventHandler(txVpnData_PropertyChanged);
                }
            }
        }

        /// <summary>
        /// Runs after the base constructor, which already set Protocol to unknown through the
        /// override while both VPN sides were null. The new sides start as unknown themselves, so
        /// no VPN mapping applies until Protocol is set again.
        /// </summary>
        public VpnTranscieverStatistics() : base()
        {
            string doFunction = "::" + nameof(ProtocolTranscieverStatistics);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            RxVpnData = new ProtocolTransferStatistics();
            TxVpnData = new ProtocolTransferStatistics();
        }

        /// <summary>
        /// The base makes the payload and protocol copies. The VPN sides are further copies of the
        /// same inputs, so each starts with its source's Protocol and byte values as they are, not
        /// with the VPN variant and its overhead.
        /// </summary>
        public VpnTranscieverStatistics(ProtocolTransferStatistics rxData, ProtocolTransferStatistics txData) : base(rxData, txData)
        {
            string doFunction = "::" + className;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            RxVpnData = new ProtocolTransferStatistics(
                rxData.Bytes, rxData.TotalBytes, rxData.TotalPackets,
                rxData.LostBytes, rxData.TotalLostBytes, rxData.TotalLostPackets,
                rxData.Ticks, rxData.Protocol);

            TxVpnData = new ProtocolTransferStatistics(
                txData.Bytes, txData.TotalBytes, txData.TotalPackets,
                txData.LostBytes, txData.TotalLostBytes, txData.TotalLostPackets,
                txData.Ticks, txData.Protocol);
        }

        /// <summary>
        /// The base call clones the payload and protocol data and may set Protocol through the
        /// override while the VPN sides are still null. The VPN sides are then cloned from the
        /// arguments and keep whatever Protocol those carry.
        /// </summary>
        public VpnTranscieverStatistics(
            DataTransferStatistics rxData, 
            DataTransferStatistics txData, 
            ProtocolTransferStatistics rxProtocolData, 
            ProtocolTransferStatistics txProtocolData,
            ProtocolTransferStatistics rxVpnData,
            ProtocolTransferStatistics txVpnData
            ) : base(rxData, txData, rxProtocolData, txProtocolData)
        {
            string doFunction = "::" + className;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            this.RxVpnData = rxVpnData.Clone() as ProtocolTransferStatistics;
            this.TxVpnData = txVpnData.Clone() as ProtocolTransferStatistics;

        }

        public override void Clear()
        {
            string doFunction = "::" + nameof(Clear);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            // The VPN sides are cleared first, then the base clears the protocol and payload data.
            RxVpnData.Clear();
            TxVpnData.Clear();

            base.Clear();
        }

        public override IDataTransfer Clone()
        {
            string doFunction = "::" + className + "::" + nameof(Clone);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            // Each of the six parts is replaced with a clone through its setter, which moves the
            // change handlers onto the clones.
            VpnTranscieverStatistics item = new VpnTranscieverStatistics();
            item.RxData = RxData.Clone() as DataTransferStatistics;
            item.TxData = TxData.Clone() as DataTransferStatistics;
            item.RxProtocolData = RxProtocolData.Clone() as ProtocolTransferStatistics;
            item.TxProtocolData = TxProtocolData.Clone() as ProtocolTransferStatistics;
            item.RxVpnData = RxVpnData.Clone() as ProtocolTransferStatistics;
            item.TxVpnData = TxVpnData.Clone() as ProtocolTransferStatistics;

            return item;
        }

        public override int GetHashCode()
        {
            string doFunction = "::" + nameof(GetHashCode);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            // The hash comes from the base chain only. This matches Equals, which requires the
            // base comparison to pass.
            return base.GetHashCode();
        }

        public override bool Equals(Object obj)
        {
            string doFunction = "::" + nameof(Equals);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            // If parameter is null return false.
            if (obj == null)
            {
                return false;
            }

            // Convert to VpnTranscieverStatistics type
            VpnTranscieverStatistics item = obj as VpnTranscieverStatistics;

            // If cast was unsuccessfull return false.
            if (item == null)
                return false;

            // Return the results of the equals function
            return equals(this, item);
        }

        public virtual bool Equals(VpnTranscieverStatistics value)
        {
            string doFunction = "::" + nameof(Equals);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            // If parameter is null return false.
            if (value == null)
            {
                return false;
            }

            // Compare the parent fields for equality
            if (!base.Equals(value as ProtocolTranscieverStatistics))
            {
                return false;
            }

            // Return the results of the equals function
            return equals(this, value);
        }

        public override string ToString()
        {
            string doFunction = "::" + nameof(ToString);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            // Unlike ToShortString, this builds a flat summary of totals and averages for each
            // level and lists the inherited Rx and Tx data. It leaves out the per-side VPN and
            // protocol objects, the lost VPN and protocol bytes, and the per-second VPN and
            // protocol averages.
            return "VpnBytes: " + TotalVpnBytes.ToString() +
                ", AvgVpnBpd: " + AverageVpnBytesPerDay.ToString("N") +
                ", ProtocolBytes: " + TotalProtocolBytes.ToString() +
                ", AvgProtocolBpd: " + AverageProtocolBytesPerDay.ToString("N") +
                ", Bytes: " + TotalBytes.ToString() +
                ", Packets: " + TotalPackets.ToString() +
                ", LostBytes: " + LostBytes.ToString() +
                ", LostPackets: " + TotalLostPackets.ToString() +
                ", AvgBps: " + AverageBytesPerSecond.ToString("N") +
                ", AvgBpd: " + AverageBytesPerDay.ToString("N") +
                ", TxData[" + TxData.ToShortString() + "], RxData[" + RxData.ToShortString() + "]";
        }

        public override string ToShortString()
        {
            string doFunction = "::" + nameof(ToShortString);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            // VPN figures come first, and the base appends the protocol and inherited parts.
            return "VpnBytes: " + TotalVpnBytes.ToString() +
                ", LostVpnBytes: " + LostVpnBytes.ToString() +
                ", AvgVpnBps: " + AverageVpnBytesPerSecond.ToString("N") +
                ", AvgVpnBpd: " + AverageVpnBytesPerDay.ToString("N") +
                ", TxVpn[" + TxVpnData.ToShortString() + "], RxVpn[" + RxVpnData.ToShortString() + "], " +
                base.ToShortString();
        }

        protected override void RxData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string doFunction = "::" + nameof(RxData_PropertyChanged);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            // A new receive Bytes or LostBytes value goes into RxVpnData first. After Protocol was
            // set to UDP the VPN side holds VPN_UDP, so 100 bytes become 198 (100 + 52 + 46).
            switch (e.PropertyName)
            {
                case nameof(RxData.Bytes):
                    RxVpnData.Bytes = RxData.Bytes;
                    break;

                case nameof(RxData.LostBytes):
                    RxVpnData.LostBytes = RxData.LostBytes;
                    break;

                case nameof(RxData.TotalPackets):
                    break;

                case nameof(RxData.TotalLostPackets):
                    break;

                default:
                    break;
            }
            ;

            // The base override then copies the same payload value into RxProtocolData (UDP adds
            // 46, giving 146) and passes the event on to its own base.
            base.RxData_PropertyChanged(sender, e);
        }

        protected override void TxData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string doFunction = "::" + nameof(TxData_PropertyChanged);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            // Transmit counterpart: TxVpnData is updated first, then the protocol side through the
            // base.
            switch (e.PropertyName)
            {
                case nameof(TxData.Bytes):
                    TxVpnData.Bytes = TxData.Bytes;
                    break;

                case nameof(TxData.LostBytes):
                    TxVpnData.LostBytes = TxData.LostBytes;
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

        private bool equals(VpnTranscieverStatistics a, VpnTranscieverStatistics b)
        {
            string doFunction = "::" + nameof(equals);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            // The full base comparison, including the protocol sides, runs before the VPN sides
            // are compared.
            if (!base.Equals(b as ProtocolTranscieverStatistics)) { return false; }

            // If both are null, or both are same instance, return true.
            if (a == null && b == null) { return true; }

            // If one is null, but not both, return false.
            if (a == null || b == null) { return false; }

            if (!a.RxVpnData.Equals(b.RxVpnData)) { return false; }
            if (!a.TxVpnData.Equals(b.TxVpnData)) { return false; }

            return true;
        }

        private void rxVpnData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string doFunction = "::" + nameof(rxVpnData_PropertyChanged);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            // TotalBytes and LostBytes are relayed under their own names with RxVpnData as the
            // source; anything else becomes one RxVpnData change.
            if ((e.PropertyName != nameof(RxVpnData.TotalBytes)) && (e.PropertyName != nameof(RxVpnData.LostBytes)))
            {
                OnPropertyChanged(nameof(RxVpnData));
                return;
            }
            OnPropertyChanged(RxVpnData, e.PropertyName);
        }

        private void txVpnData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string doFunction = "::" + nameof(txVpnData_PropertyChanged);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            // Transmit counterpart of rxVpnData_PropertyChanged, with the same filtering.
            if ((e.PropertyName != nameof(TxVpnData.TotalBytes)) && (e.PropertyName != nameof(TxVpnData.LostBytes)))
            {
                OnPropertyChanged(nameof(TxVpnData));
                return;
            }
            OnPropertyChanged(TxVpnData, e.PropertyName);
        }

    } // end class VpnTranscieverStatistics
} // end namespace CommonLibrary.Utilities
