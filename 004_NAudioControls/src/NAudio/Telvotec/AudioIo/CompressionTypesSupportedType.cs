namespace NAudio.Telvotec.AudioIo
{
	/// <summary>
	/// The sample encodings a microphone can deliver. The values run 0..n-1 in declaration order;
	/// they index MicrophoneProperties.CompressionTypeSampleRates.
	/// </summary>
	public enum CompressionTypesSupportedType
	{
		PCM = 0
	}
}
