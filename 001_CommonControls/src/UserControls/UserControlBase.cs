using System;
using System.Diagnostics;
using System.Windows.Forms;
using CommonLibrary;
using CommonControls.Forms;

namespace CommonControls.UserControls
{
	/// <summary>
	/// Base user control: its controls go into PanelMain, which Enable and Disable switch, and it
	/// has the same control-state setters and message dialogs as FormBase.
	/// </summary>
	public class UserControlBase : UserControl
	{
		private const string className = "UserControlBase";

		/// <summary>
		/// Event ids the derived controls pass to Debugging.TRACE_EVENT.
		/// </summary>
		protected const int TRACE_ERROR = 2;
		protected const int TRACE_WARNING = 4;
		protected const int TRACE_INFORMATION = 8;
		protected const int TRACE_STARTING_POINT = 16;

		protected Panel PanelMain;

		public UserControlBase()
		{
			const string methodName = "::UserControlBase";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			PanelMain = new Panel();
			PanelMain.Name = "PanelMain";
			PanelMain.Dock = DockStyle.Fill;
			Controls.Add(PanelMain);
		}

		public virtual void Disable()
		{
			SetControlEnableState(PanelMain, false);
		}

		public virtual void Enable()
		{
			SetControlEnableState(PanelMain, true);
		}

		/// <summary>
		/// These setters write only when the value differs. A null control is ignored.
		/// </summary>
		protected void SetControlEnableState(Control control, bool state)
		{
			if (control != null && control.Enabled != state) control.Enabled = state;
		}

		protected void SetControlVisibleState(Control control, bool state)
		{
			if (control != null && control.Visible != state) control.Visible = state;
		}

		protected void SetControlText(Control control, string text)
		{
			if (control != null && control.Text != text) control.Text = text;
		}

		/// <summary>
		/// Sets a NumericUpDown's value, held within its range.
		/// </summary>
		protected void SetControlValue(NumericUpDown control, decimal value)
		{
			value = Math.Max(control.Minimum, Math.Min(control.Maximum, value));
			if (control.Value != value) control.Value = value;
		}

		/// <summary>
		/// Shows a MessageDialog centred over the form that holds this control.
		/// </summary>
		protected DialogResult ShowMessageDialog(string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			const string methodName = "::ShowMessageDialog";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			using (MessageDialog dialog = new MessageDialog(message, caption, buttons, icon, false))
			{
				Form owner = FindForm();
				dialog.StartPosition = (owner == null) ? FormStartPosition.CenterScreen : FormStartPosition.CenterParent;
				return (owner == null) ? dialog.ShowDialog() : dialog.ShowDialog(owner);
			}
		}
	}
}
