/*
 * Shows two filter panels on an options page, low pass above high pass, and moves their values to
 * and from DataManager.Instance. The low pass cutoff's upper limit starts at half the rate that
 * Normalizer.GetSampleRate gives for the stored output format. The public
 * LpfFilterCutoffFrequencyMaximum lets the owner move that limit later, and SaveOptionSettings
 * stores whatever cutoff the box holds at that moment. The high pass cutoff stays within 1 to
 * 1000.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using CommonControls;
using CommonControls.UserControls.Options;
using CommonLibrary;
using NAudio.Telvotec.Dsp;
using DataManager = NAudio.DataManager;
using Settings = NAudioControls.Properties.Settings;

namespace NAudioControls.UserControls.Dsp
{
	/// <summary>
	/// Normalizer options page with the low pass and high pass filter panels, kept in
	/// NAudio.DataManager. The low pass cutoff maximum is half the output sample rate; the page
	/// starts with the stored output format's and its owner moves it with the format.
	/// </summary>
	public class OptionsDetailsFiltersUserControl : OptionDetailsUserControl
	{
		private const string className = "OptionsDetailsFiltersUserControl";

		/// <summary>
		/// Fixed upper limit in Hz of the high pass cutoff box, unlike the low pass limit, which
		/// follows the sample rate.
		/// </summary>
		private const int HPF_CUTOFF_FREQUENCY_MAXIMUM = 1000;

		private FilterBaseUserControl filterBaseUserControlLpf;
		private FilterBaseUserControl filterBaseUserControlHpf;

		public OptionsDetailsFiltersUserControl()
		{
			const string methodName = "::OptionsDetailsFiltersUserControl";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			InitializeComponent();
			// Set before the cutoff is loaded, so the stored cutoff is held to the stored format's
			// limit rather than to another.
			LpfFilterCutoffFrequencyMaximum = Normalizer.GetSampleRate((OutputFormatTypes)DataManager.Instance.SettingResamplerOutputFormat) / 2;
			LoadOptionSettings();
		}

		public override string Title
		{
			get { return StringResourceManager.GetString("StringFilters"); }
		}

		public int LpfFilterCutoffFrequencyMaximum
		{
			get { return filterBaseUserControlLpf.FilterCutoffFrequencyMaximum; }
			// Only the low pass box is affected; the high pass box keeps its own limit of 1000.
			set { filterBaseUserControlLpf.FilterCutoffFrequencyMaximum = value; }
		}

		public override void LoadOptionSettings()
		{
			const string methodName = "::LoadOptionSettings";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			// Each panel is filled switch first, then cutoff, Q and count. FilterQ passes through
			// a float-to-decimal conversion that keeps about seven significant digits.
			filterBaseUserControlLpf.EffectEnabled = DataManager.Instance.SettingLowPassFilterEnabled;
			filterBaseUserControlLpf.FilterCutoffFrequency = DataManager.Instance.SettingLowPassFilterCutoffFrequency;
			filterBaseUserControlLpf.FilterQ = DataManager.Instance.SettingLowPassFilterQ;
			filterBaseUserControlLpf.FilterCount = DataManager.Instance.SettingLowPassFilterCount;

			filterBaseUserControlHpf.EffectEnabled = DataManager.Instance.SettingHighPassFilterEnabled;
			filterBaseUserControlHpf.FilterCutoffFrequency = DataManager.Instance.SettingHighPassFilterCutoffFrequency;
			filterBaseUserControlHpf.FilterQ = DataManager.Instance.SettingHighPassFilterQ;
			filterBaseUserControlHpf.FilterCount = DataManager.Instance.SettingHighPassFilterCount;
		}

		public override void SaveOptionSettings()
		{
			const string methodName = "::SaveOptionSettings";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			DataManager.Instance.SettingLowPassFilterEnabled = filterBaseUserControlLpf.EffectEnabled;
			DataManager.Instance.SettingLowPassFilterCutoffFrequency = filterBaseUserControlLpf.FilterCutoffFrequency;
			DataManager.Instance.SettingLowPassFilterQ = filterBaseUserControlLpf.FilterQ;
			DataManager.Instance.SettingLowPassFilterCount = filterBaseUserControlLpf.FilterCount;

			DataManager.Instance.SettingHighPassFilterEnabled = filterBaseUserControlHpf.EffectEnabled;
			DataManager.Instance.SettingHighPassFilterCutoffFrequency = filterBaseUserControlHpf.FilterCutoffFrequency;
			DataManager.Instance.SettingHighPassFilterQ = filterBaseUserControlHpf.FilterQ;
			DataManager.Instance.SettingHighPassFilterCount = filterBaseUserControlHpf.FilterCount;

			// A single save after both filters' eight values are copied.
			DataManager.Instance.Save();
		}

		public override void RestoreDefaultOptionSettings()
		{
			const string methodName = "::RestoreDefaultOptionSettings";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			// Eight names, four per filter, matching the values that load and save move.
			RestoreDefaultSettings(Settings.Default,
				"SettingLowPassFilterEnabled", "SettingLowPassFilterCutoffFrequency", "SettingLowPassFilterQ", "SettingLowPassFilterCount",
				"SettingHighPassFilterEnabled", "SettingHighPassFilterCutoffFrequency", "SettingHighPassFilterQ", "SettingHighPassFilterCount");
		}

		/// <summary>
		/// The minimum of 1 restates each box's starting minimum. Only the high pass box gets a
		/// fixed maximum here; the constructor sets the low pass maximum afterwards.
		/// </summary>
		private void InitializeComponent()
		{
			this.filterBaseUserControlLpf = new FilterBaseUserControl();
			this.filterBaseUserControlHpf = new FilterBaseUserControl();
			// 
			// filterBaseUserControlLpf
			// 
			this.filterBaseUserControlLpf.EffectName = StringResourceManager.GetString("StringLPFEffectName");
			this.filterBaseUserControlLpf.EffectDescription = StringResourceManager.GetString("StringLPFEffectDescription");
			this.filterBaseUserControlLpf.FilterCutoffFrequencyMinimum = 1;
			this.filterBaseUserControlLpf.Name = "filterBaseUserControlLpf";
			// 
			// filterBaseUserControlHpf
			// 
			this.filterBaseUserControlHpf.EffectName = StringResourceManager.GetString("StringHPFEffectName");
			this.filterBaseUserControlHpf.EffectDescription = StringResourceManager.GetString("StringHPFEffectDescription");
			this.filterBaseUserControlHpf.FilterCutoffFrequencyMinimum = 1;
			this.filterBaseUserControlHpf.FilterCutoffFrequencyMaximum = HPF_CUTOFF_FREQUENCY_MAXIMUM;
			this.filterBaseUserControlHpf.Name = "filterBaseUserControlHpf";
			AddOption(null, this.filterBaseUserControlLpf);
			AddOption(null, this.filterBaseUserControlHpf);
			// 
			// OptionsDetailsFiltersUserControl
			// 
			this.Name = "OptionsDetailsFiltersUserControl";
		}
	}
}
