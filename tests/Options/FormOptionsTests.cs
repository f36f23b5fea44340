/*
 * Drives the Options and Settings dialog through its page tree and buttons and checks what it
 * saves, cancels or resets, plus the About box and the normalizer panel. Each test saves known
 * starting values through the DataManager singletons, then acts on the dialog from a callback that
 * showOptions queues once the dialog is shown, and finally reloads the stores and asserts. The
 * constructor snapshots every property of three shared settings stores, and Dispose writes them
 * back and saves them. xUnit builds one instance per test, so each test starts from the same
 * values.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Windows.Forms;
using CommonControls.Forms;
using NAudio.Telvotec.Dsp;
using NAudioControls.UserControls.Dsp;
using Tests.Support;
using WelveVel;
using Xunit;

namespace Tests.Options
{
	/// <summary>
	/// The Options and Settings dialog as View > Options and Settings opens it: modal, its result
	/// deciding whether the main window reloads the normalizer settings from NAudio.DataManager.
	/// </summary>
	public class FormOptionsTests : IDisposable
	{
		/// <summary>
		/// The stores that are snapshotted and restored; each store's index matches its dictionary
		/// in saved.
		/// </summary>
		private readonly ApplicationSettingsBase[] stores =
		{
			NAudioControls.Properties.Settings.Default,
			CommonLibrary.Properties.Settings.Default,
			CommonControls.Properties.Settings.Default
		};
		private readonly List<Dictionary<string, object>> saved = new List<Dictionary<string, object>>();

		public FormOptionsTests()
		{
			foreach (ApplicationSettingsBase store in stores)
			{
				saved.Add(store.Properties.Cast<SettingsProperty>().ToDictionary(p => p.Name, p => store[p.Name]));
			}
		}

		public void Dispose()
		{
			for (int i = 0; i < stores.Length; i++)
			{
				foreach (KeyValuePair<string, object> setting in saved[i]) stores[i][setting.Key] = setting.Value;
				// Saving matters because the tests save their changes to disk, and a restore held
				// only in memory would leave a test's values for later runs.
				stores[i].Save();
			}
		}

		[Fact]
		public void OkSavesThePagesIntoTheNormalizerSettings()
		{
			NAudio.DataManager settings = NAudio.DataManager.Instance;
			settings.SettingResamplerOutputFormat = (int)OutputFormatTypes.PCM16_44100_Mono;
			settings.SettingTrimNoiseFloor = -30;
			settings.SettingCompressorRatio = 2;
			settings.SettingLowPassFilterCutoffFrequency = 7000;
			// Known starting values are saved first, so the asserts can tell the dialog's values
			// (-45, 4, 5000) from these.
			settings.Save();

			DialogResult result = showOptions(dialog =>
			{
				selectPage(dialog, "Normalizer", "General");
				find<NumericUpDown>(dialog, "numericUpDownNoiseFloor").Value = -45;
				selectPage(dialog, "Normalizer", "Compressor");
				find<NumericUpDown>(dialog, "numericUpDownRatio").Value = 4;
				selectPage(dialog, "Normalizer", "Filters");
				// The search is scoped to the low-pass filter control, so it picks that control's
				// cutoff box even if other filter controls hold a box with the same name.
				find<NumericUpDown>(find<Control>(dialog, "filterBaseUserControlLpf"), "numericUpDownFilterCutoffFrequency").Value = 5000;
				clickButton(dialog, "buttonOK");
			});

			Assert.Equal(DialogResult.OK, result);
			// Reload re-reads the saved file and drops unsaved in-memory values, so the asserts
			// pass only if OK saved the pages.
			NAudioControls.Properties.Settings.Default.Reload();
			Assert.Equal(-45, settings.SettingTrimNoiseFloor);
			Assert.Equal(4.0, settings.SettingCompressorRatio);
			Assert.Equal(5000, settings.SettingLowPassFilterCutoffFrequency);
		}

		[Fact]
		public void CancelKeepsTheSettings()
		{
			NAudio.DataManager settings = NAudio.DataManager.Instance;
			settings.SettingTrimNoiseFloor = -30;
			settings.SettingFadeInOutEnabled = false;
			settings.Save();

			DialogResult result = showOptions(dialog =>
			{
				selectPage(dialog, "Normalizer", "General");
				find<NumericUpDown>(dialog, "numericUpDownNoiseFloor").Value = -60;
				find<CheckBox>(find<Control>(dialog, "fadeInOutUserControl"), "checkBoxEffectEnabled").Checked = true;
				clickButton(dialog, "buttonCancel");
			});

			// Cancel discards both edits: after Reload, the noise floor edited to -60 still reads
			// -30 and fade in/out is still off.
			Assert.Equal(DialogResult.Cancel, result);
			NAudioControls.Properties.Settings.Default.Reload();
			Assert.Equal(-30, settings.SettingTrimNoiseFloor);
			Assert.False(settings.SettingFadeInOutEnabled);
		}

		/// <summary>
		/// Every page's own settings go back to their defaults, also those of pages never shown;
		/// settings that no page holds are kept.
		/// </summary>
		[Fact]
		public void RestoreDefaultsBringsBackTheDefaults()
		{
			NAudio.DataManager settings = NAudio.DataManager.Instance;
			settings.SettingTrimNoiseFloor = -50;
			settings.SettingCompressorRatio = 5;
			settings.SettingLowPassFilterCutoffFrequency = 3000;
			settings.SettingMicrophoneLevel = 42;
			settings.Save();
			CommonLibrary.DataManager.Instance.SettingInformationStreamPort = 9000;
			CommonLibrary.DataManager.Instance.Save();

			showOptions(dialog =>
			{
				// This must be armed before the click, because the click opens the MessageDialog
				// modally and does not return until the timer answers Yes.
				answerMessageDialog(DialogResult.Yes);
				clickButton(dialog, "buttonRestoreDefaults");
				selectPage(dialog, "Normalizer", "General");
				Assert.Equal(-30m, find<NumericUpDown>(dialog, "numericUpDownNoiseFloor").Value);
				// The dialog closes with Cancel, yet the asserts below expect defaults, so Restore
				// Defaults persists the reset itself.
				clickButton(dialog, "buttonCancel");
			});

			NAudioControls.Properties.Settings.Default.Reload();
			CommonLibrary.Properties.Settings.Default.Reload();
			// Worked through: -50 becomes -30, 5 becomes 2, 3000 becomes 7000 and port 9000
			// becomes 8081, while the microphone level of 42, held by no page, stays.
			Assert.Equal(-30, settings.SettingTrimNoiseFloor);
			Assert.Equal(2.0, settings.SettingCompressorRatio);
			Assert.Equal(7000, settings.SettingLowPassFilterCutoffFrequency);
			Assert.Equal(8081, CommonLibrary.DataManager.Instance.SettingInformationStreamPort);
			Assert.Equal(42.0, settings.SettingMicrophoneLevel);
		}

		[Fact]
		public void LowPassMaximumIsHalfTheOutputRate()
		{
			NAudio.DataManager.Instance.SettingResamplerOutputFormat = (int)OutputFormatTypes.PCM16_48000_Mono;
			NAudio.DataManager.Instance.SettingLowPassFilterCutoffFrequency = 7000;
			NAudio.DataManager.Instance.Save();

			showOptions(dialog =>
			{
				selectPage(dialog, "Normalizer", "Filters");
				NumericUpDown cutoff = find<NumericUpDown>(find<Control>(dialog, "filterBaseUserControlLpf"), "numericUpDownFilterCutoffFrequency");
				// With 48000 Hz output the cutoff may reach half the rate: 48000 / 2 = 24000.
				Assert.Equal(24000m, cutoff.Maximum);

				selectPage(dialog, "Normalizer", "General");
				ComboBox outputFormat = find<ComboBox>(dialog, "comboBoxOutputFormat");
				outputFormat.SelectedItem = CommonControls.StringResourceManager.GetString("StringOutputFormatPcm8000Mono");
				selectPage(dialog, "Normalizer", "Filters");
				// The 8000 Hz format lowers the maximum to 4000, and NumericUpDown clamps a Value
				// above its new Maximum, so the 7000 cutoff reads 4000.
				Assert.Equal(4000m, cutoff.Maximum);
				Assert.Equal(4000m, cutoff.Value);
				clickButton(dialog, "buttonCancel");
			});
		}

		[Fact]
		public void AboutBoxShowsTheProgramsTitleAndVersion()
		{
			string title = null;
			string version = null;
			UiThread.Run(() =>
			{
				using (Form dialog = new AboutBox())
				{
					// BeginInvoke defers the reads until the Shown handler has returned and
					// ShowDialog's loop is running; Close then ends ShowDialog.
					dialog.Shown += (sender, e) => dialog.BeginInvoke((MethodInvoker)(() =>
					{
						title = find<Label>(dialog, "labelTitle").Text;
						version = find<Label>(dialog, "labelVersion").Text;
						dialog.Close();
					}));
					dialog.ShowDialog();
				}
			});

			Assert.Equal("WelveVel", title);
			Assert.Equal("Version 1.0.0.0", version);
		}

		[Fact]
		public void NormalizerSettingsCompressorPanelShowsItsName()
		{
			string name = null;
			UiThread.Run(() =>
			{
				using (UserControlNormalizerSettings panel = new UserControlNormalizerSettings())
				{
					name = find<CheckBox>(find<Control>(panel, "compressorUserControl"), "checkBoxEffectEnabled").Text;
				}
			});

			Assert.Equal("Compressor", name);
		}

		#region Helpers

		/// <summary>
		/// Opens FormOptions modally, as the main window does, runs the user's steps once it is
		/// shown and returns the dialog's result.
		/// </summary>
		private static DialogResult showOptions(Action<Form> steps)
		{
			DialogResult result = DialogResult.None;
			UiThread.Run(() =>
			{
				Exception failure = null;
				using (FormOptions dialog = new FormOptions())
				{
					// The steps run from a posted callback, so the dialog is fully shown before
					// they touch it.
					dialog.Shown += (sender, e) => dialog.BeginInvoke((MethodInvoker)(() =>
					{
						// An exception, such as a failing assert, is kept and the dialog closed,
						// so ShowDialog returns and the exception is rethrown after disposal,
						// failing the test.
						try { steps(dialog); }
						catch (Exception ex) { failure = ex; dialog.Close(); }
					}));
					result = dialog.ShowDialog();
				}
				if (failure != null) throw failure;
			});
			return result;
		}

		private static void selectPage(Control dialog, string parentText, string pageText)
		{
			TreeView tree = find<TreeView>(dialog, "TreeViewOptions");
			// Single throws when no node, or more than one, has the text, so a renamed or
			// duplicated page fails here.
			TreeNode parent = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == parentText);
			tree.SelectedNode = parent.Nodes.Cast<TreeNode>().Single(n => n.Text == pageText);
		}

		private static void clickButton(Control dialog, string name)
		{
			find<Button>(dialog, name).PerformClick();
		}

		/// <summary>
		/// Answers the next MessageDialog that opens.
		/// </summary>
		private static void answerMessageDialog(DialogResult answer)
		{
			// A Windows Forms timer ticks on the UI thread, so it keeps firing inside the
			// MessageDialog's modal loop. Every 20 ms it looks for an open MessageDialog; once one
			// appears it stops and sets DialogResult, which closes the modal form.
			Timer timer = new Timer();
			timer.Interval = 20;
			timer.Tick += (sender, e) =>
			{
				MessageDialog messageDialog = Application.OpenForms.OfType<MessageDialog>().FirstOrDefault();
				if (messageDialog == null) return;
				timer.Dispose();
				messageDialog.DialogResult = answer;
			};
			timer.Start();
		}

		private static T find<T>(Control root, string name) where T : Control
		{
			// Searches all nested children and keeps the first control of type T; when none
			// matches, the failure reads, for example, "no NumericUpDown numericUpDownRatio".
			T control = root.Controls.Find(name, true).OfType<T>().FirstOrDefault();
			Assert.True(control != null, "no " + typeof(T).Name + " " + name);
			return control;
		}

		#endregion Helpers
	}
}
