/*
 * Shows one compressor panel on an options page and moves its values to and from the shared
 * DataManager.Instance store. Load copies the stored values into the panel's properties. Save
 * copies them back and then persists the store. Restore hands the same setting names to
 * RestoreDefaultSettings together with Settings.Default.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using CommonControls;
using CommonControls.UserControls.Options;
using CommonLibrary;
using DataManager = NAudio.DataManager;
using Settings = NAudioControls.Properties.Settings;

namespace NAudioControls.UserControls.Dsp
{
	/// <summary>
	/// Normalizer options page with the compressor panel, kept in NAudio.DataManager.
	/// </summary>
	public class OptionsDetailsCompressorUserControl : OptionDetailsUserControl
	{
		private const string className = "OptionsDetailsCompressorUserControl";

		private CompressorUserControl compressorUserControl;

		public OptionsDetailsCompressorUserControl()
		{
			const string methodName = "::OptionsDetailsCompressorUserControl";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			InitializeComponent();
			// Must follow InitializeComponent: before it, compressorUserControl is null and the
			// first assignment in the load would throw NullReferenceException.
			LoadOptionSettings();
		}

		public override string Title
		{
			get { return StringResourceManager.GetString("StringCompressorEffectName"); }
		}

		public override void LoadOptionSettings()
		{
			const string methodName = "::LoadOptionSettings";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			// Each assignment goes through the panel's properties, so a box whose value changes
			// raises the panel's PropertyChanged; during construction no outside handler is
			// attached yet.
			compressorUserControl.EffectEnabled = DataManager.Instance.SettingCompressionEnabled;
			compressorUserControl.MakeUpGain = DataManager.Instance.SettingCompressionMakeUpGain;
			compressorUserControl.Ratio = DataManager.Instance.SettingCompressorRatio;
			compressorUserControl.Threshold = DataManager.Instance.SettingCompressorThreshold;
			compressorUserControl.AttackTime = DataManager.Instance.SettingCompressorAttackTime;
			compressorUserControl.ReleaseTime = DataManager.Instance.SettingCompressorReleaseTime;
		}

		public override void SaveOptionSettings()
		{
			const string methodName = "::SaveOptionSettings";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			DataManager.Instance.SettingCompressionEnabled = compressorUserControl.EffectEnabled;
			DataManager.Instance.SettingCompressionMakeUpGain = compressorUserControl.MakeUpGain;
			DataManager.Instance.SettingCompressorRatio = compressorUserControl.Ratio;
			DataManager.Instance.SettingCompressorThreshold = compressorUserControl.Threshold;
			DataManager.Instance.SettingCompressorAttackTime = compressorUserControl.AttackTime;
			DataManager.Instance.SettingCompressorReleaseTime = compressorUserControl.ReleaseTime;
			// Called once, after all six values are copied, so a single save writes the whole set.
			DataManager.Instance.Save();
		}

		public override void RestoreDefaultOptionSettings()
		{
			const string methodName = "::RestoreDefaultOptionSettings";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			// These six names match the six settings read in LoadOptionSettings and written in
			// SaveOptionSettings.
			RestoreDefaultSettings(Settings.Default, "SettingCompressionEnabled", "SettingCompressionMakeUpGain",
				"SettingCompressorRatio", "SettingCompressorThreshold", "SettingCompressorAttackTime", "SettingCompressorReleaseTime");
		}

		private void InitializeComponent()
		{
			this.compressorUserControl = new CompressorUserControl();
			// 
			// compressorUserControl
			// 
			this.compressorUserControl.EffectName = StringResourceManager.GetString("StringCompressorEffectName");
			this.compressorUserControl.EffectDescription = StringResourceManager.GetString("StringCompressorEffectDescription");
			this.compressorUserControl.Name = "compressorUserControl";
			AddOption(null, this.compressorUserControl);
			// 
			// OptionsDetailsCompressorUserControl
			// 
			this.Name = "OptionsDetailsCompressorUserControl";
		}
	}
}
