/*
 * Event data pairing a DataRowAction with its EventDataRow; the constructor sets both, and the
 * protected setters leave later changes to derived classes.
 */
using System;
using System.Data;
using System.Diagnostics;

namespace CommonLibrary.Automation
{
	/// <summary>
	/// The row and the change an EventDataTable reports through EventDataRowChanging/Changed.
	/// </summary>
	public class EventDataRowChangeEventArgs : EventArgs
	{
		private const string className = "EventDataRowChangeEventArgs";

		public DataRowAction Action { get; protected set; }

		public EventDataRow Row { get; protected set; }

		/// <summary>
		/// Neither argument is checked, so a null row is stored as given.
		/// </summary>
		public EventDataRowChangeEventArgs(DataRowAction action, EventDataRow row)
		{
			// Event id 16 is the same value other classes name MethodCalled and
			// TRACE_STARTING_POINT.
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + "::EventDataRowChangeEventArgs");

			Action = action;
			Row = row;
		}
	}
}
