using System;

using CommonLibrary.BaseTypes;
using CommonLibrary.IO;
using CommonLibrary.Utilities;

namespace CommonLibrary.Devices
{
    /// <summary>
    /// Interface for a control device binary terminal interface (read & write terminal buffers) device with a timer resource
    /// </summary>
    public interface ITerminalInterfaceDevice : ICommunicationsDevice
    {
        /// <summary>
        /// Terminal data has been changed - used (mainly) by terminal clients
        /// </summary>
        event EventHandler<TerminalDataEventArgs> TerminalDataSent;

        /// <summary>
        /// Terminal data has been changed - used (mainly) by terminal clients
        /// </summary>
        event EventHandler<TerminalDataEventArgs> TerminalDataReceived;

        /// <summary>
        /// If the device does not respond within a specified number of milliseconds (ResponseTimeoutTimerInterval) the interface will retry the command or series of commands the specified amount of times.  
        /// If the device communications does not continue or resume after this number of retries, the device communication will timeout and need to be reset.
        /// If ResponseTimeouts is greater than zero the interface is looking for a response. If the timeout reaches the timeout retry count number, a communications timeout will result.
        /// </summary>
        int ResponseTimeoutRetries { get; set; }

        /// <summary>
        /// If true the initial startup has been completed otherwise false.
        /// </summary>
        bool StartupComplete { get; }

        /// <summary>
        /// Device reset status
        /// </summary>
        bool DeviceResetInProgress { get; }

        /// <summary>
        /// If true the device will attempt to reconnect when a lost connection is detected.
        /// Valid only when the device is not closed by the user.
        /// </summary>
        bool ReconnectLostConnection { get; set; }

        /// <summary>
        /// If the lost connection has been detected, the interface waits the specified number of milliseconds to reconnect.
        /// This property is only used when ReconnectLostConnection is true.
        /// </summary>
        int ReconnectLostConnectionDelay { get; set; }

        /// <summary>
        /// Data statistics and data transfer rate
        /// </summary>
        IVpnTranscieverStatistics DataStats { get; }

        /// <summary>
        /// Interval of time in milliseconds to request statistical data
        /// </summary>
        double DataStatsTimerInterval { get; set; }

        /// <summary>
        /// Write data 
        /// </summary>
        /// <param name="terminalData">Terminal data to send</param>
        void WriteTerminalData(string terminalData);
    }
}
