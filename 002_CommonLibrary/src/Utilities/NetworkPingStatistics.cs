/*
 * Accumulates statistics for a series of ICMP echo results sent to one address. AddSample takes
 * each result's status, round-trip time, byte counts and tick stamp. It updates a per-status
 * counter list, the round-trip aggregates, six transfer-statistics objects and two interval
 * trackers that switch between available and unavailable spans. Rates, availability percentages
 * and lost-byte figures are computed on each read from those stored values and the elapsed Time.
 * Reset rebuilds every counter and must run before any member touches replyStatus, which is why
 * the parameterless constructor calls it. The other two constructors copy another instance or
 * rebuild one from stored totals, while Equals, GetDifferences and ToString compare or report the
 * accumulated state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Xml.Serialization;

namespace CommonLibrary.Utilities
{
    /// <summary>
    /// Count, Ticks, StartTicks, StopTicks, IntervalTicks, IsRunning and Time are used throughout
    /// but not declared here; the copy constructor treats the tick values as IntervalBase state,
    /// and every rate and percentage below divides by them.
    /// </summary>
    public class NetworkPingStatistics : IntervalBase, INetworkPingStatistics
    {
        /// <summary>
        /// Prefix for every trace message written by this class, joined to a per-method suffix such
        /// as "::Reset".
        /// </summary>
        public const string className = nameof(NetworkPingStatistics);

        #region private data

        // indices of the reply status counters
        private enum ipStatus : int
        {
            /// <summary>
            /// These values are positions in replyStatus, not IPStatus codes. They run from 0 to 22
            /// with Success at 0 and Unknown at 3, so DestinationScopeMismatch + 1 gives the 23
            /// slots that Reset allocates. Adding a status means adding a value after 22 and
            /// matching cases in AddSample and getMostCommonFailure.
            /// </summary>
            Unknown = 3,
            Success = 0,

            DestinationNetworkUnreachable = 1,
            DestinationHostUnreachable = 2,
            //windows "IcmpSendEcho" reports this code as DestinationProtocolUnreachable
            DestinationProhibitedOrDestinationProtocolUnreachable = 4,
            DestinationPortUnreachable = 5,
            NoResources = 6,
            BadOption = 7,
            HardwareError = 8,
            PacketTooBig = 9,
            TimedOut = 10,
            BadRoute = 11,
            TtlExpired = 12,
            TtlReassemblyTimeExceeded = 13,
            ParameterProblem = 14,
            SourceQuench = 15,
            BadDestination = 16,
            DestinationUnreachable = 17,
            TimeExceeded = 18,
            BadHeader = 19,
            UnrecognizedNextHeader = 20,
            IcmpError = 21,
            DestinationScopeMismatch = 22,
        }

        /// <summary>
        /// Holds one counter per ipStatus position; slot 0 is also the storage behind
        /// PingsSucceeded. Reset replaces the whole list, so a ReplyStatus wrapper taken before a
        /// Reset still views the old list.
        /// </summary>
        private List<int> replyStatus;

        #endregion

        #region XML data (nodes)

        /// <summary>
        /// GetDifferences uses these strings as Hashtable keys; most equal the property name
        /// through nameof, so renaming a property changes the key.
        /// </summary>
        private const string XML_IpAddress = nameof(IpAddress);

        // total, bytes transferred (tx and rx)
        private const string XML_Bytes = nameof(Bytes);
        private const string XML_TotalBytes = nameof(TotalBytes);
        private const string XML_TotalPackets = nameof(TotalPackets);
        private const string XML_LostBytes = nameof(LostBytes);
        private const string XML_TotalLostBytes = nameof(TotalLostBytes);
        private const string XML_TotalLostPackets = nameof(TotalLostPackets);
        private const string XML_RxData = nameof(RxData);
        private const string XML_TxData = nameof(TxData);

        // total, bytes transferred, minus any protocol overhead (tx and rx)
        private const string XML_Protocol = nameof(Protocol);
        private const string XML_TotalProtocolBytes = nameof(TotalProtocolBytes);
        private const string XML_LostProtocolBytes = "LostProtocolProtocolBytes";
        private const string XML_RxProtocolData = nameof(RxProtocolData);
        private const string XML_TxProtocolData = nameof(TxProtocolData);

        // total, VPN bytes transferred
        private const string XML_TotalVpnBytes = nameof(TotalVpnBytes);
        private const string XML_LostVpnBytes = nameof(LostVpnBytes);
        private const string XML_RxVpnData = nameof(RxVpnData);
        private const string XML_TxVpnData = nameof(TxVpnData);

        private const string XML_AverageRoundtripTime = nameof(AverageRoundtripTime);
        private const string XML_RoundtripTime = nameof(RoundtripTime);
        private const string XML_MaxRoundtripTime = nameof(MaxRoundtripTime);
        private const string XML_MinRoundtripTime = nameof(MinRoundtripTime);
        private const string XML_TotalRoundtripTime = nameof(TotalRoundtripTime);
        private const string XML_Count = nameof(Count);
        private const string XML_PingsFailed = nameof(PingsFailed);
        private const string XML_PingsSucceeded = nameof(PingsSucceeded);
        private const string XML_ReplyStatus = nameof(ReplyStatus);
        private const string XML_LastStatus = nameof(LastStatus);
        private const string XML_MostCommonFailure = nameof(MostCommonFailure);

        // unique statistics
        private const string XML_PingRate = nameof(PingRate);
        private const string XML_PingsPerMinute = nameof(PingsPerMinute);
        private const string XML_TotalAvailability = nameof(TotalAvailability);
        private const string XML_AvailabilityStatistics = nameof(AvailabilityStatistics);
        private const string XML_TotalUnavailability = nameof(TotalUnavailability);
        private const string XML_UnavailabilityStatistics = nameof(UnavailabilityStatistics);

        #endregion

        #region public members

        private string ipAddress;
        /// <summary>
        /// Changing the address clears all accumulated statistics, but only when the previous
        /// address was non-empty and not 0.0.0.0. The first assignment after construction, from
        /// String.Empty, keeps the counters, and assigning the same value again does nothing.
        /// </summary>
        public virtual string IpAddress
        {
            get { return ipAddress; }
            set
            {
                if (ipAddress != value)
                {
                    if (!String.IsNullOrEmpty(ipAddress) && ipAddress != "0.0.0.0")
                    {
                        // Reset runs before the new address is stored, so the new address survives
                        // the reset.
                        Reset();
                    }
                    ipAddress = value;
                }
            }
        }

        /// <summary>
        /// Sum total of bytes transmitted (Tx) and bytes received (Rx)
        /// </summary>
        /// 
        public int Bytes
        {
            get
            {
                // Adds the current Bytes values of the two datagram objects; AddSample writes them
                // only when a count is positive.
                return TxData.Bytes + RxData.Bytes;
            }
        }

        /// <summary>
        /// Sum total of bytes transmitted (Tx) and bytes received (Rx)
        /// </summary>
        /// 
        public long TotalBytes
        {
            get
            {
                // Stored in a long because these are running totals across all samples.
                return TxData.TotalBytes + RxData.TotalBytes;
            }
        }

        /// <summary>
        /// Sum total of packets transmitted (Tx) and packets received (Rx)
        /// </summary>
        /// 
        public int TotalPackets
        {
            get
            {
                // For example, 10 sent and 7 received gives 17.
                return TxData.TotalPackets + RxData.TotalPackets;
            }
        }

        /// <summary>
        /// Datagram transfer in Bytes/second
        /// </summary>
        /// 
        [XmlIgnore()] // DO NOT SERIALIZE (SerializeXmlHash)
        public double AverageBytesPerSecond
        {
            get
            {
                // With zero or negative elapsed time, as before any sample, the getter returns 0
                // instead of dividing. For example, 6400 total bytes over 32 s gives 200.0.
                double seconds = Time.TotalSeconds;
                if (seconds <= 0.0)
                {
                    return 0.0;
                }
                return (TotalBytes / seconds);
            }
        }

        /// <summary>
        /// Average bytes per day
        /// </summary>
        /// 
        [XmlIgnore()] // DO NOT SERIALIZE (SerializeXmlHash)
        public double AverageBytesPerDay
        {
            get
            {
                // For example, 1,000,000 total bytes over half a day gives 2,000,000.0.
                double days = Time.TotalDays;
                if (days <= 0.0)
                {
                    return 0.0;
                }
                return (TotalBytes / days);
            }
        }

        /// <summary>
        /// Sum total of bytes lost, transmitted (Tx) and received (Rx)
        /// </summary>
        /// 
        public int LostBytes
        {
            get
            {
                // Adds the lost figures held by the Tx and Rx objects, which AddSample fills on
                // the receive side when a reply carries no bytes.
                return TxData.LostBytes + RxData.LostBytes;
            }
        }

        /// <summary>
        /// Calculated value of total bytes not acknowledged,
        /// a difference between total bytes sent (Tx)
        /// and total bytes received (Rx)
        /// </summary>
        /// 
        public long TotalLostBytes
        {
            get
            {
                // A positive value counts bytes sent that never came back; the value goes negative
                // if the Rx total is larger than the Tx total.
                return TxData.TotalBytes - RxData.TotalBytes;
            }
        }

        /// <summary>
        /// Calculated value of total packets with no acknowledgement,
        /// a difference between total packets sent (Tx) and packets received (Rx)
        /// </summary>
        /// 
        public int TotalLostPackets
        {
            get
            {
                // For example, 10 packets sent and 7 received gives 3.
                return TxData.TotalPackets - RxData.TotalPackets;
            }
        }

        /// <summary>
        /// Reset, the copy constructor or the totals constructor assigns this; every derived byte
        /// property reads it without a null check.
        /// </summary>
        public DataTransferStatistics RxData { get; protected set; }

        public DataTransferStatistics TxData { get; protected set; }

        /// <summary>
        /// Reads always return ICMP and writes are accepted and discarded, so callers or
        /// serializers may assign it with no effect.
        /// </summary>
        public ProtocolTransferStatistics.ProtocolType Protocol
        {
            get
            {
                return ProtocolTransferStatistics.ProtocolType.ICMP;
            }
            set
            {
                // the protocol is always ICMP
            }
        }


        /// <summary>
        /// Sum total of bytes transmitted (Tx) and bytes received (Rx) - minus protocol overhead
        /// </summary>
        /// 
        public long TotalProtocolBytes
        {
            get
            {
                // Reads the ICMP-typed pair, which AddSample feeds with the same byte counts as
                // the datagram pair.
                return TxProtocolData.TotalBytes + RxProtocolData.TotalBytes;
            }
        }

        /// <summary>
        /// Sum total of bytes lost, transmitted (Tx) and received (Rx) - minus protocol overhead
        /// </summary>
        /// 
        public long LostProtocolBytes
        {
            get
            {
                // The same sum as LostBytes, read from the protocol pair and widened to long.
                return TxProtocolData.LostBytes + RxProtocolData.LostBytes;
            }
        }

        /// <summary>
        /// Datagram transfer in Bytes/second
        /// </summary>
        /// 
        public double AverageProtocolBytesPerSecond
        {
            get
            {
                // This uses the same zero-time guard as AverageBytesPerSecond, applied to the
                // protocol total.
                double seconds = Time.TotalSeconds;
                if (seconds <= 0.0)
                {
                    return 0.0;
                }
                return (TotalProtocolBytes / seconds);
            }
        }

        /// <summary>
        /// Average protocol bytes per day
        /// </summary>
        /// 
        public double AverageProtocolBytesPerDay
        {
            get
            {
                double days = Time.TotalDays;
                // Same zero-time guard as AverageBytesPerDay, applied to the protocol total.
                if (days <= 0.0)
                {
                    return 0.0;
                }
                return (TotalProtocolBytes / days);
            }
        }

        /// <summary>
        /// Reset creates this pair as ICMP; the totals constructor creates it with the same
        /// arguments as the datagram pair.
        /// </summary>
        public ProtocolTransferStatistics RxProtocolData { get; protected set; }

        public ProtocolTransferStatistics TxProtocolData { get; protected set; }

        /// <summary>
        /// Sum total of bytes transmitted (Tx) and bytes received (Rx) - minus VPN overhead
        /// </summary>
        /// 
        public long TotalVpnBytes
        {
            get
            {
                // Reads the VPN_ICMP-typed pair. It gets the same byte values as the other two
                // pairs, so it differs from them only in the protocol type it carries.
                return TxVpnData.TotalBytes + RxVpnData.TotalBytes;
            }
        }

        /// <summary>
        /// Sum total of bytes lost, transmitted (Tx) and received (Rx) - minus VPN overhead
        /// </summary>
        /// 
        public long LostVpnBytes
        {
            get
            {
                return TxVpnData.LostBytes + RxVpnData.LostBytes;
            }
        }

        /// <summary>
        /// Datagram transfer in Bytes/second
        /// </summary>
        /// 
        public double AverageVpnBytesPerSecond
        {
            get
            {
                // Same zero-time guard as the other per-second rates, applied to the VPN total.
                double seconds = Time.TotalSeconds;
                if (seconds <= 0.0)
                {
                    return 0.0;
                }
                return (TotalVpnBytes / seconds);
            }
        }

        /// <summary>
        /// Average VPN bytes per day
        /// </summary>
        /// 
        public double AverageVpnBytesPerDay
        {
            get
            {
                // Same zero-time guard as the other per-day rates, applied to the VPN total.
                double days = Time.TotalDays;
                if (days <= 0.0)
                {
                    return 0.0;
                }
                return (TotalVpnBytes / days);
            }
        }

        public ProtocolTransferStatistics RxVpnData { get; protected set; }

        public ProtocolTransferStatistics TxVpnData { get; protected set; }

        /// <summary>
        /// This reflects successful replies only: TotalRoundtripTime divided by PingsSucceeded and
        /// rounded to the nearest integer.
        /// </summary>
        public int AverageRoundtripTime { get; protected set; }

        /// <summary>
        /// Holds the round trip of the most recent successful reply; failed samples leave it
        /// unchanged, and the totals constructor sets it to 0.
        /// </summary>
        public int RoundtripTime { get; protected set; }

        /// <summary>
        /// This is seeded by the first success after Reset and only ever raised after that.
        /// </summary>
        public int MaxRoundtripTime { get; protected set; }

        /// <summary>
        /// This is seeded by the first success after Reset and only ever lowered after that.
        /// </summary>
        public int MinRoundtripTime { get; protected set; }

        /// <summary>
        /// A long, so summing many int-sized round trips does not overflow the way the int fields
        /// could.
        /// </summary>
        public long TotalRoundtripTime { get; protected set; }

        // GENERAL
        public int PingsFailed { get; protected set; }

        /// <summary>
        /// Reads and writes the Success slot of replyStatus. Reset therefore zeroes it, and the
        /// copy constructor restores it by copying the list rather than through this setter.
        /// </summary>
        public int PingsSucceeded
        {
            get
            {
                return replyStatus[(int)ipStatus.Success];
            }
            protected set
            {
                replyStatus[(int)ipStatus.Success] = value;
            }
        }

        /// <summary>
        /// Sum total of counts for each variant
        /// </summary>
        /// 
        public ReadOnlyCollection<int> ReplyStatus
        {
            get
            {
                // Wraps the current list read-only, so it shows later AddSample increments until
                // Reset replaces the list.
                return replyStatus.AsReadOnly();
            }
        }

        /// <summary>
        /// Holds the raw status of the latest sample, including statuses that AddSample has no
        /// counter for.
        /// </summary>
        public IPStatus LastStatus { get; protected set; }

        /// <summary>
        /// Recomputed by getMostCommonFailure after every sample, reset and copy; Unknown means no
        /// failure has been counted.
        /// </summary>
        public IPStatus MostCommonFailure { get; protected set; }

        // unique statistics
        protected double PingRate
        {
            // Counts pings per second after the first one, since N pings span N-1 gaps. For
            // example, 11 pings over 20 s gives 10 / 20 = 0.5.
            get
            {
                double seconds = Time.TotalSeconds;
                if (seconds <= 0.0)
                {
                    return 0.0;
                }
                // the first ping does not count
                return ((Count - 1) / seconds);
            }
       }

        public int PingsPerMinute
        {
            get
            {
                // Rounds half up by adding 0.5 and truncating. A rate of 0.5 per second gives 30.0
                // + 0.5 = 30.5, which becomes 30; a rate of 0.51 gives 30.6 + 0.5 = 31.1, which
                // becomes 31.
                return (int)((PingRate * 60.0) + 0.5);
            }
        }

        public double TotalAvailability
        {
            get
            {
                // This fallback covers three cases: no elapsed ticks, no tracker, or no available
                // time yet. A lone successful ping has no span, so it is reported as 100 instead
                // of 0.
                if (Ticks == 0 || AvailabilityStatistics == null || AvailabilityStatistics.Ticks <= 0)
                {
                    // special case for the 1st and only ping (iff succeeded) is a 100% Availability
                    if (Count == 1 && PingsSucceeded == 1)
                    {
                        return 100.0;
                    }
                    return 0.0;
                }
                long ticks = AvailabilityStatistics.Ticks;
                long total = Ticks;
                // 100 * ticks is computed in long before the division in double. For example, 750
                // available ticks out of 1000 gives 75000 / 1000.0 = 75.0.
                return ((100 * ticks) / (double)total);
            }
        }

        /// <summary>
        /// AddSample starts this tracker when a success follows a failure or comes first, and stops
        /// it when a failure follows; its Ticks are the numerator of TotalAvailability.
        /// </summary>
        public IntervalStatistics AvailabilityStatistics { get; protected set; }

        public double TotalUnavailability
        {
            get
            {
                // This mirrors TotalAvailability. A lone failed ping reports 100 percent
                // unavailability, and any other case with no unavailable time reports 0.
                if (Ticks == 0 || UnavailabilityStatistics == null || UnavailabilityStatistics.Ticks <= 0)
                {
                    // special case for the 1st and only ping (iff failed) is a 100% UNavailability
                    if (Count == 1 && PingsFailed == 1)
                    {
                        return 100.0;
                    }
                    return 0.0;
                }
                long ticks = UnavailabilityStatistics.Ticks;
                long total = Ticks;
                // For example, 250 unavailable ticks out of 1000 gives 25.0. When both trackers
                // are stopped at the same final tick, the two percentages add up to 100.
                return ((100 * ticks) / (double)total);
            }
        }

        /// <summary>
        /// AddSample runs this tracker while replies are failing; it is started and stopped at the
        /// same ticks where AvailabilityStatistics is stopped and started.
        /// </summary>
        public IntervalStatistics UnavailabilityStatistics { get; protected set; }

        #endregion

        #region constructors

        public NetworkPingStatistics() 
        {
            var source = $"::{nameof(NetworkPingStatistics)}";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10, className + source);


            // Writing the field directly skips the IpAddress setter's reset check. Reset then
            // allocates replyStatus and every statistics object, and all other members depend on
            // them.
            ipAddress = String.Empty;
            Reset();
        }

        /// <summary>
        /// The copy constructor chains to the parameterless constructor, so replyStatus exists and
        /// IpAddress is empty. Assigning IpAddress below therefore never triggers a Reset.
        /// </summary>
        public NetworkPingStatistics(INetworkPingStatistics networkPingStatistics) : this()
        {
            var source = $"::{nameof(NetworkPingStatistics)}";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10, className + source);


            IpAddress = networkPingStatistics.IpAddress;

            // Cloned so that samples added to the copy never change the source's counters.
            RxData = networkPingStatistics.RxData.Clone() as DataTransferStatistics;
            TxData = networkPingStatistics.TxData.Clone() as DataTransferStatistics;

            RxProtocolData = networkPingStatistics.RxProtocolData.Clone() as ProtocolTransferStatistics;
            TxProtocolData = networkPingStatistics.TxProtocolData.Clone() as ProtocolTransferStatistics;

            RxVpnData = networkPingStatistics.RxVpnData.Clone() as ProtocolTransferStatistics;
            TxVpnData = networkPingStatistics.TxVpnData.Clone() as ProtocolTransferStatistics;

            // Round-trip aggregates are copied as stored, not recomputed from the totals.
            AverageRoundtripTime = networkPingStatistics.AverageRoundtripTime;
            RoundtripTime = networkPingStatistics.RoundtripTime;
            MaxRoundtripTime = networkPingStatistics.MaxRoundtripTime;
            MinRoundtripTime = networkPingStatistics.MinRoundtripTime;
            TotalRoundtripTime = networkPingStatistics.TotalRoundtripTime;

            // Count and PingsFailed are copied directly; PingsSucceeded comes back with the
            // replyStatus list below.
            Count = networkPingStatistics.Count;
            PingsFailed = networkPingStatistics.PingsFailed;

            // The copied list brings every status counter, including Success. MostCommonFailure is
            // recomputed from the list rather than copied, and equal counts give the same result.
            replyStatus.Clear();
            replyStatus.AddRange(networkPingStatistics.ReplyStatus.ToArray());
            MostCommonFailure = getMostCommonFailure();

            // IntervalBase
            StartTicks = networkPingStatistics.StartTicks;
            StopTicks = networkPingStatistics.StopTicks;
            // Ticks comes from the source, so TotalAvailability on the copy divides by the same
            // total.
            Ticks = networkPingStatistics.Ticks;

            AvailabilityStatistics = networkPingStatistics.AvailabilityStatistics.Clone();
            UnavailabilityStatistics = networkPingStatistics.UnavailabilityStatistics.Clone();

            // LastStatus is copied rather than derived, because the counters do not record which
            // sample came last.
            LastStatus = networkPingStatistics.LastStatus;
        }

        /// <summary>
        /// Rebuilds an instance from aggregate totals. Only the Success slot of replyStatus is
        /// restored, so per-status failure counts stay at zero and MostCommonFailure comes out as
        /// Unknown.
        /// </summary>
        public NetworkPingStatistics(ushort lastStatus, 
            long txBytes, long rxBytes, long totalRoundtripTime, int maxRoundtripTime, int minRoundtripTime, int pingsSucceeded, IntervalStatistics availability,
            int pingsFailed, IntervalStatistics unavailability) : this()
        {
            var source = $"::{nameof(NetworkPingStatistics)}";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10, className + source);


            AvailabilityStatistics = availability;
            UnavailabilityStatistics = unavailability;
            // The total time is taken as the available span plus the unavailable span. For
            // example, 600 + 400 = 1000 ticks, which then becomes the denominator of both
            // percentages.
            Ticks = (AvailabilityStatistics.Ticks + UnavailabilityStatistics.Ticks);

            PingsFailed = pingsFailed;
            // This writes replyStatus slot 0, which the chained Reset has already allocated.
            PingsSucceeded = pingsSucceeded;
            // For example, 8 succeeded and 2 failed gives a Count of 10.
            Count = (PingsFailed + PingsSucceeded);

            // Datagram data
            TxData = new DataTransferStatistics(0, txBytes, PingsSucceeded, 0, (txBytes - rxBytes), PingsFailed, Ticks);
            RxData = new DataTransferStatistics(0, rxBytes, PingsSucceeded, 0, (txBytes - rxBytes), PingsFailed, Ticks);

            // Protocol data
            TxProtocolData = new ProtocolTransferStatistics(0, txBytes, PingsSucceeded, 0, (txBytes - rxBytes), PingsFailed, Ticks, ProtocolTransferStatistics.ProtocolType.ICMP);
            RxProtocolData = new ProtocolTransferStatistics(0, rxBytes, PingsSucceeded, 0, (txBytes - rxBytes), PingsFailed, Ticks, ProtocolTransferStatistics.ProtocolType.ICMP);

            // Virtual Private Network IP Contained
            TxVpnData = new ProtocolTransferStatistics(0, txBytes, PingsSucceeded, 0, (txBytes - rxBytes), PingsFailed, Ticks, ProtocolTransferStatistics.ProtocolType.VPN_ICMP);
            // All six statistics objects get the same argument list, apart from the byte total
            // (txBytes for Tx, rxBytes for Rx) and the protocol type.
            RxVpnData = new ProtocolTransferStatistics(0, rxBytes, PingsSucceeded, 0, (txBytes - rxBytes), PingsFailed, Ticks, ProtocolTransferStatistics.ProtocolType.VPN_ICMP);

            TotalRoundtripTime = totalRoundtripTime;
            RoundtripTime = 0; // unknown
            MaxRoundtripTime = maxRoundtripTime;
            MinRoundtripTime = minRoundtripTime;

            // Every failure counter is still zero here, so this returns IPStatus.Unknown.
            MostCommonFailure = getMostCommonFailure();
            // The zero check avoids dividing by zero. Otherwise, for example, a total of 250 ms
            // over 3 successes gives 83.33 + 0.5 = 83.83, which truncates to 83.
            if (PingsSucceeded == 0)
            {
                AverageRoundtripTime = 0;
            }
            else
            {
                // rounded of to the nearest integer => (value * 1.0) + 0.5
                AverageRoundtripTime = (int)(0.5 + TotalRoundtripTime / (double)PingsSucceeded);
            }

            // The ushort is cast straight to IPStatus; a number with no named member stays a plain
            // numeric enum value.
            LastStatus = (IPStatus)(lastStatus);
        }
        #endregion

        #region IntervalBase Overrides: IStatistics

        /// <summary>
        /// Stops this interval and both span trackers at one shared tick, so the trackers end where
        /// the whole series ends. The call returns at once while IsRunning is false.
        /// </summary>
        public override void Stop()
        {
            string source = "::Stop";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10, className + source);

            if (!IsRunning)
            {
                return;
            }

            long stopTicks = this.StopTicks;  // in case IntervalBase.Stop modifies this value

            base.Stop();

            if (stopTicks <= 0)
            {
                Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10, className + source);
            }
            if (AvailabilityStatistics != null)
            {
                // The tick read before base.Stop is passed on, so both trackers close at the same
                // value whatever base.Stop does to StopTicks.
                AvailabilityStatistics.Stop(stopTicks);
            }
            if (UnavailabilityStatistics != null)
            {
                UnavailabilityStatistics.Stop(stopTicks);
            }
        }

        /// <summary>
        /// Clears everything. base.Reset runs first, then every counter and statistics object is
        /// replaced with a new instance rather than cleared in place.
        /// </summary>
        public override void Reset()
        {
            string source = "::Reset";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10, className + source);


            base.Reset();

            // The 23 zero entries filled here are what make every index used by AddSample,
            // PingsSucceeded and getMostCommonFailure valid.
            replyStatus = new List<int>();
            // DestinationScopeMismatch is 22, so this gives 23 slots covering positions 0 to 22.
            const int COUNT_REPLY_STATUS = (int)(ipStatus.DestinationScopeMismatch + 1);
            for (int i = 0; i < COUNT_REPLY_STATUS; i++)
                { replyStatus.Add(0); }
            // Every count is zero at this point, so this sets MostCommonFailure to Unknown.
            MostCommonFailure = getMostCommonFailure();

            RxData = new DataTransferStatistics();
            TxData = new DataTransferStatistics();

            RxProtocolData = new ProtocolTransferStatistics(ProtocolTransferStatistics.ProtocolType.ICMP);
            TxProtocolData = new ProtocolTransferStatistics(ProtocolTransferStatistics.ProtocolType.ICMP);

            RxVpnData = new ProtocolTransferStatistics(ProtocolTransferStatistics.ProtocolType.VPN_ICMP);
            TxVpnData = new ProtocolTransferStatistics(ProtocolTransferStatistics.ProtocolType.VPN_ICMP);

            AverageRoundtripTime = 0;
            RoundtripTime = 0;
            MaxRoundtripTime = 0;
            MinRoundtripTime = 0;
            TotalRoundtripTime = 0;

            PingsFailed = 0;

            // Fresh trackers start not running, so the first AddSample always starts one of them.
            AvailabilityStatistics = new IntervalStatistics();
            UnavailabilityStatistics = new IntervalStatistics();

            // Unknown also serves as the status before any sample.
            LastStatus = IPStatus.Unknown;
        }

        /// <summary>
        /// Records one ping result stamped with ticks. Order matters: the Success counter rises
        /// before the average divides by PingsSucceeded, and StopTicks moves forward only after
        /// IntervalTicks has been measured against the previous sample.
        /// </summary>
        public void AddSample(long roundtripTime, IPStatus status, int bytesSent, int bytesReceived, long ticks)
        {
            string source = "::AddSample";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10, className + source);

            IsRunning = true;
            // Count includes failed samples and statuses with no counter, so it can exceed the sum
            // of replyStatus.
            Count++;

            // On the first sample, with StartTicks still 0, the interval opens at the sample's own
            // tick, so IntervalTicks comes out as 0 rather than the whole tick value.
            if (StartTicks == 0)
            {
                StartTicks = ticks;
                StopTicks = ticks;
            }
            // Measures the gap since the previous sample; for example, samples at 1000 and 1500
            // give 500. StopTicks still holds the previous sample's tick here.
            IntervalTicks = ticks - StopTicks;

            bool available = false;

            //--tx---------
            if (bytesSent > 0)
            {
                // Only a positive count overwrites the Bytes values, so a sample with zero bytes
                // sent leaves the previous Tx values in place.
                TxData.Bytes = bytesSent;
                TxProtocolData.Bytes = bytesSent;
                TxVpnData.Bytes = bytesSent;
            }

            //--rx---------
            if (bytesReceived > 0)
            {
                // A reply with a positive byte count updates all three receive-side objects alike.
                RxData.Bytes = bytesReceived;
                RxProtocolData.Bytes = bytesReceived;
                RxVpnData.Bytes = bytesReceived;
            }
            else
            {
                // When no bytes come back, the whole sent payload is recorded as lost on the
                // receive side. For example, 32 bytes sent and 0 received records 32 lost.
                RxData.LostBytes = bytesSent;
                RxProtocolData.LostBytes = bytesSent;
                RxVpnData.LostBytes = bytesSent;
            }

            // update icmp statistics
            switch (status)
            {
                // Success is the only status that marks the sample available; every other case,
                // and the default, leads to the failure branch further down.
                case IPStatus.Success:
                    available = true;
                    // The counter is raised before the average is computed, so PingsSucceeded is
                    // at least 1 and the division cannot be by zero. For example, round trips of
                    // 20, 30 and 31 give 81 / 3 = 27.0, plus 0.5, truncated to 27.
                    replyStatus[(int)ipStatus.Success]++;
                    TotalRoundtripTime += roundtripTime;
                    AverageRoundtripTime = (int)(0.5 + TotalRoundtripTime / (double)PingsSucceeded);
                    // All three values at zero means no success has been seeded since Reset, so
                    // the first round trip sets min and max too. Without this, a minimum starting
                    // at 0 would never rise.
                    if (RoundtripTime == 0 && MinRoundtripTime == 0 && MaxRoundtripTime == 0)
                    {
                        RoundtripTime = (int)roundtripTime;
                        MinRoundtripTime = (int)roundtripTime;
                        MaxRoundtripTime = (int)roundtripTime;
                    }
                    else
                    {
                        // Each later success updates the latest round trip, then widens the
                        // min/max range only if it falls outside it.
                        RoundtripTime = (int)roundtripTime;
                        if (MaxRoundtripTime < RoundtripTime)
                        {
                            MaxRoundtripTime = RoundtripTime;
                        }
                        if (MinRoundtripTime > RoundtripTime)
                        {
                            MinRoundtripTime = RoundtripTime;
                        }
                    }
                    break;
                
                case IPStatus.DestinationNetworkUnreachable:
                    replyStatus[(int)ipStatus.DestinationNetworkUnreachable]++;
                    break;
                
                case IPStatus.DestinationHostUnreachable:
                    replyStatus[(int)ipStatus.DestinationHostUnreachable]++;
                    break;
                
                case IPStatus.DestinationProtocolUnreachable:
                    // Windows reports prohibited destinations under this IPStatus too, so both end
                    // up in slot 4.
                    replyStatus[(int)ipStatus.DestinationProhibitedOrDestinationProtocolUnreachable]++;
                    break;
               
                case IPStatus.DestinationPortUnreachable:
                    replyStatus[(int)ipStatus.DestinationPortUnreachable]++;
                    break;

                case IPStatus.NoResources:
                    replyStatus[(int)ipStatus.NoResources]++;
                    break;

                case IPStatus.BadOption:
                    replyStatus[(int)ipStatus.BadOption]++;
                    break;

                case IPStatus.HardwareError:
                    replyStatus[(int)ipStatus.HardwareError]++;
                    break;

                case IPStatus.PacketTooBig:
                    replyStatus[(int)ipStatus.PacketTooBig]++;
                    break;

                case IPStatus.TimedOut:
                    replyStatus[(int)ipStatus.TimedOut]++;
                    break;

                case IPStatus.BadRoute:
                    replyStatus[(int)ipStatus.BadRoute]++;
                    break;

                case IPStatus.TtlExpired:
                    replyStatus[(int)ipStatus.TtlExpired]++;
                    break;

                case IPStatus.TtlReassemblyTimeExceeded:
                    replyStatus[(int)ipStatus.TtlReassemblyTimeExceeded]++;
                    break;

                case IPStatus.ParameterProblem:
                    replyStatus[(int)ipStatus.ParameterProblem]++;
                    break;

                case IPStatus.SourceQuench:
                    replyStatus[(int)ipStatus.SourceQuench]++;
                    break;

                case IPStatus.BadDestination:
                    replyStatus[(int)ipStatus.BadDestination]++;
                    break;

                case IPStatus.DestinationUnreachable:
                    replyStatus[(int)ipStatus.DestinationUnreachable]++;
                    break;

                case IPStatus.TimeExceeded:
                    replyStatus[(int)ipStatus.TimeExceeded]++;
                    break;

                case IPStatus.BadHeader:
                    replyStatus[(int)ipStatus.BadHeader]++;
                    break;

                case IPStatus.UnrecognizedNextHeader:
                    replyStatus[(int)ipStatus.UnrecognizedNextHeader]++;
                    break;

                case IPStatus.IcmpError:
                    replyStatus[(int)ipStatus.IcmpError]++;
                    break;

                case IPStatus.DestinationScopeMismatch:
                    replyStatus[(int)ipStatus.DestinationScopeMismatch]++;
                    break;

                case IPStatus.Unknown:
                    // Unknown has its own slot (3), so explicit Unknown replies count as failures
                    // and can themselves become MostCommonFailure.
                    replyStatus[(int)ipStatus.Unknown]++;
                    break;

                // Statuses with no case get no counter, but they still count in PingsFailed below
                // and still become LastStatus.
                default:
                    break;
            }

            // update most recent timestamp
            StopTicks = ticks;

            // check for common failures
            MostCommonFailure = getMostCommonFailure();

            // transient icmp reply code
            LastStatus = status;

            // keep track of continuous connectivity
            if (available)
            {
                // available icmp reply code part
                if (!AvailabilityStatistics.IsRunning)
                {
                    // A switch to available ends the unavailable span and opens the available one
                    // at the same tick, so the two spans never overlap. While already available,
                    // later successes change neither tracker.
                    UnavailabilityStatistics.Stop(StopTicks);
                    AvailabilityStatistics.Start(StopTicks);
                }
            }
            else
            {
                // unavailable icmp reply code part
                PingsFailed++;
                // PingsFailed rises for every non-success sample, whether or not the switch above
                // had a counter for its status.
                if (!UnavailabilityStatistics.IsRunning)
                {
                    AvailabilityStatistics.Stop(StopTicks);
                    // A switch to unavailable mirrors the success branch: the available span
                    // closes and the unavailable one opens at this sample's tick.
                    UnavailabilityStatistics.Start(StopTicks);
                }
            }
        }
        #endregion

        #region public helper methods: equality

        /// <summary>
        /// Goes straight to the field comparison in equals, which checks StartTicks, StopTicks and
        /// Time itself; the typed overload runs base.Equals first.
        /// </summary>
        public override bool Equals(Object obj)
        {
            var source = $"::{nameof(Equals)}";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10, className + source);

            if (obj == null)
            {
                return false;
            }

            // The as cast gives null for objects of any other type, so those compare unequal
            // rather than throwing.
            NetworkPingStatistics value = obj as NetworkPingStatistics;
            if ((object)value == null)
            {
                return false;
            }

            return equals(this, value);
        }

        public virtual bool Equals(NetworkPingStatistics value)
        {
            string source = "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10, className + source);


            if ((object)value == null)
            {
                return false;
            }

            // The IntervalBase comparison runs before the field-by-field check and can end the
            // comparison early.
            if (!base.Equals((IntervalBase)value))
            {
                return false;
            }

            return equals(this, value);
        }


        /// <summary>
        /// Gets a collection of the values that differ from the given data.
        /// </summary>
        public Hashtable GetDifferences(NetworkPingStatistics data)
        {
            var source = $"::{nameof(GetDifferences)}";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10, className + source);

            if (data == null)
            {
                return ToHashtable();
            }
            // The table starts from the base differences, so IntervalBase entries share it with
            // these keys. Hashtable.Add throws on a duplicate key, so each key can be added only
            // once.
            Hashtable differences = base.GetDifferences(data);

            if (IpAddress != data.IpAddress)
            {
                differences.Add(XML_IpAddress, this.IpAddress);
            }

            if (Bytes != data.Bytes)
            {
                differences.Add(XML_Bytes, this.Bytes);
            }
            if (TotalBytes != data.TotalBytes)
            {
                differences.Add(XML_TotalBytes, TotalBytes);
            }
            if (TotalPackets != data.TotalPackets)
            {
                differences.Add(XML_TotalPackets, TotalPackets);
            }

            if (LostBytes != data.LostBytes)
            {
                differences.Add(XML_LostBytes, LostBytes);
            }
            if (TotalLostBytes != data.TotalLostBytes)
            {
                differences.Add(XML_TotalLostBytes, TotalLostBytes);
            }
            if (TotalLostPackets != data.TotalLostPackets)
            {
                differences.Add(XML_TotalLostPackets, TotalLostPackets);
            }

            if ((RxData != null && !RxData.Equals(data.RxData)))
            {
                // RxData's own field differences are stored as a nested table under XML_RxData.
                Hashtable record = RxData.GetDifferences(data.RxData);
                if (differences != null && differences.Count > 0)
                {
                    differences.Add(XML_RxData, record);
                }
            }
            if ((TxData != null && !TxData.Equals(data.TxData)))
            {
                Hashtable record = TxData.GetDifferences(data.TxData);
                if (differences != null && differences.Count > 0)
                {
                    differences.Add(XML_TxData, record);
                }
            }

            // Protocol
            if (Protocol != data.Protocol)
            {
                // Protocol is fixed to ICMP on both sides, so this entry is never added.
                differences.Add(XML_Protocol, this.Protocol);
            }

            if (TotalProtocolBytes != data.TotalProtocolBytes)
            {
                differences.Add(XML_TotalProtocolBytes, TotalProtocolBytes);
            }

            if (LostProtocolBytes != data.LostProtocolBytes)
            {
                differences.Add(XML_LostProtocolBytes, LostProtocolBytes);
            }

            if ((RxProtocolData != null && !RxProtocolData.Equals(data.RxProtocolData)))
            {
                // The protocol pair is compared and nested the same way as the datagram pair.
                Hashtable record = RxProtocolData.GetDifferences(data.RxProtocolData);
                if (differences != null && differences.Count > 0)
                {
                    differences.Add(XML_RxProtocolData, record);
                }
            }
            if ((TxProtocolData != null && !TxProtocolData.Equals(data.TxProtocolData)))
            {
                Hashtable record = TxProtocolData.GetDifferences(data.TxProtocolData);
                if (differences != null && differences.Count > 0)
                {
                    differences.Add(XML_TxProtocolData, record);
                }
            }

            // Virtual Private Network
            if (TotalVpnBytes != data.TotalVpnBytes)
            {
                differences.Add(XML_TotalVpnBytes, TotalVpnBytes);
            }
            if (LostVpnBytes != data.LostVpnBytes)
            {
                differences.Add(XML_LostVpnBytes, LostVpnBytes);
            }

            if ((RxVpnData != null && !RxVpnData.Equals(data.RxVpnData)))
            {
                // The VPN pair is compared and nested the same way as the datagram pair.
                Hashtable record = RxVpnData.GetDifferences(data.RxVpnData);
                if (differences != null && differences.Count > 0)
                {
                    differences.Add(XML_RxVpnData, record);
                }
            }
            if ((TxVpnData != null && !TxVpnData.Equals(data.TxVpnData)))
            {
                Hashtable record = TxVpnData.GetDifferences(data.TxVpnData);
                if (differences != null && differences.Count > 0)
                {
                    differences.Add(XML_TxVpnData, record);
                }
            }

            // Roundtrip time
            if (AverageRoundtripTime != data.AverageRoundtripTime)
            {
                // Round-trip figures are compared as stored integers or longs, so a difference of
                // 1 ms is reported.
                differences.Add(XML_AverageRoundtripTime, AverageRoundtripTime);
            }
            if (RoundtripTime != data.RoundtripTime)
            {
                differences.Add(XML_RoundtripTime, RoundtripTime);
            }
            if (MaxRoundtripTime != data.MaxRoundtripTime)
            {
                differences.Add(XML_MaxRoundtripTime, MaxRoundtripTime);
            }
            if (MinRoundtripTime != data.MinRoundtripTime)
            {
                differences.Add(XML_MinRoundtripTime, MinRoundtripTime);
            }
            if (TotalRoundtripTime != data.TotalRoundtripTime)
            {
                differences.Add(XML_TotalRoundtripTime, TotalRoundtripTime);
            }

            if (Count != data.Count)
            {
                differences.Add(XML_Count, Count);
            }
            if (PingsFailed != data.PingsFailed)
            {
                differences.Add(XML_PingsFailed, PingsFailed);
            }
            if (PingsSucceeded != data.PingsSucceeded)
            {
                differences.Add(XML_PingsSucceeded, PingsSucceeded);
            }
            // Reply counters go in as one text entry of "Name: value" pairs joined by commas, for
            // example "TimedOut: 3,BadRoute: 1". The values are taken from data's list.
            if (ReplyStatus != null)
            {
                if (data.ReplyStatus == null || ReplyStatus.Count != data.ReplyStatus.Count)
                {
                    string text = string.Empty;
                    for (int i = 0; i < ReplyStatus.Count; i++)
                    {
                        text = text + ((ipStatus)i).ToString() + ": " + data.ReplyStatus[i].ToString() + ",";
                    }
                    if (!string.IsNullOrEmpty(text))
                    {
                        // Drops the trailing comma left by the loop.
                        text = text.Substring(0, text.Length - 1);
                    }
                    differences.Add(XML_ReplyStatus, text);
                }
                else
                {
                    string text = string.Empty;
                    for (int i = 0; i < ReplyStatus.Count; i++)
                    {
                        // When both lists have the same length, only positions whose counts differ
                        // are listed.
                        if (ReplyStatus[i] == data.ReplyStatus[i])
                        {
                            continue;
                        }
                        text = text + ((ipStatus)i).ToString() + ": " + data.ReplyStatus[i].ToString() + ",";
                    }
                    if (!string.IsNullOrEmpty(text))
                    {
                        text = text.Substring(0, text.Length - 1);
                    }
                    // This entry is added even when the text is empty, that is, when every counter
                    // matches.
                    differences.Add(XML_ReplyStatus, text);
                }
            }
            if (LastStatus != data.LastStatus)
            {
                differences.Add(XML_LastStatus, LastStatus);
            }
            if (MostCommonFailure != data.MostCommonFailure)
            {
                differences.Add(XML_MostCommonFailure, MostCommonFailure);
            }

            // Unique statistics
            if (PingRate != data.PingRate)
            {
                // PingRate is protected but readable on data, because data is the same class.
                differences.Add(XML_PingRate, PingRate);
            }
            if (PingsPerMinute != data.PingsPerMinute)
            {
                differences.Add(XML_PingsPerMinute, PingsPerMinute);
            }

            if (TotalAvailability != data.TotalAvailability)
            {
                // Percentages are compared as exact doubles, so any change in elapsed ticks shows
                // up here.
                differences.Add(XML_TotalAvailability, TotalAvailability);
            }
            if (TotalUnavailability != data.TotalUnavailability)
            {
                differences.Add(XML_TotalUnavailability, TotalUnavailability);
            }

            if ((AvailabilityStatistics != null && !AvailabilityStatistics.Equals(data.AvailabilityStatistics)))
            {
                // Tracker differences are stored as a nested table, like the transfer statistics
                // above.
                Hashtable record = AvailabilityStatistics.GetDifferences(data.AvailabilityStatistics);
                if (differences != null && differences.Count > 0)
                {
                    differences.Add(XML_AvailabilityStatistics, record);
                }
            }
            if ((UnavailabilityStatistics != null && !UnavailabilityStatistics.Equals(data.UnavailabilityStatistics)))
            {
                Hashtable record = UnavailabilityStatistics.GetDifferences(data.UnavailabilityStatistics);
                if (differences != null && differences.Count > 0)
                {
                    differences.Add(XML_UnavailabilityStatistics, record);
                }
            }

            // The table can mix base entries, scalar values, nested Hashtables and the
            // reply-status text.
            return differences;
        }
        #endregion

        #region public helper methods: IHash

        public override int GetHashCode()
        {
            string source = "::GetHashCode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10, className + source);

            // Only IntervalBase state feeds the hash; none of the ping counters declared in this
            // class change it.
            return base.GetHashCode();
        }

        public override string ToString()
        {
            string text = String.Empty;

            // A reason is added only after at least one failure. For example, with two failures
            // that were mostly timeouts it appends ", reason: TimedOut" after "Failed:2".
            if (this.PingsFailed > 0)
            {
                text = ", reason: " + this.MostCommonFailure.ToString();
            }

            // Time is formatted as hh:mm:ss, where hh is the TimeSpan hours component, so whole
            // days are not shown. Availability prints with up to seven decimals and round trips in
            // milliseconds.
            return "Count:" + Count.ToString() + " IpAddress:" + IpAddress +
                " TotalDuration:" + Time.ToString(@"hh\:mm\:ss") +
                " PingRate:" + PingsPerMinute.ToString() + "/min, Succeeded:" + PingsSucceeded.ToString() + ", Failed:" + PingsFailed.ToString() + text +
                ", Availability: " + TotalAvailability.ToString("0.#######") + "%, RoundtripTime[avg:" + AverageRoundtripTime.ToString() + " msec, Min:" + MinRoundtripTime.ToString() + " msec, Max:" + MaxRoundtripTime.ToString() + " msec]";
        }
        #endregion

        #region helper methods

        // iterate through all of the reply statistics to find the maximum ipStatus or (IPStatus).Unknown
        private IPStatus getMostCommonFailure()
        {
            string source = "::" + nameof(getMostCommonFailure);
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10, className + source);


            // The strict less-than keeps the first maximum found, so ties go to the lower slot.
            // For example, 4 timeouts (slot 10) and 4 host-unreachable replies (slot 2) give
            // DestinationHostUnreachable.
            int maximum = 0;
            int index = 0;
            for (int i = 0; i < this.replyStatus.Count; i++) // Note: the Success index is skipped
            {
                // Success is skipped, so a mostly successful series still reports its most
                // frequent failure.
                if (i == (int)ipStatus.Success)
                {
                    continue;
                }
                if (maximum < replyStatus[(int)i])
                {
                    maximum = replyStatus[(int)i];
                    index = i;
                }
            }
            // With no failures counted this returns Unknown, the same value as when Unknown itself
            // is the most frequent failure.
            if (maximum <= 0) // i.e. all counts are 0
            {
                return IPStatus.Unknown;
            }

            // Translates the slot back into an IPStatus; slot 4 becomes
            // DestinationProtocolUnreachable.
            switch ((ipStatus)index)
            {
                case ipStatus.Success:
                    return IPStatus.Success;
                case ipStatus.BadDestination:
                    return IPStatus.BadDestination;
                case ipStatus.BadHeader:
                    return IPStatus.BadHeader;
                case ipStatus.BadOption:
                    return IPStatus.BadOption;
                case ipStatus.BadRoute:
                    return IPStatus.BadRoute;
                case ipStatus.DestinationHostUnreachable:
                    return IPStatus.DestinationHostUnreachable;
                case ipStatus.DestinationNetworkUnreachable:
                    return IPStatus.DestinationNetworkUnreachable;
                case ipStatus.DestinationPortUnreachable:
                    return IPStatus.DestinationPortUnreachable;
                case ipStatus.DestinationProhibitedOrDestinationProtocolUnreachable:
                    return IPStatus.DestinationProtocolUnreachable;
                case ipStatus.DestinationScopeMismatch:
                    return IPStatus.DestinationScopeMismatch;
                case ipStatus.DestinationUnreachable:
                    return IPStatus.DestinationUnreachable;
                case ipStatus.HardwareError:
                    return IPStatus.HardwareError;
                case ipStatus.IcmpError:
                    return IPStatus.IcmpError;
                case ipStatus.NoResources:
                    return IPStatus.NoResources;
                case ipStatus.PacketTooBig:
                    return IPStatus.PacketTooBig;
                case ipStatus.ParameterProblem:
                    return IPStatus.ParameterProblem;
                case ipStatus.SourceQuench:
                    return IPStatus.SourceQuench;
                case ipStatus.TimedOut:
                    return IPStatus.TimedOut;
                case ipStatus.TimeExceeded:
                    return IPStatus.TimeExceeded;
                case ipStatus.TtlExpired:
                    return IPStatus.TtlExpired;
                case ipStatus.TtlReassemblyTimeExceeded:
                    return IPStatus.TtlReassemblyTimeExceeded;
                case ipStatus.Unknown:
                    return IPStatus.Unknown;
                case ipStatus.UnrecognizedNextHeader:
                    return IPStatus.UnrecognizedNextHeader;
                default:
                    return IPStatus.Unknown;
            }
        }

        /// <summary>
        /// Compares field by field and returns at the first mismatch. It covers IpAddress, the
        /// datagram pair, the average, max and total round trip, Count, PingsFailed, the ticks,
        /// Time, both trackers and every reply counter. The protocol and VPN pairs, RoundtripTime,
        /// MinRoundtripTime and LastStatus are not compared.
        /// </summary>
        private bool equals(NetworkPingStatistics a, NetworkPingStatistics b)
        {
            string source = "::equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 0x10, className + source);


            if (a == null && b == null)
            {
                return true;
            }

            if (a == null || b == null)
            {
                return false;
            }

            if (a.IpAddress != b.IpAddress)
            {
                return false;
            }
            
            if (!a.RxData.Equals(b.RxData))
            {
                return false;
            }
            if (!a.TxData.Equals(b.TxData))
            {
                return false;
            }

            if (a.AverageRoundtripTime != b.AverageRoundtripTime)
            {
                return false;
            }
            if (a.MaxRoundtripTime != b.MaxRoundtripTime)
            {
                return false;
            }
            if (a.TotalRoundtripTime != b.TotalRoundtripTime)
            {
                return false;
            }

            if (a.Count != b.Count)
            {
                return false;
            }
            if (a.PingsFailed != b.PingsFailed)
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
            // Time is compared on top of the raw start and stop ticks, since it is read through
            // IntervalBase rather than stored here.
            if (a.Time != b.Time)
            {
                return false;
            }

            // The trackers are compared by their own Equals, so both span histories must match.
            if (!a.AvailabilityStatistics.Equals(b.AvailabilityStatistics))
            {
                return false;
            }
            if (!a.UnavailabilityStatistics.Equals(b.UnavailabilityStatistics))
            {
                return false;
            }

            // The loop runs over this instance's counter count; both lists hold 23 entries when
            // built by Reset or copied from another instance.
            for (int i = 0; i < ReplyStatus.Count; i++)
            {
                if (a.ReplyStatus[i] != b.ReplyStatus[i])
                { return false; }
            }

            return true;
        }
        #endregion
    }
}
