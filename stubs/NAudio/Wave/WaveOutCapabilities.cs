// Stand-in for NAudio.Wave.WaveOutCapabilities (winmm WAVEOUTCAPS), which cannot be had here.
// It describes the one output device of the stand-in WaveOut.

namespace NAudio.Wave
{
	/// <summary>
	/// The name of a wave-out device.
	/// </summary>
	public struct WaveOutCapabilities
	{
		private readonly string productName;

		internal WaveOutCapabilities(string productName)
		{
			this.productName = productName;
		}

		public string ProductName
		{
			get { return productName; }
		}
	}
}
