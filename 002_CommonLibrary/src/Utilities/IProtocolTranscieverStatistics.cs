namespace CommonLibrary.Utilities
{
    /// <summary>
    /// Adds per-protocol byte counts to the raw received and transmitted data statistics.
    /// </summary>
    public interface IProtocolTranscieverStatistics : IDataTranscieverStatistics
    {
        /// <summary>
        ///     Gets/sets the associated protocol.
        /// </summary>
        ProtocolTransferStatistics.ProtocolType Protocol { get; set; }

        /// <summary>
        ///     Gets the total protocol bytes.
        /// </summary>
        long TotalProtocolBytes { get; }

        /// <summary>
        ///     Gets the lost protocol bytes.
        /// </summary>
        long LostProtocolBytes { get; }

        /// <summary>
        ///     Gets the average protocol bytes per second.
        /// </summary>
        double AverageProtocolBytesPerSecond { get; }

        /// <summary>
        ///     Gets the average protocol bytes per day.
        /// </summary>
        double AverageProtocolBytesPerDay { get; }

        /// <summary>
        ///     Gets the received data statistics.
        /// </summary>
        ProtocolTransferStatistics RxProtocolData { get; }

        /// <summary>
        ///     Gets the transceived data statistics.
        /// </summary>
        ProtocolTransferStatistics TxProtocolData { get; }
    }

    /// <summary>
    /// Transfer statistics for a single protocol in one direction.
    /// </summary>
    public interface IProtocolTransferStatistics : IDataTransferStatistics
    {
        /// <summary>
        ///     Gets/sets the associated protocol.
        /// </summary>
        ProtocolTransferStatistics.ProtocolType Protocol { get; set; }
    }
}
