using System;
using System.IO;
using System.Windows.Forms;
using NAudio.Telvotec.AudioIo;
using NAudio.Wave;
using Tests.AudioIo;
using WelveVel;
using Xunit;

namespace Tests.MainWindow
{
	/// <summary>
	/// Recording the microphone with the main window's Microphone button, playing the recording
	/// with its Play button, and losing the microphone.
	/// </summary>
	[Collection("AudioDevices")]
	public class RecordPlayTests : MainWindowFixture
	{
		/// <summary>
		/// The recording holds what the microphone heard from the configured delay (500 ms:
		/// 12000 samples) after the first press on; after the second press the normalized file
		/// follows.
		/// </summary>
		[Fact]
		public void MicrophoneButtonRecordsAfterTheDelayThenNormalizes()
		{
			NAudio.DataManager.Instance.SettingRecordingDelayEnabled = true;
			NAudio.DataManager.Instance.SettingRecordingDelay = 500;
			NAudio.DataManager.Instance.Save();
			short[] file = UseMicrophone();
			int before = 0;
			int buffers = 0;

			Run(window =>
			{
				before = Record(window, "take", 12);
				buffers = MicrophoneBuffers;
			});

			short[] recorded = ReadShorts(Path.Combine(Folder, "take.wav"));
			Assert.InRange(recorded.Length, 7 * BufferSamples, (buffers - before - 5) * BufferSamples);
			Assert.Equal(StandInMicrophone.Expected(file, (before + 5) * BufferSamples, recorded.Length, 100), recorded);
			Assert.Equal(Factor, Peak(Path.Combine(Folder, "take_NORMALIZED.wav")), 3);
		}

		/// <summary>
		/// Play is offered once a recording exists; it plays it to its end and stops.
		/// </summary>
		[Fact]
		public void PlayButtonPlaysTheRecordingToItsEnd()
		{
			UseMicrophone();
			string speaker = Path.Combine(Folder, "speaker.wav");
			Environment.SetEnvironmentVariable("STANDIN_SPEAKER_FILE", speaker);

			Run(window =>
			{
				Record(window, "take", 3);
				Click(window, "buttonPlayRecorded");
				Assert.Equal(AudioNormalizerStateType.Playing_Microphone, window.AudioNormalizerState);
				PumpUntilStopped(window);
			});

			Assert.Equal(ReadSamples(Path.Combine(Folder, "take.wav")), ReadSamples(speaker));
		}

		/// <summary>
		/// The microphone stops by itself (unplugged): the manager no longer has one and the
		/// Microphone button is disabled.
		/// </summary>
		[Fact]
		public void LosingTheMicrophoneDisablesTheMicrophoneButton()
		{
			Run(window =>
			{
				Button microphone = Field<Button>(window, "buttonMicrophone");
				Assert.True(microphone.Enabled);
				object waveIn = Field<object>(MicrophoneDeviceManager.Instance, "waveIn");
				Field<EventHandler<StoppedEventArgs>>(waveIn, "RecordingStopped")(waveIn, new StoppedEventArgs(new NAudio.MmException(NAudio.MmResult.NoDriver, "waveInStart")));

				Assert.Null(MicrophoneDeviceManager.Instance.MicrophoneAcquired);
				Assert.False(microphone.Enabled);
			});
		}
	}
}
