using System.ComponentModel;

namespace NAudio.Telvotec.AudioIo
{
	/// <summary>
	/// What AudioInputDeviceManager and AudioOutputDeviceManager have in common for the device
	/// panels: the acquired device, and PropertyChanged when it or the device list changes.
	/// </summary>
	public interface IAudioDeviceManager : INotifyPropertyChanged
	{
		IAudioDeviceProperties AudioDeviceAcquired { get; }
	}
}
