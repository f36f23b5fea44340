using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using CommonLibrary;
using NAudio.Mixer;

namespace NAudio.Telvotec.AudioIo
{
	/// <summary>
	/// The input devices as IAudioDeviceProperties. It works on MicrophoneDeviceManager.Instance,
	/// so the device acquired here is the microphone that records.
	/// </summary>
	public class AudioInputDeviceManager : IAudioDeviceManager
	{
		private const string className = "AudioInputDeviceManager";

		private static AudioInputDeviceManager instance;

		private readonly MicrophoneDeviceManager microphoneManager;

		/// <summary>
		/// Raised, with an empty property name, whenever the microphone manager's PropertyChanged is.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		private AudioInputDeviceManager(MicrophoneDeviceManager microphoneManager)
		{
			const string methodName = "::AudioInputDeviceManager";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEventCode.function, className + methodName);

			this.microphoneManager = microphoneManager;
			this.microphoneManager.PropertyChanged += (sender, e) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
		}

		/// <summary>
		/// The manager over the current MicrophoneDeviceManager.Instance.
		/// </summary>
		public static AudioInputDeviceManager Instance
		{
			get
			{
				MicrophoneDeviceManager microphoneManager = MicrophoneDeviceManager.Instance;
				if (instance == null || instance.microphoneManager != microphoneManager)
				{
					instance = new AudioInputDeviceManager(microphoneManager);
				}
				return instance;
			}
		}

		/// <summary>
		/// The microphone manager's MaximumCalculated.
		/// </summary>
		public event EventHandler<MaxSampleEventArgs> MaximumCalculated
		{
			add { microphoneManager.MaximumCalculated += value; }
			remove { microphoneManager.MaximumCalculated -= value; }
		}

		public List<IAudioDeviceProperties> AudioDeviceList
		{
			get { return new List<IAudioDeviceProperties>(microphoneManager.MicrophoneList); }
		}

		public IAudioDeviceProperties AudioDeviceAcquired
		{
			get { return microphoneManager.MicrophoneAcquired; }
		}

		public int AudioDeviceAcquiredIndex
		{
			get { return microphoneManager.MicrophoneAcquiredIndex; }
		}

		/// <summary>
		/// Acquires one of AudioDeviceList.
		/// </summary>
		public void Acquire(IAudioDeviceProperties audioDevice)
		{
			microphoneManager.AcquireMicrophone((MicrophoneProperties)audioDevice);
		}

		public UnsignedMixerControl GetVolumeControl()
		{
			return microphoneManager.GetVolumeControl();
		}

		public UnsignedMixerControl GetVolumeControl(string xpAudioInput)
		{
			return microphoneManager.GetVolumeControl(xpAudioInput);
		}

		/// <summary>
		/// The device choice is not among the stored settings, so there is nothing to load; the
		/// panel's level and format controls load their own.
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
