using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

using CommonLibrary.Automation;
using CommonLibrary.Devices;
using CommonLibrary.Utilities;

namespace CommonLibrary.Devices
{
    /// <summary>
    /// Interface for devices management device, the devices manager configures the user interface depending on the LoadDevices option
    /// </summary>
    public interface IDeviceManager: IDisposable, INotifyPropertyChanged
    {
        /// <summary>
        /// Device discovery progressed - the progress percentage and user state will be passed as arguments
        /// </summary>
        event ProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// Device discovery completed - the completion state will be passed as an argument
        /// </summary>
        event RunWorkerCompletedEventHandler ProgressCompleted;

        /// <summary>
        /// Device discovery error event - this could occur if port 30303 is in use by another device of provider
        /// </summary>
        event EventHandler DiscoveryPortAccessError;

        /// <summary>
        /// One of the managed devices has disconnected
        /// </summary>
        event EventHandler<DeviceCommunicationTimeoutEventArgs> DeviceCommunicationTimeout;

        /// <summary>
        /// One of the the managed devices property has changed
        /// </summary>
        event EventHandler<DevicePropertyChangedEventArgs> DevicePropertyChanged;

        /// <summary>
        /// An API call which is made by automation events
        /// </summary>
        event EventHandler<AutomationEventArgs> AutomationExecuted;

        /// <summary>
        /// Automation events have been changed - this indicates that an automation event has been added or removed
        /// </summary>
        event EventHandler AutomationEventsChanged;

        /// <summary>
        /// Automation active state has changed  or has been removed
        /// </summary>
        event EventHandler AutomationActiveStateChanged;

        /// <summary>
        /// An automation property has changed
        /// </summary>
        event PropertyChangedEventHandler AutomationPropertyChanged;

        /// <summary>
        /// Watchdog timeout event. It uses a plain EventHandler, so unlike
        /// DeviceCommunicationTimeout it carries no device or timeout details in its arguments. A
        /// subscriber that needs to know what state the manager is in must read it back from
        /// members such as Connected, Reconnecting, ConnectedDeviceCount or DeviceList. Because
        /// this interface also implements IDisposable, a subscriber should detach its handler
        /// before or during Dispose so it does not outlive the manager.
        /// </summary>
        event EventHandler WatchdogTimeout;

        /// <summary>
        /// Number of connected control devices
        /// </summary>
        int ConnectedDeviceCount { get; }

        /// <summary>
        /// Number of devices in the managed device list
        /// </summary>
        int DeviceCount { get; }

        /// <summary>
        /// Device interface list
        /// </summary>
        ReadOnlyCollection<ICommunicationsDevice> DeviceList { get; }

        /// <summary>
        /// Currently selected device
        /// </summary>
        ICommunicationsDevice SelectedDevice { get; }

        /// <summary>
        /// Index of the currently selected device
        /// </summary>
        int SelectedDeviceIndex { get; set; }

        /// <summary>
        /// Device discovery state
        /// </summary>
        DeviceManagerStateType State { get; }

        /// <summary>
        /// Number of discovery responses
        /// </summary>
        int DiscoveryResponseCount { get; }

        /// <summary>
        /// Discovery response list
        /// </summary>
        ReadOnlyCollection<Protocol.IDiscoveryResponse> DiscoveryResponseList { get; }

        /// <summary>
        /// Discovered device list
        /// </summary>
        ReadOnlyCollection<ICommunicationsDevice> DiscoveredDevices { get; }
        
        /// <summary>
        /// The connection state, true when the device is connected otherwise false.
        /// </summary>
        bool Connected { get; }

        /// <summary>
        /// The reconnect state, true when the device is reconnecting otherwise false.
        /// </summary>
        bool Reconnecting { get; }

        /// <summary>
        /// If true devices were closed by the user, used for automatic device reconnects
        /// </summary>
        bool ExternalClose { get; set; }

        /// <summary>
        /// A logging device for discovery responses and device connection state changes
        /// </summary>
        IDeviceEventLogger DeviceEventLogger { get; set; }

        /// <summary>
        /// Automation manager owned by this device manager. The property has a getter only, so
        /// callers cannot swap the automation manager through this interface; replacing it is up to
        /// the implementing class. The device manager also exposes AutomationExecuted,
        /// AutomationEventsChanged, AutomationActiveStateChanged and AutomationPropertyChanged
        /// directly. A client that only needs to observe automation activity can subscribe to those
        /// events without keeping a reference to this object. A client that caches the returned
        /// reference should not assume it stays valid after the device manager is disposed.
        /// </summary>
        IAutomationManager AutomationManager { get; }

        /// <summary>
        /// If true the web information server is running otherwise false.
        /// </summary>
        bool WebInformationServerIsRunning { get; }

        /// <summary>
        /// Start the discovery process
        /// </summary>
        void StartDiscovery();

        /// <summary>
        /// Stop the discovery process
        /// </summary>
        void CancelDiscovery();

        /// <summary>
        /// Connect the device interfaces
        /// </summary>
        void Connect();

        /// <summary>
        /// Close the device interfaces
        /// </summary>
        void Close();

        /// <summary>
        /// Return the list (array) index for any device in the device command list
        /// </summary>
        /// <param name="device">Device to locate in the device list</param>
        /// <returns>Valid zero based index for the specified device, device was not found ==> If device not found - 1 is returned</returns>
        int IndexOf(ICommunicationsDevice device);

        /// <summary>
        /// Load the IP Control device list
        /// </summary>
        void LoadDeviceList();

        /// <summary>
        /// Save the IP Control device list
        /// </summary>
        void SaveDeviceList();

        /// <summary>
        /// Load the IP Device manager option settings from xml file
        /// </summary>
        void LoadOptionSettings();

        /// <summary>
        /// Start a web server that provides device information.
        /// </summary>
        void StartWebInformationServer();
        
        /// <summary>
        /// Stop the web information server.
        /// </summary>
        void StopWebInfomationServer();

        /// <summary>
        /// Add device interface to the device list.
        /// </summary>
        /// <param name="discoveryResponse">ipDevice discovery response to add to the device manager</param>
        void AddDevice(Protocol.IDiscoveryResponse discoveryResponse);
        
        /// <summary>
        /// Add device interface to the device list.
        /// </summary>
        void AddDevice(ICommunicationsDevice device);
        
        /// <summary>
        /// Remove a single device from the device list
        /// </summary>
        /// <param name="index">Index of the device to remove from the device list (unused indices will be ignored)</param>
        void RemoveDevice(int index);

        /// <summary>
        /// Remove one or more devices from the device list
        /// </summary>
        /// <param name="deviceIndices">List of devices to remove</param>
        void RemoveDevice(List<int> deviceIndices);

        /// <summary>
        /// Move a device down in the device list, the index of this device and the next device(s) is incremented (unless at the top of the list)
        /// </summary>
        /// <param name="deviceIndex">Index of the device to move</param>
        void MoveDeviceDown(int deviceIndex);

        /// <summary>
        /// Move a device up in the device list, the index of this device and the previous device(s) is decremented (unless at the end of the list)
        /// </summary>
        /// <param name="deviceIndex">Index of the device to move</param>
        void MoveDeviceUp(int deviceIndex);

        /// <summary>
        /// Move a device to the specified list index position and remove it from the current list index position.
        /// </summary>
        /// <param name="deviceIndex">Existing device list index of the device to move</param>
        /// <param name="targetIndex">Target device list index position</param>
        void MoveDevice(int deviceIndex, int targetIndex);
    }
}
