using System;
using System.Collections.Generic;
using System.Diagnostics;
using CommonLibrary;
using NAudio.Mixer;
using NAudio.Wave;

namespace NAudio.Telvotec.AudioIo
{
	/// <summary>
	/// The microphones of this machine and the one acquired. The acquired microphone captures for
	/// as long as it is acquired, so the level meter works while nothing is recorded; its buffers
	/// come through DataAvailable in MicrophoneAcquired.WaveFormat. All events are raised on the
	/// thread that created the manager (the UI thread), whose message loop carries the capture.
	/// </summary>
	public class MicrophoneDeviceManager : IDisposable
	{
		private const string className = "MicrophoneDeviceManager";

		/// <summary>
		/// MaximumCalculated is raised this many times per second of audio.
		/// </summary>
		private const int MAXIMUM_CALCULATED_PER_SECOND = 10;

		private static MicrophoneDeviceManager instance;

		private readonly List<MicrophoneProperties> microphoneList = new List<MicrophoneProperties>();

		private readonly SampleAggregatorType sampleAggregator = new SampleAggregatorType();

		private WaveIn waveIn;

		public event EventHandler<WaveInEventArgs> DataAvailable;

		/// <summary>
		/// The acquired microphone stopped by itself (an error); it is no longer acquired.
		/// </summary>
		public event EventHandler<StoppedEventArgs> RecordingStopped;

		/// <summary>
		/// A microphone was acquired or lost, or the acquired one changed its format.
		/// </summary>
		public event EventHandler PropertyChanged;

		/// <summary>
		/// The peak sample values (-1 to 1) of the last tenth of a second.
		/// </summary>
		public event EventHandler<MaxSampleEventArgs> MaximumCalculated;

		#region Construction

		/// <summary>
		/// Lists the wave-in devices and acquires the first.
		/// </summary>
		private MicrophoneDeviceManager()
		{
			const string methodName = "::MicrophoneDeviceManager";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEventCode.function, className + methodName);

			sampleAggregator.MaximumCalculated += (sender, e) => MaximumCalculated?.Invoke(this, e);

			for (int deviceNumber = 0; deviceNumber < WaveIn.DeviceCount; deviceNumber++)
			{
				microphoneList.Add(new MicrophoneProperties(deviceNumber, WaveIn.GetCapabilities(deviceNumber)));
			}

			if (microphoneList.Count > 0)
			{
				open(microphoneList[0]);
			}
		}

