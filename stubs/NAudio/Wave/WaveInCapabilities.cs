// Stand-in for NAudio.Wave.WaveInCapabilities (winmm WAVEINCAPS), which cannot be had here.
// It describes the one input device of the stand-in WaveIn.

namespace NAudio.Wave
{
	/// <summary>
	/// The name and channel count of a wave-in device.
	/// </summary>
	public struct WaveInCapabilities
	{
		private readonly string productName;
		private readonly int channels;

		internal WaveInCapabilities(string productName, int channels)
		{
			this.productName = productName;
			this.channels = channels;
		}

		public string ProductName
		{
			get { return productName; }
		}

		public int Channels
		{
			get { return channels; }
		}
	}
}
