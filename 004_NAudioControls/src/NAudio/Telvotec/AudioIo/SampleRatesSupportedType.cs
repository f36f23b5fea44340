namespace NAudio.Telvotec.AudioIo
{
	/// <summary>
	/// The sample rates a microphone can deliver; each value is the rate in Hz.
	/// </summary>
	public enum SampleRatesSupportedType
	{
		SampleRate8000 = 8000,
		SampleRate11025 = 11025,
		SampleRate16000 = 16000,
		SampleRate22050 = 22050,
		SampleRate24000 = 24000,
		Pcm24KHz = SampleRate24000,
		SampleRate32000 = 32000,
		SampleRate44100 = 44100,
		SampleRate48000 = 48000
	}
}
