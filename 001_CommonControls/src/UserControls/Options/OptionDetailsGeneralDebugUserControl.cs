/*
 * Keeps one number, the trace log's maximum file length: LoadOptionSettings copies it from
 * DataManager.Instance into a spin box, SaveOptionSettings copies it back and saves DataManager,
 * and RestoreDefaultOptionSettings resets it through CommonLibrary's settings class and then
 * reloads the box.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using CommonLibrary;

namespace CommonControls.UserControls.Options
{
	/// <summary>
	/// Debug page: the size at which a trace log file is backed up and started again.
	/// </summary>
	public class OptionDetailsGeneralDebugUserControl : OptionDetailsUserControl
	{
		private const string className = "OptionDetailsGeneralDebugUserControl";

		private NumericUpDown numericUpDownEventLogMaximumFileLength;

		public OptionDetailsGeneralDebugUserControl()
		{
			const string methodName = "::OptionDetailsGeneralDebugUserControl";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			InitializeComponent();
			LoadOptionSettings();
		}

		public override string Title
		{
			get { return StringResourceManager.GetString("StringDebug"); }
		}

		public override void LoadOptionSettings()
		{
			const string methodName = "::LoadOptionSettings";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			// SetControlValue holds the value to the box's range of 0 to 1,000,000,000, so a
			// stored 2,000,000,000 shows as 1,000,000,000 and a later save writes that number
			// back.
			SetControlValue(numericUpDownEventLogMaximumFileLength, DataManager.Instance.SettingEventLogMaximumFileLength);
		}

		public override void SaveOptionSettings()
		{
			const string methodName = "::SaveOptionSettings";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			// The box's range ends at 1,000,000,000, well inside long, so the cast loses nothing.
			DataManager.Instance.SettingEventLogMaximumFileLength = (long)numericUpDownEventLogMaximumFileLength.Value;
			DataManager.Instance.Save();
		}

		public override void RestoreDefaultOptionSettings()
		{
			const string methodName = "::RestoreDefaultOptionSettings";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			RestoreDefaultSettings(CommonLibrary.Properties.Settings.Default, "SettingEventLogMaximumFileLength");
		}

		private void InitializeComponent()
		{
			this.numericUpDownEventLogMaximumFileLength = new System.Windows.Forms.NumericUpDown();
			// 
			// numericUpDownEventLogMaximumFileLength
			// 
			this.numericUpDownEventLogMaximumFileLength.Increment = 100000;
			this.numericUpDownEventLogMaximumFileLength.Maximum = 1000000000;
			this.numericUpDownEventLogMaximumFileLength.Minimum = 0;
			this.numericUpDownEventLogMaximumFileLength.Name = "numericUpDownEventLogMaximumFileLength";
			this.numericUpDownEventLogMaximumFileLength.ThousandsSeparator = true;
			this.numericUpDownEventLogMaximumFileLength.Width = 120;
			AddOption(StringResourceManager.GetString("StringTraceLogMaximumFileLength"), this.numericUpDownEventLogMaximumFileLength);
			// 
			// OptionDetailsGeneralDebugUserControl
			// 
			this.Name = "OptionDetailsGeneralDebugUserControl";
		}
	}
}
