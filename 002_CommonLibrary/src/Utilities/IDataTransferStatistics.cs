/*
 * Defines byte and packet counters, lost ones included, plus a timed layer that adds elapsed time
 * and average byte rates per second and per day.
 */
using System;

namespace CommonLibrary.Utilities
{
    public interface IDataTransfer
    {
        int Bytes { get; }

        long TotalBytes { get; }

        int TotalPackets { get; }

        int LostBytes { get; }

        long TotalLostBytes { get; }

        int TotalLostPackets { get; }
    }

    public interface IDataTransferStatistics : IDataTransfer
    {
        long Ticks { get; }

        TimeSpan Time { get; }

        string TimeString { get; }

        double AverageBytesPerSecond { get; }

        double AverageBytesPerDay { get; }
    }
}
