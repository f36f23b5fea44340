// Stand-in for NAudio.Mixer.UnsignedMixerControl (a winmm volume control), which cannot be had here.
// The level is kept in memory; the stand-in WaveIn scales what it captures by it.

using System;

namespace NAudio.Mixer
{
	/// <summary>
	/// A mixer control with a level from 0 to 100 percent.
	/// </summary>
	public class UnsignedMixerControl : MixerControl
	{
		private double percent = 100;

		internal UnsignedMixerControl(string name, MixerControlType controlType)
			: base(name, controlType)
		{
		}

		/// <summary>
		/// The level, 0 to 100; other values are clamped.
		/// </summary>
		public double Percent
		{
			get { return percent; }
			set { percent = Math.Max(0, Math.Min(100, value)); }
		}

		public override string ToString()
		{
			return base.ToString() + " " + percent + "%";
		}
	}
}
