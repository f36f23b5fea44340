using System;
using System.Diagnostics;
using System.Linq;
using System.Xml.Serialization;

namespace CommonLibrary.Utilities
{
    /// <summary>
    /// ProtocolTransferStatistics class captures data transfer data to and from a specific TCP/IP protocol data.
    /// </summary>
    public class ProtocolTransferStatistics : DataTransferStatistics, IProtocolTransferStatistics
    {
        /// <summary>
        /// Used as the prefix of every trace message this class writes.
        /// </summary>
        private const string className = nameof(ProtocolTransferStatistics);

        /// <summary>
        /// define the protocol supported
        /// </summary>
        public enum ProtocolType
        {
            /// <summary>
            /// Unknown adds no header overhead, so byte counts for an untyped instance are stored
            /// as given.
            /// </summary>
            unknown = -1,
            TCP,    // 54 bytes default header size: 14 + 20 + 20
            UDP,    // 46 bytes default header size: 14 + 20 + 12
            ICMP,   // 42 bytes default header size: 14 + 20 +  8
            /// <summary>
            /// The VPN members carry the inner header plus a UDP carrier and VPN header; see the
            /// encapsulation sizes below.
            /// </summary>
            VPN_TCP,
            VPN_UDP,
            VPN_ICMP

        }

        // Default overhead in bytes 
        /// <summary>
        /// Default ethernet header size
        /// </summary>
        private const int DEFAULT_ETHERNET_HEADER_SIZE = 14;
        /// <summary>
        /// Default IPv4 header size
        /// </summary>
        private const int DEFAULT_IPV4_HEADER_SIZE = 20;

        /// <summary>
        /// Default TCP header size (min) = 20, max = 40
        /// </summary>
        private const int DEFAULT_TCP_HEADER_SIZE = 20;
        /// <summary>
        /// Default Total TCP ethernet header size
        /// </summary>
        public const int DEFAULT_TOTAL_TCP_HEADER_SIZE = DEFAULT_ETHERNET_HEADER_SIZE + DEFAULT_IPV4_HEADER_SIZE + DEFAULT_TCP_HEADER_SIZE;

        /// <summary>
        /// default UDP header size
        /// </summary>
        private const int DEFAULT_UDP_HEADER_SIZE = 12;
        /// <summary>
        /// default total UDP ethernet header size
        /// </summary>
        public const int DEFAULT_TOTAL_UDP_HEADER_SIZE = DEFAULT_ETHERNET_HEADER_SIZE + DEFAULT_IPV4_HEADER_SIZE + DEFAULT_UDP_HEADER_SIZE;

        /// <summary>
        /// default ICMP header size
        /// </summary>
        private const int DEFAULT_ICMP_HEADER_SIZE = 8;
        /// <summary>
        /// default total ICMP ethernet header size
        /// </summary>
        public const int DEFAULT_TOTAL_ICMP_HEADER_SIZE = DEFAULT_ETHERNET_HEADER_SIZE + DEFAULT_IPV4_HEADER_SIZE + DEFAULT_ICMP_HEADER_SIZE;



        /// <summary>
        /// Default VPN overhead size
        /// </summary>
        private const int DEFAULT_VPN_OVERHEAD_SIZE = 6;
        /// <summary>
        /// DEfault Total VPN header size = 46 bytes UDP carrier + 6 bytes VPN header = 52 bytes
        /// </summary>
        private const int DEFAULT_TOTAL_VPN_HEADER_SIZE = DEFAULT_TOTAL_UDP_HEADER_SIZE + DEFAULT_VPN_OVERHEAD_SIZE;

