// Stand-in for NAudio.Mixer.MixerControlType (winmm MIXERCONTROL_CONTROLTYPE_*), which cannot be
// had here. The value is that of the Windows constant; callers compare it as 0x50030001.

namespace NAudio.Mixer
{
	/// <summary>
	/// The kind of a mixer control.
	/// </summary>
	public enum MixerControlType
	{
		Volume = 0x50030001
	}
}