		/// <summary>
		/// The manager of this process, made on first use and again after Dispose.
		/// </summary>
		public static MicrophoneDeviceManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new MicrophoneDeviceManager();
				}
				return instance;
			}
		}

		#endregion Construction

		#region Properties

		public List<MicrophoneProperties> MicrophoneList
		{
			get { return microphoneList; }
		}

		/// <summary>
		/// The capturing microphone, one of MicrophoneList; null when none.
		/// </summary>
		public MicrophoneProperties MicrophoneAcquired { get; private set; }

		/// <summary>
		/// The position of MicrophoneAcquired in MicrophoneList; -1 when none.
		/// </summary>
		public int MicrophoneAcquiredIndex
		{
			get { return microphoneList.IndexOf(MicrophoneAcquired); }
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Stops the acquired microphone and starts capturing from the given one. Acquiring the
		/// acquired microphone again does nothing.
		/// </summary>
		public void AcquireMicrophone(MicrophoneProperties microphone)
		{
			const string methodName = "::AcquireMicrophone";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEventCode.function, className + methodName + ": " + microphone);

			if (ReferenceEquals(microphone, MicrophoneAcquired))
			{
				return;
			}

			close();
			open(microphone);
			PropertyChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// The volume control of the acquired microphone's recording line; null when none.
		/// </summary>
		public UnsignedMixerControl GetVolumeControl()
		{
			const string methodName = "::GetVolumeControl";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEventCode.function, className + methodName);

			if (MicrophoneAcquired == null)
			{
				return null;
			}

			foreach (MixerLine destination in new NAudio.Mixer.Mixer(MicrophoneAcquired.DeviceNumber).Destinations)
			{
				if (destination.ComponentType == MixerLineComponentType.DestinationWaveIn)
				{
					return getVolumeControl(destination);
				}
			}
			return null;
		}

		/// <summary>
		/// The volume control of the source line named xpAudioInput that feeds the acquired
		/// microphone's recording line; null when none.
		/// </summary>
		public UnsignedMixerControl GetVolumeControl(string xpAudioInput)
		{
			const string methodName = "::GetVolumeControl";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEventCode.function, className + methodName + ": " + xpAudioInput);

			if (MicrophoneAcquired == null)
			{
				return null;
			}

			foreach (MixerLine destination in new NAudio.Mixer.Mixer(MicrophoneAcquired.DeviceNumber).Destinations)
			{
				if (destination.ComponentType != MixerLineComponentType.DestinationWaveIn)
				{
					continue;
				}
				foreach (MixerLine source in destination.Sources)
				{
					if (source.Name == xpAudioInput && source.TargetName == MicrophoneAcquired.ProductName)
					{
						return getVolumeControl(source);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Stops capturing and releases the microphone. The next use of Instance makes a new manager.
		/// </summary>
		public void Dispose()
		{
			const string methodName = "::Dispose";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEventCode.function, className + methodName);

			close();
			if (instance == this)
			{
				instance = null;
			}
		}

		private static UnsignedMixerControl getVolumeControl(MixerLine line)
		{
			foreach (MixerControl control in line.Controls)
			{
				if (control.ControlType == MixerControlType.Volume)
				{
					return control as UnsignedMixerControl;
				}
			}
			return null;
		}

		/// <summary>
		/// Starts capturing from the microphone in its format. If the device cannot be opened,
		/// nothing is acquired.
		/// </summary>
		private void open(MicrophoneProperties microphone)
		{
			const string methodName = "::open";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEventCode.function, className + methodName + ": " + microphone);

			WaveFormat waveFormat = microphone.WaveFormat;
			WaveIn device = null;
			try
			{
				device = new WaveIn();
				device.DeviceNumber = microphone.DeviceNumber;
				device.WaveFormat = waveFormat;
				device.StartRecording();
			}
			catch (Exception e)
			{
				Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TraceEventCode.exception, className + methodName + ": " + microphone + " cannot be opened: " + e.ToString());
				device?.Dispose();
				return;
			}

			device.DataAvailable += waveIn_DataAvailable;
			device.RecordingStopped += waveIn_RecordingStopped;
			waveIn = device;

			sampleAggregator.NotificationCount = waveFormat.SampleRate * waveFormat.Channels / MAXIMUM_CALCULATED_PER_SECOND;

			MicrophoneAcquired = microphone;
			MicrophoneAcquired.FormatChanged += microphoneAcquired_FormatChanged;
		}

		/// <summary>
		/// Stops capturing; nothing is acquired afterwards.
		/// </summary>
		private void close()
		{
			if (MicrophoneAcquired != null)
			{
				MicrophoneAcquired.FormatChanged -= microphoneAcquired_FormatChanged;
				MicrophoneAcquired = null;
			}

			if (waveIn != null)
			{
				waveIn.DataAvailable -= waveIn_DataAvailable;
				waveIn.RecordingStopped -= waveIn_RecordingStopped;
				waveIn.Dispose();
				waveIn = null;
			}
		}

		#endregion Methods

		#region Event handlers

		private void waveIn_DataAvailable(object sender, WaveInEventArgs e)
		{
			// The samples are 16-bit, as MicrophoneProperties.WaveFormat says.
			for (int index = 0; index + 1 < e.BytesRecorded; index += 2)
			{
				sampleAggregator.Add(BitConverter.ToInt16(e.Buffer, index) / 32768f);
			}

			DataAvailable?.Invoke(this, e);
		}

		private void waveIn_RecordingStopped(object sender, StoppedEventArgs e)
		{
			const string methodName = "::waveIn_RecordingStopped";
			Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceEventCode.operationFailed, className + methodName + ": " + e.Exception);

			close();
			RecordingStopped?.Invoke(this, e);
			PropertyChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// The acquired microphone has a new format: capture again in that format.
		/// </summary>
		private void microphoneAcquired_FormatChanged(object sender, EventArgs e)
		{
			MicrophoneProperties microphone = MicrophoneAcquired;
			close();
			open(microphone);
			PropertyChanged?.Invoke(this, EventArgs.Empty);
		}

		#endregion Event handlers
	}
}
