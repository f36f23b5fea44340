/*
 * Plays a wave file through NAudio's WaveOut while STANDIN_SPEAKER_FILE names a file that receives
 * what is played. The test checks that playback reports Playing, raises PlaybackStopped exactly
 * once after at least 280 ms, and ends Stopped. It then checks that the speaker file has the same
 * format and data bytes as the source. A finally block clears the variable and deletes the speaker
 * file, so the temp file does not outlive the test.
 */
using System;
using System.Diagnostics;
using System.IO;
using NAudio.Wave;
using Tests.Support;
using Xunit;

namespace Tests.AudioIo
{
	[Collection(StandInMicrophone.Collection)]
	public class WaveOutTests
	{
		[Fact]
		public void PlaysToTheEndRaisesPlaybackStoppedAndTheSpeakerFileHoldsWhatItPlayed()
		{
			string speakerPath = Path.Combine(Path.GetTempPath(), "WaveOutTests.speaker.wav");
			StandInMicrophone.Run("WaveOutTests", 8000, 2400, (form, path, file) =>
			{
				try
				{
					Environment.SetEnvironmentVariable("STANDIN_SPEAKER_FILE", speakerPath);
					int stopped = 0;
					using (WaveFileReader reader = new WaveFileReader(path))
					using (WaveOut waveOut = new WaveOut())
					{
						// The counter is only read after PumpUntil has pumped messages on this
						// thread, which is where the handler's increments are checked.
						waveOut.PlaybackStopped += (sender, e) => stopped++;
						waveOut.Init(reader);
						Stopwatch clock = Stopwatch.StartNew();
						waveOut.Play();
						Assert.Equal(PlaybackState.Playing, waveOut.PlaybackState);
						Assert.True(UiThread.PumpUntil(() => stopped > 0, 5000));

						// The elapsed time goes into the failure message, so a playback that ends
						// too early shows how long it actually took.
						Assert.True(clock.ElapsedMilliseconds >= 280, clock.ElapsedMilliseconds + " ms");
						Assert.Equal(PlaybackState.Stopped, waveOut.PlaybackState);
					}
					// This check runs after both using blocks, so disposing the player must not
					// raise a second PlaybackStopped.
					Assert.Equal(1, stopped);
					// Fresh readers are opened because the first reader was consumed by playback.
					using (WaveFileReader source = new WaveFileReader(path))
					using (WaveFileReader speaker = new WaveFileReader(speakerPath))
					{
						Assert.Equal(source.WaveFormat, speaker.WaveFormat);
						// WaveFileReader.Length is the length of the data chunk, so only sample
						// bytes are compared and headers are left out.
						byte[] played = new byte[speaker.Length];
						byte[] expected = new byte[source.Length];
						speaker.Read(played, 0, played.Length);
						source.Read(expected, 0, expected.Length);
						Assert.Equal(expected, played);
					}
				}
				finally
				{
					Environment.SetEnvironmentVariable("STANDIN_SPEAKER_FILE", null);
					File.Delete(speakerPath);
				}
			});
		}
	}
}
