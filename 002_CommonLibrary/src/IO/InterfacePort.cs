using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Timers;
using System.Xml;
using System.Xml.Serialization;

using CommonLibrary.Devices;
using CommonLibrary.Protocol.JSON;
using CommonLibrary.Utilities;

namespace CommonLibrary.IO
{
	/// <summary>
	/// Base of the serial and socket ports. Connect and Close run the OpenConnection and
	/// CloseConnection hooks of the subclass. The byte counters the subclasses set feed DataStats,
	/// whose change is announced as the "DataStats" property every DataStatsTimerInterval
	/// milliseconds (0 turns the announcement off).
	/// </summary>
	public abstract class InterfacePort : JsonSerializableBase, IInterfacePort
	{
		#region Constants

		private const string className = "InterfacePort";

		private const string XML_Description = "Description";
		private const string XML_DelayBetweenTransmits = "TxDelay";
		private const string XML_DataStatsTimerInterval = "StatsInterval";

		#endregion

		#region Variables

		private string description;
		private ICommunicationsDevice parent;
		private VpnTranscieverStatistics dataStats;
		private Timer dataStatsTimer;
		private double dataStatsTimerInterval;
		private int delayBetweenTransmits;
		private int txBytes;
		private int rxBytes;
		private int txLostBytes;

		#endregion

		#region Events

		/// <summary>
		/// Raised when the port fails in a way that is neither a response timeout nor a closed
		/// connection reported elsewhere.
		/// </summary>
		public event EventHandler<InterfaceTimeoutEventArgs> UnknownTimeout;

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region Properties

		[XmlIgnore]
		public abstract bool Connected { get; }

		[XmlIgnore]
		public bool Disposed { get; private set; }

		[XmlElement(XML_Description, IsNullable = false)]
		public string Description
		{
			get { return description; }
			protected set
			{
				if (description != value)
				{
					description = value;
					OnPropertyChanged("Description");
				}
			}
		}

		[XmlIgnore]
		public ICommunicationsDevice Parent
		{
			get { return parent; }
			set { parent = value; }
		}

		[XmlIgnore]
		public IVpnTranscieverStatistics DataStats
		{
			get { return dataStats; }
		}

		[XmlElement(XML_DataStatsTimerInterval, IsNullable = false)]
		public double DataStatsTimerInterval
		{
			get { return dataStatsTimerInterval; }
			set
			{
				if (dataStatsTimerInterval != value)
				{
					setDataStatsTimerInterval(value);
					OnPropertyChanged("DataStatsTimerInterval");
				}
			}
		}

		/// <summary>
		/// Milliseconds the control ports wait between two commands sent without a reply.
		/// </summary>
		[XmlElement(XML_DelayBetweenTransmits, IsNullable = false)]
		public int DelayBetweenTransmits
		{
			get { return delayBetweenTransmits; }
			set
			{
				if (delayBetweenTransmits != value)
				{
					delayBetweenTransmits = value;
					OnPropertyChanged("DelayBetweenTransmits");
				}
			}
		}

		/// <summary>
		/// Bytes of the latest send; each positive value counts one sent packet in DataStats.
		/// </summary>
		[XmlIgnore]
		protected int TxBytes
		{
			get { return txBytes; }
			set
			{
				txBytes = value;
				dataStats.TxData.Bytes = value;
			}
		}

		/// <summary>
		/// Bytes of the latest receive; each positive value counts one received packet in DataStats.
		/// </summary>
		[XmlIgnore]
		protected int RxBytes
		{
			get { return rxBytes; }
			set
			{
				rxBytes = value;
				dataStats.RxData.Bytes = value;
			}
		}

		/// <summary>
		/// Running total of bytes the port failed to send; each increase counts one lost packet in
		/// DataStats.
		/// </summary>
		[XmlIgnore]
		protected int TxLostBytes
		{
			get { return txLostBytes; }
			set
			{
				int lost = value - txLostBytes;
				txLostBytes = value;
				if (lost > 0)
				{
					dataStats.TxData.LostBytes = lost;
				}
			}
		}

		#endregion

		#region Constructors

		protected InterfacePort()
		{
			string methodName = "::InterfacePort()";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

			InitializeProperties();
		}

		protected InterfacePort(IInterfacePort port)
			: this()
		{
			string methodName = "::InterfacePort(IInterfacePort)";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

			if (port == null)
			{
				throw new ArgumentNullException(className + methodName + ": port == null");
			}
			Description = port.Description;
			Parent = port.Parent;
			DelayBetweenTransmits = port.DelayBetweenTransmits;
			DataStatsTimerInterval = port.DataStatsTimerInterval;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Opens the port with its current settings.
		/// </summary>
		public void Connect()
		{
			string methodName = "::Connect";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

			OpenConnection();
		}

		public abstract void Reconnect();

		/// <summary>
		/// Closes the port; the reason is passed on to CloseConnection for its log.
		/// </summary>
		public void Close(string reason)
		{
			string methodName = "::Close";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName + ": " + reason);

			CloseConnection(reason);
		}

