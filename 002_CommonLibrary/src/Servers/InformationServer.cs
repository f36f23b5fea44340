using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml;
using System.Xml.Serialization;

using CommonLibrary.Protocol.JSON;
using CommonLibrary.Utilities;

namespace CommonLibrary.Servers
{
	/// <summary>
	/// Base of the servers that publish information to their clients. Start and Stop run the
	/// StartListening and StopListening hooks of the subclass; a subclass opens its sockets in
	/// StartListening and then calls the base, which marks the server running, and calls the base
	/// first in StopListening, which marks it stopped before the sockets close. When EventLogger
	/// is set, the subclass writes its client changes to it.
	/// </summary>
	public abstract class InformationServer : JsonSerializableBase, IInformationServer
	{
		#region Constants

		private const string className = "InformationServer";

		#endregion

		#region Variables

		private bool isRunning;

		#endregion

		#region Events

		public event PropertyChangedEventHandler PropertyChanged;

		#endregion

		#region Properties

		[XmlIgnore]
		public bool IsRunning
		{
			get { return isRunning; }
			private set
			{
				if (isRunning != value)
				{
					isRunning = value;
					OnPropertyChanged("IsRunning");
				}
			}
		}

		[XmlIgnore]
		public IEventLogger EventLogger { get; set; }

		#endregion

		#region Constructors

		protected InformationServer()
		{
			string methodName = "::InformationServer";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

			InitializeProperties();
		}

		#endregion

		#region Public Methods

		public void Start()
		{
			string methodName = "::Start";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

			StartListening();
		}

		public void Stop()
		{
			string methodName = "::Stop";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

			StopListening();
		}

		/// <summary>
		/// The base keeps no option settings; a subclass with settings of its own loads them here.
		/// </summary>
		public virtual void LoadOptionSettings()
		{
			string methodName = "::LoadOptionSettings";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);
		}

		/// <summary>
		/// Stops a running server; the subclasses release their sockets after this returns.
		/// </summary>
		public virtual void Dispose()
		{
			string methodName = "::Dispose";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

			if (IsRunning)
			{
				StopListening();
			}
		}

		public override void WriteXml(XmlWriter writer)
		{
			string methodName = "::WriteXml";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);
		}

		#endregion

		#region Protected Methods

		/// <summary>
		/// Called by the constructor, before the subclass constructor runs.
		/// </summary>
		protected virtual void InitializeProperties()
		{
			string methodName = "::InitializeProperties";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);

			isRunning = false;
			ReadXmlEndElementName = className;
		}

		protected virtual void StartListening()
		{
			string methodName = "::StartListening";
			Debugging.TRACE_EVENT(TraceEventType.Start, (int)TraceEventType.Start, className + methodName);

			IsRunning = true;
		}

		protected virtual void StopListening()
		{
			string methodName = "::StopListening";
			Debugging.TRACE_EVENT(TraceEventType.Stop, (int)TraceEventType.Stop, className + methodName);

			IsRunning = false;
		}

		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		protected override void ParseXml(XmlReader reader)
		{
			string methodName = "::ParseXml";
			Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Information, className + methodName + ": unknown element: " + reader.Name);
		}

		protected override void ToHashtable(Hashtable hashtable)
		{
			string methodName = "::ToHashtable";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)TraceEventType.Verbose, className + methodName);
		}

		protected override void FromHashtable(DictionaryEntry entry)
		{
			string methodName = "::FromHashtable";
			Debugging.TRACE_EVENT(TraceEventType.Information, (int)TraceEventType.Information, className + methodName + ": unknown key: " + entry.Key);
		}

		#endregion
	}
}
