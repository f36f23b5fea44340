using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;

using CommonLibrary.Automation;
using CommonLibrary.Protocol;
using CommonLibrary.Utilities;

namespace CommonLibrary.Devices
{
	/// <summary>
	/// Base of the device managers: keeps the device list, passes the devices' property changes
	/// and communication timeouts on, and connects or closes all devices together. Connect marks
	/// the connection as made from outside (ExternalConnect) and ends the startup phase; the
	/// manager State follows the devices (UpdateState) and the discovery, when a derived manager
	/// sets one. Changes of the list raise PropertyChanged "DeviceList", a new selection
	/// "SelectedDevice", as the device list controls expect.
	/// </summary>
	public abstract class DeviceManager : IDeviceManager
	{
		#region Constants

		private const string className = "DeviceManager";

		private const char DEFAULT_DEVICE_EVENT_LOGGER_DELIMITER = ',';

		#endregion

		#region Variables

		private readonly object deviceListLock = new object();
		private readonly List<ICommunicationsDevice> deviceList = new List<ICommunicationsDevice>();
		private int selectedDeviceIndex = -1;
		private DeviceManagerStateType state = DeviceManagerStateType.Not_Connected;
		private IDeviceEventLogger deviceEventLogger;
		private INetworkDeviceDiscovery discovery;

		private readonly PropertyChangedEventHandler eventHandlerDevicePropertyChanged;
		private readonly EventHandler<DeviceCommunicationTimeoutEventArgs> eventHandlerDeviceCommunicationTimeout;

		#endregion

		#region Events

		public event PropertyChangedEventHandler PropertyChanged;

		public event ProgressChangedEventHandler ProgressChanged;

		public event RunWorkerCompletedEventHandler ProgressCompleted;

		public event EventHandler DiscoveryPortAccessError;

		public event EventHandler<DeviceCommunicationTimeoutEventArgs> DeviceCommunicationTimeout;

		public event EventHandler<DevicePropertyChangedEventArgs> DevicePropertyChanged;

		public event EventHandler<AutomationEventArgs> AutomationExecuted;

		public event EventHandler AutomationEventsChanged;

		public event EventHandler AutomationActiveStateChanged;

		public event PropertyChangedEventHandler AutomationPropertyChanged;

		public event EventHandler WatchdogTimeout;

		#endregion

		#region Properties

		/// <summary>
		/// True while at least one device is connected.
		/// </summary>
		public virtual bool Connected
		{
			get { return IsDeviceConnected(); }
		}

		public int ConnectedDeviceCount
		{
			get
			{
				int count = 0;
				foreach (ICommunicationsDevice device in DeviceList)
				{
					if (device.ConnectionState == ConnectionStateType.Connected)
					{
						count++;
					}
				}
				return count;
			}
		}

		public int DeviceCount
		{
			get
			{
				lock (deviceListLock)
				{
					return deviceList.Count;
				}
			}
		}

		/// <summary>
		/// A snapshot of the device list.
		/// </summary>
		public ReadOnlyCollection<ICommunicationsDevice> DeviceList
		{
			get
			{
				lock (deviceListLock)
				{
					return new List<ICommunicationsDevice>(deviceList).AsReadOnly();
				}
			}
		}

		public ICommunicationsDevice SelectedDevice
		{
			get
			{
				lock (deviceListLock)
				{
					if ((selectedDeviceIndex < 0) || (selectedDeviceIndex >= deviceList.Count))
					{
						return null;
					}
					return deviceList[selectedDeviceIndex];
				}
			}
		}

		/// <summary>
		/// Index of the selected device, -1 for none.
		/// </summary>
		public int SelectedDeviceIndex
		{
			get { return selectedDeviceIndex; }
			set
			{
				if ((value < -1) || (value >= DeviceCount))
				{
					throw new ArgumentOutOfRangeException("SelectedDeviceIndex", value, className + ": no such device");
				}
				if (selectedDeviceIndex != value)
				{
					selectedDeviceIndex = value;
					OnPropertyChanged("SelectedDeviceIndex");
					OnPropertyChanged("SelectedDevice");
				}
			}
		}

