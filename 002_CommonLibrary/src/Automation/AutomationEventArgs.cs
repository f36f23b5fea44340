using System;

namespace CommonLibrary.Automation
{
	/// <summary>
	/// Raised by an automation manager when an event's action has been executed.
	/// </summary>
	public class AutomationEventArgs : EventArgs
	{
	}
}
