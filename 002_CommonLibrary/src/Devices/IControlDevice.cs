using System;

namespace CommonLibrary.Devices
{
    /// <summary>
    /// Interface for a control device
    /// </summary>
    public interface IControlDevice : ICommunicationsDevice, IControlStatistics
    {
        /// <summary>
        /// Device communication timeout event
        /// </summary>
        event EventHandler<DeviceCommunicationTimeoutEventArgs> DeviceCommunicationTimeout;

        /// <summary>
        /// Message sent event
        /// </summary>
        event EventHandler<Protocol.DeviceMessageEventArgs> MessageSent;

        /// <summary>
        /// Message received event
        /// </summary>
        event EventHandler<Protocol.DeviceMessageEventArgs> MessageReceived;

        /// <summary>
        /// If the device does not respond within a specified number of milliseconds (ResponseTimeoutTimerInterval) the interface will retry the command or series of commands the specified amount of times.  
        /// If the device communications does not continue or resume after this number of retries, the device communication will timeout and need to be reset.
        /// If ResponseTimeouts is greater than zero the interface is looking for a response. If the timeout reaches the timeout retry count number, a communications timeout will result.
        /// </summary>
        int ResponseTimeoutRetries { get; set; }

        /// <summary>
        /// If the device does not respond within a specified number of milliseconds (ResponseTimeoutTimerInterval) the interface will retry the command or series of commands the specified amount of times.  
        /// If the device communications does not continue or resume after this number of retries, the device communication will timeout and need to be reset.
        /// If ResponseTimeouts is greater than zero the interface is looking for a response. If the timeout reaches the timeout retry count number, a communications timeout will result.
        /// </summary>
        double ResponseTimeoutTimerInterval { get; set; }

        /// <summary>
        /// If true the initial startup has been completed otherwise false.
        /// </summary>
        bool StartupComplete { get; }

        /// <summary>
        /// If not zero the device will automatically request the status in milliseconds.
        /// </summary>
        double StatusTimerInterval { get; set; }

        /// <summary>
        /// Device reset status
        /// </summary>
        bool DeviceResetInProgress { get; }

        /// <summary>
        /// Interval of time in milliseconds since the last data Rx/Tx of the current collection time frame / time. 
        /// </summary>
        double DeviceResetTimerInterval { get; }

        /// <summary>
        /// Device software version (Optional)
        /// </summary>
        string DeviceVersion { get; }

        /// <summary>
        /// Device communication power state
        /// </summary>
        bool PowerState { get; set; }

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
        /// Clear the data transmit buffer, this will stop any transmit in progress.
        /// </summary>
        void ClearTransmitBuffer();

        /// <summary>
        /// Save a user command in the (user) command list
        /// </summary>
        bool SendCustomCommand(string text);
    }

    /// <summary>
    /// Device statistics interface
    /// </summary>
    public interface IControlStatistics
    {
        /// <summary>
        /// Total number of disconnected events 
        /// </summary>
        int Disconnects { get; }

        /// <summary>
        /// Total number of failed connection attempts 
        /// </summary>
        int FailedConnects { get; }

        /// <summary>
        /// Total number of response timeouts 
        /// </summary>
        int ResponseTimeouts { get; }

        /// <summary>
        /// Device data statistics
        /// </summary>
        CommonLibrary.Utilities.IVpnTranscieverStatistics DataStats { get; }

        /// <summary>
        /// Interval in milliseconds to request data statistics
        /// </summary>
        double DataStatsTimerInterval { get; set; }

        /// <summary>
        /// Reset device statistics
        /// </summary>
        void ResetConnectionStatistics();
    }
}
