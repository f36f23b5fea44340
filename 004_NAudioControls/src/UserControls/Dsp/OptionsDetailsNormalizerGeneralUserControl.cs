/*
 * Stacks five effect panels on an options page: re-sampler, trim, normalizer, recording delay and
 * fade in/out. Their values move to and from DataManager.Instance. OutputFormat is read straight
 * from the re-sampler panel rather than from the store, so it reflects an unsaved choice. The
 * re-sampler's PropertyChanged is filtered down to "OutputFormat" and raised again with this page
 * as sender. Save ends with one DataManager.Instance.Save call.
 */
using System;
using System.ComponentModel;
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
	/// Normalizer options page with the re-sampler, trim, normalizer, recording delay and fade
	/// in/out panels, kept in NAudio.DataManager. A new output format is announced through
	/// PropertyChanged("OutputFormat").
	/// </summary>
	public class OptionsDetailsNormalizerGeneralUserControl : OptionDetailsUserControl, INotifyPropertyChanged
	{
		private const string className = "OptionsDetailsNormalizerGeneralUserControl";

		private ResamplerUserControl resamplerUserControl;
		private TrimUserControl trimUserControl;
		private NormalizerUserControl normalizerUserControl;
		private RecordingDelayUserControl recordingDelayUserControl;
		private FadeInOutUserControl fadeInOutUserControl;

		public event PropertyChangedEventHandler PropertyChanged;

		public OptionsDetailsNormalizerGeneralUserControl()
		{
			const string methodName = "::OptionsDetailsNormalizerGeneralUserControl";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			InitializeComponent();
			// Runs after InitializeComponent has created the panels and hooked the re-sampler's
			// event; a format change raised during this load has no outside subscriber yet.
			LoadOptionSettings();
		}

		public override string Title
		{
			get { return StringResourceManager.Instance.General; }
		}

		public OutputFormatTypes OutputFormat
		{
			get { return resamplerUserControl.OutputFormat; }
		}

		public override void LoadOptionSettings()
		{
			const string methodName = "::LoadOptionSettings";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			resamplerUserControl.EffectEnabled = DataManager.Instance.SettingResamplerEnabled;
			// Casting an int to the enum does no range check, so a number with no named member is
			// kept as that number.
			resamplerUserControl.OutputFormat = (OutputFormatTypes)DataManager.Instance.SettingResamplerOutputFormat;

			trimUserControl.EffectEnabled = DataManager.Instance.SettingTrimEnabled;
			trimUserControl.NoiseFloor = DataManager.Instance.SettingTrimNoiseFloor;

			normalizerUserControl.EffectEnabled = DataManager.Instance.SettingNormalizerEnabled;
			normalizerUserControl.NormalizerFactor = DataManager.Instance.SettingNormalizerFactor;

			recordingDelayUserControl.EffectEnabled = DataManager.Instance.SettingRecordingDelayEnabled;
			recordingDelayUserControl.RecordingDelay = DataManager.Instance.SettingRecordingDelay;

			fadeInOutUserControl.EffectEnabled = DataManager.Instance.SettingFadeInOutEnabled;
			fadeInOutUserControl.FadeIn = DataManager.Instance.SettingFadeIn;
			fadeInOutUserControl.FadeOut = DataManager.Instance.SettingFadeOut;
		}

		public override void SaveOptionSettings()
		{
			const string methodName = "::SaveOptionSettings";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			DataManager.Instance.SettingResamplerEnabled = resamplerUserControl.EffectEnabled;
			// A stored format the list does not offer shows no selection and is kept.
			if (resamplerUserControl.OutputFormat != OutputFormatTypes.Undefined)
			{
				DataManager.Instance.SettingResamplerOutputFormat = (int)resamplerUserControl.OutputFormat;
			}

			DataManager.Instance.SettingTrimEnabled = trimUserControl.EffectEnabled;
			DataManager.Instance.SettingTrimNoiseFloor = trimUserControl.NoiseFloor;

			DataManager.Instance.SettingNormalizerEnabled = normalizerUserControl.EffectEnabled;
			DataManager.Instance.SettingNormalizerFactor = normalizerUserControl.NormalizerFactor;

			DataManager.Instance.SettingRecordingDelayEnabled = recordingDelayUserControl.EffectEnabled;
			DataManager.Instance.SettingRecordingDelay = recordingDelayUserControl.RecordingDelay;

			DataManager.Instance.SettingFadeInOutEnabled = fadeInOutUserControl.EffectEnabled;
			DataManager.Instance.SettingFadeIn = fadeInOutUserControl.FadeIn;
			DataManager.Instance.SettingFadeOut = fadeInOutUserControl.FadeOut;

			// A single save after the panels' values are copied.
			DataManager.Instance.Save();
		}

		public override void RestoreDefaultOptionSettings()
		{
			const string methodName = "::RestoreDefaultOptionSettings";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			// Eleven names, the same settings that LoadOptionSettings reads.
			RestoreDefaultSettings(Settings.Default, "SettingResamplerEnabled", "SettingResamplerOutputFormat",
				"SettingTrimEnabled", "SettingTrimNoiseFloor", "SettingNormalizerEnabled", "SettingNormalizerFactor",
				"SettingRecordingDelayEnabled", "SettingRecordingDelay", "SettingFadeInOutEnabled", "SettingFadeIn", "SettingFadeOut");
		}

		private void resamplerUserControl_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only the format is forwarded; the re-sampler's switch and any other property it
			// reports stop here. The new event args carry this page as sender, so a listener sees
			// the page, not the panel.
			if ((e.PropertyName == "OutputFormat") && (PropertyChanged != null))
			{
				PropertyChanged(this, new PropertyChangedEventArgs("OutputFormat"));
			}
		}

		/// <summary>
		/// The re-sampler handler is attached before LoadOptionSettings runs, so loading the stored
		/// format already passes through it. The panels are handed to AddOption in this order.
		/// </summary>
		private void InitializeComponent()
		{
			this.resamplerUserControl = new ResamplerUserControl();
			this.trimUserControl = new TrimUserControl();
			this.normalizerUserControl = new NormalizerUserControl();
			this.recordingDelayUserControl = new RecordingDelayUserControl();
			this.fadeInOutUserControl = new FadeInOutUserControl();
			// 
			// resamplerUserControl
			// 
			this.resamplerUserControl.EffectName = StringResourceManager.GetString("StringReSamplerEffectName");
			this.resamplerUserControl.EffectDescription = StringResourceManager.GetString("StringReSamplerEffectDescription");
			this.resamplerUserControl.Name = "resamplerUserControl";
			this.resamplerUserControl.PropertyChanged += new PropertyChangedEventHandler(this.resamplerUserControl_PropertyChanged);
			// 
			// trimUserControl
			// 
			this.trimUserControl.EffectName = StringResourceManager.GetString("StringTrimEffectName");
			this.trimUserControl.EffectDescription = StringResourceManager.GetString("StringTrimEffectDescription");
			this.trimUserControl.Name = "trimUserControl";
			// 
			// normalizerUserControl
			// 
			this.normalizerUserControl.EffectName = StringResourceManager.GetString("StringNormalizerEffectName");
			this.normalizerUserControl.EffectDescription = StringResourceManager.GetString("StringNormalizerEffectDescription");
			this.normalizerUserControl.Name = "normalizerUserControl";
			// 
			// recordingDelayUserControl
			// 
			this.recordingDelayUserControl.EffectName = StringResourceManager.GetString("StringRecordingDelay");
			this.recordingDelayUserControl.EffectDescription = StringResourceManager.GetString("StringRecordingDelayEffectDescription");
			this.recordingDelayUserControl.Name = "recordingDelayUserControl";
			// 
			// fadeInOutUserControl
			// 
			this.fadeInOutUserControl.EffectName = StringResourceManager.GetString("StringFadeInOutEffectName");
			this.fadeInOutUserControl.EffectDescription = StringResourceManager.GetString("StringFadeInOutEffectDescription");
			this.fadeInOutUserControl.Name = "fadeInOutUserControl";
			AddOption(null, this.resamplerUserControl);
			AddOption(null, this.trimUserControl);
			AddOption(null, this.normalizerUserControl);
			AddOption(null, this.recordingDelayUserControl);
			AddOption(null, this.fadeInOutUserControl);
			// 
			// OptionsDetailsNormalizerGeneralUserControl
			// 
			this.Name = "OptionsDetailsNormalizerGeneralUserControl";
		}
	}
}
