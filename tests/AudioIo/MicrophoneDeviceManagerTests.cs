using System.Diagnostics;
using System.IO;
using NAudio.Telvotec.AudioIo;
using NAudio.Wave;
using Tests.Support;
using Xunit;

namespace Tests.AudioIo
{
	[Collection(StandInMicrophone.Collection)]
	public class MicrophoneDeviceManagerTests
	{
		[Fact]
		public void AcquiredMicrophoneDeliversTheFileInItsWaveFormatInRealTime()
		{
			StandInMicrophone.Run("MicrophoneDeviceManagerTests", 24000, 7200, (form, path, file) =>
			{
				MicrophoneDeviceManager manager = MicrophoneDeviceManager.Instance;
				MemoryStream captured = StandInMicrophone.Capture();
				Stopwatch clock = Stopwatch.StartNew();

				Assert.Same(manager.MicrophoneList[0], manager.MicrophoneAcquired);
				Assert.Equal(0, manager.MicrophoneAcquiredIndex);
				Assert.Equal("Device 0: " + manager.MicrophoneAcquired.ProductName, manager.MicrophoneAcquired.ToString());
				// 24000 bytes are 12000 one-channel samples, 0.5 s at 24000 Hz, more than the
				// 7200-sample file, so the comparison below also covers the wrap back to the
				// file's start.
				Assert.True(UiThread.PumpUntil(() => captured.Length >= 24000, 5000));

				// 400 ms leaves slack under the 500 ms that 24000 bytes take to play, yet fails a
				// microphone that delivers faster than real time.
				Assert.True(clock.ElapsedMilliseconds >= 400, clock.ElapsedMilliseconds + " ms");
				WaveFormat waveFormat = manager.MicrophoneAcquired.WaveFormat;
				Assert.Equal(WaveFormatEncoding.Pcm, waveFormat.Encoding);
				Assert.Equal(24000, waveFormat.SampleRate);
				Assert.Equal(16, waveFormat.BitsPerSample);
				Assert.Equal(manager.MicrophoneAcquired.ChannelCount, waveFormat.Channels);
				long start;
				// Taking the whole capture makes start 0.
				short[] samples = StandInMicrophone.Last(captured, (int)captured.Length, out start);
				Assert.Equal(StandInMicrophone.Expected(file, 0, samples.Length, 100), samples);
			});
		}
	}
}
