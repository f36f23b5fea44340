/*
 * Exercises the statistics types: IntervalStatistics timing, NetworkPingStatistics, byte and
 * packet counters and their transceiver wrappers. Ping statistics split elapsed time into
 * availability and unavailability intervals while counting sent, received and lost data. Transfer
 * counters add protocol header overhead to their byte totals. Equality, hashing, cloning,
 * clearing, GetDifferences and JSON round trips are checked across these types. Times are passed
 * in as explicit ticks offset from one start value, so most results follow from the numbers given.
 * Only the live ping and the host's IPv4 counters depend on the machine.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.NetworkInformation;
using CommonLibrary.BaseTypes;
using CommonLibrary.Protocol;
using CommonLibrary.Utilities;
using Xunit;

namespace Tests.Library
{
    public class StatisticsTests
    {
        /// <summary>
        /// TimeSpan.TicksPerSecond is 10,000,000; the tests express every time as a multiple of it.
        /// </summary>
        static readonly long second = TimeSpan.TicksPerSecond;

        [Fact]
        public void IntervalStatisticsSumAndAverageStoppedIntervals()
        {
            var statistics = new IntervalStatistics();
            long t0 = DateTime.Now.Ticks;

            statistics.Start(t0);
            // Intervals of 2 s and 4 s give Count 2 and a total of 6 s, an average of 3 s, a
            // maximum of 4 s and a minimum of 2 s.
            statistics.Stop(t0 + 2 * second);
            statistics.Start(t0 + 5 * second);
            statistics.Stop(t0 + 9 * second);

            Assert.Equal(2, statistics.Count);
            Assert.Equal(6 * second, statistics.Ticks);
            // A total under a minute is shown as seconds with a "sec" suffix.
            Assert.Equal("6 sec", statistics.TimeString);
            Assert.Equal(3 * second, statistics.AverageIntervalTicks);
            Assert.Equal(4 * second, statistics.MaxIntervalTicks);
            Assert.Equal(2 * second, statistics.MinIntervalTicks);
        }

        [Fact]
        public void IntervalTotalsRoundTripThroughJson()
        {
            var statistics = new IntervalStatistics();
            long t0 = DateTime.Now.Ticks;
            statistics.Start(t0);
            // 75 s is past a minute, so TimeString switches to minutes and seconds and shows
            // "01:15".
            statistics.Stop(t0 + 75 * second);
            var copy = new IntervalStatistics();

            // The copy starts empty, so its count, current interval and time text all have to come
            // from the JSON.
            copy.ParseJson(statistics.Stringify());

            Assert.Equal("01:15", copy.TimeString);
            Assert.Equal(1, copy.Count);
            Assert.Equal(75 * second, copy.IntervalTicks);
        }

        [Fact]
        public void IntervalStatisticsRestoreTheCurrentInterval()
        {
            // As asserted, the second argument (120) becomes the total Ticks and the third (30)
            // the current interval, both in seconds converted to ticks.
            var statistics = new IntervalStatistics(2, 120, 30, 40, 20);

            Assert.Equal(30 * second, statistics.IntervalTicks);
            Assert.Equal(120 * second, statistics.Ticks);
        }

        [Fact]
        public void EqualValuesAreEqualThroughEachOverloadAndHashAlike()
        {
            var interval = new IntervalStatistics(2, 120, 30, 40, 20);
            var intervalCopy = new IntervalStatistics(2, 120, 30, 40, 20);
            var global = new NetworkGlobalStatistics(64, false, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21);
            var globalCopy = new NetworkGlobalStatistics(64, false, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21);
            var card = new NetworkInterfaceStatistics(1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12);
            var cardCopy = new NetworkInterfaceStatistics(1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12);
            var port = new SerialPortProperties("COM3", 9600);
            var portCopy = new SerialPortProperties("COM3", 9600);
            var message = new DeviceMessage("AB");
            var messageCopy = new DeviceMessage("AB");

            // Casting to IntervalBase selects the base-type Equals overload; the next line uses
            // the derived one. Both must agree.
            Assert.True(((IntervalBase)interval).Equals((IntervalBase)intervalCopy));
            Assert.True(interval.Equals(intervalCopy));
            Assert.True(global.Equals(globalCopy));
            Assert.True(card.Equals(cardCopy));
            // Ten objects in five equal pairs must collapse to five entries. That needs each pair
            // to hash alike and compare equal, and no object to equal one of a different type.
            Assert.Equal(5, new HashSet<object> { interval, intervalCopy, global, globalCopy, card, cardCopy, port, portCopy, message, messageCopy }.Count);
        }

        [Fact]
        public void PingOfLocalhostIsCountedAsAvailable()
        {
            var statistics = new NetworkPingStatistics { IpAddress = "127.0.0.1" };
            // A 32-byte payload is sent three times, which gives the 96-byte totals below.
            var buffer = new byte[32];
            using (var ping = new Ping())
            {
                for (int i = 0; i < 3; i++)
                {
                    // This is a real ICMP echo to loopback with a 2000 ms timeout, so the host
                    // must allow pinging itself.
                    var reply = ping.Send("127.0.0.1", 2000, buffer);
                    // The arguments are round-trip time, status, bytes sent, bytes received and
                    // the sample time. Received bytes are counted only on success, which is how
                    // failed pings become lost data.
                    statistics.AddSample(reply.RoundtripTime, reply.Status, buffer.Length,
                        reply.Status == IPStatus.Success ? buffer.Length : 0, DateTime.Now.Ticks);
                }
            }
            // Stop closes whichever interval is still running, so the totals below are final.
            statistics.Stop();

            Assert.Equal(3, statistics.Count);
            Assert.Equal(3, statistics.PingsSucceeded);
            Assert.Equal(0, statistics.PingsFailed);
            Assert.Equal(100.0, statistics.TotalAvailability, 6);
            Assert.Equal(96, statistics.TxData.TotalBytes);
            Assert.Equal(96, statistics.RxData.TotalBytes);
            // Each sent packet also counts the ICMP header constant on the protocol side: 3 × (32
            // + header).
            Assert.Equal(3 * (32 + ProtocolTransferStatistics.DEFAULT_TOTAL_ICMP_HEADER_SIZE), statistics.TxProtocolData.TotalBytes);
            Assert.Equal(0, statistics.TotalLostPackets);
            Assert.Contains("Succeeded:3, Failed:0", statistics.ToString());
        }

        [Fact]
        public void PingFailuresSplitAvailabilityAndNameTheCommonFailure()
        {
            var statistics = new NetworkPingStatistics { IpAddress = "127.0.0.1" };
            long t0 = DateTime.Now.Ticks;

            // The sequence success, timeout, timeout, success gives one available second, from t0
            // to t0+1 s. It then gives two unavailable seconds, from t0+1 s to t0+3 s.
            statistics.AddSample(10, IPStatus.Success, 32, 32, t0);
            statistics.AddSample(0, IPStatus.TimedOut, 32, 0, t0 + 1 * second);
            statistics.AddSample(0, IPStatus.TimedOut, 32, 0, t0 + 2 * second);
            statistics.AddSample(30, IPStatus.Success, 32, 32, t0 + 3 * second);
            statistics.Stop();

            Assert.Equal(2, statistics.PingsFailed);
            Assert.Equal(IPStatus.TimedOut, statistics.MostCommonFailure);
            // Only successful samples count toward round-trip statistics: (10 + 30) / 2 = 20, max
            // 30, min 10. The zero times of the timeouts are excluded.
            Assert.Equal(20, statistics.AverageRoundtripTime);
            Assert.Equal(30, statistics.MaxRoundtripTime);
            Assert.Equal(10, statistics.MinRoundtripTime);
            // Availability is 1 s out of 3 s, or 100/3 percent, and unavailability is 2 s out of 3
            // s, or 200/3 percent.
            Assert.Equal(100.0 / 3, statistics.TotalAvailability, 6);
            Assert.Equal(200.0 / 3, statistics.TotalUnavailability, 6);
            Assert.Equal(2, statistics.TotalLostPackets);
            // Two timeouts each lost a 32-byte reply, giving 2 lost packets and 64 lost bytes.
            Assert.Equal(64, statistics.RxData.TotalLostBytes);
        }

        [Fact]
        public void CopiedPingStatisticsGoOnWithoutChangingTheOriginal()
        {
            var statistics = new NetworkPingStatistics { IpAddress = "127.0.0.1" };
            long t0 = DateTime.Now.Ticks;
            statistics.AddSample(10, IPStatus.Success, 32, 32, t0);
            statistics.AddSample(0, IPStatus.TimedOut, 32, 0, t0 + 1 * second);
            // The original's totals are captured before copying, so later changes can be checked
            // against them.
            var bytes = new[] { statistics.TotalBytes, statistics.TotalProtocolBytes, statistics.TotalVpnBytes };

            // The copy constructor gives the copy counters and intervals of its own; the samples
            // added afterwards must leave the original alone.
            var copy = new NetworkPingStatistics(statistics);
            copy.AddSample(10, IPStatus.Success, 32, 32, t0 + 3 * second);
            copy.Stop();

            // The two sends copied over plus one new send give 3 × 32 = 96 bytes.
            Assert.Equal(96, copy.TxData.TotalBytes);
            // In the copy, the unavailable interval opened by the timeout at t0+1 s is closed by
            // the success at t0+3 s, which makes 2 s.
            Assert.Equal(2 * second, copy.UnavailabilityStatistics.Ticks);
            Assert.Equal(bytes, new[] { statistics.TotalBytes, statistics.TotalProtocolBytes, statistics.TotalVpnBytes });
            Assert.Equal(1, statistics.AvailabilityStatistics.Count);
            // The original was never stopped, so its unavailable interval is still running, and it
            // has only the one available interval.
            Assert.True(statistics.UnavailabilityStatistics.IsRunning);
        }

        [Fact]
        public void TransferStatisticsCountPacketsAndAddProtocolOverhead()
        {
            var plain = new DataTransferStatistics();
            var tcp = new ProtocolTransferStatistics(ProtocolTransferStatistics.ProtocolType.TCP);

            // Each assignment to Bytes adds to the total and counts one packet: 1000 + 500 gives
            // 1500 bytes in 2 packets.
            plain.Bytes = 1000;
            plain.Bytes = 500;
            // Assigning LostBytes counts one lost packet.
            plain.LostBytes = 100;
            tcp.Bytes = 1000;
            tcp.LostBytes = 100;

            Assert.Equal(1500, plain.TotalBytes);
            Assert.Equal(2, plain.TotalPackets);
            Assert.Equal(1, plain.TotalLostPackets);
            // The TCP counter adds a 54-byte header to each packet as it is set: 1000 becomes
            // 1054, and 100 lost bytes become 154.
            Assert.Equal(1054, tcp.Bytes);
            Assert.Equal(1054, tcp.TotalBytes);
            Assert.Equal(154, tcp.TotalLostBytes);
            Assert.Equal(tcp, tcp.Clone());
            Assert.Equal(plain, plain.Clone());
        }

        [Fact]
        public void TransferStatisticsClearAndCompare()
        {
            var statistics = new ProtocolTransferStatistics(ProtocolTransferStatistics.ProtocolType.UDP);
            statistics.Bytes = 100;
            // After cloning, only the protocol is changed, so the NotEqual below shows that the
            // protocol is part of equality.
            var other = (ProtocolTransferStatistics)statistics.Clone();
            other.Protocol = ProtocolTransferStatistics.ProtocolType.ICMP;

            Assert.NotEqual(statistics, other);
            // Compared with an empty counter, the difference is 100 bytes plus the UDP header
            // overhead, 146 in total.
            Assert.Equal(146L, (long)statistics.GetDifferences(new DataTransferStatistics())["TotalBytes"]);
            statistics.Clear();
            Assert.Equal(0, statistics.TotalBytes);
            Assert.Equal(0, statistics.TotalPackets);
            // A negative byte count is not counted as a packet, so TotalPackets stays 0 after the
            // Clear.
            statistics.Bytes = -5;
            Assert.Equal(0, statistics.TotalPackets);
        }

        [Fact]
        public void TranscieverSumsBothDirectionsAndFollowsThemWithItsProtocolData()
        {
            var statistics = new VpnTranscieverStatistics();
            var changes = new List<string>();
            statistics.PropertyChanged += (sender, e) => changes.Add(e.PropertyName);
            // The protocol is set before any bytes are written, so each packet of both sides gets
            // the UDP header in TotalProtocolBytes.
            statistics.Protocol = ProtocolTransferStatistics.ProtocolType.UDP;

            statistics.RxData.Bytes = 1000;
            statistics.TxData.Bytes = 200;
            statistics.TxData.LostBytes = 50;

            // The transceiver's totals add up its Rx and Tx sides: 1000 + 200 bytes in 2 packets,
            // with 1 lost packet from the Tx side.
            Assert.Equal(1200, statistics.TotalBytes);
            Assert.Equal(2, statistics.TotalPackets);
            Assert.Equal(1, statistics.TotalLostPackets);
            Assert.Equal(1200 + 2 * ProtocolTransferStatistics.DEFAULT_TOTAL_UDP_HEADER_SIZE, statistics.TotalProtocolBytes);
            // Changes on the sides reach the transceiver's own PropertyChanged, both for totals
            // and for LostBytes.
            Assert.Contains("TotalBytes", changes);
            Assert.Contains("LostBytes", changes);

            // The clone must carry both the plain sides and the protocol-side totals.
            var copy = (VpnTranscieverStatistics)statistics.Clone();
            Assert.Equal(statistics, copy);
            Assert.Equal(statistics.TotalProtocolBytes, copy.TotalProtocolBytes);
        }

        [Fact]
        public void ProtocolTranscieverCloneKeepsItsPlainSides()
        {
            var statistics = new ProtocolTranscieverStatistics();
            statistics.RxData.Bytes = 300;

            // The clone has to keep the Rx side's 300 bytes even though no protocol was ever set.
            var copy = (ProtocolTranscieverStatistics)statistics.Clone();

            Assert.Equal(300, copy.TotalBytes);
        }

        [Fact]
        public void DataTranscieverCopiesAndClearsItsSides()
        {
            var rx = new DataTransferStatistics();
            rx.Bytes = 300;
            var statistics = new DataTranscieverStatistics(rx, new DataTransferStatistics());

            // The constructor copies the sides it is given, so changing rx afterwards leaves the
            // transceiver's 300 bytes as they were.
            rx.Bytes = 5;

            Assert.Equal(300, statistics.TotalBytes);
            Assert.Equal(statistics, statistics.Clone());
            Assert.Contains("Bytes: 300", statistics.ToString());
            statistics.Clear();
            Assert.Equal(0, statistics.TotalBytes);
            // A null side is rejected in the constructor instead of failing later.
            Assert.Throws<ArgumentNullException>(() => new DataTranscieverStatistics(null, rx));
        }

        [Fact]
        public void HostAndInterfaceCountersRoundTripThroughJson()
        {
            // Each of the 22 constructor values has to survive JSON; the last one, 21, is read
            // back as ReceivedPacketsWithUnknownProtocol.
            var global = new NetworkGlobalStatistics(64, false, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21);
            var globalCopy = new NetworkGlobalStatistics();
            globalCopy.ParseJson(global.Stringify());

            Assert.Equal(global, globalCopy);
            Assert.Empty(global.GetDifferences(globalCopy));
            Assert.Equal(21L, globalCopy.ReceivedPacketsWithUnknownProtocol);

            // The host's live IPv4 counters also have to go through JSON unchanged, whatever
            // values they hold.
            var live = new NetworkGlobalStatistics(IPGlobalProperties.GetIPGlobalProperties().GetIPv4GlobalStatistics());
            var liveCopy = new NetworkGlobalStatistics();
            liveCopy.ParseJson(live.Stringify());
            Assert.Equal(live, liveCopy);
        }
    }
}
