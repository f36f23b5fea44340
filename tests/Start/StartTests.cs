/*
 * StartTests opens the main window on the shared UI thread. It checks that the audio input panel
 * shows the acquired microphone, that a new window takes the location saved by a closed one, and
 * that the settings upgrade flag is cleared on start. TracingTests writes trace events and reads
 * the log file to check level filtering and the backup made at the size limit. The xUnit
 * collection groups tests that use the audio devices so that they do not run alongside each other.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CommonLibrary;
using NAudio.Telvotec.AudioIo;
using NAudioControls.UserControls.AudioIo;
using Tests.Support;
using WelveVel;
using Xunit;

namespace Tests.Start
{
	[Collection("AudioDevices")]
	public class StartTests
	{
		/// <summary>
		/// This searches child controls depth-first and returns the first control of type T, or
		/// null when none is found.
		/// </summary>
		private static T find<T>(Control parent) where T : Control
		{
			foreach (Control child in parent.Controls)
			{
				T found = (child as T) ?? find<T>(child);
				if (found != null) return found;
			}
			return null;
		}

		private static WelveVelMain open()
		{
			// As Program.Main does, without the message loop that the test thread already runs.
			WelveVelMain window = new WelveVelMain();
			window.Show();
			// The condition never holds, so this simply processes window messages for 300 ms while
			// the shown window finishes loading.
			UiThread.PumpUntil(() => false, 300);
			return window;
		}

		[Fact]
		public void MainWindowShowsTheMicrophoneAndTheNextWindowTakesTheSavedPosition()
		{
			Point saved = Point.Empty;
			UiThread.Run(() =>
			{
				WelveVelMain window = open();
				UserControlAudioInputSettings panel = find<UserControlAudioInputSettings>(window);
				Assert.True(panel.Visible);
				MicrophoneProperties microphone = MicrophoneDeviceManager.Instance.MicrophoneAcquired;
				Assert.NotNull(microphone);
				Assert.Equal(microphone.ToString(), panel.Controls.Find("comboBoxAudioInput", true).Single().Text);

				window.Location = new Point(137, 61);
				saved = window.Location;
				window.Close();
				// Closing a shown, non-modal form disposes it, which this asserts before a second
				// window is opened.
				Assert.True(window.IsDisposed);

				WelveVelMain next = open();
				Assert.Equal(saved, next.Location);
				next.Close();
			});
		}

		[Fact]
		public void SettingsUpgradeRunsOnceAtTheFirstStart()
		{
			UiThread.Run(() =>
			{
				DataManager.Instance.SettingUpgrade = true;
				// The flag is saved so that the window's start reads it from the settings file.
				DataManager.Instance.Save();

				WelveVelMain window = open();
				window.Close();

				// The settings are loaded again so the check sees the value that the start saved,
				// not the one held in memory.
				DataManager.Instance.Load();
				Assert.False(DataManager.Instance.SettingUpgrade);
			});
		}
	}

	public class TracingTests
	{
		private static string logFile()
		{
			return Path.Combine(Debugging.GET_TRACE_LOGFILE_PATH(), Debugging.DEFAULT_TRACE_FILE_LOCAL_NAME);
		}

		[Fact]
		public void TraceEventsReachTheLogAtTheConfiguredLevel()
		{
			string warning = "warning " + Guid.NewGuid();
			string verbose = "verbose " + Guid.NewGuid();
			Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.WARNING, warning);
			// The verbose event is expected not to reach the log at the configured level. Closing
			// the trace before reading makes the file hold both writes.
			Debugging.TRACE_EVENT(TraceEventType.Verbose, new StackTrace(new StackFrame(true)), verbose);
			Debugging.TRACE_CLOSE();

			string log = File.ReadAllText(logFile());
			Assert.Contains(warning, log);
			Assert.DoesNotContain(verbose, log);
		}

		[Fact]
		public void LogAtTheSizeLimitIsBackedUpAndStartedAgain()
		{
			string before = "before " + Guid.NewGuid();
			Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.ERROR, before);
			Debugging.TRACE_CLOSE();
			long limit = DataManager.Instance.SettingEventLogMaximumFileLength;
			try
			{
				// The limit is set to the log's current length, so the next event finds the log at
				// its limit, moves it to ".bak" and starts a new file.
				DataManager.Instance.SettingEventLogMaximumFileLength = new FileInfo(logFile()).Length;
				string after = "after " + Guid.NewGuid();
				Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.ERROR, after);
				Debugging.TRACE_CLOSE();

				Assert.Contains(before, File.ReadAllText(logFile() + ".bak"));
				string log = File.ReadAllText(logFile());
				Assert.DoesNotContain(before, log);
				Assert.Contains(after, log);
			}
			finally
			{
				DataManager.Instance.SettingEventLogMaximumFileLength = limit;
			}
		}
	}
}
