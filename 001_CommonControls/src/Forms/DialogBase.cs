using System;
using System.Diagnostics;
using System.Windows.Forms;
using CommonLibrary;

namespace CommonControls.Forms
{
	/// <summary>
	/// Base of the modal dialogs: a FormBase with a fixed dialog border, no minimize or maximize
	/// box and no task bar button.
	/// </summary>
	public class DialogBase : FormBase
	{
		private const string className = "DialogBase";

		public DialogBase()
		{
			const string methodName = "::DialogBase";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + methodName);

			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
		}
	}
}
