using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;

using CommonLibrary.IO;
using CommonLibrary.Protocol.JSON;

namespace CommonLibrary.Devices
{
	/// <summary>
	/// Base of the communication devices. A device talks through one interface port: assigning
	/// InterfacePort subscribes the device to the port's events. Connect and Close run the
	/// OpenConnection and CloseConnection hooks, which open and close the port; the connection
	/// state follows the port. ReconnectInBackground retries Connect on a background task until
	/// the device is connected or the retry is cancelled.
	/// </summary>
	public abstract class InterfaceDevice : JsonSerializableBase, ICommunicationsDevice
	{
		#region Constants

		private const string className = "InterfaceDevice";

		private const string XML_DeviceName = "Name";
		private const string XML_DeviceDescription = "Description";

		/// <summary>
		/// Event ids passed to Debugging.TRACE_EVENT by the derived devices; each is the flag value
		/// of its TraceEventType.
		/// </summary>
		protected const int FunctionTraceId = 16;
		protected const int TraceEventIdValue_Verbose = 16;
		protected const int TraceEventIdValue_Information = 8;
		protected const int TraceEventIdValue_Error = 2;

		#endregion

		#region Variables

		private IInterfacePort interfacePort;
		private ConnectionStateType connectionState = ConnectionStateType.Not_Connected;
		private string deviceName;
		private string deviceDescription;
		private ICommunicationsDevice parent;

		private readonly object reconnectLock = new object();
		private CancellationTokenSource reconnectCancellation;
		private bool reconnecting;

		#endregion

		#region Events

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region Properties

		/// <summary>
		/// The port the device talks through. Setting it moves the event subscriptions and the
		/// port's Parent from the old port to the new one.
		/// </summary>
		[XmlIgnore]
		protected IInterfacePort InterfacePort
		{
			get { return interfacePort; }
			set
			{
				if (interfacePort == value)
				{
					return;
				}
				if (interfacePort != null)
				{
					UnsubscribeInterfacePortEvents(interfacePort);
					if (interfacePort.Parent == this)
					{
						interfacePort.Parent = null;
					}
				}
				interfacePort = value;
				if (interfacePort != null)
				{
					interfacePort.Parent = this;
					SubscribeInterfacePortEvents(interfacePort);
				}
			}
		}

		[XmlIgnore]
		public virtual ConnectionStateType ConnectionState
		{
			get { return connectionState; }
			protected set
			{
				if (connectionState != value)
				{
					connectionState = value;
					OnPropertyChanged("ConnectionState");
				}
			}
		}

		/// <summary>
		/// True while the device is neither connected nor connecting.
		/// </summary>
		[XmlIgnore]
		public virtual bool NotConnected
		{
			get
			{
				return (ConnectionState == ConnectionStateType.Not_Connected) ||
					(ConnectionState == ConnectionStateType.Cannot_Connect);
			}
		}

		/// <summary>
		/// True while a background reconnect is running.
		/// </summary>
		[XmlIgnore]
		public bool Reconnecting
		{
			get { return reconnecting; }
		}

		[XmlElement(XML_DeviceName, IsNullable = false)]
		public string DeviceName
		{
			get { return deviceName; }
			set
			{
				if (deviceName != value)
				{
					deviceName = value;
					OnPropertyChanged("DeviceName");
				}
			}
		}

		[XmlElement(XML_DeviceDescription, IsNullable = false)]
		public string DeviceDescription
		{
			get { return deviceDescription; }
			set
			{
				if (deviceDescription != value)
				{
					deviceDescription = value;
					OnPropertyChanged("DeviceDescription");
				}
			}
		}

		/// <summary>
		/// The port followed by the device description, for log lines.
		/// </summary>
		[XmlIgnore]
		public virtual string EndpointDescription
		{
			get
			{
				string endpoint = "endpoint";
				try
				{
					if (InterfacePort != null)
					{
						endpoint = InterfacePort.ToString();
					}
				}
				catch (Exception)
				{
					// a port that cannot describe itself yet keeps the generic name
				}
				return endpoint + "," + DeviceDescription;
			}
		}

