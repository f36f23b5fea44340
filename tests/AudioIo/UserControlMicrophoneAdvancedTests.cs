using System.IO;
using System.Windows.Forms;
using NAudio.Telvotec.AudioIo;
using NAudioControls.UserControls.AudioIo;
using Tests.Support;
using Xunit;

namespace Tests.AudioIo
{
	/// <summary>
	/// Joins the AudioDevices collection, whose definition turns off parallel runs, because every
	/// test shares the one manager and its environment variable.
	/// </summary>
	[Collection(StandInMicrophone.Collection)]
	public class UserControlMicrophoneAdvancedTests
	{
		/// <summary>
		/// The file is at 8000 Hz: once the combo sets that rate, the microphone delivers it unchanged.
		/// </summary>
		[Fact]
		public void SampleRateComboReachesTheAcquiredMicrophone()
		{
			StandInMicrophone.Run("UserControlMicrophoneAdvancedTests", 8000, 1600, (form, path, file) =>
			{
				UserControlMicrophoneAdvanced advanced = new UserControlMicrophoneAdvanced();
				form.Controls.Add(advanced);
				MicrophoneDeviceManager manager = MicrophoneDeviceManager.Instance;
				ComboBox comboBoxMicrophoneSampleRate = (ComboBox)advanced.Controls.Find("comboBoxMicrophoneSampleRate", true)[0];
				// Before any choice, the combo shows 24000, which differs from the file's 8000 Hz.
				Assert.Equal(24000, comboBoxMicrophoneSampleRate.SelectedItem);

				comboBoxMicrophoneSampleRate.SelectedItem = 8000;
				MemoryStream captured = StandInMicrophone.Capture();
				// 6400 bytes is the whole 1600-sample file once, at 2 bytes per mono 16-bit
				// sample. The wait pumps UI messages for up to 5000 ms.
				Assert.True(UiThread.PumpUntil(() => captured.Length >= 6400, 5000));

				Assert.Equal(SampleRatesSupportedType.SampleRate8000, manager.MicrophoneAcquired.SampleRate);
				Assert.Equal(8000, manager.MicrophoneAcquired.WaveFormat.SampleRate);
				long start;
				// With count equal to the capture's length, start comes out as 0 and every
				// captured sample is returned.
				short[] samples = StandInMicrophone.Last(captured, (int)captured.Length, out start);
				// Expected loops over the file by modulo, so a capture longer than 1600 samples
				// still matches. At 100 percent any resampling would change the values.
				Assert.Equal(StandInMicrophone.Expected(file, 0, samples.Length, 100), samples);
			});
		}

		/// <summary>
		/// The output panel's Advanced row is the output device's: a rate chosen there leaves the
		/// microphone's as it was.
		/// </summary>
		[Fact]
		public void SampleRateInTheOutputPanelLeavesTheMicrophone()
		{
			StandInMicrophone.Run("UserControlAudioOutputSettingsTests", 24000, 2400, (form, path, file) =>
			{
				UserControlAudioOutputSettings panel = new UserControlAudioOutputSettings();
				form.Controls.Add(panel);
				((ComboBox)panel.Controls.Find("comboBoxMicrophoneSampleRate", true)[0]).SelectedItem = 16000;
				// The file is at 24000 Hz, and choosing 16000 in the panel's combo leaves the
				// acquired microphone at that rate.
				Assert.Equal(SampleRatesSupportedType.SampleRate24000, MicrophoneDeviceManager.Instance.MicrophoneAcquired.SampleRate);
			});
		}
	}
}
