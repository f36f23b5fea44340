using System;
using System.Diagnostics;
using System.Windows.Forms;
using CommonControls;
using CommonLibrary;

namespace NAudioControls.UserControls.Dsp
{
	/// <summary>
	/// Recording delay panel: the time, in milliseconds, between the press of the microphone button
	/// and the start of the recording.
	/// </summary>
	public class RecordingDelayUserControl : EffectBaseUserControl
	{
		private const string className = "RecordingDelayUserControl";

		private NumericUpDown numericUpDownRecordingDelay;

		public RecordingDelayUserControl()
		{
			const string methodName = "::RecordingDelayUserControl";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			InitializeComponent();
		}

		public int RecordingDelay
		{
			get { return (int)numericUpDownRecordingDelay.Value; }
			set { SetControlValue(numericUpDownRecordingDelay, value); }
		}

		private void InitializeComponent()
		{
			this.numericUpDownRecordingDelay = AddValue(StringResourceManager.GetString("StringDelay"), "RecordingDelay", 0, 10000, 0, 10);
			this.Name = "RecordingDelayUserControl";
		}
	}
}