		public DeviceManagerStateType State
		{
			get { return state; }
			protected set
			{
				if (state != value)
				{
					state = value;
					OnPropertyChanged("State");
				}
			}
		}

		public int DiscoveryResponseCount
		{
			get { return (Discovery == null) ? 0 : Discovery.DiscoveryResponseList.Count; }
		}

		public ReadOnlyCollection<IDiscoveryResponse> DiscoveryResponseList
		{
			get
			{
				if (Discovery == null)
				{
					return new List<IDiscoveryResponse>().AsReadOnly();
				}
				return new List<IDiscoveryResponse>(Discovery.DiscoveryResponseList).AsReadOnly();
			}
		}

		public ReadOnlyCollection<ICommunicationsDevice> DiscoveredDevices
		{
			get { throw new NotImplementedException(className + "::DiscoveredDevices"); }
		}

		/// <summary>
		/// True while a device runs a background reconnect.
		/// </summary>
		public bool Reconnecting
		{
			get
			{
				foreach (ICommunicationsDevice device in DeviceList)
				{
					if (device.Reconnecting)
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// True after Close was called from outside, until the next Connect.
		/// </summary>
		public bool ExternalClose { get; set; }

		/// <summary>
		/// Logger of the device events. Setting it moves the subscriptions to the new logger.
		/// </summary>
		public IDeviceEventLogger DeviceEventLogger
		{
			get { return deviceEventLogger; }
			set
			{
				if (deviceEventLogger == value)
				{
					return;
				}
				if (deviceEventLogger != null)
				{
					UnsubscribeDeviceEventLoggerEvents(deviceEventLogger);
				}
				deviceEventLogger = value;
				if (deviceEventLogger != null)
				{
					SubscribeDeviceEventLoggerEvents(deviceEventLogger);
				}
				OnPropertyChanged("DeviceEventLogger");
			}
		}

		public IAutomationManager AutomationManager
		{
			get { throw new NotImplementedException(className + "::AutomationManager"); }
		}

		/// <summary>
		/// The base manager runs no web information server.
		/// </summary>
		public bool WebInformationServerIsRunning
		{
			get { return false; }
		}

		/// <summary>
		/// Discovery used by StartDiscovery; set by a derived manager that searches for devices.
		/// </summary>
		protected INetworkDeviceDiscovery Discovery
		{
			get { return discovery; }
			set
			{
				if (discovery == value)
				{
					return;
				}
				if (discovery != null)
				{
					discovery.DiscoveryProgressChanged -= discovery_DiscoveryProgressChanged;
					discovery.DiscoveryCompleted -= discovery_DiscoveryCompleted;
					discovery.PortAccessErrorEvent -= discovery_PortAccessErrorEvent;
				}
				discovery = value;
				if (discovery != null)
				{
					discovery.DiscoveryProgressChanged += discovery_DiscoveryProgressChanged;
					discovery.DiscoveryCompleted += discovery_DiscoveryCompleted;
					discovery.PortAccessErrorEvent += discovery_PortAccessErrorEvent;
				}
			}
		}

		/// <summary>
		/// False until the first Connect; derived managers ignore device changes before then.
		/// </summary>
		protected bool StartupComplete { get; set; }

		/// <summary>
		/// True after Connect was called from outside, until Close.
		/// </summary>
		protected bool ExternalConnect { get; private set; }

		/// <summary>
		/// Separator between the fields of a device event log line: the logger's own, or a comma
		/// while there is no logger.
		/// </summary>
		protected char DeviceEventLoggerDelimiter
		{
			get { return (DeviceEventLogger == null) ? DEFAULT_DEVICE_EVENT_LOGGER_DELIMITER : DeviceEventLogger.Delimiter; }
		}

		#endregion

		#region Constructor

		protected DeviceManager()
		{
			string methodName = "::DeviceManager";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

			eventHandlerDevicePropertyChanged = device_PropertyChanged;
			eventHandlerDeviceCommunicationTimeout = device_DeviceCommunicationTimeout;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Connects every device from outside; the manager keeps its connection until Close.
		/// </summary>
		public void Connect()
		{
			string methodName = "::Connect";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

			ExternalClose = false;
			ExternalConnect = true;
			StartupComplete = true;
			State = DeviceManagerStateType.Connecting;
			try
			{
				OpenConnection();
			}
			finally
			{
				if (State == DeviceManagerStateType.Connecting)
				{
					State = DeviceManagerStateType.Not_Connected;
				}
				UpdateState();
			}
		}

		/// <summary>
		/// Closes every device.
		/// </summary>
		public void Close()
		{
			string methodName = "::Close";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

			ExternalConnect = false;
			ExternalClose = true;
			CloseConnection();
			UpdateState();
		}

		public void StartDiscovery()
		{
			string methodName = "::StartDiscovery";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

			if (Discovery == null)
			{
				throw new InvalidOperationException(className + methodName + ": Discovery == null");
			}
			State = DeviceManagerStateType.StartingDiscovery;
			Discovery.StartDiscovery();
			UpdateState();
		}

		public void CancelDiscovery()
		{
			string methodName = "::CancelDiscovery";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

			if (Discovery != null)
			{
				Discovery.CancelDiscovery();
			}
			UpdateState();
		}

		public int IndexOf(ICommunicationsDevice device)
		{
			lock (deviceListLock)
			{
				return deviceList.IndexOf(device);
			}
		}

		/// <summary>
		/// Loads the device list from where the derived manager keeps it.
		/// </summary>
		public abstract void LoadDeviceList();

		/// <summary>
		/// Saves the device list to where the derived manager keeps it.
		/// </summary>
		public abstract void SaveDeviceList();

		/// <summary>
		/// The base manager keeps no option settings of its own.
		/// </summary>
		public virtual void LoadOptionSettings()
		{
			string methodName = "::LoadOptionSettings";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);
		}

		/// <summary>
		/// The base manager keeps no option settings of its own.
		/// </summary>
		public virtual void SaveOptionSettings()
		{
			string methodName = "::SaveOptionSettings";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);
		}

		public void StartWebInformationServer()
		{
			throw new NotImplementedException(className + "::StartWebInformationServer");
		}

		public void StopWebInfomationServer()
		{
			throw new NotImplementedException(className + "::StopWebInfomationServer");
		}

		/// <summary>
		/// Adds a network stream device at the responder's address and control port, named as the
		/// response names it.
		/// </summary>
		public virtual void AddDevice(IDiscoveryResponse discoveryResponse)
		{
			string methodName = "::AddDevice(IDiscoveryResponse)";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

			if (discoveryResponse == null)
			{
				throw new ArgumentNullException(className + methodName + ": discoveryResponse == null");
			}
			NetworkStreamInterfaceDevice device = new NetworkStreamInterfaceDevice();
			device.RemoteIpAddress = discoveryResponse.IpAddress;
			device.RemotePort = discoveryResponse.ControlPort;
			device.MacAddress = discoveryResponse.MacAddress;
			device.DeviceName = discoveryResponse.DeviceName;
			device.DeviceDescription = discoveryResponse.DeviceDescription;
			AddDevice(device);
		}

		/// <summary>
		/// Appends the device and passes its property changes and timeouts on.
		/// </summary>
		public void AddDevice(ICommunicationsDevice device)
		{
			string methodName = "::AddDevice";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

			if (device == null)
			{
				throw new ArgumentNullException(className + methodName + ": device == null");
			}
			lock (deviceListLock)
			{
				deviceList.Add(device);
			}
			device.PropertyChanged += eventHandlerDevicePropertyChanged;
			IControlDevice controlDevice = device as IControlDevice;
			if (controlDevice != null)
			{
				controlDevice.DeviceCommunicationTimeout += eventHandlerDeviceCommunicationTimeout;
			}
			if (DeviceEventLogger != null)
			{
				DeviceEventLogger.SubscribeDeviceEvents(device);
			}
			OnPropertyChanged("DeviceCount");
			OnPropertyChanged("DeviceList");
		}

		public void RemoveDevice(int index)
		{
			string methodName = "::RemoveDevice";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

			ICommunicationsDevice device;
			lock (deviceListLock)
			{
				device = deviceList[index];
				deviceList.RemoveAt(index);
				if (selectedDeviceIndex >= deviceList.Count)
				{
					selectedDeviceIndex = deviceList.Count - 1;
				}
			}
			unsubscribeDeviceEvents(device);
			OnPropertyChanged("DeviceCount");
			OnPropertyChanged("DeviceList");
			UpdateState();
		}

		/// <summary>
		/// Removes the devices at the given indices, highest index first.
		/// </summary>
		public void RemoveDevice(List<int> deviceIndices)
		{
			List<int> indices = new List<int>(deviceIndices);
			indices.Sort();
			for (int i = indices.Count - 1; i >= 0; i--)
			{
				RemoveDevice(indices[i]);
			}
		}

		/// <summary>
		/// Moves the device one place toward the top of the list (index - 1).
		/// </summary>
		public void MoveDeviceDown(int deviceIndex)
		{
			MoveDevice(deviceIndex, deviceIndex - 1);
		}

		/// <summary>
		/// Moves the device one place toward the end of the list (index + 1).
		/// </summary>
		public void MoveDeviceUp(int deviceIndex)
		{
			MoveDevice(deviceIndex, deviceIndex + 1);
		}

		/// <summary>
		/// Moves the device at deviceIndex to targetIndex. The selected index stays where it is;
		/// the list controls select the moved device themselves.
		/// </summary>
		public void MoveDevice(int deviceIndex, int targetIndex)
		{
			lock (deviceListLock)
			{
				if ((deviceIndex < 0) || (deviceIndex >= deviceList.Count) || (targetIndex < 0) || (targetIndex >= deviceList.Count))
				{
					throw new ArgumentOutOfRangeException(className + "::MoveDevice: " + deviceIndex + " -> " + targetIndex);
				}
				ICommunicationsDevice device = deviceList[deviceIndex];
				deviceList.RemoveAt(deviceIndex);
				deviceList.Insert(targetIndex, device);
			}
			OnPropertyChanged("DeviceList");
		}

		/// <summary>
		/// Disposes the devices and the discovery.
		/// </summary>
		public virtual void Dispose()
		{
			string methodName = "::Dispose";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

			foreach (ICommunicationsDevice device in DeviceList)
			{
				unsubscribeDeviceEvents(device);
				device.Dispose();
			}
			lock (deviceListLock)
			{
				deviceList.Clear();
			}
			if (Discovery != null)
			{
				INetworkDeviceDiscovery oldDiscovery = Discovery;
				Discovery = null;
				oldDiscovery.Dispose();
			}
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Connects every device that is not connected; a device that fails is traced and skipped.
		/// </summary>
		protected virtual void OpenConnection()
		{
			string methodName = "::OpenConnection";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

			foreach (ICommunicationsDevice device in DeviceList)
			{
				if (!device.NotConnected)
				{
					continue;
				}
				try
				{
					device.Connect();
				}
				catch (Exception ex)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + methodName + ": " + device.DeviceName + ": " + ex.Message);
				}
			}
		}

		/// <summary>
		/// Closes every device.
		/// </summary>
		protected virtual void CloseConnection()
		{
			string methodName = "::CloseConnection";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

			foreach (ICommunicationsDevice device in DeviceList)
			{
				try
				{
					device.Close(className + methodName);
				}
				catch (Exception ex)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + methodName + ": " + device.DeviceName + ": " + ex.Message);
				}
			}
		}

