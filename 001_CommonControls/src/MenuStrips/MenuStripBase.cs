using System;
using System.Diagnostics;
using System.Windows.Forms;
using CommonLibrary;

namespace CommonControls.MenuStrips
{
	/// <summary>
	/// Base menu strip: Enable and Disable switch every top-level item, as ToolStripBase does for
	/// its items.
	/// </summary>
	public class MenuStripBase : MenuStrip
	{
		private const string className = "MenuStripBase";

		public MenuStripBase()
		{
			const string methodName = "::MenuStripBase";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
		}

		public virtual void Disable()
		{
			const string methodName = "::Disable";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

			foreach (ToolStripItem item in Items)
			{
				SetControlEnableState(item, false);
			}
		}

		public virtual void Enable()
		{
			const string methodName = "::Enable";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

			foreach (ToolStripItem item in Items)
			{
				SetControlEnableState(item, true);
			}
		}

		/// <summary>
		/// Writes Enabled only when it differs; a null or disposed item is skipped.
		/// </summary>
		protected void SetControlEnableState(ToolStripItem item, bool state)
		{
			if (item == null || item.IsDisposed)
			{
				return;
			}
			if (item.Enabled != state)
			{
				item.Enabled = state;
			}
		}
	}
}
