using System;
using System.ComponentModel;

namespace NAudio.Telvotec.Dsp
{
	/// <summary>
	/// Normalizes an audio file in the background: reads InputFilePath, applies the enabled
	/// effects and writes OutputFilePath. Its events are those of a BackgroundWorker.
	/// </summary>
	public class Normalizer
	{
		public event ProgressChangedEventHandler ProgressChanged;
		public event RunWorkerCompletedEventHandler RunWorkerCompleted;

		public string InputFilePath { get; set; }
		public string OutputFilePath { get; set; }

		public bool ResamplerEnabled { get; set; }
		public OutputFormatTypes OutputFormat { get; set; }
		public int OutputSampleRate
		{
			get { return GetSampleRate(OutputFormat); }
		}

		public bool TrimEnabled { get; set; }
		public int NoiseFloor { get; set; }

		public bool NormalizerEnabled { get; set; }
		public float NormalizerFactor { get; set; }

		public bool CompressorEnabled { get; set; }
		public double Threshold { get; set; }
		public double Ratio { get; set; }
		public double AttackTime { get; set; }
		public double ReleaseTime { get; set; }
		public double MakeUpGain { get; set; }
		public double Mix { get; set; }

		public bool LowPassFilterEnabled { get; set; }
		public int LowPassFilterCutoffFrequency { get; set; }
		public float LowPassFilterQ { get; set; }
		public int LowPassFilterCount { get; set; }

		public bool HighPassFilterEnabled { get; set; }
		public int HighPassFilterCutoffFrequency { get; set; }
		public float HighPassFilterQ { get; set; }
		public int HighPassFilterCount { get; set; }

		public bool FadeInOutEnabled { get; set; }
		public int FadeIn { get; set; }
		public int FadeOut { get; set; }

		/// <summary>
		/// The sample rate, in Hz, of the output that a format gives.
		/// </summary>
		public static int GetSampleRate(OutputFormatTypes outputFormat)
		{
			switch (outputFormat)
			{
				case OutputFormatTypes.PCM16_8000_Mono: return 8000;
				case OutputFormatTypes.PCM16_22050_Mono: return 22050;
				case OutputFormatTypes.Mp3_24Kbps: return 22050;
				case OutputFormatTypes.PCM16_48000_Mono: return 48000;
				default: return 44100;
			}
		}

		public void Start()
		{
			throw new NotImplementedException("Normalizer.Start");
		}

		public void Stop()
		{
			throw new NotImplementedException("Normalizer.Stop");
		}
	}
}
