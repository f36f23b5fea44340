/*
 * Builds the compressor panel on the shared effect panel. InitializeComponent adds one number box
 * per value through AddValue, in this order: threshold, ratio, attack, release, make-up gain and
 * mix. Each double property reads its box's decimal Value and writes through SetControlValue.
 * Every box change raises PropertyChanged with the name given to AddValue, such as "Ratio".
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using CommonControls;
using CommonLibrary;

namespace NAudioControls.UserControls.Dsp
{
	/// <summary>
	/// Compressor panel: threshold, ratio, attack and release time, make-up gain and the mix of the
	/// compressed with the original signal (0 original only, 1 compressed only).
	/// </summary>
	public class CompressorUserControl : EffectBaseUserControl
	{
		private const string className = "CompressorUserControl";

		private NumericUpDown numericUpDownThreshold;
		private NumericUpDown numericUpDownRatio;
		private NumericUpDown numericUpDownAttackTime;
		private NumericUpDown numericUpDownReleaseTime;
		private NumericUpDown numericUpDownMakeUpGain;
		private NumericUpDown numericUpDownMix;

		public CompressorUserControl()
		{
			const string methodName = "::CompressorUserControl";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			InitializeComponent();
		}

		public double Threshold
		{
			get { return (double)numericUpDownThreshold.Value; }
			// The cast to decimal throws OverflowException for NaN, infinity or a double outside
			// decimal's range, before SetControlValue is reached.
			set { SetControlValue(numericUpDownThreshold, (decimal)value); }
		}

		public double Ratio
		{
			get { return (double)numericUpDownRatio.Value; }
			set { SetControlValue(numericUpDownRatio, (decimal)value); }
		}

		public double AttackTime
		{
			get { return (double)numericUpDownAttackTime.Value; }
			set { SetControlValue(numericUpDownAttackTime, (decimal)value); }
		}

		public double ReleaseTime
		{
			get { return (double)numericUpDownReleaseTime.Value; }
			set { SetControlValue(numericUpDownReleaseTime, (decimal)value); }
		}

		public double MakeUpGain
		{
			get { return (double)numericUpDownMakeUpGain.Value; }
			set { SetControlValue(numericUpDownMakeUpGain, (decimal)value); }
		}

		public double Mix
		{
			get { return (double)numericUpDownMix.Value; }
			set { SetControlValue(numericUpDownMix, (decimal)value); }
		}

		/// <summary>
		/// Threshold and make-up gain run from -100 to 100 in steps of 0.5, and ratio from 1 to
		/// 100. Attack and release run from 0 to 10000 in steps of 1, and mix from 0 to 1 in steps
		/// of 0.05. Mix starts at 1 while the control is still being built, so no outside handler
		/// sees that change.
		/// </summary>
		private void InitializeComponent()
		{
			this.numericUpDownThreshold = AddValue(StringResourceManager.GetString("StringThreshold"), "Threshold", -100, 100, 2, 0.5m);
			this.numericUpDownRatio = AddValue(StringResourceManager.GetString("StringRatio"), "Ratio", 1, 100, 2, 0.5m);
			this.numericUpDownAttackTime = AddValue(StringResourceManager.GetString("StringAttackTime"), "AttackTime", 0, 10000, 2, 1);
			this.numericUpDownReleaseTime = AddValue(StringResourceManager.GetString("StringReleaseTime"), "ReleaseTime", 0, 10000, 2, 1);
			this.numericUpDownMakeUpGain = AddValue(StringResourceManager.GetString("StringMakeUpGain"), "MakeUpGain", -100, 100, 2, 0.5m);
			this.numericUpDownMix = AddValue(StringResourceManager.GetString("StringMix"), "Mix", 0, 1, 2, 0.05m);
			this.numericUpDownMix.Value = 1;
			this.Name = "CompressorUserControl";
		}
	}
}
