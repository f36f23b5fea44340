// Stand-in for NAudio.Wave.WaveIn (winmm waveIn* with window callbacks), which cannot run here.
// There is one input device. While recording it delivers, in real time and on the thread that
// created it, the samples of the WAV file named by the environment variable STANDIN_MICROPHONE_FILE
// (silence when unset), converted to the requested WaveFormat (16-bit PCM; the file is resampled
// and mixed to the requested rate and channels) and scaled by the Percent of the device's mixer
// volume control.
// The variable is read at StartRecording. The file plays from its start at StartRecording and
// loops: after t seconds of capture the device hears the file at (t * rate) modulo its length.
// DataAvailable brings one buffer per 100 ms of audio, 100 ms after that audio was "heard".

using System;
using System.Diagnostics;
using System.Threading;
using NAudio.Wave.SampleProviders;

namespace NAudio.Wave
{
	/// <summary>
	/// Records from the input device.
	/// </summary>
	public class WaveIn : IDisposable
	{
		internal const string StandInProductName = "Stand-in Microphone";
		private const string MicrophoneFileVariable = "STANDIN_MICROPHONE_FILE";
		private const int BufferMilliseconds = 100;

		private readonly SynchronizationContext syncContext;
		private readonly object sync = new object();
		private bool recording;

		/// <summary>
		/// Counts StartRecording and StopRecording calls, so buffers of an ended capture are dropped.
		/// </summary>
		private volatile int generation;

		public event EventHandler<WaveInEventArgs> DataAvailable;
		public event EventHandler<StoppedEventArgs> RecordingStopped;

		/// <summary>
		/// Events are raised on the thread that creates the instance, which must run a message loop.
		/// </summary>
		public WaveIn()
		{
			syncContext = SynchronizationContext.Current;
			if (syncContext == null)
			{
				throw new InvalidOperationException("Use WaveInEvent to record on a background thread");
			}
			DeviceNumber = 0;
			WaveFormat = new WaveFormat(8000, 16, 1);
		}

		public static int DeviceCount
		{
			get { return 1; }
		}

		public static WaveInCapabilities GetCapabilities(int devNumber)
		{
			if (devNumber < 0 || devNumber >= DeviceCount)
			{
				throw new MmException(MmResult.BadDeviceId, "waveInGetDevCaps");
			}
			return new WaveInCapabilities(StandInProductName, 1);
		}

		public int DeviceNumber { get; set; }

		public WaveFormat WaveFormat { get; set; }

		public void StartRecording()
		{
			if (DeviceNumber < 0 || DeviceNumber >= DeviceCount)
			{
				throw new MmException(MmResult.BadDeviceId, "waveInOpen");
			}
			if (WaveFormat.Encoding != WaveFormatEncoding.Pcm || WaveFormat.BitsPerSample != 16)
			{
				throw new MmException(MmResult.WaveBadFormat, "waveInOpen");
			}
			lock (sync)
			{
				if (recording)
				{
					throw new InvalidOperationException("Already recording");
				}
				WaveFileReader reader = openMicrophoneFile();
				ISampleProvider source = (reader == null) ? null : convert(new Looped(reader), WaveFormat);
				recording = true;
				int run = ++generation;
				Thread thread = new Thread(() => capture(reader, source, WaveFormat, run));
				thread.IsBackground = true;
				thread.Name = "WaveIn stand-in";
				thread.Start();
			}
		}

		public void StopRecording()
		{
			lock (sync)
			{
				if (!recording)
				{
					return;
				}
				recording = false;
				generation++;
			}
			syncContext.Post(state => RecordingStopped?.Invoke(this, new StoppedEventArgs()), null);
		}

		public void Dispose()
		{
			StopRecording();
		}

		private static WaveFileReader openMicrophoneFile()
		{
			string path = Environment.GetEnvironmentVariable(MicrophoneFileVariable);
			return string.IsNullOrEmpty(path) ? null : new WaveFileReader(path);
		}

