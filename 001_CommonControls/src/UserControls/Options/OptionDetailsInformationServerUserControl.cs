/*
 * Edits three information server settings held by DataManager.Instance: the stream port, the
 * encoding name and the multiple-connections switch. Loading and saving go through DataManager,
 * which is saved after all three values are written. Restoring resets the same names in
 * CommonLibrary's settings class and then reloads the page from DataManager.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using CommonLibrary;

namespace CommonControls.UserControls.Options
{
	/// <summary>
	/// Information Server page: the stream port, the text encoding and whether one address may
	/// hold several connections, as the information server reads them when it starts.
	/// </summary>
	public class OptionDetailsInformationServerUserControl : OptionDetailsUserControl
	{
		private const string className = "OptionDetailsInformationServerUserControl";

		private NumericUpDown numericUpDownStreamPort;
		private ComboBox comboBoxEncoding;
		private CheckBox checkBoxAllowMultipleConnections;

		public OptionDetailsInformationServerUserControl()
		{
			const string methodName = "::OptionDetailsInformationServerUserControl";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			InitializeComponent();
			LoadOptionSettings();
		}

		public override string Title
		{
			get { return StringResourceManager.GetString("StringInformationServer"); }
		}

		public override void LoadOptionSettings()
		{
			const string methodName = "::LoadOptionSettings";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			// The port box runs from 1 to 65535, so a stored 0 shows as 1 and a later save writes
			// 1.
			SetControlValue(numericUpDownStreamPort, DataManager.Instance.SettingInformationStreamPort);
			// Text, not SelectedItem, carries the encoding in both directions, because the box
			// keeps its editable default style instead of DropDownList.
			comboBoxEncoding.Text = DataManager.Instance.SettingInformationServerEncoding;
			checkBoxAllowMultipleConnections.Checked = DataManager.Instance.SettingInformationServerAllowMultipleConnections;
		}

		public override void SaveOptionSettings()
		{
			const string methodName = "::SaveOptionSettings";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			DataManager.Instance.SettingInformationStreamPort = (int)numericUpDownStreamPort.Value;
			// Whatever text is in the box is saved with no check here, an empty string included.
			DataManager.Instance.SettingInformationServerEncoding = comboBoxEncoding.Text;
			DataManager.Instance.SettingInformationServerAllowMultipleConnections = checkBoxAllowMultipleConnections.Checked;
			DataManager.Instance.Save();
		}

		public override void RestoreDefaultOptionSettings()
		{
			const string methodName = "::RestoreDefaultOptionSettings";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			RestoreDefaultSettings(CommonLibrary.Properties.Settings.Default, "SettingInformationStreamPort",
				"SettingInformationServerEncoding", "SettingInformationServerAllowMultipleConnections");
		}

		/// <summary>
		/// The check box passes no label, so it spans both table columns below the port and
		/// encoding rows.
		/// </summary>
		private void InitializeComponent()
		{
			this.numericUpDownStreamPort = new System.Windows.Forms.NumericUpDown();
			this.comboBoxEncoding = new System.Windows.Forms.ComboBox();
			this.checkBoxAllowMultipleConnections = new System.Windows.Forms.CheckBox();
			// 
			// numericUpDownStreamPort
			// 
			this.numericUpDownStreamPort.Maximum = 65535;
			this.numericUpDownStreamPort.Minimum = 1;
			this.numericUpDownStreamPort.Name = "numericUpDownStreamPort";
			// 
			// comboBoxEncoding
			// 
			// The names the information server reads; another stored name stays as typed.
			this.comboBoxEncoding.Items.AddRange(new object[] { "ASCII", "BigEndianUnicode", "Unicode", "UTF32", "UTF7", "UTF8", "Default" });
			this.comboBoxEncoding.Name = "comboBoxEncoding";
			// 
			// checkBoxAllowMultipleConnections
			// 
			this.checkBoxAllowMultipleConnections.AutoSize = true;
			this.checkBoxAllowMultipleConnections.Name = "checkBoxAllowMultipleConnections";
			this.checkBoxAllowMultipleConnections.Text = StringResourceManager.GetString("StringAllowMultipleConnections");
			AddOption(StringResourceManager.GetString("StringStreamPort"), this.numericUpDownStreamPort);
			AddOption(StringResourceManager.GetString("StringEncoding"), this.comboBoxEncoding);
			AddOption(null, this.checkBoxAllowMultipleConnections);
			// 
			// OptionDetailsInformationServerUserControl
			// 
			this.Name = "OptionDetailsInformationServerUserControl";
		}
	}
}
