using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using CommonLibrary;
using NAudio.Wave;

namespace NAudio.Telvotec.AudioIo
{
	/// <summary>
	/// A wave-in device and the format it is to deliver: 16-bit samples of the chosen compression
	/// type and sample rate, with the device's channel count. WaveFormat describes exactly the
	/// bytes that MicrophoneDeviceManager.DataAvailable delivers while this microphone is acquired.
	/// </summary>
	public class MicrophoneProperties : IAudioDeviceProperties
	{
		private const string className = "MicrophoneProperties";

		private const int BITS_PER_SAMPLE = 16;

		private const SampleRatesSupportedType DEFAULT_SAMPLE_RATE = SampleRatesSupportedType.SampleRate24000;

		private const string DEVICE_INDEX_PREFIX = "Device ";

		/// <summary>
		/// Raised by UpdateProperties when the format changes.
		/// </summary>
		internal event EventHandler FormatChanged;

		public MicrophoneProperties(int deviceNumber, WaveInCapabilities waveInCapabilities)
		{
			const string methodName = "::MicrophoneProperties";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEventCode.function, className + methodName);

			DeviceNumber = deviceNumber;
			WaveInCapabilities = waveInCapabilities;
			CompressionType = CompressionTypesSupportedType.PCM;
			SampleRate = DEFAULT_SAMPLE_RATE;

			// Every rate is offered for PCM.
			List<SampleRatesSupportedType> pcmRates = Enum.GetValues(typeof(SampleRatesSupportedType)).Cast<SampleRatesSupportedType>().Distinct().ToList();
			CompressionTypeSampleRates = new List<SampleRatesSupportedType>[] { pcmRates };
		}

		#region Properties

		public int DeviceNumber { get; private set; }

		public WaveInCapabilities WaveInCapabilities { get; private set; }

		public string ProductName
		{
			get { return WaveInCapabilities.ProductName; }
		}

		public int ChannelCount
		{
			get { return WaveInCapabilities.Channels; }
		}

		public CompressionTypesSupportedType CompressionType { get; private set; }

		public SampleRatesSupportedType SampleRate { get; private set; }

		/// <summary>
		/// The rates offered for each compression type, indexed by its value.
		/// </summary>
		public List<SampleRatesSupportedType>[] CompressionTypeSampleRates { get; private set; }

		public WaveFormat WaveFormat
		{
			get { return new WaveFormat((int)SampleRate, BITS_PER_SAMPLE, ChannelCount); }
		}

		#endregion Properties

		#region Methods

		/// <summary>
		/// Sets the compression type and sample rate; a rate not offered for that type throws.
		/// </summary>
		public void UpdateProperties(CompressionTypesSupportedType compressionType, SampleRatesSupportedType sampleRate)
		{
			const string methodName = "::UpdateProperties";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceEventCode.function, className + methodName + ": " + compressionType + ", " + (int)sampleRate);

			if (!CompressionTypeSampleRates[(int)compressionType].Contains(sampleRate))
			{
				throw new ArgumentOutOfRangeException("sampleRate", (int)sampleRate, compressionType + " does not offer this sample rate.");
			}

			if (CompressionType == compressionType && SampleRate == sampleRate)
			{
				return;
			}

			CompressionType = compressionType;
			SampleRate = sampleRate;

			FormatChanged?.Invoke(this, EventArgs.Empty);
		}

		public void UpdateProperties(SampleRatesSupportedType sampleRate)
		{
			UpdateProperties(CompressionType, sampleRate);
		}

		/// <summary>
		/// "Device n: ProductName"; the device panels parse this back.
		/// </summary>
		public override string ToString()
		{
			return DEVICE_INDEX_PREFIX + DeviceNumber + ": " + ProductName;
		}

		/// <summary>
		/// The same device with the same format.
		/// </summary>
		public override bool Equals(object obj)
		{
			MicrophoneProperties other = obj as MicrophoneProperties;
			return other != null &&
				other.DeviceNumber == DeviceNumber &&
				other.ProductName == ProductName &&
				other.CompressionType == CompressionType &&
				other.SampleRate == SampleRate;
		}

		public override int GetHashCode()
		{
			return DeviceNumber;
		}

		#endregion Methods
	}
}
