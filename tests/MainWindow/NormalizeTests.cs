/*
 * Tests that drive the main window through the fixture's Run and then check the files it left in
 * the temp folder. A test opens its input with File > Open, where the ChooseFile handler types the
 * path into the open dialog, or hands it to the window with Drop; then it pumps until the window
 * is Stopped again. Dialog handlers and settings are set before Run, because the timer answers
 * dialogs only while the window runs. Settings are saved so the window created in Run reads them,
 * and the fixture puts them back afterwards.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using CommonControls.Forms;
using NAudio.Telvotec.Dsp;
using NAudio.Wave;
using Tests.Support;
using WelveVel;
using Xunit;

namespace Tests.MainWindow
{
	/// <summary>
	/// Normalizing a file the user opens with File > Open or drops on the main window.
	/// </summary>
	[Collection("AudioDevices")]
	public class NormalizeTests : MainWindowFixture
	{
		[Fact]
		public void FileOpenNormalizesToThePeakFactorAndReportsTheFolder()
		{
			// The fixture turns the completion dialog off, so this test turns it on to see it once
			// and read the folder it reports.
			WelveVel.Properties.Settings.Default.SettingShowNormalizationCompleteDialog = true;
			WelveVel.Properties.Settings.Default.Save();
			string input = WriteWave("take.wav", new WaveFormat(44100, 16, 1), Tone(44100, 1, 0.2f));
			string reported = null;
			int dialogs = 0;
			// The menu click below shows the open dialog modally; this handler fills in the path
			// and presses Open, and only then does the click return.
			ChooseFile(input);
			WhenShown<FormNormalizeComplete>(dialog =>
			{
				dialogs++;
				reported = Find<Label>(dialog, "labelFolder").Text;
				// Unchecking the box is what the Reload at the end checks: the dialog writes it
				// back to the saved settings.
				Find<CheckBox>(dialog, "checkBoxShowThisDialog").Checked = false;
				Find<Button>(dialog, "buttonOK").PerformClick();
			});

			Run(window =>
			{
				ClickMenu(window, "openToolStripMenuItem");
				Assert.Equal(AudioNormalizerStateType.Normalizing, window.AudioNormalizerState);
				PumpUntilStopped(window);
				// The completion dialog may open after the window is already Stopped, so pump up
				// to 5 s for it; the count is asserted after Run.
				UiThread.PumpUntil(() => dialogs > 0, 5000);
			});

			string output = Path.Combine(Folder, "take_NORMALIZED.wav");
			// The tone's amplitude of 0.2 is scaled so its peak becomes Factor (0.5), checked to 3
			// decimal places.
			Assert.Equal(Factor, Peak(output), 3);
			Assert.Equal(1, dialogs);
			Assert.Equal(Folder, reported);
			WelveVel.Properties.Settings.Default.Reload();
			Assert.False(WelveVel.Properties.Settings.Default.SettingShowNormalizationCompleteDialog);
		}

		[Fact]
		public void DroppedMp3GivesAnMp3ThatDecodes()
		{
			// 88200 float samples over 2 channels make 44100 frames, one second at 44100 Hz, which
			// is why the output's length is checked against 0.95 to 1.2 s.
			string wave = WriteWave("song.wav", new WaveFormat(44100, 16, 2), Tone(44100, 2, 0.2f));
			string input = Path.Combine(Folder, "song.mp3");
			using (WaveFileReader reader = new WaveFileReader(wave))
			{
				MediaFoundationEncoder.EncodeToMp3(reader, input, 128000);
			}

			Run(window =>
			{
				// Link is the effect the window picks on entering for a single MP3, and Drop calls
				// OnDragDrop only when the effect is not None.
				Assert.Equal(DragDropEffects.Link, Drop(window, input));
				PumpUntilStopped(window);
			});

			string output = Path.Combine(Folder, "song_NORMALIZED.mp3");
			using (AudioFileReader reader = new AudioFileReader(output))
			{
				Assert.InRange(reader.TotalTime.TotalSeconds, 0.95, 1.2);
			}
			// MP3 is lossy, so the peak is checked to within 0.1 of Factor instead of exactly.
			Assert.InRange(Peak(output), Factor - 0.1, Factor + 0.1);
		}

		/// <summary>
		/// A second normalize while one runs (here a second drop) cancels the run: it completes
		/// once, the completion dialog shows once and the partly written output is gone.
		/// </summary>
		[Fact]
		public void NormalizingAgainWhileNormalizingStopsTheRunOnce()
		{
			WelveVel.Properties.Settings.Default.SettingShowNormalizationCompleteDialog = true;
			WelveVel.Properties.Settings.Default.Save();
			// Thirty seconds of input keeps the first run busy when the second drop arrives.
			string input = WriteWave("long.wav", new WaveFormat(44100, 16, 1), Tone(44100, 30, 0.2f));
			int dialogs = 0;
			int completions = 0;
			RunWorkerCompletedEventArgs result = null;
			WhenShown<FormNormalizeComplete>(dialog =>
			{
				dialogs++;
				dialog.Close();
			});

			Run(window =>
			{
				// Counts completions of the window's worker and keeps the last result, to show the
				// run ends once and as cancelled.
				Field<Normalizer>(window, "audioNormalizer").RunWorkerCompleted += (sender, e) => { completions++; result = e; };
				Drop(window, input);
				Drop(window, input);
				PumpUntilStopped(window);
				// Waits half a second for any second completion, which the asserts below require
				// not to come.
				UiThread.PumpUntil(() => completions > 1, 500);
			});

			Assert.Equal(1, completions);
			Assert.True(result.Cancelled);
			Assert.Equal(1, dialogs);
			// The cancelled run leaves no output file behind.
			Assert.False(File.Exists(Path.Combine(Folder, "long_NORMALIZED.wav")));
		}

		/// <summary>
		/// The output sits beside the input as name_NORMALIZED (cut at the last dot), an MP3 for
		/// the 24 kbps format, or for an MP3 input with the 64 kbps format or the resampler off.
		/// </summary>
		[Theory]
		[InlineData("a.b.wav", OutputFormatTypes.Mp3_24Kbps, true, "a.b_NORMALIZED.mp3")]
		[InlineData("a.mp3", OutputFormatTypes.Mp3_64Kbps, true, "a_NORMALIZED.mp3")]
		[InlineData("a.mp3", OutputFormatTypes.PCM16_22050_Mono, true, "a_NORMALIZED.wav")]
		[InlineData("a.mp3", OutputFormatTypes.PCM16_22050_Mono, false, "a_NORMALIZED.mp3")]
		[InlineData("a.wav", OutputFormatTypes.Mp3_64Kbps, true, "a_NORMALIZED.wav")]
		public void OutputNameFollowsTheFormatAndTheInput(string name, OutputFormatTypes format, bool resampler, string expected)
		{
			NAudio.DataManager.Instance.SettingResamplerOutputFormat = (int)format;
			NAudio.DataManager.Instance.SettingResamplerEnabled = resampler;
			NAudio.DataManager.Instance.Save();
			// 22050 Hz for 0.2 s gives 4410 samples; this file is the source for the MP3 or the
			// copy saved under the test's name.
			string input = WriteWave("in.wav", new WaveFormat(22050, 16, 1), Tone(22050, 0.2, 0.2f));
			if (name.EndsWith(".mp3"))
			{
				using (WaveFileReader reader = new WaveFileReader(input))
				{
					MediaFoundationEncoder.EncodeToMp3(reader, Path.Combine(Folder, name), 64000);
				}
			}
			else
			{
				File.Copy(input, Path.Combine(Folder, name));
			}
			ChooseFile(Path.Combine(Folder, name));

			Run(window =>
			{
				ClickMenu(window, "openToolStripMenuItem");
				PumpUntilStopped(window);
			});

			// On failure the message lists the folder's files to show which name was written.
			Assert.True(File.Exists(Path.Combine(Folder, expected)), string.Join(", ", Directory.GetFiles(Folder)));
		}

		/// <summary>
		/// An existing output is replaced without asking when automatic overwrite is on; else
		/// the user is asked, and only Yes replaces it.
		/// </summary>
		[Theory]
		[InlineData(true, DialogResult.None, true)]
		[InlineData(false, DialogResult.Yes, true)]
		[InlineData(false, DialogResult.No, false)]
		public void ExistingOutputIsReplacedOnlyWhenAllowed(bool automatic, DialogResult answer, bool replaced)
		{
			WelveVel.Properties.Settings.Default.SettingAutomaticallyOverwrite = automatic;
			WelveVel.Properties.Settings.Default.Save();
			string input = WriteWave("take.wav", new WaveFormat(8000, 16, 1), Tone(8000, 0.2, 0.2f));
			string output = Path.Combine(Folder, "take_NORMALIZED.wav");
			// The old output is 5 bytes long, so a longer file afterwards means the new WAV
			// replaced it.
			File.WriteAllText(output, "older");
			int questions = 0;
			WhenShown<MessageDialog>(dialog =>
			{
				questions++;
				// Setting DialogResult closes the modal question with that answer; with automatic
				// overwrite on, no question is expected and None is never used.
				dialog.DialogResult = answer;
			});

			Run(window =>
			{
				Drop(window, input);
				PumpUntilStopped(window);
			});

			Assert.Equal(automatic ? 0 : 1, questions);
			Assert.Equal(replaced, File.ReadAllBytes(output).Length > 5);
		}

		/// <summary>
		/// Only one file offered for linking is taken: any MP3, and a WAV of a supported format
		/// while drag and drop of WAV files is allowed.
		/// </summary>
		[Fact]
		public void DragEnterTakesOnlyOneSupportedFile()
		{
			string wave = WriteWave("take.wav", new WaveFormat(8000, 16, 1), Tone(8000, 0.1, 0.2f));
			string eightBit = Path.Combine(Folder, "old.wav");
			using (WaveFileWriter writer = new WaveFileWriter(eightBit, new WaveFormat(8000, 8, 1)))
			{
				// 800 zero bytes are 0.1 s of 8-bit audio at 8000 Hz, a WAV format the window is
				// expected to refuse.
				writer.Write(new byte[800], 0, 800);
			}
			string text = Path.Combine(Folder, "notes.txt");
			File.WriteAllText(text, "notes");
			// The MP3 is never written; the Link expected for it shows the enter check accepts it
			// without opening it.
			string mp3 = Path.Combine(Folder, "song.mp3");
			DragDropEffects any = DragDropEffects.Copy | DragDropEffects.Link;

			Run(window =>
			{
				Assert.Equal(DragDropEffects.Link, DragEnter(window, any, wave).Effect);
				Assert.Equal(DragDropEffects.Link, DragEnter(window, any, mp3).Effect);
				// Without Link among the allowed effects, even a supported WAV is refused.
				Assert.Equal(DragDropEffects.None, DragEnter(window, DragDropEffects.Copy, wave).Effect);
				// Two files at once are refused, even when each would be taken alone.
				Assert.Equal(DragDropEffects.None, DragEnter(window, any, wave, mp3).Effect);
				Assert.Equal(DragDropEffects.None, DragEnter(window, any, eightBit).Effect);
				Assert.Equal(DragDropEffects.None, DragEnter(window, any, text).Effect);
			});

			// A second window is opened with WAV drops turned off; the MP3 is still expected to be
			// taken.
			WelveVel.Properties.Settings.Default.SettingAllowDragAndDrop = false;
			WelveVel.Properties.Settings.Default.Save();
			Run(window =>
			{
				Assert.Equal(DragDropEffects.None, DragEnter(window, any, wave).Effect);
				Assert.Equal(DragDropEffects.Link, DragEnter(window, any, mp3).Effect);
			});
		}
	}
}