		/// <summary>
		/// Sets State from the discovery and the devices' connections.
		/// </summary>
		protected virtual void UpdateState()
		{
			string methodName = "::UpdateState";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

			if ((Discovery != null) && Discovery.IsBusy)
			{
				State = DeviceManagerStateType.Discovering;
			}
			else if (Connected)
			{
				State = DeviceManagerStateType.Connected;
			}
			else if (State != DeviceManagerStateType.Connecting)
			{
				State = DeviceManagerStateType.Not_Connected;
			}
		}

		/// <summary>
		/// True when at least one device in the list is connected.
		/// </summary>
		protected bool IsDeviceConnected()
		{
			foreach (ICommunicationsDevice device in DeviceList)
			{
				if (device.ConnectionState == ConnectionStateType.Connected)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Writes a line to the device event logger, when there is one.
		/// </summary>
		protected void WriteLine(string message, string source)
		{
			Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Information, source + ": " + message);

			IDeviceEventLogger logger = DeviceEventLogger;
			if (logger != null)
			{
				logger.WriteLine(source + DeviceEventLoggerDelimiter + message);
			}
		}

		/// <summary>
		/// Passes the device's change on as DevicePropertyChanged with its list index; a change of
		/// its ConnectionState updates the manager State.
		/// </summary>
		protected virtual void HandleDevicePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			string methodName = "::HandleDevicePropertyChanged";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

			if ((e == null) || string.IsNullOrEmpty(e.PropertyName))
			{
				return;
			}
			int index = IndexOf(sender as ICommunicationsDevice);
			EventHandler<DevicePropertyChangedEventArgs> handler = DevicePropertyChanged;
			if (handler != null)
			{
				handler(this, new DevicePropertyChangedEventArgs(index, e.PropertyName));
			}
			if (e.PropertyName == "ConnectionState")
			{
				UpdateState();
			}
		}

