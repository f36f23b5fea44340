/*
 * Edits four joystick settings held in CommonControls' own settings class: the poll rate, the dead
 * zone and two axis switches. The constructor must run InitializeComponent before
 * LoadOptionSettings, because loading writes into the controls that InitializeComponent creates. A
 * save writes all four values and then calls Settings.Default.Save. Restoring resets the same four
 * names, saves them and reloads the page.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using CommonLibrary;
using Settings = CommonControls.Properties.Settings;

namespace CommonControls.UserControls.Options
{
	/// <summary>
	/// DirectInput page: how the joystick is read (poll rate, dead zone) and what its axes do
	/// (inverted tilt, zoom).
	/// </summary>
	public class OptionDetailsGeneralDirectInputUserControl : OptionDetailsUserControl
	{
		private const string className = "OptionDetailsGeneralDirectInputUserControl";

		private NumericUpDown numericUpDownPollRate;
		private NumericUpDown numericUpDownDeadZone;
		private CheckBox checkBoxInvertTiltAxis;
		private CheckBox checkBoxCameraZoom;

		public OptionDetailsGeneralDirectInputUserControl()
		{
			const string methodName = "::OptionDetailsGeneralDirectInputUserControl";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			InitializeComponent();
			LoadOptionSettings();
		}

		public override string Title
		{
			get { return StringResourceManager.GetString("StringDirectInput"); }
		}

		public override void LoadOptionSettings()
		{
			const string methodName = "::LoadOptionSettings";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			// The poll rate is stored as a double and passes through decimal into a box held to 10
			// to 10,000 in steps of 10, so a stored 5 shows as 10.
			SetControlValue(numericUpDownPollRate, (decimal)Settings.Default.SettingDirectInputDevicePollRate);
			SetControlValue(numericUpDownDeadZone, Settings.Default.SettingDirectInputDeviceDeadZone);
			checkBoxInvertTiltAxis.Checked = Settings.Default.SettingDirectInputInvertTiltAxis;
			checkBoxCameraZoom.Checked = Settings.Default.SettingDirectInputCameraZoom;
		}

		public override void SaveOptionSettings()
		{
			const string methodName = "::SaveOptionSettings";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			Settings.Default.SettingDirectInputDevicePollRate = (double)numericUpDownPollRate.Value;
			// The dead zone box runs from its default minimum of 0 up to 100, so its value fits
			// the int setting.
			Settings.Default.SettingDirectInputDeviceDeadZone = (int)numericUpDownDeadZone.Value;
			Settings.Default.SettingDirectInputInvertTiltAxis = checkBoxInvertTiltAxis.Checked;
			Settings.Default.SettingDirectInputCameraZoom = checkBoxCameraZoom.Checked;
			Settings.Default.Save();
		}

		public override void RestoreDefaultOptionSettings()
		{
			const string methodName = "::RestoreDefaultOptionSettings";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			RestoreDefaultSettings(Settings.Default, "SettingDirectInputDevicePollRate", "SettingDirectInputDeviceDeadZone",
				"SettingDirectInputInvertTiltAxis", "SettingDirectInputCameraZoom");
		}

		/// <summary>
		/// Rows appear in the order of the AddOption calls. The two check boxes pass no label, so
		/// each one spans both columns of the base page's table.
		/// </summary>
		private void InitializeComponent()
		{
			this.numericUpDownPollRate = new System.Windows.Forms.NumericUpDown();
			this.numericUpDownDeadZone = new System.Windows.Forms.NumericUpDown();
			this.checkBoxInvertTiltAxis = new System.Windows.Forms.CheckBox();
			this.checkBoxCameraZoom = new System.Windows.Forms.CheckBox();
			// 
			// numericUpDownPollRate
			// 
			this.numericUpDownPollRate.Increment = 10;
			this.numericUpDownPollRate.Maximum = 10000;
			this.numericUpDownPollRate.Minimum = 10;
			this.numericUpDownPollRate.Name = "numericUpDownPollRate";
			// 
			// numericUpDownDeadZone
			// 
			this.numericUpDownDeadZone.Maximum = 100;
			this.numericUpDownDeadZone.Name = "numericUpDownDeadZone";
			// 
			// checkBoxInvertTiltAxis
			// 
			this.checkBoxInvertTiltAxis.AutoSize = true;
			this.checkBoxInvertTiltAxis.Name = "checkBoxInvertTiltAxis";
			this.checkBoxInvertTiltAxis.Text = StringResourceManager.GetString("StringInvertTiltAxis");
			// 
			// checkBoxCameraZoom
			// 
			this.checkBoxCameraZoom.AutoSize = true;
			this.checkBoxCameraZoom.Name = "checkBoxCameraZoom";
			this.checkBoxCameraZoom.Text = StringResourceManager.GetString("StringCameraZoom");
			AddOption(StringResourceManager.GetString("StringPollRate"), this.numericUpDownPollRate);
			AddOption(StringResourceManager.GetString("StringDeadZone"), this.numericUpDownDeadZone);
			AddOption(null, this.checkBoxInvertTiltAxis);
			AddOption(null, this.checkBoxCameraZoom);
			// 
			// OptionDetailsGeneralDirectInputUserControl
			// 
			this.Name = "OptionDetailsGeneralDirectInputUserControl";
		}
	}
}
