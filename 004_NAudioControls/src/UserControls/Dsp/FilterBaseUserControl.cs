using System;
using System.Diagnostics;
using System.Windows.Forms;
using CommonControls;
using CommonLibrary;

namespace NAudioControls.UserControls.Dsp
{
	/// <summary>
	/// Filter panel, for the low pass and the high pass filter: the cutoff frequency in Hz within
	/// its minimum and maximum, the Q and the number of times the filter is applied.
	/// </summary>
	public class FilterBaseUserControl : EffectBaseUserControl
	{
		private const string className = "FilterBaseUserControl";

		private NumericUpDown numericUpDownFilterCutoffFrequency;
		private NumericUpDown numericUpDownFilterQ;
		private NumericUpDown numericUpDownFilterCount;

		public FilterBaseUserControl()
		{
			const string methodName = "::FilterBaseUserControl";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			InitializeComponent();
		}

		public int FilterCutoffFrequency
		{
			get { return (int)numericUpDownFilterCutoffFrequency.Value; }
			set { SetControlValue(numericUpDownFilterCutoffFrequency, value); }
		}

		/// <summary>
		/// A cutoff frequency above a new maximum comes down to it.
		/// </summary>
		public int FilterCutoffFrequencyMaximum
		{
			get { return (int)numericUpDownFilterCutoffFrequency.Maximum; }
			set { numericUpDownFilterCutoffFrequency.Maximum = value; }
		}

		public int FilterCutoffFrequencyMinimum
		{
			get { return (int)numericUpDownFilterCutoffFrequency.Minimum; }
			set { numericUpDownFilterCutoffFrequency.Minimum = value; }
		}

		public float FilterQ
		{
			get { return (float)numericUpDownFilterQ.Value; }
			set { SetControlValue(numericUpDownFilterQ, (decimal)value); }
		}

		public int FilterCount
		{
			get { return (int)numericUpDownFilterCount.Value; }
			set { SetControlValue(numericUpDownFilterCount, value); }
		}

		private void InitializeComponent()
		{
			// The cutoff range starts wide, so a value set before its range arrives is kept.
			this.numericUpDownFilterCutoffFrequency = AddValue(StringResourceManager.GetString("StringCutoffFrequency"), "FilterCutoffFrequency", 1, 96000, 0, 10);
			this.numericUpDownFilterQ = AddValue(StringResourceManager.GetString("StringQ"), "FilterQ", 0.1m, 20, 3, 0.01m);
			this.numericUpDownFilterCount = AddValue(StringResourceManager.GetString("StringCount"), "FilterCount", 1, 10, 0, 1);
			this.Name = "FilterBaseUserControl";
		}
	}
}
