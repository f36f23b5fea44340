using System;

namespace CommonLibrary.Automation
{
	/// <summary>
	/// Raised by automation events and managers when they write a line to the event log.
	/// </summary>
	public class WriteEventLogLineEventArgs : EventArgs
	{
	}
}
