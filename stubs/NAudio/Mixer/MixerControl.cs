// Stand-in for NAudio.Mixer.MixerControl (a winmm mixer control), which cannot be had here.

namespace NAudio.Mixer
{
	/// <summary>
	/// A named control of a mixer line.
	/// </summary>
	public class MixerControl
	{
		private readonly string name;
		private readonly MixerControlType controlType;

		internal MixerControl(string name, MixerControlType controlType)
		{
			this.name = name;
			this.controlType = controlType;
		}

		public MixerControlType ControlType
		{
			get { return controlType; }
		}

		public override string ToString()
		{
			return name + " " + controlType;
		}
	}
}
