/*
 * Edits two settings in CommonControls' settings class: the close warning and the tool strip size.
 * The size is stored as the int of a ToolStripSizeType, but the combo box works by index into
 * toolStripSizes, so loading maps a value to an index and saving maps an index back to a value. A
 * save that changes the size sets RestartApplication, and nothing here clears it, so it stays true
 * for the life of the page object.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using CommonControls.ToolStrips;
using CommonLibrary;
using Settings = CommonControls.Properties.Settings;

namespace CommonControls.UserControls.Options
{
	/// <summary>
	/// Environment page: the warning when the main window closes and the tool strip size, which
	/// the tool strips read when they are made, so a new size needs a restart.
	/// </summary>
	public class OptionDetailsGeneralEnvironmentUserControl : OptionDetailsUserControl
	{
		private const string className = "OptionDetailsGeneralEnvironmentUserControl";

		/// <summary>
		/// This order fixes both the combo box items and the index mapping in each direction; the
		/// items are built from this array, so a new size needs adding here only.
		/// </summary>
		private static readonly ToolStripSizeType[] toolStripSizes =
			{ ToolStripSizeType.small, ToolStripSizeType.medium, ToolStripSizeType.large, ToolStripSizeType.extra_large };

		private CheckBox checkBoxShowWarningWhenClosing;
		private ComboBox comboBoxToolStripSize;

		public OptionDetailsGeneralEnvironmentUserControl()
		{
			const string methodName = "::OptionDetailsGeneralEnvironmentUserControl";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			InitializeComponent();
			LoadOptionSettings();
		}

		public override string Title
		{
			get { return StringResourceManager.GetString("StringEnvironment"); }
		}

		/// <summary>
		/// True once a save has changed a setting that takes effect only after a restart.
		/// </summary>
		public bool RestartApplication { get; private set; }

		public override void LoadOptionSettings()
		{
			const string methodName = "::LoadOptionSettings";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			checkBoxShowWarningWhenClosing.Checked = Settings.Default.SettingShowWarningWhenClosing;
			// Array.IndexOf gives -1 for a stored int that is none of the four sizes, and a
			// SelectedIndex of -1 leaves the list with no selection.
			comboBoxToolStripSize.SelectedIndex = Array.IndexOf(toolStripSizes, (ToolStripSizeType)Settings.Default.SettingToolStripSize);
		}

		public override void SaveOptionSettings()
		{
			const string methodName = "::SaveOptionSettings";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			Settings.Default.SettingShowWarningWhenClosing = checkBoxShowWarningWhenClosing.Checked;
			// An unknown stored size shows no selection and is kept.
			if (comboBoxToolStripSize.SelectedIndex >= 0)
			{
				int toolStripSize = (int)toolStripSizes[comboBoxToolStripSize.SelectedIndex];
				// Only a real change flags a restart: saving large while large is already stored
				// leaves RestartApplication as it was.
				if (toolStripSize != Settings.Default.SettingToolStripSize)
				{
					Settings.Default.SettingToolStripSize = toolStripSize;
					RestartApplication = true;
				}
			}
			Settings.Default.Save();
		}

		public override void RestoreDefaultOptionSettings()
		{
			const string methodName = "::RestoreDefaultOptionSettings";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			RestoreDefaultSettings(Settings.Default, "SettingShowWarningWhenClosing", "SettingToolStripSize");
		}

		private void InitializeComponent()
		{
			this.checkBoxShowWarningWhenClosing = new System.Windows.Forms.CheckBox();
			this.comboBoxToolStripSize = new System.Windows.Forms.ComboBox();
			// 
			// checkBoxShowWarningWhenClosing
			// 
			this.checkBoxShowWarningWhenClosing.AutoSize = true;
			this.checkBoxShowWarningWhenClosing.Name = "checkBoxShowWarningWhenClosing";
			this.checkBoxShowWarningWhenClosing.Text = StringResourceManager.GetString("StringShowWarningWhenClosing");
			// 
			// comboBoxToolStripSize
			// 
			this.comboBoxToolStripSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxToolStripSize.Name = "comboBoxToolStripSize";
			foreach (ToolStripSizeType toolStripSize in toolStripSizes)
			{
				this.comboBoxToolStripSize.Items.Add(toolStripSize.ToString().Replace('_', ' '));
			}
			AddOption(null, this.checkBoxShowWarningWhenClosing);
			AddOption(StringResourceManager.GetString("StringToolStripSize"), this.comboBoxToolStripSize);
			// 
			// OptionDetailsGeneralEnvironmentUserControl
			// 
			this.Name = "OptionDetailsGeneralEnvironmentUserControl";
		}
	}
}