		/// <summary>
		/// Subscribes the logger to every device in the list.
		/// </summary>
		protected virtual void SubscribeDeviceEventLoggerEvents(IDeviceEventLogger value)
		{
			foreach (ICommunicationsDevice device in DeviceList)
			{
				value.SubscribeDeviceEvents(device);
			}
		}

		protected virtual void UnsubscribeDeviceEventLoggerEvents(IDeviceEventLogger value)
		{
			foreach (ICommunicationsDevice device in DeviceList)
			{
				value.UnsubscribeDeviceEvents(device);
			}
		}

		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion

		#region Private Methods

		private void unsubscribeDeviceEvents(ICommunicationsDevice device)
		{
			device.PropertyChanged -= eventHandlerDevicePropertyChanged;
			IControlDevice controlDevice = device as IControlDevice;
			if (controlDevice != null)
			{
				controlDevice.DeviceCommunicationTimeout -= eventHandlerDeviceCommunicationTimeout;
			}
			if (DeviceEventLogger != null)
			{
				DeviceEventLogger.UnsubscribeDeviceEvents(device);
			}
		}

		#endregion

		#region Private Event Handlers

		private void device_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			HandleDevicePropertyChanged(sender, e);
		}

		private void device_DeviceCommunicationTimeout(object sender, DeviceCommunicationTimeoutEventArgs e)
		{
			EventHandler<DeviceCommunicationTimeoutEventArgs> handler = DeviceCommunicationTimeout;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		private void discovery_DiscoveryProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			ProgressChangedEventHandler handler = ProgressChanged;
			if (handler != null)
			{
				handler(this, e);
			}
			UpdateState();
		}

		private void discovery_DiscoveryCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			RunWorkerCompletedEventHandler handler = ProgressCompleted;
			if (handler != null)
			{
				handler(this, e);
			}
			UpdateState();
		}

		private void discovery_PortAccessErrorEvent(object sender, DiscoveryPortAccessErrorEventArgs e)
		{
			EventHandler handler = DiscoveryPortAccessError;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		#endregion
	}
}
