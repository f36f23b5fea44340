using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using CommonControls.Components;
using NAudio.Telvotec.AudioIo;
using NAudioControls.UserControls.AudioIo;
using Tests.Support;
using Xunit;

namespace Tests.AudioIo
{
	/// <summary>
	/// Tests in one xUnit collection never run in parallel, which matters here because environment
	/// variables are process-wide and the device manager is a shared singleton.
	/// </summary>
	[Collection(StandInMicrophone.Collection)]
	public class UserControlAudioInputSettingsTests
	{
		/// <summary>
		/// The microphone cannot be opened at first; choosing it in the panel once it can makes it
		/// the recording device, and the panel's Mic Level scales what it captures and what the
		/// Monitor shows.
		/// </summary>
		[Fact]
		public void ChoosingTheDeviceAndLevelInThePanelChangesWhatIsCaptured()
		{
			StandInMicrophone.Run("UserControlAudioInputSettingsTests", 24000, 4800, (form, path, file) =>
			{
				// A path that does not exist makes the microphone fail to open, so the panel has
				// nothing to acquire when it is created.
				Environment.SetEnvironmentVariable("STANDIN_MICROPHONE_FILE", path + ".missing");
				UserControlAudioInputSettings panel = new UserControlAudioInputSettings();
				form.Controls.Add(panel);
				MicrophoneDeviceManager manager = MicrophoneDeviceManager.Instance;
				// The child controls are private to the panel, so they are found by name; indexing
				// [0] throws if a name is not found.
				ComboBox comboBoxAudioInput = (ComboBox)panel.Controls.Find("comboBoxAudioInput", true)[0];
				TrackBar trackBarMicLevel = (TrackBar)panel.Controls.Find("trackBarMicLevel", true)[0];
				ProgressBarFastResponse progressBarMonitor = (ProgressBarFastResponse)panel.Controls.Find("progressBarMonitor", true)[0];
				Assert.Null(manager.MicrophoneAcquired);
				Assert.Equal(-1, comboBoxAudioInput.SelectedIndex);

				// The variable is switched before the selection so that opening the device now
				// finds the real file.
				Environment.SetEnvironmentVariable("STANDIN_MICROPHONE_FILE", path);
				comboBoxAudioInput.SelectedIndex = 0;
				MemoryStream captured = StandInMicrophone.Capture();
				// PumpUntil keeps the UI thread's messages flowing while it waits, up to 5000 ms,
				// for at least 9600 captured bytes.
				Assert.True(UiThread.PumpUntil(() => captured.Length >= 9600, 5000));
				Assert.Same(manager.MicrophoneList[0], manager.MicrophoneAcquired);
				long start;
				short[] samples = StandInMicrophone.Last(captured, (int)captured.Length, out start);
				Assert.Equal(StandInMicrophone.Expected(file, 0, samples.Length, 100), samples);

				trackBarMicLevel.Value = 50;
				Stopwatch changed = Stopwatch.StartNew();
				// Half a second is allowed to pass so that the newest samples are captured after
				// the level change.
				Assert.True(UiThread.PumpUntil(() => changed.ElapsedMilliseconds >= 500, 5000));
				short[] last = StandInMicrophone.Last(captured, 4800, out start);
				Assert.Equal(StandInMicrophone.Expected(file, start, last.Length, 50), last);
				int peak = 0;
				foreach (short sample in last)
				{
					peak = Math.Max(peak, Math.Abs((int)sample));
				}
				// The Monitor shows the peak as a truncated percentage of 32768; for example, a
				// peak of 16384 gives 16384 / 32768 * 100 = 50.
				Assert.Equal((int)(peak / 32768f * 100), progressBarMonitor.Percentage);
			});
		}
	}
}
