/*
 * Checks that a MicrophoneToolStrip on a shown form shows the acquired microphone as its combo box
 * selection, and that setting its level track bar to 25 scales what the microphone delivers
 * afterwards to a quarter.
 */
using System.Diagnostics;
using System.IO;
using CommonControls.Components.ToolStripControlHosts;
using NAudio.Telvotec.AudioIo;
using NAudioControls.ToolStrips;
using Tests.Support;
using Xunit;

namespace Tests.AudioIo
{
	[Collection(StandInMicrophone.Collection)]
	public class MicrophoneToolStripTests
	{
		[Fact]
		public void LevelTrackBarScalesWhatTheAcquiredMicrophoneCaptures()
		{
			StandInMicrophone.Run("MicrophoneToolStripTests", 24000, 4800, (form, path, file) =>
			{
				MicrophoneToolStrip toolStrip = new MicrophoneToolStrip();
				form.Controls.Add(toolStrip);
				MemoryStream captured = StandInMicrophone.Capture();
				Assert.Equal(MicrophoneDeviceManager.Instance.MicrophoneAcquired.ToString(), ((ToolStripControlHostComboBox)toolStrip.Items["comboBoxMicrophone"]).SelectedItem);

				((ToolStripControlHostAsynchronousTrackBar)toolStrip.Items["asynchronousTrackBar"]).Value = 25;
				Stopwatch changed = Stopwatch.StartNew();
				// The 500 ms wait lets full-level audio from before the change drop out of the
				// last 4800 bytes, 100 ms of the file, that are compared below.
				Assert.True(UiThread.PumpUntil(() => changed.ElapsedMilliseconds >= 500 && captured.Length > 0, 5000));

				long start;
				short[] last = StandInMicrophone.Last(captured, 4800, out start);
				// Comparing from start requires the capture to have begun at a multiple of the
				// file's 4800 samples; the file's samples are multiples of 4, so 25 percent scales
				// them exactly.
				Assert.Equal(StandInMicrophone.Expected(file, start, last.Length, 25), last);
			});
		}
	}
}
