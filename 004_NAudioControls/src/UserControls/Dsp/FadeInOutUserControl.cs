/*
 * Adds two whole-number boxes, fade in and fade out, to the shared effect panel, each running from
 * 0 to 60000 ms (one minute) in steps of 10. They are exposed as int properties whose changes
 * raise PropertyChanged as "FadeIn" or "FadeOut".
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using CommonControls;
using CommonLibrary;

namespace NAudioControls.UserControls.Dsp
{
	/// <summary>
	/// Fade in/out panel: the fade in at the start and the fade out at the end, in milliseconds.
	/// </summary>
	public class FadeInOutUserControl : EffectBaseUserControl
	{
		private const string className = "FadeInOutUserControl";

		private NumericUpDown numericUpDownFadeIn;
		private NumericUpDown numericUpDownFadeOut;

		public FadeInOutUserControl()
		{
			const string methodName = "::FadeInOutUserControl";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			InitializeComponent();
		}

		public int FadeIn
		{
			get { return (int)numericUpDownFadeIn.Value; }
			set { SetControlValue(numericUpDownFadeIn, value); }
		}

		public int FadeOut
		{
			get { return (int)numericUpDownFadeOut.Value; }
			set { SetControlValue(numericUpDownFadeOut, value); }
		}

		private void InitializeComponent()
		{
			this.numericUpDownFadeIn = AddValue(StringResourceManager.GetString("StringFadeIn"), "FadeIn", 0, 60000, 0, 10);
			this.numericUpDownFadeOut = AddValue(StringResourceManager.GetString("StringFadeOut"), "FadeOut", 0, 60000, 0, 10);
			this.Name = "FadeInOutUserControl";
		}
	}
}
