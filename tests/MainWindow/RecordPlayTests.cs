using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using CommonControls.Forms;
using NAudio.Telvotec.AudioIo;
using NAudio.Wave;
using Tests.AudioIo;
using Tests.Support;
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
		/// With the recording folder gone, cancelling the folder dialog asks again; No then leaves
		/// the window stopped.
		/// </summary>
		[Fact]
		public void CancelledFolderChoiceAsksAgainBeforeRecording()
		{
			int questions = 0;
			WhenShown<MessageDialog>(dialog => dialog.DialogResult = ++questions == 1 ? DialogResult.Yes : DialogResult.No);
			WhenShown(form => form.GetType().FullName == "System.Windows.Forms.CommonDialog+DialogForm", form => form.DialogResult = DialogResult.Cancel);

			Run(window =>
			{
				Field<FolderBrowserDialog>(window, "folderBrowserDialogRecordedFilePath").SelectedPath = Path.Combine(Folder, "gone");
				Field<TextBox>(window, "textBoxRecordedFileName").Text = "take";
				Click(window, "buttonMicrophone");
				Assert.Equal(AudioNormalizerStateType.Stopped, window.AudioNormalizerState);
			});

			Assert.Equal(2, questions);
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
		/// A second press on Play while the recording plays stops it before its end.
		/// </summary>
		[Fact]
		public void SecondPressOnPlayStopsThePlayback()
		{
			UseMicrophone();
			string speaker = Path.Combine(Folder, "speaker.wav");
			Environment.SetEnvironmentVariable("STANDIN_SPEAKER_FILE", speaker);

			Run(window =>
			{
				Record(window, "take", 10);
				Click(window, "buttonPlayRecorded");
				UiThread.PumpUntil(() => false, 200);
				Click(window, "buttonPlayRecorded");
				Assert.Equal(AudioNormalizerStateType.Stopped, window.AudioNormalizerState);
			});

			Assert.InRange(ReadSamples(speaker).Length, 1, ReadSamples(Path.Combine(Folder, "take.wav")).Length / 2);
		}

		/// <summary>
		/// Play Normalized on a normalized file that is no audio tells the user and stays
		/// stopped.
		/// </summary>
		[Fact]
		public void PlayNormalizedOnAFileThatIsNoAudioStaysStopped()
		{
			UseMicrophone();
			List<string> errors = new List<string>();
			WhenShown<MessageDialog>(dialog =>
			{
				errors.Add(dialog.Controls.Find("labelMessage", true)[0].Text);
				dialog.DialogResult = DialogResult.OK;
			});

			Run(window =>
			{
				Record(window, "take", 3);
				File.WriteAllText(Path.Combine(Folder, "take_NORMALIZED.wav"), "not audio");
				Click(window, "buttonPlayNormalized");
				Assert.Equal(AudioNormalizerStateType.Stopped, window.AudioNormalizerState);
			});

			Assert.Contains("take_NORMALIZED.wav", Assert.Single(errors));
		}

		/// <summary>
		/// A name pasted into either name box with an invalid character in the middle loses only
		/// that character.
		/// </summary>
		[Theory]
		[InlineData("textBoxRecordedFileName")]
		[InlineData("textBoxNormalizedFileName")]
		public void PastedNameLosesOnlyItsInvalidCharacter(string box)
		{
			Run(window =>
			{
				TextBox name = Field<TextBox>(window, box);
				name.Text = "ta/ke";
				Assert.Equal("take", name.Text);
			});
		}

		/// <summary>
		/// After a recording the File button (shown by its setting) is enabled again and
		/// normalizes the file the user chooses.
		/// </summary>
		[Fact]
		public void FileButtonNormalizesAfterARecording()
		{
			WelveVel.Properties.Settings.Default.SettingShowFileButton = true;
			WelveVel.Properties.Settings.Default.Save();
			UseMicrophone();
			string input = WriteWave("tone.wav", new WaveFormat(44100, 16, 1), Tone(44100, 1, 0.2f));
			ChooseFile(input);

			Run(window =>
			{
				Record(window, "take", 3);
				Assert.True(Field<Button>(window, "buttonFile").Enabled);
				Click(window, "buttonFile");
				Assert.Equal(AudioNormalizerStateType.Normalizing, window.AudioNormalizerState);
				PumpUntilStopped(window);
			});

			Assert.Equal(Factor, Peak(Path.Combine(Folder, "tone_NORMALIZED.wav")), 3);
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
