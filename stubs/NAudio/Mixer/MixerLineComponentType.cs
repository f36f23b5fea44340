// Stand-in for NAudio.Mixer.MixerLineComponentType (winmm MIXERLINE_COMPONENTTYPE_*), which cannot
// be had here. The values are those of the Windows constants.

namespace NAudio.Mixer
{
	/// <summary>
	/// What a mixer line carries.
	/// </summary>
	public enum MixerLineComponentType
	{
		DestinationWaveIn = 0x7,
		SourceMicrophone = 0x1003
	}
}
