namespace CommonLibrary.Utilities
{
    /// <summary>
    /// Adds VPN byte counts to the protocol statistics, laid out the same way: totals, losses,
    /// averages and per-direction data.
    /// </summary>
    public interface IVpnTranscieverStatistics : IProtocolTranscieverStatistics
    {
        /// <summary>
        ///     Gets the total Vpn bytes.
        /// </summary>
        long TotalVpnBytes { get; }

        /// <summary>
        ///     Gets the lost Vpn bytes.
        /// </summary>
        long LostVpnBytes { get; }

        /// <summary>
        ///     Gets the average Vpn bytes per second.
        /// </summary>
        double AverageVpnBytesPerSecond { get; }

        /// <summary>
        ///     Gets the average Vpn bytes per day.
        /// </summary>
        double AverageVpnBytesPerDay { get; }

        /// <summary>
        ///     Gets the received data statistics.
        /// </summary>
        ProtocolTransferStatistics RxVpnData { get; }

        /// <summary>
        ///     Gets the transceived data statistics.
        /// </summary>
        ProtocolTransferStatistics TxVpnData { get; }
    }
}
