using System.Net.NetworkInformation;

namespace CommonLibrary.Utilities
{
    /// <summary>
    /// Base ping counters updated once per completed ping, where Count equals succeeded plus failed
    /// pings.
    /// </summary>
    public interface INetworkPingStatisticsBase : IVpnTranscieverStatistics
    {
        /// <summary>
        ///     Gets the count times this instance was updated by PingCompleted event.
        /// </summary>
        int Count { get; }

        /// <summary>
        ///     Gets the computed roundtrip time.
        /// </summary>
        int RoundtripTime { get; }

        /// <summary>
        ///     Gets the maximum roundtrip time.
        /// </summary>
        int MaxRoundtripTime { get; }

        /// <summary>
        ///     Gets the minimum roundtrip time.
        /// </summary>
        int MinRoundtripTime { get; }

        /// <summary>
        ///     Gets the total roundtrip time.
        /// </summary>
        long TotalRoundtripTime { get; }

        /// <summary>
        ///     Gets the number of times the ping status was
        ///     not IPStatus.Success.
        /// </summary>
        int PingsFailed { get; }

        /// <summary>
        ///     Gets the last reply status.
        /// </summary>
        IPStatus LastStatus { get; }

        /// <summary>
        ///     Gets the total availability.
        /// </summary>
        double TotalAvailability { get; }
    }
}
