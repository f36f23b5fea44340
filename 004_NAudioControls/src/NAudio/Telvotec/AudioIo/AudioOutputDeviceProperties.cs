using NAudio.Wave;

namespace NAudio.Telvotec.AudioIo
{
	/// <summary>
	/// A wave-out device.
	/// </summary>
	public class AudioOutputDeviceProperties : IAudioDeviceProperties
	{
		private const string DEVICE_INDEX_PREFIX = "Device ";

		public AudioOutputDeviceProperties(int deviceNumber, WaveOutCapabilities waveOutCapabilities)
		{
			DeviceNumber = deviceNumber;
			ProductName = waveOutCapabilities.ProductName;
		}

		public int DeviceNumber { get; private set; }

		public string ProductName { get; private set; }

		/// <summary>
		/// "Device n: ProductName"; the device panels parse this back.
		/// </summary>
		public override string ToString()
		{
			return DEVICE_INDEX_PREFIX + DeviceNumber + ": " + ProductName;
		}
	}
}
