/*
 * Tests that open Options and About from the main window's menus and check what reaches the
 * window. Each dialog is answered by a handler registered with WhenShown before Run, while the
 * menu click waits on the modal dialog. The Options handlers select the Normalizer > General node
 * first, the page whose controls they then set by name, and press OK so the window takes the new
 * values.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NAudio.Telvotec.Dsp;
using NAudioControls.UserControls.Dsp;
using Tests.AudioIo;
using WelveVel;
using Xunit;

namespace Tests.MainWindow
{
	/// <summary>
	/// View > Options and Settings and Help > About, opened from the main window.
	/// </summary>
	[Collection("AudioDevices")]
	public class OptionsAboutTests : MainWindowFixture
	{
		[Fact]
		public void OkInOptionsReachesTheWindowsNormalizer()
		{
			// Starting at -30 makes a later -45 show that the value came from the dialog.
			NAudio.DataManager.Instance.SettingTrimNoiseFloor = -30;
			NAudio.DataManager.Instance.Save();
			WhenShown<FormOptions>(dialog =>
			{
				selectNormalizerGeneralPage(dialog);
				Find<NumericUpDown>(dialog, "numericUpDownNoiseFloor").Value = -45;
				Find<Button>(dialog, "buttonOK").PerformClick();
			});

			Run(window =>
			{
				ClickMenu(window, "optionsAndSettingsToolStripMenuItem");
				// The menu click returns once OK has closed the dialog, so the normalizer's noise
				// floor can be read right away.
				Assert.Equal(-45, Field<Normalizer>(window, "audioNormalizer").NoiseFloor);
			});
		}

		[Fact]
		public void HelpAboutOpensTheAboutBox()
		{
			string title = null;
			WhenShown<AboutBox>(dialog =>
			{
				title = Find<Label>(dialog, "labelTitle").Text;
				dialog.Close();
			});

			Run(window => ClickMenu(window, "aboutToolStripMenuItem"));

			Assert.Equal("WelveVel", title);
		}

		/// <summary>
		/// A delay of 300 ms set in the options: the recording starts 7200 samples after the
		/// Microphone button was pressed.
		/// </summary>
		[Fact]
		public void RecordingDelayFromTheOptionsReachesTheRecorder()
		{
			// Called before Run so the microphone manager created there hears the file from its
			// start.
			short[] file = UseMicrophone();
			WhenShown<FormOptions>(dialog =>
			{
				selectNormalizerGeneralPage(dialog);
				RecordingDelayUserControl delay = Find<RecordingDelayUserControl>(dialog, control => true);
				Find<CheckBox>(delay, "checkBoxEffectEnabled").Checked = true;
				Find<NumericUpDown>(delay, "numericUpDownRecordingDelay").Value = 300;
				Find<Button>(dialog, "buttonOK").PerformClick();
			});
			int before = 0;

			Run(window =>
			{
				ClickMenu(window, "optionsAndSettingsToolStripMenuItem");
				// Six buffers of 100 ms pass, more than the 300 ms delay, so the recording holds
				// samples.
				before = Record(window, "take", 6);
			});

			short[] recorded = ReadShorts(Path.Combine(Folder, "take.wav"));
			Assert.NotEmpty(recorded);
			// 300 ms at 24000 Hz is 7200 samples, added to the buffers that came before the press:
			// with before = 3 the recording starts at 3 × 2400 + 7200 = 14400.
			Assert.Equal(StandInMicrophone.Expected(file, before * BufferSamples + 7200, recorded.Length, 100), recorded);
		}

		private static void selectNormalizerGeneralPage(Form dialog)
		{
			TreeView tree = Find<TreeView>(dialog, "TreeViewOptions");
			// Single throws if the Normalizer node is missing or appears twice.
			TreeNode normalizer = tree.Nodes.Cast<TreeNode>().Single(node => node.Text == "Normalizer");
			tree.SelectedNode = normalizer.Nodes.Cast<TreeNode>().Single(node => node.Text == "General");
		}
	}
}
