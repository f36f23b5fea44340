/*
 * Adds one box to the shared effect panel: the factor from 0 to 1 in steps of 0.01, shown with two
 * decimals. NormalizerFactor converts between the box's decimal and float, so a stored 0.95f shows
 * as 0.95, and changes report "NormalizerFactor".
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using CommonControls;
using CommonLibrary;

namespace NAudioControls.UserControls.Dsp
{
	/// <summary>
	/// Normalizer panel: the level, as a part of full scale, that the highest sample is brought to.
	/// </summary>
	public class NormalizerUserControl : EffectBaseUserControl
	{
		private const string className = "NormalizerUserControl";

		private NumericUpDown numericUpDownNormalizerFactor;

		public NormalizerUserControl()
		{
			const string methodName = "::NormalizerUserControl";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			InitializeComponent();
		}

		public float NormalizerFactor
		{
			get { return (float)numericUpDownNormalizerFactor.Value; }
			set { SetControlValue(numericUpDownNormalizerFactor, (decimal)value); }
		}

		private void InitializeComponent()
		{
			this.numericUpDownNormalizerFactor = AddValue(StringResourceManager.GetString("StringFactor"), "NormalizerFactor", 0, 1, 2, 0.01m);
			this.Name = "NormalizerUserControl";
		}
	}
}
