using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using CommonLibrary;
using NAudio.Wave;

namespace NAudio.Telvotec.AudioIo
{
	/// <summary>
	/// The wave-out devices of this machine and the one chosen, the first at the start.
	/// </summary>
	public class AudioOutputDeviceManager : IAudioDeviceManager
	{
		private const string className = "AudioOutputDeviceManager";

		private static readonly AudioOutputDeviceManager instance = new AudioOutputDeviceManager();

		private readonly List<IAudioDeviceProperties> audioDeviceList = new List<IAudioDeviceProperties>();

		/// <summary>
		/// Raised, with an empty property name, when another device is acquired.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		private AudioOutputDeviceManager()
		{
			const string methodName = "::AudioOutputDeviceManager";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEventCode.function, className + methodName);

			for (int deviceNumber = 0; deviceNumber < WaveOut.DeviceCount; deviceNumber++)
			{
				audioDeviceList.Add(new AudioOutputDeviceProperties(deviceNumber, WaveOut.GetCapabilities(deviceNumber)));
			}

			if (audioDeviceList.Count > 0)
			{
				AudioDeviceAcquired = audioDeviceList[0];
			}
		}

		public static AudioOutputDeviceManager Instance
		{
			get { return instance; }
		}

		public List<IAudioDeviceProperties> AudioDeviceList
		{
			get { return audioDeviceList; }
		}

		public IAudioDeviceProperties AudioDeviceAcquired { get; private set; }

		public int AudioDeviceAcquiredIndex
		{
			get { return audioDeviceList.IndexOf(AudioDeviceAcquired); }
		}

		/// <summary>
		/// Chooses one of AudioDeviceList; choosing the chosen one again does nothing.
		/// </summary>
		public void Acquire(IAudioDeviceProperties audioDevice)
		{
			const string methodName = "::Acquire";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEventCode.function, className + methodName + ": " + audioDevice);

			if (audioDevice == AudioDeviceAcquired)
			{
				return;
			}

			AudioDeviceAcquired = audioDevice;
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
		}

		/// <summary>
		/// The device choice is not among the stored settings, so there is nothing to load.
		/// </summary>
		public void LoadOptionSettings()
		{
		}

		/// <summary>
		/// The device choice is not among the stored settings, so there is nothing to save.
		/// </summary>
		public void SaveOptionSettings()
		{
		}
	}
}
