using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace CommonLibrary.Devices
{
    /// <summary>
    /// Network discovery interface
    /// </summary>
    public interface INetworkDeviceDiscovery : IDisposable
    {
        /// <summary>
        /// Device discovery progressed - the progress percentage and user state will be passed as arguments
        /// </summary>
        event ProgressChangedEventHandler DiscoveryProgressChanged;

        /// <summary>
        /// Device discovery completed - the completion state will be passed as an argument
        /// </summary>
        event RunWorkerCompletedEventHandler DiscoveryCompleted;

        /// <summary>
        /// Discovery port access error - this can occur if port 30303 is in use by another device or provider
        /// </summary>
        event EventHandler<DiscoveryPortAccessErrorEventArgs> PortAccessErrorEvent;

        /// <summary>
        /// Discovered device response list
        /// </summary>
        List<Protocol.IDiscoveryResponse> DiscoveryResponseList { get; }

        /// <summary>
        /// Device discovery is active = True or inactive = False
        /// </summary>
        bool IsBusy { get; }

        /// <summary>
        /// Device discovery state, use this to determine the exact state of the discovery process.
        /// </summary>
        NetworkDeviceDiscoveryStateType State { get; }

        /// <summary>
        /// Start (or restart) device discovery
        /// </summary>
        void StartDiscovery();

        /// <summary>
        /// Cancel the discovery process
        /// </summary>
        void CancelDiscovery();

        /// <summary>
        /// Load the option settings from xml file
        /// </summary>
        void LoadOptionSettings();

        /// <summary>
        /// Save option settings to xml file
        /// </summary>
        void SaveOptionSettings();
    }
}
