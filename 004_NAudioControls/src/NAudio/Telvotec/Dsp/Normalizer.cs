using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using CommonLibrary;
using NAudio.Dsp;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

namespace NAudio.Telvotec.Dsp
{
	/// <summary>
	/// Normalizes an audio file in the background: reads InputFilePath (WAV or MP3), applies the
	/// enabled effects in the order of the settings panels (re-sampler, trim, normalizer,
	/// compressor, low-pass filter, high-pass filter, fade in/out) and writes OutputFilePath, an
	/// MP3 file when its extension is .mp3 and a 16-bit PCM WAV file otherwise. Its events are
	/// those of a BackgroundWorker, raised on the thread that called Start.
	/// </summary>
	/// <remarks>
	/// Units: NoiseFloor in dB of full scale (samples below it are silence); NormalizerFactor is
	/// the peak as a fraction of full scale; filter cutoffs in Hz, Count is the number of passes;
	/// FadeIn and FadeOut in milliseconds. The compressor: Threshold in dB of full scale, Ratio as
	/// n:1 above the threshold, MakeUpGain in dB applied after compression, AttackTime and
	/// ReleaseTime in milliseconds (0 follows the level at once), Mix the wet share from 0 (dry)
	/// to 1 (only the compressed signal; the value until set, as the settings do not hold it).
	/// </remarks>
	public class Normalizer
	{
		private const string className = "Normalizer";

		private readonly BackgroundWorker backgroundWorker;
		/// <summary> The last percentage reported, so each is reported once. </summary>
		private int lastPercent;

		public event ProgressChangedEventHandler ProgressChanged;
		public event RunWorkerCompletedEventHandler RunWorkerCompleted;

		public Normalizer()
		{
			Mix = 1.0;
			backgroundWorker = new BackgroundWorker();
			backgroundWorker.WorkerReportsProgress = true;
			backgroundWorker.WorkerSupportsCancellation = true;
			backgroundWorker.DoWork += backgroundWorker_DoWork;
			backgroundWorker.ProgressChanged += (sender, e) => ProgressChanged?.Invoke(this, e);
			backgroundWorker.RunWorkerCompleted += backgroundWorker_RunWorkerCompleted;
		}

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
		/// The sample rate, in Hz, of the output that a format gives. FormatPcmWave and Undefined
		/// keep the input's rate; they give 44100 here, the usual rate, for the settings panels'
		/// filter limits.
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

		/// <summary>
		/// Starts normalizing InputFilePath into OutputFilePath and returns at once.
		/// RunWorkerCompleted follows once, also after Stop or an error (then in e.Error; a
		/// partly written output file is deleted).
		/// </summary>
		public void Start()
		{
			const string methodName = className + "::Start";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.mTRACE_VERBOSE, methodName + ": " + InputFilePath + " -> " + OutputFilePath);

			backgroundWorker.RunWorkerAsync();
		}

		/// <summary>
		/// Asks a running normalization to end; RunWorkerCompleted follows later. Does nothing
		/// when none runs.
		/// </summary>
		public void Stop()
		{
			const string methodName = className + "::Stop";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.mTRACE_VERBOSE, methodName);