		[XmlIgnore]
		public ICommunicationsDevice Parent
		{
			get { return parent; }
			set { parent = value; }
		}

		[XmlIgnore]
		public bool Disposed { get; private set; }

		[XmlIgnore]
		protected bool InterfacePortConnected
		{
			get { return (InterfacePort != null) && InterfacePort.Connected; }
		}

		#endregion

		#region Constructors

		protected InterfaceDevice()
		{
			string methodName = "::InterfaceDevice()";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, FunctionTraceId, className + methodName);

			InitializeProperties();
		}

		protected InterfaceDevice(ICommunicationsDevice device)
			: this()
		{
			string methodName = "::InterfaceDevice(ICommunicationsDevice)";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, FunctionTraceId, className + methodName);

			if (device == null)
			{
				throw new ArgumentNullException(className + methodName + ": device == null");
			}
			DeviceName = device.DeviceName;
			DeviceDescription = device.DeviceDescription;
			Parent = device.Parent;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Opens the device's connection. On failure the state becomes Cannot_Connect and the
		/// exception is passed on.
		/// </summary>
		public void Connect()
		{
			string methodName = "::Connect";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, FunctionTraceId, className + methodName);

			if (Disposed)
			{
				throw new ObjectDisposedException(className + methodName);
			}
			ConnectionState = ConnectionStateType.Connecting;
			try
			{
				OpenConnection();
			}
			catch (Exception)
			{
				ConnectionState = ConnectionStateType.Cannot_Connect;
				throw;
			}
			ConnectionState = InterfacePortConnected ? ConnectionStateType.Connected : ConnectionStateType.Cannot_Connect;
		}

		/// <summary>
		/// Closes and reopens the connection.
		/// </summary>
		public void Reconnect()
		{
			string methodName = "::Reconnect";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, FunctionTraceId, className + methodName);

			Close(className + methodName);
			Connect();
		}

		/// <summary>
		/// Starts a background reconnect that tries every delayBetweenAttempts seconds.
		/// </summary>
		public void Reconnect(int delayBetweenAttempts)
		{
			string methodName = "::Reconnect(int)";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, FunctionTraceId, className + methodName);

			ReconnectInBackground(delayBetweenAttempts);
		}

		public void Close(string reason)
		{
			string methodName = "::Close";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, FunctionTraceId, className + methodName + ": " + reason);

			CloseConnection(reason);
		}

		/// <summary>
		/// The device base keeps no fields of its own in the string array.
		/// </summary>
		[Obsolete("ToStringArray is deprecated, please use Stringify instead.", false)]
		public virtual string[] ToStringArray()
		{
			string methodName = "::ToStringArray";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, FunctionTraceId, className + methodName);

			return new string[0];
		}

		/// <summary>
		/// The device base keeps no fields of its own in the string list, so it reads none and
		/// returns 0.
		/// </summary>
		[Obsolete("InitializeProperties is deprecated, please use ParseJson instead.", false)]
		public virtual int InitializeProperties(StringCollection propertiesList, int startIndex)
		{
			string methodName = "::InitializeProperties(StringCollection, int)";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, FunctionTraceId, className + methodName);

			return 0;
		}

		public abstract void LoadOptionSettings();

		/// <summary>
		/// Cancels a background reconnect, closes the connection and disposes the port.
		/// </summary>
		public virtual void Dispose()
		{
			string methodName = "::Dispose";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, FunctionTraceId, className + methodName);

			if (Disposed)
			{
				return;
			}
			ReconnectTaskCancel();
			try
			{
				Close(className + methodName);
			}
			catch (Exception ex)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + methodName + ": " + ex.Message);
			}
			Disposed = true;
			IInterfacePort port = InterfacePort;
			InterfacePort = null;
			if (port != null)
			{
				port.Dispose();
			}
		}

		public override void WriteXml(XmlWriter writer)
		{
			string methodName = "::WriteXml";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, FunctionTraceId, className + methodName);

			WriteString(writer, XML_DeviceName, DeviceName);
			WriteString(writer, XML_DeviceDescription, DeviceDescription);
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Called by the constructor. DeviceName and DeviceDescription are left alone, so a
		/// subclass may set its defaults before or after calling this.
		/// </summary>
		protected virtual void InitializeProperties()
		{
			string methodName = "::InitializeProperties";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, FunctionTraceId, className + methodName);

			ReadXmlEndElementName = className;
		}

		/// <summary>
		/// Opens the interface port unless it is open already.
		/// </summary>
		protected virtual void OpenConnection()
		{
			string methodName = "::OpenConnection";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, FunctionTraceId, className + methodName);

			if (InterfacePort == null)
			{
				throw new NullReferenceException(className + methodName + ": InterfacePort == null");
			}
			if (!InterfacePort.Connected)
			{
				InterfacePort.Connect();
			}
		}

		/// <summary>
		/// Closes the interface port; the device is then Not_Connected.
		/// </summary>
		protected virtual void CloseConnection(string reason)
		{
			string methodName = "::CloseConnection";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, FunctionTraceId, className + methodName + ": " + reason);

			if (InterfacePort != null)
			{
				InterfacePort.Close(reason);
			}
			ConnectionState = ConnectionStateType.Not_Connected;
		}

		/// <summary>
		/// Throws when there is no port (NullReferenceException) or it is closed (IOException).
		/// </summary>
		protected virtual void AssertConnection()
		{
			string methodName = "::AssertConnection";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, FunctionTraceId, className + methodName);

			if (InterfacePort == null)
			{
				throw new NullReferenceException(DeviceDescription + ": InterfacePort == null");
			}
			if (!InterfacePort.Connected)
			{
				throw new IOException(DeviceDescription + ": InterfacePort.Connected == false");
			}
		}

		/// <summary>
		/// Runs Connect on a background task, first after delaySeconds and then every delaySeconds
		/// until the device is connected or ReconnectTaskCancel is called. Does nothing while a
		/// reconnect is already running.
		/// </summary>
		protected void ReconnectInBackground(int delaySeconds)
		{
			string methodName = "::ReconnectInBackground";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, FunctionTraceId, className + methodName);

			CancellationTokenSource cancellation;
			lock (reconnectLock)
			{
				if (reconnecting || Disposed)
				{
					return;
				}
				reconnecting = true;
				cancellation = new CancellationTokenSource();
				reconnectCancellation = cancellation;
			}
			OnPropertyChanged("Reconnecting");

			int delay = Math.Max(0, delaySeconds) * 1000;
			Task.Run(() => reconnectLoop(delay, cancellation));
		}

		/// <summary>
		/// Stops a running background reconnect; an attempt already in Connect finishes first.
		/// </summary>
		protected void ReconnectTaskCancel()
		{
			string methodName = "::ReconnectTaskCancel";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, FunctionTraceId, className + methodName);

			lock (reconnectLock)
			{
				if (reconnectCancellation != null)
				{
					reconnectCancellation.Cancel();
				}
			}
		}

		protected virtual void SubscribeInterfacePortEvents(IInterfacePort value)
		{
			string methodName = "::SubscribeInterfacePortEvents";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, FunctionTraceId, className + methodName);

			if (value == null)
			{
				return;
			}
			// Method groups rather than cached delegates: a derived InitializeProperties may assign
			// the port before this class's initialization runs.
			value.PropertyChanged += interfacePort_PropertyChanged;
			value.UnknownTimeout += interfacePort_UnknownTimeout;
		}

		protected virtual void UnsubscribeInterfacePortEvents(IInterfacePort value)
		{
			string methodName = "::UnsubscribeInterfacePortEvents";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, FunctionTraceId, className + methodName);

			if (value == null)
			{
				return;
			}
			value.PropertyChanged -= interfacePort_PropertyChanged;
			value.UnknownTimeout -= interfacePort_UnknownTimeout;
		}

		/// <summary>
		/// A change of the port's Connected state moves the device to Connected or Not_Connected;
		/// other port properties are not passed on here.
		/// </summary>
		protected virtual void HandleInterfacePortPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			string methodName = "::HandleInterfacePortPropertyChanged";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, FunctionTraceId, className + methodName);

			if ((e == null) || (e.PropertyName != "Connected"))
			{
				return;
			}
			if (InterfacePortConnected)
			{
				ConnectionState = ConnectionStateType.Connected;
			}
			else if (!NotConnected)
			{
				ConnectionState = ConnectionStateType.Not_Connected;
			}
		}

		protected virtual void HandleInterfacePortTimeout(object sender, InterfaceTimeoutEventArgs e)
		{
			string methodName = "::HandleInterfacePortTimeout";
			string text = ((e == null) || (e.Exception == null)) ? string.Empty : ": " + e.Exception.Message;
			Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + methodName + text);
		}

		protected virtual void OnPropertyChanged(string propertyName)
		{
			OnPropertyChanged(this, propertyName);
		}

		/// <summary>
		/// Raises PropertyChanged with the given sender, so a change of a port can be passed on
		/// with the port as its source.
		/// </summary>
		protected void OnPropertyChanged(object sender, string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(sender, new PropertyChangedEventArgs(propertyName));
			}
		}

		protected override void ParseXml(XmlReader reader)
		{
			string methodName = "::ParseXml";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, FunctionTraceId, className + methodName);

			switch (reader.Name)
			{
				case XML_DeviceName:
					DeviceName = GetXmlText(reader);
					break;
				case XML_DeviceDescription:
					DeviceDescription = GetXmlText(reader);
					break;
				default:
					Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Information, className + methodName + ": unknown element: " + reader.Name);
					break;
			}
		}

		protected override void ToHashtable(Hashtable hashtable)
		{
			string methodName = "::ToHashtable";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, FunctionTraceId, className + methodName);

			hashtable.Add(XML_DeviceName, DeviceName);
			hashtable.Add(XML_DeviceDescription, DeviceDescription);
		}

		protected override void FromHashtable(DictionaryEntry entry)
		{
			string methodName = "::FromHashtable";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, FunctionTraceId, className + methodName);

			switch ((string)entry.Key)
			{
				case XML_DeviceName:
					DeviceName = (string)entry.Value;
					break;
				case XML_DeviceDescription:
					DeviceDescription = (string)entry.Value;
					break;
				default:
					Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Information, className + methodName + ": unknown key: " + entry.Key);
					break;
			}
		}

		#endregion

		#region Private Methods

		private void reconnectLoop(int delay, CancellationTokenSource cancellation)
		{
			string methodName = "::reconnectLoop";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, FunctionTraceId, className + methodName);

			try
			{
				while (!cancellation.Token.WaitHandle.WaitOne(delay))
				{
					try
					{
						if (NotConnected)
						{
							Connect();
						}
						if (!NotConnected)
						{
							break;
						}
					}
					catch (Exception ex)
					{
						Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + methodName + ": " + ex.Message);
					}
				}
			}
			finally
			{
				lock (reconnectLock)
				{
					if (reconnectCancellation == cancellation)
					{
						reconnecting = false;
						reconnectCancellation = null;
					}
				}
				cancellation.Dispose();
				OnPropertyChanged("Reconnecting");
			}
		}

		private void interfacePort_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			HandleInterfacePortPropertyChanged(sender, e);
		}

		private void interfacePort_UnknownTimeout(object sender, InterfaceTimeoutEventArgs e)
		{
			HandleInterfacePortTimeout(sender, e);
		}

		#endregion
	}
}