		public abstract int Write(byte[] buffer, int offset, int length);

		/// <summary>
		/// The port keeps no fields of its own in the string list, so it reads none and returns 0.
		/// </summary>
		[Obsolete("InitializeProperties is deprecated, please use ParseJson instead.", false)]
		public virtual int InitializeProperties(StringCollection propertiesList, int startIndex)
		{
			string methodName = "::InitializeProperties(StringCollection, int)";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

			return 0;
		}

		/// <summary>
		/// Sets the transmit, receive and loss counters to zero.
		/// </summary>
		public virtual void ResetConnectionStatistics()
		{
			string methodName = "::ResetConnectionStatistics";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

			txBytes = 0;
			rxBytes = 0;
			txLostBytes = 0;
			dataStats.Clear();
			OnPropertyChanged("DataStats");
		}

		/// <summary>
		/// Closes the connection, then marks the port disposed; the subclasses release their
		/// handles after this returns.
		/// </summary>
		public virtual void Dispose()
		{
			string methodName = "::Dispose";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

			if (Disposed)
			{
				return;
			}
			setDataStatsTimerInterval(0);
			try
			{
				Close(className + methodName);
			}
			catch (Exception ex)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, (int)TraceEventType.Warning, className + methodName + ": " + ex.Message);
			}
			Disposed = true;
		}

		public override void WriteXml(XmlWriter writer)
		{
			string methodName = "::WriteXml";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

			WriteString(writer, XML_Description, Description);
			WriteString(writer, XML_DelayBetweenTransmits, DelayBetweenTransmits.ToString());
			WriteString(writer, XML_DataStatsTimerInterval, DataStatsTimerInterval.ToString());
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Called by the constructor. Description is left alone, so a subclass may set its default
		/// before calling this.
		/// </summary>
		protected virtual void InitializeProperties()
		{
			string methodName = "::InitializeProperties";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

			Disposed = false;
			dataStats = new VpnTranscieverStatistics();
			dataStatsTimerInterval = 0;
			delayBetweenTransmits = 0;
			txBytes = 0;
			rxBytes = 0;
			txLostBytes = 0;

			ReadXmlEndElementName = className;
		}

		protected abstract void OpenConnection();

		protected abstract void CloseConnection(string reason);

		protected abstract void AssertConnection();

		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		protected virtual void OnUnknownTimeout(InterfaceTimeoutEventArgs e)
		{
			string methodName = "::OnUnknownTimeout";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

			EventHandler<InterfaceTimeoutEventArgs> handler = UnknownTimeout;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		protected override void ParseXml(XmlReader reader)
		{
			string methodName = "::ParseXml";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

			switch (reader.Name)
			{
				case XML_Description:
					Description = GetXmlText(reader);
					break;
				case XML_DelayBetweenTransmits:
					DelayBetweenTransmits = Int32.Parse(GetXmlText(reader));
					break;
				case XML_DataStatsTimerInterval:
					DataStatsTimerInterval = Double.Parse(GetXmlText(reader));
					break;
				default:
					Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Information, className + methodName + ": unknown element: " + reader.Name);
					break;
			}
		}

		protected override void ToHashtable(Hashtable hashtable)
		{
			string methodName = "::ToHashtable";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

			hashtable.Add(XML_Description, Description);
			hashtable.Add(XML_DelayBetweenTransmits, DelayBetweenTransmits);
			hashtable.Add(XML_DataStatsTimerInterval, DataStatsTimerInterval);
		}

		protected override void FromHashtable(DictionaryEntry entry)
		{
			string methodName = "::FromHashtable";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

			switch ((string)entry.Key)
			{
				case XML_Description:
					Description = (string)entry.Value;
					break;
				case XML_DelayBetweenTransmits:
					DelayBetweenTransmits = (int)((double)entry.Value);
					break;
				case XML_DataStatsTimerInterval:
					DataStatsTimerInterval = (double)entry.Value;
					break;
				default:
					Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Information, className + methodName + ": unknown key: " + entry.Key);
					break;
			}
		}

		#endregion

		#region Private Methods

		private void setDataStatsTimerInterval(double value)
		{
			dataStatsTimerInterval = value;
			if (dataStatsTimer != null)
			{
				dataStatsTimer.Stop();
				dataStatsTimer.Elapsed -= dataStatsTimer_Elapsed;
				dataStatsTimer.Dispose();
				dataStatsTimer = null;
			}
			if (value > 0)
			{
				dataStatsTimer = new Timer(value);
				dataStatsTimer.AutoReset = true;
				dataStatsTimer.Elapsed += dataStatsTimer_Elapsed;
				dataStatsTimer.Start();
			}
		}

		private void dataStatsTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			OnPropertyChanged("DataStats");
		}

		#endregion
	}
}