			if (backgroundWorker.IsBusy)
			{
				backgroundWorker.CancelAsync();
			}
		}

		private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			const string methodName = className + "::backgroundWorker_RunWorkerCompleted";
			string result = (e.Error != null) ? "error: " + e.Error : (e.Cancelled ? "cancelled" : "done");
			Debugging.TRACE_EVENT(e.Error != null ? TraceEventType.Error : TraceEventType.Verbose,
				e.Error != null ? Debugging.mTRACE_ERROR : Debugging.mTRACE_VERBOSE, methodName + ": " + result);

			RunWorkerCompleted?.Invoke(this, e);
		}

		#region Processing

		private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			string inputFilePath = InputFilePath;
			string outputFilePath = OutputFilePath;
			bool writing = false;
			bool complete = false;
			lastPercent = -1;
			try
			{
				long firstFrame, lastFrame;
				float peak;
				if (scan(inputFilePath, out firstFrame, out lastFrame, out peak))
				{
					writing = true;
					complete = write(inputFilePath, outputFilePath, firstFrame, lastFrame - firstFrame + 1, peak);
				}
			}
			finally
			{
				if (writing && !complete && File.Exists(outputFilePath))
				{
					File.Delete(outputFilePath);
				}
			}
			e.Cancel = !complete;
		}

		/// <summary>
		/// First pass over the re-sampled input: the first and last frame to keep (all of them
		/// unless trimming; none: last before first) and the peak. Returns false when cancelled.
		/// </summary>
		private bool scan(string inputFilePath, out long firstFrame, out long lastFrame, out float peak)
		{
			long sampleCount = 0;
			int channels;
			firstFrame = -1;
			lastFrame = -2;
			peak = 0;
			float noiseFloor = TrimEnabled ? (float)Math.Pow(10, NoiseFloor / 20.0) : 0;
			using (AudioFileReader reader = new AudioFileReader(inputFilePath))
			{
				ISampleProvider source = resample(reader);
				channels = source.WaveFormat.Channels;
				float[] buffer = new float[source.WaveFormat.SampleRate * channels];
				int read;
				while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
				{
					if (backgroundWorker.CancellationPending) return false;
					for (int i = 0; i < read; i++)
					{
						float level = Math.Abs(buffer[i]);
						if (level > peak) peak = level;
						if (level >= noiseFloor && level > 0)
						{
							lastFrame = (sampleCount + i) / channels;
							if (firstFrame < 0) firstFrame = lastFrame;
						}
					}
					sampleCount += read;
					reportProgress(reader.Position, reader.Length, 0);
				}
			}
			if (!TrimEnabled)
			{
				firstFrame = 0;
				lastFrame = sampleCount / channels - 1;
			}
			return true;
		}

		/// <summary>
		/// Second pass: reads the input again through every enabled effect into the output file.
		/// Returns false when cancelled.
		/// </summary>
		private bool write(string inputFilePath, string outputFilePath, long firstFrame, long keptFrameCount, float peak)
		{
			using (AudioFileReader reader = new AudioFileReader(inputFilePath))
			{
				ISampleProvider source = resample(reader);
				int channels = source.WaveFormat.Channels;
				int sampleRate = source.WaveFormat.SampleRate;
				if (firstFrame > 0)
				{
					source = new OffsetSampleProvider(source) { SkipOverSamples = (int)(firstFrame * channels) };
				}
				if (NormalizerEnabled && peak > 0)
				{
					source = new VolumeSampleProvider(source) { Volume = NormalizerFactor / peak };
				}
				if (CompressorEnabled)
				{
					source = compress(source);
				}
				// At or above half the sample rate a low-pass filter has nothing to remove.
				if (LowPassFilterEnabled && LowPassFilterCutoffFrequency < sampleRate / 2)
				{
					source = filter(source, LowPassFilterCount, () => BiQuadFilter.LowPassFilter(sampleRate, LowPassFilterCutoffFrequency, LowPassFilterQ));
				}
				if (HighPassFilterEnabled)
				{
					source = filter(source, HighPassFilterCount, () => BiQuadFilter.HighPassFilter(sampleRate, HighPassFilterCutoffFrequency, HighPassFilterQ));
				}
				FadeInOutSampleProvider fade = null;
				if (FadeInOutEnabled)
				{
					fade = new FadeInOutSampleProvider(source);
					if (FadeIn > 0) fade.BeginFadeIn(FadeIn);
					source = fade;
				}

				OutputSampleProvider output = new OutputSampleProvider(this, source, reader, keptFrameCount, fade);
				IWaveProvider pcm = new SampleToWaveProvider16(output);
				if (outputFilePath.EndsWith(".mp3", StringComparison.OrdinalIgnoreCase))
				{
					int bitRate = (OutputFormat == OutputFormatTypes.Mp3_24Kbps) ? 24000 : 64000;
					MediaFoundationEncoder.EncodeToMp3(pcm, outputFilePath, bitRate);
				}
				else
				{
					WaveFileWriter.CreateWaveFile(outputFilePath, pcm);
				}
				return !output.Cancelled;
			}
		}

		/// <summary>
		/// The re-sampler: mono at the output format's rate. Off, or for FormatPcmWave and
		/// Undefined, the input's own rate and channels.
		/// </summary>
		private ISampleProvider resample(ISampleProvider source)
		{
			if (!ResamplerEnabled || OutputFormat == OutputFormatTypes.Undefined || OutputFormat == OutputFormatTypes.FormatPcmWave)
			{
				return source;
			}
			if (source.WaveFormat.Channels > 1)
			{
				source = new MonoSampleProvider(source);
			}
			int sampleRate = GetSampleRate(OutputFormat);
			if (source.WaveFormat.SampleRate != sampleRate)
			{
				source = new WdlResamplingSampleProvider(source, sampleRate);
			}
			return source;
		}

		/// <summary>
		/// The compressor: the gain follows the frame's loudest channel through the attack and
		/// release times; above Threshold the level rises only 1/Ratio as fast.
		/// </summary>
		private ISampleProvider compress(ISampleProvider source)
		{
			int channels = source.WaveFormat.Channels;
			double sampleRate = source.WaveFormat.SampleRate;
			double threshold = Threshold;
			double slope = (Ratio > 1) ? 1 - 1 / Ratio : 0;
			double makeUpGain = MakeUpGain;
			double mix = Mix;
			double attack = (AttackTime > 0) ? Math.Exp(-1000 / (AttackTime * sampleRate)) : 0;
			double release = (ReleaseTime > 0) ? Math.Exp(-1000 / (ReleaseTime * sampleRate)) : 0;
			double envelope = 0;
			return new EffectSampleProvider(source, (buffer, offset, count) =>
			{
				for (int frame = offset; frame + channels <= offset + count; frame += channels)
				{
					float level = 0;
					for (int channel = 0; channel < channels; channel++)
					{
						level = Math.Max(level, Math.Abs(buffer[frame + channel]));
					}
					double over = (level > 0) ? Math.Max(0, 20 * Math.Log10(level) - threshold) : 0;
					double coefficient = (over > envelope) ? attack : release;
					envelope = over + coefficient * (envelope - over);
					double gain = Math.Pow(10, (makeUpGain - envelope * slope) / 20);
					float factor = (float)(mix * gain + 1 - mix);
					for (int channel = 0; channel < channels; channel++)
					{
						buffer[frame + channel] *= factor;
					}
				}
			});
		}

		/// <summary>
		/// passes filters, one after the other, each with its own state for every channel.
		/// </summary>
		private static ISampleProvider filter(ISampleProvider source, int passes, Func<BiQuadFilter> createFilter)
		{
			int channels = source.WaveFormat.Channels;
			for (int pass = 0; pass < passes; pass++)
			{
				BiQuadFilter[] filters = new BiQuadFilter[channels];
				for (int channel = 0; channel < channels; channel++)
				{
					filters[channel] = createFilter();
				}
				source = new EffectSampleProvider(source, (buffer, offset, count) =>
				{
					for (int i = 0; i < count; i++)
					{
						buffer[offset + i] = filters[i % channels].Transform(buffer[offset + i]);
					}
				});
			}
			return source;
		}

		private void reportProgress(long position, long length, int start)
		{
			int percent = start + (int)(50 * position / Math.Max(1, length));
			if (percent != lastPercent)
			{
				lastPercent = percent;
				backgroundWorker.ReportProgress(percent);
			}
		}

		#endregion

		#region Sample providers

		/// <summary>
		/// The average of all channels.
		/// </summary>
		private class MonoSampleProvider : ISampleProvider
		{
			private readonly ISampleProvider source;
			private readonly int channels;
			private float[] sourceBuffer = new float[0];

			public MonoSampleProvider(ISampleProvider source)
			{
				this.source = source;
				channels = source.WaveFormat.Channels;
				WaveFormat = WaveFormat.CreateIeeeFloatWaveFormat(source.WaveFormat.SampleRate, 1);
			}

			public WaveFormat WaveFormat { get; private set; }

			public int Read(float[] buffer, int offset, int count)
			{
				if (sourceBuffer.Length < count * channels) sourceBuffer = new float[count * channels];
				int frames = source.Read(sourceBuffer, 0, count * channels) / channels;
				for (int frame = 0; frame < frames; frame++)
				{
					float sum = 0;
					for (int channel = 0; channel < channels; channel++)
					{
						sum += sourceBuffer[frame * channels + channel];
					}
					buffer[offset + frame] = sum / channels;
				}
				return frames;
			}
		}

		/// <summary>
		/// Runs an effect over every block read from its source, in place.
		/// </summary>
		private class EffectSampleProvider : ISampleProvider
		{
			private readonly ISampleProvider source;
			private readonly Action<float[], int, int> effect;

			public EffectSampleProvider(ISampleProvider source, Action<float[], int, int> effect)
			{
				this.source = source;
				this.effect = effect;
			}

			public WaveFormat WaveFormat
			{
				get { return source.WaveFormat; }
			}

			public int Read(float[] buffer, int offset, int count)
			{
				int read = source.Read(buffer, offset, count);
				effect(buffer, offset, read);
				return read;
			}
		}

		/// <summary>
		/// The end of the chain: ends after frameCount frames (those trim keeps) or on Stop, starts
		/// the fade out that long before the end, and reports progress.
		/// </summary>
		private class OutputSampleProvider : ISampleProvider
		{
			private readonly Normalizer normalizer;
			private readonly ISampleProvider source;
			private readonly AudioFileReader reader;
			private readonly long frameCount;
			private readonly FadeInOutSampleProvider fade;
			private readonly long fadeOutFrame;
			private readonly int channels;
			private long position;

			public OutputSampleProvider(Normalizer normalizer, ISampleProvider source, AudioFileReader reader, long frameCount, FadeInOutSampleProvider fade)
			{
				this.normalizer = normalizer;
				this.source = source;
				this.reader = reader;
				this.frameCount = Math.Max(0, frameCount);
				this.channels = source.WaveFormat.Channels;
				if (fade != null && normalizer.FadeOut > 0)
				{
					this.fade = fade;
					// The frame count FadeInOutSampleProvider fades over.
					long fadeOutFrames = (int)((normalizer.FadeOut * (double)source.WaveFormat.SampleRate) / 1000);
					fadeOutFrame = Math.Max(0, this.frameCount - fadeOutFrames);
				}
			}

			public bool Cancelled { get; private set; }

			public WaveFormat WaveFormat
			{
				get { return source.WaveFormat; }
			}

			public int Read(float[] buffer, int offset, int count)
			{
				if (normalizer.backgroundWorker.CancellationPending)
				{
					Cancelled = true;
					return 0;
				}
				long frames = frameCount - position;
				if (fade != null && position < fadeOutFrame)
				{
					frames = fadeOutFrame - position;
				}
				else if (fade != null && position == fadeOutFrame)
				{
					fade.BeginFadeOut(normalizer.FadeOut);
				}
				count = (int)Math.Min(count / channels, frames) * channels;
				if (count == 0) return 0;

				int read = source.Read(buffer, offset, count);
				position += read / channels;
				normalizer.reportProgress(reader.Position, reader.Length, 50);
				return read;
			}
		}

		#endregion
	}
}
