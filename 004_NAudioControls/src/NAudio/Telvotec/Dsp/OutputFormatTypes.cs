namespace NAudio.Telvotec.Dsp
{
	/// <summary>
	/// Output formats of the Normalizer's re-sampler. The values are stored as int in the settings,
	/// so they must not change.
	/// </summary>
	public enum OutputFormatTypes
	{
		Undefined = 0,
		/// <summary>
		/// PCM WAV in the input's own rate and channels: the re-sampler is off.
		/// </summary>
		FormatPcmWave = 1,
		PCM16_8000_Mono = 2,
		PCM16_22050_Mono = 3,
		PCM16_44100_Mono = 4,
		FormatPcm16bit44k = PCM16_44100_Mono,
		PCM16_48000_Mono = 5,
		Mp3_24Kbps = 6,
		Mp3_64Kbps = 7
	}
}
