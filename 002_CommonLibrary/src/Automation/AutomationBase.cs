/*
 * Keeps the state that each automation trigger and action shares: a Name whose changes raise
 * PropertyChanged, and LastFailure, which only derived classes can set. The four serialization
 * overrides map Name to an XML element and to a hashtable key, both called "Name"; any other
 * element or key reaching them is traced as an error and ignored.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml;
using CommonLibrary.Protocol.JSON;

namespace CommonLibrary.Automation
{
	/// <summary>
	/// Base of the automation triggers and actions: the Name, the last failure text, property
	/// change notification, and the Name part of their XML and JSON forms.
	/// </summary>
	public abstract class AutomationBase : JsonSerializableBase, IAutomation
	{
		const string className = "AutomationBase";

		const string XML_Name = "Name";

		string _name;

		public event PropertyChangedEventHandler PropertyChanged;

		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				// Only a real change is stored and announced, so assigning the same text again
				// raises no PropertyChanged.
				if (_name != value)
				{
					_name = value;
					OnPropertyChanged("Name");
				}
			}
		}

		public string LastFailure { get; protected set; }

		protected AutomationBase()
		{
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::AutomationBase");
			_name = string.Empty;
			LastFailure = string.Empty;
		}

		/// <summary>
		/// Runs the trigger's or action's work; returns false on failure, with the reason in
		/// LastFailure.
		/// </summary>
		public abstract bool Execute(object sender, object o);

		protected void OnPropertyChanged(string propertyName)
		{
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::OnPropertyChanged: " + propertyName);
			// Copying the delegate first means a handler removed on another thread between the
			// null test and the call cannot cause a NullReferenceException.
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		public override void WriteXml(XmlWriter writer)
		{
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::WriteXml");
			WriteString(writer, XML_Name, Name);
		}

		protected override void ParseXml(XmlReader reader)
		{
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::ParseXml");
			switch (reader.Name)
			{
				case XML_Name:
					Name = GetXmlText(reader);
					Debugging.TRACE_EVENT(TraceEventType.Information, 16, className + "::ParseXml: " + reader.Name + ": " + Name);
					break;

				default:
					Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + "::ParseXml: unknown element: " + reader.Name);
					break;
			}
		}

		protected override void ToHashtable(Hashtable hashtable)
		{
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::ToHashtable");
			// Hashtable.Add throws ArgumentException if the table already holds a "Name" key.
			hashtable.Add(XML_Name, Name);
		}

		protected override void FromHashtable(DictionaryEntry entry)
		{
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::FromHashtable");
			switch ((string)entry.Key)
			{
				case XML_Name:
					// The cast throws InvalidCastException for a value that is not a string; a
					// null value sets Name to null.
					Name = (string)entry.Value;
					break;

				default:
					Debugging.TRACE_EVENT(TraceEventType.Error, 2, className + "::FromHashtable: unknown key: " + (string)entry.Key);
					break;
			}
		}
	}
}
