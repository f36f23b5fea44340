using System;
using System.Diagnostics;
using System.Windows.Forms;
using CommonControls;
using CommonLibrary;

namespace NAudioControls.UserControls.Dsp
{
	/// <summary>
	/// Trim panel: the level, in dB, under which the audio at the start and at the end counts as
	/// silence.
	/// </summary>
	public class TrimUserControl : EffectBaseUserControl
	{
		private const string className = "TrimUserControl";

		private NumericUpDown numericUpDownNoiseFloor;

		public TrimUserControl()
		{
			const string methodName = "::TrimUserControl";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			InitializeComponent();
		}

		public int NoiseFloor
		{
			get { return (int)numericUpDownNoiseFloor.Value; }
			set { SetControlValue(numericUpDownNoiseFloor, value); }
		}

		private void InitializeComponent()
		{
			this.numericUpDownNoiseFloor = AddValue(StringResourceManager.GetString("StringNoiseFloor"), "NoiseFloor", -120, 0, 0, 1);
			this.Name = "TrimUserControl";
		}
	}
}
