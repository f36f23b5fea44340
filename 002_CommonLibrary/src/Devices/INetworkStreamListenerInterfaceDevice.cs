using System;

using CommonLibrary.IO;

namespace CommonLibrary.Devices
{
    /// <summary>
    /// Interface for a network (TCPIP) stream socket device
    /// </summary>
    public interface INetworkStreamListenerInterfaceDevice : INetworkStreamInterfaceDevice
    {
        /// <summary>
        /// Unsolicted data received from remote connection.
        /// </summary>
        event EventHandler<UnsolicitedDataReceivedEventArgs> UnsolicitedDataReceived;
    }
}