        /// <summary>
        /// Default Total VPN + UDP protocol header size = 52 bytes VPN header + 46 bytes UDP header = 98 bytes
        /// </summary>
        public const int DEFAULT_TOTAL_VPN_UDP_ENCAPSULATION_SIZE = DEFAULT_TOTAL_VPN_HEADER_SIZE + DEFAULT_TOTAL_UDP_HEADER_SIZE;
        /// <summary>
        /// Default Total VPN + TCP protocol header size = 52 bytes VPN header + 54 bytes TCP header = 106 bytes
        /// </summary>
        public const int DEFAULT_TOTAL_VPN_TCP_ENCAPSULATION_SIZE = DEFAULT_TOTAL_VPN_HEADER_SIZE + DEFAULT_TOTAL_TCP_HEADER_SIZE;
        /// <summary>
        /// Defualt Total VPN + ICMP protocol header size = 52 bytes VPN header + 42 bytes ICMP header = 94 bytes
        /// </summary>
        public const int DEFAULT_TOTAL_VPN_ICMP_ENCAPSULATION_SIZE = DEFAULT_TOTAL_VPN_HEADER_SIZE + DEFAULT_TOTAL_ICMP_HEADER_SIZE;


        // private protocol field
        private ProtocolType protocol;

        /// <summary>
        /// Excluded from XML serialization because the setter adds overhead, so reading back a
        /// serialized value would add it a second time.
        /// </summary>
        [XmlIgnore]
        public override int Bytes
        {
            get => base.Bytes;

            set
            {
                // Zero and negative values are stored as given, with no overhead, so a reset to
                // zero stays zero.
                if (value <= 0)
                {
                    base.Bytes = value;
                }
                else
                {
                    // Overhead is added once per assignment, so each set is treated as one packet.
                    // For TCP, setting 1000 stores 1054 (1000 + 14 + 20 + 20).
                    int overHead = getOverHead();
                    base.Bytes = value + overHead;
                }
            }
        }

        /// <summary>
        /// Excluded from XML serialization for the same reason as Bytes: the setter adds protocol
        /// overhead.
        /// </summary>
        [XmlIgnore]
        public override int LostBytes
        {
            get => base.LostBytes;

            set
            {
                // Zero and negative values bypass the overhead, matching the Bytes setter.
                if (value <= 0)
                {
                    base.LostBytes = value;
                }
                else
                {
                    // For VPN_UDP, setting 100 stores 198 (100 + 52 VPN header + 46 UDP header).
                    int overHead = getOverHead();
                    base.LostBytes = value + overHead;
                }
            }
        }

        /// <summary>
        /// Get/Set a Protocol used in transfer statistics
        /// </summary>
        [XmlIgnore]
        public ProtocolType Protocol
        {
            get => protocol;

            set
            {
                // A change is raised only when the value differs, so setting the same protocol
                // again notifies no one.
                if (protocol == value)
                {
                    return;
                }
                protocol = value;
                OnPropertyChanged(nameof(Protocol));
            }
        }

        // constructors
        /// <summary>
        /// default constructor
        /// </summary>
        public ProtocolTransferStatistics() : base()
        {
            string doFunction = "::" + className;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);
            // Set explicitly so listeners see a known starting value and overhead resolves to
            // zero.
            Protocol = ProtocolType.unknown;
        }

