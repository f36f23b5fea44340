using System;
using System.Xml.Serialization;

using CommonLibrary.Protocol;
using CommonLibrary.Utilities;

namespace CommonLibrary.IO
{
    /// <summary>
    /// Interface for a listener port
    /// </summary>
    public interface IListenerPort : IInterfacePort
    {
        /// <summary>
        /// Command sent event
        /// </summary>
        event EventHandler<DeviceMessageEventArgs> DeviceMessageSent;

        /// <summary>
        /// Response timeout event
        /// </summary>
        event EventHandler<InterfaceTimeoutEventArgs> ResponseTimeout;

        /// <summary>
        /// Unsolicted data received from remote connection.
        /// </summary>
        event EventHandler<UnsolicitedDataReceivedEventArgs> UnsolicitedDataReceived;

        /// <summary>
        /// Interface socket (normal) communications timer interval in milliseconds.
        /// This timer is used to detect communication errors (unless the connection is closed normally) and prevent the device from entering reset mode.  
        /// Setting this value to zero disables the timer.
        /// </summary>
        double ResponseTimeoutTimerInterval { get; set; }

        /// <summary>
        /// Add the specified command to the list of commands to be sent to the specified remote control endpoint.
        /// The end point must be a valid "IP Open" interface object.
        /// </summary>
        /// <param name="deviceCommand">Device command to send</param>
        void AddMessageToTransmitQueue(IDeviceMessage deviceCommand);
    }
}
