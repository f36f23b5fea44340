using CommonLibrary.Devices;
using CommonLibrary.Protocol.JSON;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Xml.Serialization;

namespace CommonLibrary.Automation
{
	/// <summary>
	/// Column order of the event table, so the values double as column indices.
	/// </summary>
	public enum EventColumnsType { Enabled = 0, Name = 1, Trigger = 2, Action = 3 };

	/// <summary>
	/// defines methods for automation triggers and actions
	/// </summary>
	public interface IAutomation : IJsonSerializable, INotifyPropertyChanged, IXmlSerializable
	{
		/// <summary>
		/// Used in ToString, so it appears in logs and trigger text.
		/// </summary>
		string Name { get; set; }

		/// <summary>
		/// failure text
		/// </summary>
		string LastFailure { get; }

		/// <summary>
		/// Execute, called when a trigger triggers
		/// </summary>
		bool Execute(object sender, object o);
	}

	/// <summary>
	/// A trigger is something that causes an action. Time/schedule is one kind of trigger.
	/// </summary>
	public interface ITrigger : IAutomation
	{
		bool Armed { get; }
		/// <summary>
		/// The argument is implementation-defined; ScheduleTrigger takes the reference "now" as a
		/// DateTime.
		/// </summary>
		void Arm(object o);
		void Disarm();
		/// <summary>
		/// Reads the form written by ToString back into this trigger.
		/// </summary>
		void Parse(string trigger, object o);
		ITrigger Clone();
	}

	public interface IAction : IAutomation
	{
		void Parse(string action, object o);
		IAction Clone();
	}

	/// <summary>
	/// An event is comprised of a trigger, which causes an action to execute.
	/// </summary>
	public interface IEvent : IJsonSerializable, IDisposable, INotifyPropertyChanged, IXmlSerializable
	{
		event EventHandler ActiveStateChanged;
		event EventHandler EventTriggered;
		event EventHandler ActionExecuted;
		event EventHandler<WriteEventLogLineEventArgs> WriteEventLogLine;

		IDeviceManager DeviceManager { get; set; }
		bool Enabled { get; set; }
		bool IsActive { get; set; }
		string Name { get; set; }
		ITrigger Trigger { get; set; }
		IAction Action { get; set; }
		/// <summary>
		/// Each part is given as text, as in an imported row.
		/// </summary>
		void Parse(string name, string trigger, string action, string enabled, object o);
		IEvent Clone();
		void Arm();
		void Disarm();
	}

	public interface IAutomationManager : IJsonSerializable, IDisposable, INotifyPropertyChanged
	{
		event EventHandler EventsChanged;
		event EventHandler ActiveStateChanged;
		event EventHandler<AutomationEventArgs> AutomationExecuted;
		event EventHandler<WriteEventLogLineEventArgs> WriteEventLogLine;

		int EventCount { get; }

		EventDataTable EventTable { get; }

		ReadOnlyCollection<IEvent> Events { get; }

		/// <summary>
		/// Gets a value indicating whether this is armed.
		/// </summary>
		/// <value><c>true</c> if armed; otherwise, <c>false</c>.</value>
		bool IsArmed { get; }

		void AddEvent(IEvent automationEvent);
		/// <summary>
		/// Takes the four text columns of an event, as EventColumnsType orders them.
		/// </summary>
		void ImportEvent(string name, string trigger, string action, string enabled);
		void InsertEvent(IEvent automationEvent, int index);
		/// <summary>
		/// Replaces the event at the given position in Events.
		/// </summary>
		void UpdateEvent(IEvent automationEvent, int index);

		void ClearEvents();

		void RemoveEvent(int index);

		/// <param name="automationEvent"></param>
		void ArmEvent(IEvent automationEvent);
		void ArmEvent(int index);

		void ArmEvents();

		void DisarmEvent(IEvent automationEvent);
		void DisarmEvent(int index);

		void DisarmEvents();

		/// <summary>
		/// Stops all current automation. Disarms and triggers can't timeout, be disarmed, or trigger.
		/// </summary>
		void Abort();
	}

	/// <summary>
	/// Numeric values are persisted in XML and the hashtable; reorder or insert only at the end.
	/// The names also appear in trigger text, so renaming changes parsing.
	/// </summary>
	public enum ScheduleType { one_time = 0, second, minute, hour, day, week, month }
}