        /// <summary>
        /// parameterized constructor with protocol type
        /// </summary>
        public ProtocolTransferStatistics(ProtocolType protocol) : base()
        {
            string doFunction = "::" + className;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);
            Protocol = protocol;
        }

        /// <summary>
        /// Parameterized constructor with all data items
        /// </summary>
        public ProtocolTransferStatistics(
            int bytes, long totalBytes, int totalPackets,
            int lostBytes, long totalLostBytes, int totalLostPackets,
            long ticks, ProtocolType protocol) : base()
        {
            string doFunction = "::" + className;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            Protocol = protocol;
            // A ticks value of zero or less leaves StartTicks at zero rather than at a time in the
            // future.
            StartTicks = 0L;
            if(ticks > 0L)
            {
                // The elapsed ticks are turned back into a start time, so the copy's elapsed time
                // matches the source at the moment of construction.
                StartTicks = DateTime.Now.Ticks - ticks;
            }
            // Assigned through the base, like LostBytes below, so that no overhead is added to a
            // value that already includes it.
            base.Bytes = bytes;
            TotalPackets = totalPackets;
            // Assigned through the base so that no overhead is added to a value that already
            // includes it.
            base.LostBytes = lostBytes;
            TotalLostPackets = totalLostPackets;
            TotalLostBytes = totalLostBytes;
            TotalBytes = totalBytes;
        }

        public override void Clear()
        {
            string doFunction = "::" + nameof(Clear);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);
            base.Clear();
        }

        public override IDataTransfer Clone()
        {
            string doFunction = "::" + className + "::" + nameof(Clone);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);
            // Copies through the full constructor, so the copy goes through the same Bytes setter
            // and its start time is rebuilt from the current elapsed ticks.
            ProtocolTransferStatistics item = new ProtocolTransferStatistics(
                Bytes,
                TotalBytes,
                TotalPackets,
                LostBytes,
                TotalLostBytes,
                TotalLostPackets,
                Ticks,
                this.Protocol
                );
            return item;
        }

        public override int GetHashCode()
        {
            string doFunction = "::" + nameof(GetHashCode);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);
            // Protocol is not part of the hash, so instances that differ only by protocol share a
            // hash code.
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

            // Convert to ProtocolTransferStatistics instance
            ProtocolTransferStatistics item = obj as ProtocolTransferStatistics;

            // If cast was unsuccessfull return false.
            if (item == null)
                return false;

            // Return the results of the equals function
            return equals(this, item);
        }

        /// <summary>
        /// Compares the base fields first, then the protocol through the private equals.
        /// </summary>
        public virtual bool Equals(ProtocolTransferStatistics value)
        {
            string doFunction = "::" + nameof(Equals);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            // If parameter is null return false.
            if (value == null)
            {
                return false;
            }

            // Compare the parent fields for equality
            if (!base.Equals(value as DataTransferStatistics))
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
            return Protocol.ToString() + ": " + base.ToString();
        }

        private bool equals(ProtocolTransferStatistics a, ProtocolTransferStatistics b)
        {
            string doFunction = "::" + nameof(equals);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            // The base comparison runs before the null checks below, so those checks only act when
            // the base comparison passes.
            if (!base.Equals(b as DataTransferStatistics)) { return false; }

            // If both are null, or both are same instance, return true.
            if (a == null && b == null) { return true; }

            // If one is null, but not both, return false.
            if (a == null || b == null) { return false; }

            // Protocol is the only field this class adds to equality.
            if (a.Protocol != b.Protocol) { return false; }

            return true;
        }

        /// <summary>
        /// Returns the header bytes added to each positive Bytes or LostBytes assignment for the
        /// current protocol; any value not listed gives 0.
        /// </summary>
        private int getOverHead()
        {
            string doFunction = "::" + nameof(getOverHead);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.MsgId.LIB_SOCKET_ADDRESS_NOTIFICATION_ADDED, className + doFunction);

            switch (this.Protocol)
            {
                case ProtocolType.ICMP:
                    return DEFAULT_TOTAL_ICMP_HEADER_SIZE;

                case ProtocolType.TCP:
                    return DEFAULT_TOTAL_TCP_HEADER_SIZE;

                case ProtocolType.UDP:
                    return DEFAULT_TOTAL_UDP_HEADER_SIZE;

                case ProtocolType.unknown:
                    return 0;

                // 52 VPN header bytes plus 42 ICMP header bytes, 94 in all.
                case ProtocolType.VPN_ICMP:
                    return DEFAULT_TOTAL_VPN_ICMP_ENCAPSULATION_SIZE;

                // 52 plus 54, 106 in all.
                case ProtocolType.VPN_TCP:
                    return DEFAULT_TOTAL_VPN_TCP_ENCAPSULATION_SIZE;

                // 52 plus 46, 98 in all.
                case ProtocolType.VPN_UDP:
                    return DEFAULT_TOTAL_VPN_UDP_ENCAPSULATION_SIZE;
                default:
                    return 0;
            }
        }

    } // end class ProtocolTransferStatistics
} // end namespace CommonLibrary.Utilities
