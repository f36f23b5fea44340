/*
 * Edits two names in CommonControls' settings class: the default coordinate format and the default
 * distance units. Each drop-down list holds the names of one enum, and loading selects the stored
 * string as an item, so the stored name must match an enum name exactly, case included. Saving
 * copies back only a list that has a selection, then saves the settings.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using CommonLibrary;
using CommonLibrary.BaseTypes;
using Settings = CommonControls.Properties.Settings;

namespace CommonControls.UserControls.Options
{
	/// <summary>
	/// Units page: the coordinate format and the distance units shown by default. The settings
	/// hold the names of CoordinateFormatDataType and DistanceUnitsDataType values.
	/// </summary>
	public class OptionDetailsGeneralUnitsUserControl : OptionDetailsUserControl
	{
		private const string className = "OptionDetailsGeneralUnitsUserControl";

		private ComboBox comboBoxCoordinateFormat;
		private ComboBox comboBoxDistanceUnits;

		public OptionDetailsGeneralUnitsUserControl()
		{
			const string methodName = "::OptionDetailsGeneralUnitsUserControl";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			InitializeComponent();
			LoadOptionSettings();
		}

		public override string Title
		{
			get { return StringResourceManager.GetString("StringUnits"); }
		}

		public override void LoadOptionSettings()
		{
			const string methodName = "::LoadOptionSettings";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			// Setting SelectedItem looks the string up among the items; a name with no match
			// leaves the list without a selection.
			comboBoxCoordinateFormat.SelectedItem = Settings.Default.SettingDefaultCoordinateFormat;
			comboBoxDistanceUnits.SelectedItem = Settings.Default.SettingDefaultDistanceUnits;
		}

		public override void SaveOptionSettings()
		{
			const string methodName = "::SaveOptionSettings";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			// An unknown stored name shows no selection and is kept.
			if (comboBoxCoordinateFormat.SelectedItem != null)
			{
				// The cast holds because every item came from Enum.GetNames.
				Settings.Default.SettingDefaultCoordinateFormat = (string)comboBoxCoordinateFormat.SelectedItem;
			}
			if (comboBoxDistanceUnits.SelectedItem != null)
			{
				Settings.Default.SettingDefaultDistanceUnits = (string)comboBoxDistanceUnits.SelectedItem;
			}
			Settings.Default.Save();
		}

		public override void RestoreDefaultOptionSettings()
		{
			const string methodName = "::RestoreDefaultOptionSettings";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			// RestoreDefaultSettings saves these two defaults and then calls LoadOptionSettings,
			// so the lists show the defaults without a further save.
			RestoreDefaultSettings(Settings.Default, "SettingDefaultCoordinateFormat", "SettingDefaultDistanceUnits");
		}

		private void InitializeComponent()
		{
			this.comboBoxCoordinateFormat = new System.Windows.Forms.ComboBox();
			this.comboBoxDistanceUnits = new System.Windows.Forms.ComboBox();
			// 
			// comboBoxCoordinateFormat
			// 
			this.comboBoxCoordinateFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxCoordinateFormat.Items.AddRange(Enum.GetNames(typeof(CoordinateFormatDataType)));
			this.comboBoxCoordinateFormat.Name = "comboBoxCoordinateFormat";
			// 
			// comboBoxDistanceUnits
			// 
			this.comboBoxDistanceUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxDistanceUnits.Items.AddRange(Enum.GetNames(typeof(DistanceUnitsDataType)));
			this.comboBoxDistanceUnits.Name = "comboBoxDistanceUnits";
			AddOption(StringResourceManager.GetString("StringCoordinateFormat"), this.comboBoxCoordinateFormat);
			AddOption(StringResourceManager.GetString("StringDistanceUnits"), this.comboBoxDistanceUnits);
			// 
			// OptionDetailsGeneralUnitsUserControl
			// 
			this.Name = "OptionDetailsGeneralUnitsUserControl";
		}
	}
}
