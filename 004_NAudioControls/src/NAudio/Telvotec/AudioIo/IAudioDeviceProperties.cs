namespace NAudio.Telvotec.AudioIo
{
	/// <summary>
	/// An audio device as the device managers list it. ToString gives "Device n: ProductName".
	/// </summary>
	public interface IAudioDeviceProperties
	{
		int DeviceNumber { get; }

		string ProductName { get; }
	}
}
