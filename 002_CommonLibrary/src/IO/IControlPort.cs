using System;
using System.Xml.Serialization;

using CommonLibrary.Utilities;
using CommonLibrary.Protocol;
using CommonLibrary.Devices;

namespace CommonLibrary.IO
{
    /// <summary>
    /// Interface for an interface port
    /// </summary>
    public interface IControlPort : IInterfacePort
    {
        /// <summary>
        /// Message received event
        /// </summary>
        event EventHandler<DeviceMessageEventArgs> DeviceMessageReceived;

        /// <summary>
        /// Command sent event
        /// </summary>
        event EventHandler<DeviceMessageEventArgs> DeviceMessageSent;

        /// <summary>
        /// Response timeout event
        /// </summary>
        event EventHandler<InterfaceTimeoutEventArgs> ResponseTimeout;

        /// <summary>
        /// Generated when the command queue is empty.
        /// </summary>
        event EventHandler TransmitQueueEmpty;

        /// <summary>
        /// Unsolicted data received from remote connection.
        /// </summary>
        event EventHandler<UnsolicitedDataReceivedEventArgs> UnsolicitedDataReceived;
        /// <summary>
        /// Resend command event. It carries DeviceMessageEventArgs, the same argument type as
        /// DeviceMessageSent and DeviceMessageReceived, so one handler can serve all three and
        /// inspect the message involved. It is declared next to ResponseTimeout and the retry
        /// settings below. Changing ResponseTimeoutRetries alters how many chances a queued command
        /// gets before the port gives up, and with it how many times handlers may be notified.
        /// </summary>
        event EventHandler<DeviceMessageEventArgs> ResendCommand;

        /// <summary>
        /// Interface socket (normal) communications timer interval in milliseconds.
        /// This timer is used to detect communication errors (unless the connection is closed normally) and prevent the device from entering reset mode.  
        /// Setting this value to zero disables the timer.
        /// </summary>
        double ResponseTimeoutTimerInterval { get; set; }
        
        /// <summary>
        /// Adjust the response Timeout number of retries, decrementing this value will cause a time out faster making all device commands queued (and to be sent) invalid. 
        /// </summary>
        int ResponseTimeoutRetries { get; set; }

        /// <summary>
        /// Interface response timeout counter.
        /// </summary>
        int ResponseTimeoutCount { get; }

        /// <summary>
        /// Discard the specified command if another command of the same type is in the bransmit queue.
        /// </summary>
        bool DiscardDuplicateCommands { get; set; }

        /// <summary>
        /// Number of device commands waiting to be sent
        /// </summary>
        int TransmitQueueCount { get; }

        /// <summary>
        /// Add the specified command to the list of commands to be sent to the device.
        /// </summary>
        /// <param name="deviceCommand">Device command to send to the device</param>
        void AddCommandToTransmitQueue(IDeviceCommand deviceCommand);

        /// <summary>
        /// flush the receive buffer - use care with this command
        /// </summary>
        void ClearReceiveBuffer();

        /// <summary>
        /// Clear the data transmit buffer, this will stop any transmit in progress.
        /// </summary>
        void ClearTransmitBuffer();

        /// <summary>
        /// Clear all pending commands from the transmit queue.
        /// </summary>
        void ClearTransmitQueue();

        /// <summary>
        /// Reset the Tx, Rx, error and timeout statistics to zero
        /// </summary>
        void ResetConnectionStatistics();
    }
}