		/// <summary>
		/// Mixes to the wanted channel count (averaging or copying) and resamples to its rate.
		/// </summary>
		private static ISampleProvider convert(ISampleProvider source, WaveFormat format)
		{
			if (source.WaveFormat.Channels == 2 && format.Channels == 1)
			{
				source = new StereoToMonoSampleProvider(source);
			}
			else if (source.WaveFormat.Channels == 1 && format.Channels == 2)
			{
				source = new MonoToStereoSampleProvider(source);
			}
			else if (source.WaveFormat.Channels != format.Channels)
			{
				throw new MmException(MmResult.WaveBadFormat, "waveInOpen");
			}
			if (source.WaveFormat.SampleRate != format.SampleRate)
			{
				source = new WdlResamplingSampleProvider(source, format.SampleRate);
			}
			return source;
		}

		/// <summary>
		/// Runs on its own thread: every 100 ms it converts the next 100 ms of the source and posts
		/// them to the creating thread.
		/// </summary>
		private void capture(WaveFileReader reader, ISampleProvider source, WaveFormat format, int run)
		{
			Exception failure = null;
			try
			{
				int sampleCount = format.SampleRate * BufferMilliseconds / 1000 * format.Channels;
				float[] samples = new float[sampleCount];
				Stopwatch clock = Stopwatch.StartNew();
				long buffers = 0;
				while (run == generation)
				{
					long wait = (buffers + 1) * BufferMilliseconds - clock.ElapsedMilliseconds;
					if (wait > 0)
					{
						Thread.Sleep((int)Math.Min(wait, BufferMilliseconds));
						continue;
					}
					int count = 0;
					while (source != null && count < sampleCount)
					{
						int read = source.Read(samples, count, sampleCount - count);
						if (read == 0)
						{
							break;
						}
						count += read;
					}
					Array.Clear(samples, count, sampleCount - count);
					double gain = NAudio.Mixer.Mixer.WaveInVolume.Percent / 100;
					byte[] buffer = new byte[sampleCount * 2];
					for (int n = 0; n < sampleCount; n++)
					{
						int value = (int)Math.Round(samples[n] * gain * 32768);
						value = Math.Max(short.MinValue, Math.Min(short.MaxValue, value));
						buffer[2 * n] = (byte)value;
						buffer[2 * n + 1] = (byte)(value >> 8);
					}
					buffers++;
					syncContext.Post(state =>
					{
						if (run == generation)
						{
							DataAvailable?.Invoke(this, new WaveInEventArgs(buffer, buffer.Length));
						}
					}, null);
				}
			}
			catch (Exception e)
			{
				failure = e;
			}
			finally
			{
				reader?.Dispose();
			}
			if (failure != null)
			{
				postRecordingStopped(failure, run);
			}
		}

		/// <summary>
		/// Tells the creating thread that the capture numbered run failed. When that thread has
		/// ended there is no one left to tell.
		/// </summary>
		private void postRecordingStopped(Exception failure, int run)
		{
			try
			{
				syncContext.Post(state =>
				{
					lock (sync)
					{
						if (run != generation)
						{
							return;
						}
						recording = false;
						generation++;
					}
					RecordingStopped?.Invoke(this, new StoppedEventArgs(failure));
				}, null);
			}
			catch (InvalidOperationException)
			{
			}
		}

		/// <summary>
		/// The samples of a WAV file, from its start again each time it ends.
		/// </summary>
		private class Looped : ISampleProvider
		{
			private readonly WaveFileReader reader;
			private readonly ISampleProvider samples;

			public Looped(WaveFileReader reader)
			{
				this.reader = reader;
				samples = reader.ToSampleProvider();
			}

			public WaveFormat WaveFormat
			{
				get { return samples.WaveFormat; }
			}

			public int Read(float[] buffer, int offset, int count)
			{
				int read = samples.Read(buffer, offset, count);
				if (read == 0 && reader.Length > 0)
				{
					reader.Position = 0;
					read = samples.Read(buffer, offset, count);
				}
				if (read == 0)
				{
					Array.Clear(buffer, offset, count);
					read = count;
				}
				return read;
			}
		}
	}
}
