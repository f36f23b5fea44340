using System.Collections.ObjectModel;
using System.Net.NetworkInformation;

namespace CommonLibrary.Utilities
{
    /// <summary>
    /// Ping results for one remote address, combined with the traffic counters it inherits.
    /// </summary>
    public interface INetworkPingStatistics : INetworkPingStatisticsBase, IVpnTranscieverStatistics
    {
        /// <summary>
        ///     Gets or sets the remote IP address.
        /// </summary>
        string IpAddress { get; set; }

        /// <summary>
        ///     Gets the average roundtrip time.
        /// </summary>
        int AverageRoundtripTime { get; }

        /// <summary>
        ///     Gets the number of pings succeeded.
        /// </summary>
        int PingsSucceeded { get; }

        /// <summary>
        ///     Gets the ping reply status counters.
        /// </summary>
        ReadOnlyCollection<int> ReplyStatus { get; }

        /// <summary>
        ///     Gets the most common fail reason status.
        /// </summary>
        IPStatus MostCommonFailure { get; }

        /// <summary>
        ///     Gets the availability/ping interval ticks.
        /// </summary>
        long IntervalTicks { get; }

        /// <summary>
        ///     Gets the start availability ticks.
        /// </summary>
        long StartTicks { get; }

        /// <summary>
        ///     Gets the last stop availability ticks.
        /// </summary>
        long StopTicks { get; }

        /// <summary>
        ///     Gets the availability/unavailability uptime percentage for configured
        ///     availability interval.
        /// </summary>
        IntervalStatistics AvailabilityStatistics { get; }

        /// <summary>
        ///     Gets the availability/unavailability uptime percentage for configured
        ///     availability interval.
        /// </summary>
        IntervalStatistics UnavailabilityStatistics { get; }
    }
}
