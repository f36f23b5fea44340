// Stand-in for NAudio.Wave.WaveOut (winmm waveOut* with window callbacks), which cannot run here.
// There is one output device. Play reads the provider given to Init in real time, 100 ms at a
// time, until it returns no more data; PlaybackStopped then follows, once that audio has had time
// to play, on the thread that created the instance (on the playing thread when that thread had no
// SynchronizationContext). Stop raises it as well.
// When the environment variable STANDIN_SPEAKER_FILE is set at Play, everything played from then
// on is written to that WAV file, in the provider's format; the file is complete once playback
// has stopped.

using System;
using System.Diagnostics;
using System.Threading;

namespace NAudio.Wave
{
	/// <summary>
	/// Plays to the output device.
	/// </summary>
	public class WaveOut : IDisposable
	{
		private const string StandInProductName = "Stand-in Speakers";
		private const string SpeakerFileVariable = "STANDIN_SPEAKER_FILE";
		private const int BufferMilliseconds = 100;

		private readonly SynchronizationContext syncContext;
		private readonly object sync = new object();
		private IWaveProvider source;
		private WaveFileWriter speakerFile;

		/// <summary>
		/// Counts Play and Stop calls, so a playing thread of an earlier Play ends.
		/// </summary>
		private volatile int generation;

		public event EventHandler<StoppedEventArgs> PlaybackStopped;

		public WaveOut()
		{
			syncContext = SynchronizationContext.Current;
			PlaybackState = PlaybackState.Stopped;
		}

		public static int DeviceCount
		{
			get { return 1; }
		}

		public static WaveOutCapabilities GetCapabilities(int devNumber)
		{
			if (devNumber < 0 || devNumber >= DeviceCount)
			{
				throw new MmException(MmResult.BadDeviceId, "waveOutGetDevCaps");
			}
			return new WaveOutCapabilities(StandInProductName);
		}

		public int DeviceNumber { get; set; }

		public PlaybackState PlaybackState { get; private set; }

		public void Init(IWaveProvider waveProvider)
		{
			if (PlaybackState != PlaybackState.Stopped)
			{
				throw new InvalidOperationException("Can't re-initialize during playback");
			}
			if (DeviceNumber < 0 || DeviceNumber >= DeviceCount)
			{
				throw new MmException(MmResult.BadDeviceId, "waveOutOpen");
			}
			source = waveProvider;
		}

		public void Play()
		{
			if (source == null)
			{
				throw new InvalidOperationException("Must call Init first");
			}
			lock (sync)
			{
				if (PlaybackState == PlaybackState.Playing)
				{
					return;
				}
				string path = Environment.GetEnvironmentVariable(SpeakerFileVariable);
				if (!string.IsNullOrEmpty(path))
				{
					speakerFile = new WaveFileWriter(path, source.WaveFormat);
				}
				PlaybackState = PlaybackState.Playing;
				int run = ++generation;
				Thread thread = new Thread(() => play(run));
				thread.IsBackground = true;
				thread.Name = "WaveOut stand-in";
				thread.Start();
			}
		}

		public void Stop()
		{
			if (finish(generation))
			{
				onCreatingThread(() => PlaybackStopped?.Invoke(this, new StoppedEventArgs()));
			}
		}

		public void Dispose()
		{
			Stop();
			source = null;
		}

		/// <summary>
		/// Runs on its own thread: reads the source 100 ms at a time, at the pace it would play.
		/// </summary>
		private void play(int run)
		{
			Exception failure = null;
			try
			{
				WaveFormat format = source.WaveFormat;
				int bytesPerBuffer = format.AverageBytesPerSecond * BufferMilliseconds / 1000;
				bytesPerBuffer -= bytesPerBuffer % format.BlockAlign;
				byte[] buffer = new byte[bytesPerBuffer];
				Stopwatch clock = Stopwatch.StartNew();
				long bytesPlayed = 0;
				while (true)
				{
					int read;
					lock (sync)
					{
						if (run != generation)
						{
							return;
						}
						read = source.Read(buffer, 0, bytesPerBuffer);
						speakerFile?.Write(buffer, 0, read);
					}
					bytesPlayed += read;
					long playedMilliseconds = bytesPlayed * 1000 / format.AverageBytesPerSecond;
					while (run == generation && clock.ElapsedMilliseconds < playedMilliseconds)
					{
						Thread.Sleep((int)Math.Min(playedMilliseconds - clock.ElapsedMilliseconds, BufferMilliseconds));
					}
					if (read == 0)
					{
						break;
					}
				}
			}
			catch (Exception e)
			{
				failure = e;
			}
			try
			{
				onCreatingThread(() =>
				{
					if (finish(run))
					{
						PlaybackStopped?.Invoke(this, new StoppedEventArgs(failure));
					}
				});
			}
			catch (InvalidOperationException)
			{
				// The creating thread has ended; there is no one left to tell.
			}
		}

		/// <summary>
		/// Ends the playback numbered run if it is still the current one: the playing thread stops
		/// and the speaker file is closed. Returns whether it did.
		/// </summary>
		private bool finish(int run)
		{
			lock (sync)
			{
				if (run != generation || PlaybackState == PlaybackState.Stopped)
				{
					return false;
				}
				generation++;
				PlaybackState = PlaybackState.Stopped;
				speakerFile?.Dispose();
				speakerFile = null;
				return true;
			}
		}

		private void onCreatingThread(Action action)
		{
			if (syncContext == null)
			{
				action();
			}
			else
			{
				syncContext.Post(state => action(), null);
			}
		}
	}
}
