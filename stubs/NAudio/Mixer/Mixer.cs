// Stand-in for NAudio.Mixer.Mixer (winmm mixerOpen and its lines), which cannot run here.
// The one mixer belongs to the one input device of the stand-in WaveIn. Its wave-in destination
// line has one source line, "Microphone", whose target is that device; both lines carry the same
// volume control, kept in memory for the life of the process.

using System.Collections.Generic;
using NAudio.Wave;

namespace NAudio.Mixer
{
	/// <summary>
	/// The mixer of the input device.
	/// </summary>
	public class Mixer
	{
		/// <summary>
		/// The input device's volume control; WaveIn scales what it captures by its Percent.
		/// </summary>
		internal static readonly UnsignedMixerControl WaveInVolume = new UnsignedMixerControl("Volume", MixerControlType.Volume);

		public Mixer(int mixerIndex)
		{
			if (mixerIndex < 0 || mixerIndex >= WaveIn.DeviceCount)
			{
				throw new MmException(MmResult.BadDeviceId, "mixerOpen");
			}
		}

		public IEnumerable<MixerLine> Destinations
		{
			get
			{
				MixerControl[] controls = new MixerControl[] { WaveInVolume };
				MixerLine microphone = new MixerLine("Microphone", MixerLineComponentType.SourceMicrophone, WaveIn.StandInProductName, new MixerLine[0], controls);
				return new MixerLine[]
				{
					new MixerLine("Recording Control", MixerLineComponentType.DestinationWaveIn, WaveIn.StandInProductName, new MixerLine[] { microphone }, controls)
				};
			}
		}
	}
}
