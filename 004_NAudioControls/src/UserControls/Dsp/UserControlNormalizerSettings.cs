/*
 * Hosts a panel of child effect controls and keeps them in step with a shared Normalizer and with
 * the settings stored in DataManager. The child controls cover resampler, trim, normalizer,
 * compressor, low- and high-pass filters, recording delay and fade in/out. On load,
 * loadOptionsTabSettings writes each stored value into the normalizer and then copies the
 * normalizer's value into the matching child control. While the user edits, each child control's
 * PropertyChanged handler copies all of that control's values into the normalizer, and on dispose
 * SaveSettings reads the values back through the public properties and saves them. The Normalizer
 * property must be assigned before the control loads, because the load path dereferences it
 * without a null check and any failure there is only traced. The resampler's output format also
 * sets the low-pass filter's cutoff maximum to half the output sample rate.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.ComponentModel;
using System.Text;
using CommonLibrary;
using NAudio;
using DataManager = NAudio.DataManager;
using NAudio.Telvotec.Dsp;

namespace NAudioControls.UserControls.Dsp
{
	/// <summary>
	/// Normalizer settings user control
	/// </summary>
	public class UserControlNormalizerSettings : CommonControls.UserControls.UserControlBase
	{
    #region Class Members

      /// <summary>
      /// Prefix for every trace message, combined with the method name as
      /// "UserControlNormalizerSettings::Method".
      /// </summary>
      private const string className              = "UserControlNormalizerSettings";
	    
      /// <summary>
      /// Read from the application settings in LoadSettings. It forces the resampler and low-pass
      /// filter overrides only when it is true and the OS major version is below 6.
      /// </summary>
      private bool useXpDefaults;

      /// <summary>
      /// The shared DSP target of every property setter, PropertyChanged handler and load step. It
      /// stays null until the Normalizer property is assigned. Setters and handlers skip it while
      /// null, but loadOptionsTabSettings and LoadSettings dereference it directly.
      /// </summary>
      private Normalizer normalizer;
      /// <summary>
      /// Both delegates are created once in initializeProperties during construction. The
      /// Normalizer setter subscribes them, so they already exist whenever a normalizer is
      /// attached.
      /// </summary>
      private ProgressChangedEventHandler eventHandlerProgressChanged;
      private RunWorkerCompletedEventHandler eventHandlerRunWorkerCompleted;

      #endregion // Class Members

	  #region Class Properties
      /// <summary>
      /// Attaching a normalizer subscribes this control to its progress and completion events, then
      /// pulls every supported value out of it into the UI. A non-null value is required, because
      /// the setter dereferences it immediately. Assigning again subscribes the same delegates on
      /// the new instance; nothing in this class unsubscribes them from the old one.
      /// </summary>
      public Normalizer Normalizer 
	  { 
		  get 
		  { 
			  return normalizer; 
		  } 
	      set 
		  {
		      normalizer = value; 
		      normalizer.ProgressChanged     += eventHandlerProgressChanged; 
		      normalizer.RunWorkerCompleted  += eventHandlerRunWorkerCompleted;

              // Each value goes through this class's own property setter. That setter writes it to
              // the child control and then back into the same normalizer, so the normalizer
              // receives its own value again. The UI ends up showing whatever the normalizer held
              // at the moment of assignment.
              CompressorEnabled              = normalizer.CompressorEnabled;
              CompressorAttackTime           = normalizer.AttackTime;
              CompressorMakeUpGain           = normalizer.MakeUpGain;
              CompressorRatio                = normalizer.Ratio;
              CompressorReleaseTime          = normalizer.ReleaseTime;
              CompressorThreshold            = normalizer.Threshold;

              // Fade values are pulled from the normalizer here, whereas loadOptionsTabSettings
              // takes them from DataManager straight into the fade control without touching the
              // normalizer.
              FadeInOutEnabled               = normalizer.FadeInOutEnabled;
              FadeIn                         = normalizer.FadeIn;
              FadeOut                        = normalizer.FadeOut;

              HighPassFilterEnabled          = normalizer.HighPassFilterEnabled;
              HighPassFilterCount            = normalizer.HighPassFilterCount;
              HighPassFilterCutoffFrequency  = normalizer.HighPassFilterCutoffFrequency;
              HighPassFilterQ                = normalizer.HighPassFilterQ;

              LowPassFilterEnabled           = normalizer.LowPassFilterEnabled;
              LowPassFilterCount             = normalizer.LowPassFilterCount;
              LowPassFilterCutoffFrequency   = normalizer.LowPassFilterCutoffFrequency;
              LowPassFilterQ                 = normalizer.LowPassFilterQ;

              NormalizerEnabled              = normalizer.NormalizerEnabled;
              NormalizerFactor               = normalizer.NormalizerFactor;

              ResamplerEnabled               = normalizer.ResamplerEnabled;
              // The output format is written directly and does not go through
              // setAudioNormalizerOutputFormat. This assignment therefore does not itself
              // recompute the low-pass cutoff maximum.
              ResamplerOutputFormat          = normalizer.OutputFormat;

              // Recording delay is not pulled here. The normalizer has no counterpart for it in
              // this class; it lives only in its child control and in DataManager.
              TrimEnabled                    = normalizer.TrimEnabled;
              TrimNoiseFloor                 = normalizer.NoiseFloor;
          }

      }

      #region LowPassFilterSettings

      /// <summary>
      /// Gets or sets the value of the effect enabled.
      /// </summary>
      [Description("Indicates whether this effect is enabled.")]
      [Category("Values")]
      [DefaultValue (true)]
      [Browsable (true)]
      public bool LowPassFilterEnabled
      {
          // Every property in the settings regions follows this pattern: the getter reads the
          // child control and returns a sentinel when that control is null, here false. The
          // DefaultValue attributes only affect designer serialization and property-grid reset.
          // Runtime values come from DataManager.
          get
          {
              if (filterBaseUserControlLpf != null)
              {
                  return ( filterBaseUserControlLpf.EffectEnabled);
              }
              return (false);
          }
          // Writes the control and the normalizer independently, each only if non-null. The value
          // can therefore be set before a normalizer is attached and is simply not forwarded yet.
          set
          {
              if (null != filterBaseUserControlLpf)
              {
                  filterBaseUserControlLpf.EffectEnabled = value;
              }
              if (null != normalizer)
              {
                  normalizer.LowPassFilterEnabled = value;
              }
          }
      }
      /// <summary>
      /// Gets or sets the value of the filter cutoff frequency trackbar.
      /// </summary>
      [Description("The value of the filter cutoff frequency trackbar.")]
      [Category("Values")]
      [DefaultValue (7000)]
      [Browsable (true)]
      public int LowPassFilterCutoffFrequency
      {
          // Returns -1 when the low-pass control is absent. A real cutoff starts at the designer
          // minimum of 1, so -1 cannot be mistaken for a valid frequency.
          get
          {
              if (filterBaseUserControlLpf != null)
              {
                  return ( filterBaseUserControlLpf.FilterCutoffFrequency);
              }
              return (-1);
          }
          // The low-pass control's cutoff maximum is set by setAudioNormalizerOutputFormat to half
          // the output sample rate. This setter writes the raw value to both targets without
          // checking it against that range.
          set
          {
              if (null != filterBaseUserControlLpf)
              {
                  filterBaseUserControlLpf.FilterCutoffFrequency = value;
              }
              if (null != normalizer)
              {
                  normalizer.LowPassFilterCutoffFrequency = value;
              }
          }
      }
      /// <summary>
      /// Gets or sets the value of the filter Q trackbar.
      /// </summary>
      [Description("The filter Q trackbar value.")]
      [Category("Values")]
      [DefaultValue (0.707f)]
      [Browsable (true)]
      public float LowPassFilterQ
      {
          // Float sentinel -1.0f for a missing control. A stored Q is read from and written to
          // DataManager through these same properties in SaveSettings.
          get
          {
              if (filterBaseUserControlLpf != null)
              {
                  return ( filterBaseUserControlLpf.FilterQ);
              }
              return (-1.0f);
          }
          set
          {
              if (null != filterBaseUserControlLpf)
              {
                  filterBaseUserControlLpf.FilterQ = value;
              }
              if (null != normalizer)
              {
                  normalizer.LowPassFilterQ = value;
              }
          }
      }
      /// <summary>
      /// Gets or sets the value of the filter count trackbar.
      /// </summary>
      [Description("The number of time the filter is applied.")]
      [Category("Values")]
      [DefaultValue (2)]
      [Browsable (true)]
      public int LowPassFilterCount
      {
          // Count is the number of times the filter is applied. The getter gives -1 when there is
          // no control to read from.
          get
          {
              if (filterBaseUserControlLpf != null)
              {
                  return ( filterBaseUserControlLpf.FilterCount);
              }
              return (-1);
          }
          // Same dual write as the other filter setters. No range check happens here, so zero or
          // negative counts pass straight through to the control and the normalizer.
          set
          {
              if (null != filterBaseUserControlLpf)
              {
                  filterBaseUserControlLpf.FilterCount = value;
              }
              if (null != normalizer)
              {
                  normalizer.LowPassFilterCount = value;
              }
          }
      }

      #endregion   // LowPassFilterSettings

      #region HighPassFilterSettings

      /// <summary>
      /// Gets or sets the value of the effect enabled.
      /// </summary>
      [Description("Indicates whether this effect is enabled.")]
      [Category("Values")]
      [DefaultValue (true)]
      [Browsable (true)]
      public bool HighPassFilterEnabled
      {
          // High-pass counterpart of the low-pass block. It reads and writes
          // filterBaseUserControlHpf with the same sentinels, false and -1.
          get
          {
              if (filterBaseUserControlHpf != null)
              {
                  return ( filterBaseUserControlHpf.EffectEnabled);
              }
              return (false);
          }
          set
          {
              if (null != filterBaseUserControlHpf)
              {
                  filterBaseUserControlHpf.EffectEnabled = value;
              }
              if (null != normalizer)
              {
                  normalizer.HighPassFilterEnabled = value;
              }
          }
      }
      /// <summary>
      /// Gets or sets the value of the filter cutoff frequency trackbar.
      /// </summary>
      [Description("The value of the filter cutoff frequency trackbar.")]
      [Category("Values")]
      [DefaultValue (7000)]
      [Browsable (true)]
      public int HighPassFilterCutoffFrequency
      {
          get
          {
              if (filterBaseUserControlHpf != null)
              {
                  return ( filterBaseUserControlHpf.FilterCutoffFrequency);
              }
              return (-1);
          }
          // Unlike the low-pass filter, the high-pass cutoff maximum is never recomputed in this
          // class. It keeps the designer maximum of 1000.
          set
          {
              if (null != filterBaseUserControlHpf)
              {
                  filterBaseUserControlHpf.FilterCutoffFrequency = value;
              }
              if (null != normalizer)
              {
                  normalizer.HighPassFilterCutoffFrequency = value;
              }
          }
      }
      /// <summary>
      /// Gets or sets the value of the filter Q trackbar.
      /// </summary>
      [Description("The filter Q trackbar value.")]
      [Category("Values")]
      [DefaultValue (0.707f)]
      [Browsable (true)]
      public float HighPassFilterQ
      {
          get
          {
              if (filterBaseUserControlHpf != null)
              {
                  return ( filterBaseUserControlHpf.FilterQ);
              }
              return (-1.0f);
          }
          // The high-pass Q goes to HighPassFilterQ on the normalizer. The designer starts the
          // control at 0.85, but loadOptionsTabSettings replaces that with the stored value on
          // load.
          set
          {
              if (null != filterBaseUserControlHpf)
              {
                  filterBaseUserControlHpf.FilterQ = value;
              }
              if (null != normalizer)
              {
                  normalizer.HighPassFilterQ = value;
              }
          }
      }
      /// <summary>
      /// Gets or sets the value of the filter count trackbar.
      /// </summary>
      [Description("The number of time the filter is applied.")]
      [Category("Values")]
      [DefaultValue (2)]
      [Browsable (true)]
      public int HighPassFilterCount
      {
          get
          {
              if (filterBaseUserControlHpf != null)
              {
                  return ( filterBaseUserControlHpf.FilterCount);
              }
              return (-1);
          }
          set
          {
              if (null != filterBaseUserControlHpf)
              {
                  filterBaseUserControlHpf.FilterCount = value;
              }
              if (null != normalizer)
              {
                  normalizer.HighPassFilterCount = value;
              }
          }
      }

      #endregion  // HighPassFilterSettings

      #region NormalizerSettings

      /// <summary>
      /// Gets or sets the value of the effect enabled.
      /// </summary>
      [Description("Indicates whether this effect is enabled.")]
      [Category("Values")]
      [DefaultValue (true)]
      [Browsable (true)]
      public bool NormalizerEnabled
      {
          // Normalizer on/off state comes from normalizerUserControl. Without that control the
          // getter reports false rather than the normalizer's own flag.
          get
          {
              if (normalizerUserControl != null)
              {
                  return ( normalizerUserControl.EffectEnabled);
              }
              return (false);
          }
          set
          {
              if (null != normalizerUserControl)
              {
                  normalizerUserControl.EffectEnabled = value;
              }
              if (null != normalizer)
              {
                  normalizer.NormalizerEnabled = value;
              }
          }
      }
      /// <summary>
      /// Gets or sets the value of the normalizer factor trackbar.
      /// </summary>
      [Description("The value of the normalizer factor trackbar.")]
      [Category("Values")]
      [DefaultValue (1.0f)]
      [Browsable (true)]
      public float NormalizerFactor
      {
          // The -1.0f sentinel is returned only when normalizerUserControl is null; otherwise the
          // control's current factor is returned.
          get
          {
              if (normalizerUserControl != null)
              {
                  return ( normalizerUserControl.NormalizerFactor);
              }
              return (-1.0f);
          }
          set
          {
              if (null != normalizerUserControl)
              {
                  normalizerUserControl.NormalizerFactor = value;
              }
              if (null != normalizer)
              {
                  normalizer.NormalizerFactor = value;
              }
          }
      }

      #endregion    //  NormalizerSettings

      #region TrimSettings

      /// <summary>
      /// Gets or sets the value of the effect enabled.
      /// </summary>
      [Description("Indicates whether this effect is enabled.")]
      [Category("Values")]
      [DefaultValue (true)]
      [Browsable (true)]
      public bool TrimEnabled
      {
          // Trim enablement mirrors trimUserControl. As with the other effects, the normalizer is
          // written only when it has been attached.
          get
          {
              if (trimUserControl != null)
              {
                  return ( trimUserControl.EffectEnabled);
              }
              return (false);
          }
          set
          {
              if (null != trimUserControl)
              {
                  trimUserControl.EffectEnabled = value;
              }
              if (null != normalizer)
              {
                  normalizer.TrimEnabled = value;
              }
          }
      }
      /// <summary>
      /// Gets or sets the value of the trim factor trackbar.
      /// </summary>
      [Description("The value of the trim factor trackbar.")]
      [Category("Values")]
      [DefaultValue (-30)]
      [Browsable (true)]
      public int TrimNoiseFloor
      {
          // The noise floor sentinel is -1. That is a plausible real setting here, since the
          // DefaultValue attribute itself is -30, so a caller cannot tell the two apart by value
          // alone.
          get
          {
              if (trimUserControl != null)
              {
                  return ( trimUserControl.NoiseFloor);
              }
              return (-1);
          }
          set
          {
              if (null != trimUserControl)
              {
                  trimUserControl.NoiseFloor = value;
              }
              if (null != normalizer)
              {
                  normalizer.NoiseFloor = value;
              }
          }
      }

      #endregion  //  TrimSettings

      #region ResamplerSettings

      /// <summary>
      /// Gets or sets the value of the effect enabled.
      /// </summary>
      [Description("Indicates whether this effect is enabled.")]
      [Category("Values")]
      [DefaultValue (true)]
      [Browsable (true)]
      public bool ResamplerEnabled
      {
          // Resampler enablement. In LoadSettings it can be forced to true regardless of the
          // stored value when the older-OS override applies.
          get
          {
              if (resamplerUserControl != null)
              {
                  return ( resamplerUserControl.EffectEnabled);
              }
              return (false);
          }
          set
          {
              if (null != resamplerUserControl)
              {
                  resamplerUserControl.EffectEnabled = value;
              }
              if (null != normalizer)
              {
                  normalizer.ResamplerEnabled = value;
              }
          }
      }
      /// <summary>
      /// Gets or sets the value of the resampler factor trackbar.
      /// </summary>
      [Description("The value of the resampler factor trackbar.")]
      [Category("Values")]
      [DefaultValue (-30)]
      [Browsable (true)]
      public OutputFormatTypes ResamplerOutputFormat
      {
          // Undefined is returned when there is no resampler control. SaveSettings stores this
          // property as an int, and loadOptionsTabSettings casts it back.
          get
          {
              if (resamplerUserControl != null)
              {
                  return resamplerUserControl.OutputFormat;
              }
              return OutputFormatTypes.Undefined;
          }
          // Assigning a format here updates the control and the normalizer only. The low-pass
          // cutoff maximum follows only when setAudioNormalizerOutputFormat runs, which it does
          // from resamplerUserControl_PropertyChanged and the load paths.
          set
          {
              if (null != resamplerUserControl)
              {
                  resamplerUserControl.OutputFormat = value;
              }
              if (null != normalizer)
              {
                  normalizer.OutputFormat = value;
              }
          }
      }
      #endregion   //   ResamplerSettings

      #region CompressorSettings

      /// <summary>
      /// Gets or sets the value of the effect enabled.
      /// </summary>
      [Description("Indicates whether this effect is enabled.")]
      [Category("Values")]
      [DefaultValue (true)]
      [Browsable (true)]
      public bool CompressorEnabled
      {
          // Compressor enablement. The compressor's Mix value has no property in this block; it
          // reaches the normalizer only through compressorUserControl_PropertyChanged.
          get
          {
              if (compressorUserControl != null)
              {
                  return ( compressorUserControl.EffectEnabled);
              }
              return (false);
          }
          set
          {
              if (null != compressorUserControl)
              {
                  compressorUserControl.EffectEnabled = value;
              }
              if (null != normalizer)
              {
                  normalizer.CompressorEnabled = value;
              }
          }
      }
      /// <summary>
      /// Gets or sets the value of the attack time trackbar.
      /// </summary>
      [Description("The value of the CompressorAttackTime trackbar.")]
      [Category("Values")]
      [DefaultValue (0)]
      [Browsable (true)]
      public double CompressorAttackTime
      {
          // Compressor time values use double and a -1.0 sentinel for a missing control.
          get
          {
              if (compressorUserControl != null)
              {
                  return ( compressorUserControl.AttackTime);
              }
              return (-1.0);
          }
          set
          {
              if (null != compressorUserControl)
              {
                  compressorUserControl.AttackTime = value;
              }
              if (null != normalizer)
              {
                  normalizer.AttackTime = value;
              }
          }
      }
      /// <summary>
      /// Gets or sets the value of the release time trackbar.
      /// </summary>
      [Description("The CompressorReleaseTime value.")]
      [Category("Values")]
      [DefaultValue (0)]
      [Browsable (true)]
      public double CompressorReleaseTime
      {
          get
          {
              if (compressorUserControl != null)
              {
                  return ( compressorUserControl.ReleaseTime);
              }
              return (-1.0);
          }
          set
          {
              if (null != compressorUserControl)
              {
                  compressorUserControl.ReleaseTime = value;
              }
              if (null != normalizer)
              {
                  normalizer.ReleaseTime = value;
              }
          }
      }
      /// <summary>
      /// Gets or sets the value of the make up gain trackbar.
      /// </summary>
      [Description("The CompressorMakeUpGain.")]
      [Category("Values")]
      [DefaultValue (2)]
      [Browsable (true)]
      public double CompressorMakeUpGain
      {
          // Make-up gain is saved under SettingCompressionMakeUpGain and loaded back into
          // normalizer.MakeUpGain, then copied into the control.
          get
          {
              if (compressorUserControl != null)
              {
                  return ( compressorUserControl.MakeUpGain);
              }
              return (-1.0);
          }
          set
          {
              if (null != compressorUserControl)
              {
                  compressorUserControl.MakeUpGain = value;
              }
              if (null != normalizer)
              {
                  normalizer.MakeUpGain = value;
              }
          }
      }
      /// <summary>
      /// Gets or sets the value of the threshold trackbar.
      /// </summary>
      [Description("The CompressorThreshold.")]
      [Category("Values")]
      [DefaultValue (2)]
      [Browsable (true)]
      public double CompressorThreshold
      {
          // The threshold is passed through unchanged. Any range limits belong to the compressor
          // control or the normalizer.
          get
          {
              if (compressorUserControl != null)
              {
                  return ( compressorUserControl.Threshold);
              }
              return (-1.0);
          }
          set
          {
              if (null != compressorUserControl)
              {
                  compressorUserControl.Threshold = value;
              }
              if (null != normalizer)
              {
                  normalizer.Threshold = value;
              }
          }
      }
      /// <summary>
      /// Gets or sets the value of the ratio trackbar.
      /// </summary>
      [Description("The CompressorRatio.")]
      [Category("Values")]
      [DefaultValue (2)]
      [Browsable (true)]
      public double CompressorRatio
      {
          // Ratio follows the same dual write. For example, setting 4.0 stores 4.0 on
          // compressorUserControl and, when attached, on normalizer.Ratio.
          get
          {
              if (compressorUserControl != null)
              {
                  return ( compressorUserControl.Ratio);
              }
              return (-1.0);
          }
          set
          {
              if (null != compressorUserControl)
              {
                  compressorUserControl.Ratio = value;
              }
              if (null != normalizer)
              {
                  normalizer.Ratio = value;
              }
          }
      }

      #endregion   // CompressorSettings

      #region RecordingDelaySettings

      /// <summary>
      /// Gets or sets the value of the effect enabled.
      /// </summary>
      [Description("Indicates whether this effect is enabled.")]
      [Category("Values")]
      [DefaultValue (true)]
      [Browsable (true)]
      public bool RecordingDelayEnabled
      {
          // Recording delay exists only on its child control. Neither this getter nor the setter
          // touches the normalizer.
          get
          {
              if (recordingDelayUserControl != null)
              {
                  return ( recordingDelayUserControl.EffectEnabled);
              }
              return (false);
          }
          set
          {
              if (null != recordingDelayUserControl)
              {
                  recordingDelayUserControl.EffectEnabled = value;
              }
          }
      }
      /// <summary>
      /// Gets or sets the value of the recordingDelay factor trackbar.
      /// </summary>
      [Description("The value of the RecordingDelay factor trackbar.")]
      [Category("Values")]
      [DefaultValue (-30)]
      [Browsable (true)]
      public int RecordingDelay
      {
          // The sentinel -1 is returned only when recordingDelayUserControl is null.
          get
          {
              if (recordingDelayUserControl != null)
              {
                  return ( recordingDelayUserControl.RecordingDelay);
              }
              return (-1);
          }
          // Only the control is updated. The value reaches DataManager when SaveSettings reads it
          // back.
          set
          {
              if (null != recordingDelayUserControl)
              {
                  recordingDelayUserControl.RecordingDelay = value;
              }
          }
      }
      #endregion   //   RecordingDelaySettings

      #region FadeInOutSettings

      /// <summary>
      /// Gets or sets the value of the effect enabled.
      /// </summary>
      [Description("Indicates whether this effect is enabled.")]
      [Category("Values")]
      [DefaultValue (true)]
      [Browsable (true)]
      public bool FadeInOutEnabled
      {
          // Fade settings write both the control and the normalizer here. loadOptionsTabSettings,
          // however, sets only the control.
          get
          {
              if (fadeInOutUserControl != null)
              {
                  return ( fadeInOutUserControl.EffectEnabled);
              }
              return (false);
          }
          set
          {
              if (null != fadeInOutUserControl)
              {
                  fadeInOutUserControl.EffectEnabled = value;
              }
              if (null != normalizer)
              {
                  normalizer.FadeInOutEnabled = value;
              }
          }
      }
      /// <summary>
      /// Gets or sets the value of the fadeIn factor trackbar.
      /// </summary>
      [Description("The value of the FadeIn factor trackbar.")]
      [Category("Values")]
      [DefaultValue (-30)]
      [Browsable (true)]
      public int FadeIn
      {
          // The fade-in value comes from fadeInOutUserControl, with -1 when that control is
          // missing.
          get
          {
              if (fadeInOutUserControl != null)
              {
                  return ( fadeInOutUserControl.FadeIn);
              }
              return (-1);
          }
          set
          {
              if (null != fadeInOutUserControl)
              {
                  fadeInOutUserControl.FadeIn = value;
              }
              if (null != normalizer)
              {
                  normalizer.FadeIn = value;
              }
          }
      }
      /// <summary>
      /// Gets or sets the value of the fadeOut factor trackbar.
      /// </summary>
      [Description("The value of the FadeOut factor trackbar.")]
      [Category("Values")]
      [DefaultValue (-30)]
      [Browsable (true)]
      public int FadeOut
      {
          // Fade-out follows the same pattern as FadeIn.
          get
          {
              if (fadeInOutUserControl != null)
              {
                  return ( fadeInOutUserControl.FadeOut);
              }
              return (-1);
          }
          set
          {
              if (null != fadeInOutUserControl)
              {
                  fadeInOutUserControl.FadeOut = value;
              }
              if (null != normalizer)
              {
                  normalizer.FadeOut = value;
              }
          }
      }
      #endregion   //   FadeInOutSettings

      #endregion    // Class Properties

	  #region Constructors

      /// <summary>
      /// Constructor
      /// </summary>
      public UserControlNormalizerSettings()
        {
            // The order matters. InitializeComponent creates the child controls, initializeLocale
            // needs them to exist, and initializeProperties builds the event delegates that the
            // Normalizer setter later subscribes.
            string methodName   = className + "::UserControlNormalizerSettings";
			Debugging.TRACE_EVENT(TraceEventType.Verbose,16,methodName);
            InitializeComponent();
            initializeLocale();
            initializeProperties();
        }

      #endregion // Constructors
	
	  #region Methods

	  #region Public Methods

      /// <summary>
      /// Loads any suer settings.
      /// </summary>
      protected void LoadSettings()
      {
          // Runs from OnLoad. It first applies the stored settings, then optionally overrides the
          // resampler and low-pass filter on older Windows versions.
          string methodName = className + "::LoadSettings";
          Debugging.TRACE_EVENT(TraceEventType.Verbose,16,methodName);
          try
          {
              loadOptionsTabSettings();

              // Override settings for OS < Windows Vista (6)
              useXpDefaults = Properties.Settings.Default.SettingUseXpDefaults;
              // Both conditions must hold. A true setting on Windows 6 or later, or any OS with
              // the setting false, leaves the stored values as loaded.
              if ((true == useXpDefaults) && (Environment.OSVersion.Version.Major < 6))
              {
                  // Only an off resampler is switched on. The control is updated first and then
                  // the normalizer, so both show true.
                  if (false == normalizer.ResamplerEnabled)
                  {
                      resamplerUserControl.EffectEnabled = true;
                      normalizer.ResamplerEnabled = true;
                  }
                  // The check uses the control's format rather than the normalizer's. The helper
                  // runs first so that, for 44100 Hz output, the low-pass cutoff maximum becomes
                  // 22050 before the control's format changes.
                  if (OutputFormatTypes.PCM16_44100_Mono != resamplerUserControl.OutputFormat)
                  {
                      setAudioNormalizerOutputFormat(OutputFormatTypes.PCM16_44100_Mono);
                      resamplerUserControl.OutputFormat = OutputFormatTypes.PCM16_44100_Mono;
                  }
                  // The resampler control is disabled whether or not any value had to be changed
                  // above.
                  resamplerUserControl.Disable();

                  // The low-pass filter is switched off in the normalizer first, and the control
                  // then mirrors the normalizer's resulting flag.
                  if (true == normalizer.LowPassFilterEnabled)
                  {
                      normalizer.LowPassFilterEnabled = false;
                      filterBaseUserControlLpf.EffectEnabled = normalizer.LowPassFilterEnabled;
                  }
                  filterBaseUserControlLpf.Disable();
              }
          }
          catch (Exception ex)
          {
              // Any exception, including one from a normalizer that was never assigned, is traced
              // and swallowed. Steps after the failing one simply do not run.
              Debugging.TRACE_EVENT (TraceEventType.Error,2,
                  methodName + ": Error loading settings: " + ex.ToString());
          }     
      }

      /// <summary>
      /// Saves the user settings.
      /// </summary>
      protected void SaveSettings()
      {
          // Called from dispose(). It persists whatever the child controls currently show.
          string methodName = className + "::SaveSettings";
          Debugging.TRACE_EVENT(TraceEventType.Verbose,16,methodName);
          try
          {
              // Values are read through this class's properties, so they come from the child
              // controls, not from the normalizer. A missing control would save its sentinel value
              // instead.
              DataManager.Instance.SettingLowPassFilterEnabled                = LowPassFilterEnabled;
              DataManager.Instance.SettingLowPassFilterCutoffFrequency        = LowPassFilterCutoffFrequency;
              DataManager.Instance.SettingLowPassFilterQ                      = LowPassFilterQ;
              DataManager.Instance.SettingLowPassFilterCount                  = LowPassFilterCount;

              DataManager.Instance.SettingHighPassFilterEnabled               = HighPassFilterEnabled;
              DataManager.Instance.SettingHighPassFilterCutoffFrequency       = HighPassFilterCutoffFrequency;
              DataManager.Instance.SettingHighPassFilterQ                     = HighPassFilterQ;
              DataManager.Instance.SettingHighPassFilterCount                 = HighPassFilterCount;

              DataManager.Instance.SettingNormalizerEnabled                   = NormalizerEnabled;
              DataManager.Instance.SettingNormalizerFactor                    = NormalizerFactor;

              DataManager.Instance.SettingTrimEnabled                         = TrimEnabled;
              DataManager.Instance.SettingTrimNoiseFloor                      = TrimNoiseFloor;

              DataManager.Instance.SettingResamplerEnabled                    = ResamplerEnabled;
              // The enum is stored as its int value. loadOptionsTabSettings casts it back to
              // OutputFormatTypes.
              DataManager.Instance.SettingResamplerOutputFormat               = (int)ResamplerOutputFormat;

              DataManager.Instance.SettingCompressionMakeUpGain               = CompressorMakeUpGain;
              DataManager.Instance.SettingCompressionEnabled                  = CompressorEnabled;
              DataManager.Instance.SettingCompressorRatio                     = CompressorRatio;
              DataManager.Instance.SettingCompressorThreshold                 = CompressorThreshold;
              DataManager.Instance.SettingCompressorAttackTime                = CompressorAttackTime;
              DataManager.Instance.SettingCompressorReleaseTime               = CompressorReleaseTime;

              DataManager.Instance.SettingRecordingDelayEnabled               = RecordingDelayEnabled;
              DataManager.Instance.SettingRecordingDelay                      = RecordingDelay;

              DataManager.Instance.SettingFadeInOutEnabled                    = FadeInOutEnabled;
              DataManager.Instance.SettingFadeIn                              = FadeIn;
              DataManager.Instance.SettingFadeOut                             = FadeOut;
                
              // All fields are assigned before a single Save. If an earlier assignment throws, the
              // catch below skips Save and nothing is persisted.
              DataManager.Instance.Save();
          }
          catch (Exception ex)
          {
              Debugging.TRACE_EVENT (TraceEventType.Error,2,
                  methodName + ": Error saving settings: " + ex.ToString());
          }     
      }

      #endregion  // Public Methods

	  #region Protected Methods

      /// <summary>
      /// base.OnLoad raises the Load event first, so Load subscribers run before the stored
      /// settings are applied.
      /// </summary>
      protected override void OnLoad(EventArgs e)
      {
          string methodName = className + "::OnLoad";
          Debugging.TRACE_EVENT (TraceEventType.Verbose,16,methodName);
          base.OnLoad(e);
          LoadSettings();
      }

      #endregion  // Protected Methods

	  #region Private Methods

      /// <summary>
      /// Replaces the designer's hard-coded names and descriptions with strings from the resource
      /// manager. It must run after InitializeComponent, since every control referenced here is
      /// created there.
      /// </summary>
      private void initializeLocale()
      {
          // The fade and compressor controls receive only a localized name. Their descriptions
          // stay as set by the designer.
          fadeInOutUserControl.EffectName                       = CommonControls.StringResourceManager.GetString("StringFadeInOutEffectName");
          recordingDelayUserControl.EffectName                  = CommonControls.StringResourceManager.GetString("StringRecordingDelay");
          recordingDelayUserControl.EffectDescription           = CommonControls.StringResourceManager.GetString("StringRecordingDelayEffectDescription");
          normalizerUserControl.EffectName                      = CommonControls.StringResourceManager.GetString("StringNormalizerEffectName");
          normalizerUserControl.EffectDescription               = CommonControls.StringResourceManager.GetString("StringNormalizerEffectDescription");
          trimUserControl.EffectName                            = CommonControls.StringResourceManager.GetString("StringTrimEffectName");
          trimUserControl.EffectDescription                     = CommonControls.StringResourceManager.GetString("StringTrimEffectDescription");
          resamplerUserControl.EffectName                       = CommonControls.StringResourceManager.GetString("StringReSamplerEffectName");
          resamplerUserControl.EffectDescription                = CommonControls.StringResourceManager.GetString("StringReSamplerEffectDescription");
          filterBaseUserControlHpf.EffectName                   = CommonControls.StringResourceManager.GetString("StringHPFEffectName");
          filterBaseUserControlHpf.EffectDescription            = CommonControls.StringResourceManager.GetString("StringHPFEffectDescription");
          filterBaseUserControlLpf.EffectName                   = CommonControls.StringResourceManager.GetString("StringLPFEffectName");
          filterBaseUserControlLpf.EffectDescription            = CommonControls.StringResourceManager.GetString("StringLPFEffectDescription");
          compressorUserControl.EffectName                      = CommonControls.StringResourceManager.GetString("StringCompressorEffectName");
      }

      /// <summary>
      /// Creates the delegates once, so the same instances are used for every subscription made by
      /// the Normalizer setter.
      /// </summary>
      private void initializeProperties()
      {
          string methodName  = className + "::initializeProperties";
          Debugging.TRACE_EVENT(TraceEventType.Verbose,16,methodName);

          eventHandlerProgressChanged     = new ProgressChangedEventHandler(backgroundWorkerNormalize_ProgressChanged);
          eventHandlerRunWorkerCompleted  = new RunWorkerCompletedEventHandler(backgroundWorkerNormalize_RunWorkerCompleted);
      }

      /// <summary>
      /// Runs from Dispose(bool) so that the current UI values are saved as the control is torn
      /// down.
      /// </summary>
      private void dispose()
      {
          string methodName  = className + "::dispose";
          Debugging.TRACE_EVENT(TraceEventType.Verbose,16,methodName);

          SaveSettings();
     }

      /// <summary>
      /// For each effect, the stored value goes into the normalizer first and the control then
      /// copies the normalizer's value. The UI therefore shows what the normalizer holds after
      /// assignment. This is called from LoadSettings and from restore defaults.
      /// </summary>
      private void loadOptionsTabSettings()
      {
          string methodName = className + "::loadOptionsTabSettings";
          Debugging.TRACE_EVENT(TraceEventType.Verbose,16,methodName);

          // Resampler
          normalizer.ResamplerEnabled       = DataManager.Instance.SettingResamplerEnabled;
          // The resampler block runs before the low-pass block. The output format sets the
          // low-pass cutoff maximum, so the stored cutoff below is applied against the range for
          // that format.
          resamplerUserControl.EffectEnabled= normalizer.ResamplerEnabled;
          
          // The helper is used instead of a direct assignment so the low-pass maximum is
          // recomputed from the new output sample rate.
          setAudioNormalizerOutputFormat((OutputFormatTypes)DataManager.Instance.SettingResamplerOutputFormat);
          resamplerUserControl.OutputFormat = normalizer.OutputFormat;

          // LPF
          normalizer.LowPassFilterEnabled               = DataManager.Instance.SettingLowPassFilterEnabled;
          filterBaseUserControlLpf.EffectEnabled        = normalizer.LowPassFilterEnabled;

          normalizer.LowPassFilterCutoffFrequency       = DataManager.Instance.SettingLowPassFilterCutoffFrequency;
          filterBaseUserControlLpf.FilterCutoffFrequency= normalizer.LowPassFilterCutoffFrequency;

          normalizer.LowPassFilterQ                     = DataManager.Instance.SettingLowPassFilterQ;
          filterBaseUserControlLpf.FilterQ              = normalizer.LowPassFilterQ;

          normalizer.LowPassFilterCount                 = DataManager.Instance.SettingLowPassFilterCount;
          filterBaseUserControlLpf.FilterCount          = normalizer.LowPassFilterCount;

          // HPF
          normalizer.HighPassFilterEnabled              = DataManager.Instance.SettingHighPassFilterEnabled;
          filterBaseUserControlHpf.EffectEnabled        = normalizer.HighPassFilterEnabled;

          normalizer.HighPassFilterCutoffFrequency      = DataManager.Instance.SettingHighPassFilterCutoffFrequency;
          filterBaseUserControlHpf.FilterCutoffFrequency= normalizer.HighPassFilterCutoffFrequency;

          normalizer.HighPassFilterQ                    = DataManager.Instance.SettingHighPassFilterQ;
          filterBaseUserControlHpf.FilterQ              = normalizer.HighPassFilterQ;

          normalizer.HighPassFilterCount                = DataManager.Instance.SettingHighPassFilterCount;
          filterBaseUserControlHpf.FilterCount          = normalizer.HighPassFilterCount;

          // Normalizer
          normalizer.NormalizerEnabled                  = DataManager.Instance.SettingNormalizerEnabled;
          normalizerUserControl.EffectEnabled           = normalizer.NormalizerEnabled;
          
          normalizer.NormalizerFactor                   = DataManager.Instance.SettingNormalizerFactor;
          normalizerUserControl.NormalizerFactor        = normalizer.NormalizerFactor;

          // TRIM
          normalizer.TrimEnabled                        = DataManager.Instance.SettingTrimEnabled;
          trimUserControl.EffectEnabled                 = normalizer.TrimEnabled;

          normalizer.NoiseFloor                         = DataManager.Instance.SettingTrimNoiseFloor;
          trimUserControl.NoiseFloor                    = normalizer.NoiseFloor;

          // Compressor
          normalizer.CompressorEnabled                  = DataManager.Instance.SettingCompressionEnabled;
          compressorUserControl.EffectEnabled           = normalizer.CompressorEnabled;

          normalizer.MakeUpGain                         = DataManager.Instance.SettingCompressionMakeUpGain;
          compressorUserControl.MakeUpGain              = normalizer.MakeUpGain;

          normalizer.Ratio                              = DataManager.Instance.SettingCompressorRatio;
          compressorUserControl.Ratio                   = normalizer.Ratio;

          normalizer.Threshold                          = DataManager.Instance.SettingCompressorThreshold;
          compressorUserControl.Threshold               = normalizer.Threshold;

          normalizer.AttackTime                         = DataManager.Instance.SettingCompressorAttackTime;
          compressorUserControl.AttackTime              = normalizer.AttackTime;

          normalizer.ReleaseTime                        = DataManager.Instance.SettingCompressorReleaseTime;
          compressorUserControl.ReleaseTime             = normalizer.ReleaseTime;

          // Recording Delay
          recordingDelayUserControl.EffectEnabled       = DataManager.Instance.SettingRecordingDelayEnabled;
          // Recording delay and, below, fade values go straight from DataManager to their
          // controls. The normalizer is not written in this method for either.
          recordingDelayUserControl.RecordingDelay      = DataManager.Instance.SettingRecordingDelay;

          // Fade In / Out
          fadeInOutUserControl.EffectEnabled            = DataManager.Instance.SettingFadeInOutEnabled;
          fadeInOutUserControl.FadeIn                   = DataManager.Instance.SettingFadeIn;
          fadeInOutUserControl.FadeOut                  = DataManager.Instance.SettingFadeOut;
      }

      /// <summary>
      /// Sets the output format, then derives the low-pass cutoff maximum from the normalizer's
      /// resulting sample rate.
      /// </summary>
      private void setAudioNormalizerOutputFormat(OutputFormatTypes outputFormat)
      {
          string methodName  = className + "::setAudioNormalizerOutputFormat";
          Debugging.TRACE_EVENT(TraceEventType.Verbose,16,methodName);
          normalizer.OutputFormat = outputFormat;

          // Half the output sample rate, truncated to int. For example, 44100 gives 22050, and
          // 11025 gives 5512.
          int lpfCutoffFrequency = (int)(normalizer.OutputSampleRate / 2);
          // The maximum is written only when it differs from the current one, so a repeated call
          // with the same format leaves the control untouched.
          if (lpfCutoffFrequency != filterBaseUserControlLpf.FilterCutoffFrequencyMaximum)
          {
              filterBaseUserControlLpf.FilterCutoffFrequencyMaximum = lpfCutoffFrequency;
          }

      }

      /// <summary>
      /// Subscribed to the normalizer's ProgressChanged in the Normalizer setter. It only traces
      /// the call.
      /// </summary>
      void backgroundWorkerNormalize_ProgressChanged(object sender, ProgressChangedEventArgs e)
      {
          string methodName  = className + "::backgroundWorkerNormalize_ProgressChanged";
          Debugging.TRACE_EVENT(TraceEventType.Verbose,16,methodName);
      }

      /// <summary>
      /// Subscribed to the normalizer's RunWorkerCompleted. Like the progress handler, it only
      /// traces.
      /// </summary>
      void backgroundWorkerNormalize_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
      {
          string methodName  = className + "::backgroundWorkerNormalize_RunWorkerCompleted";
          Debugging.TRACE_EVENT(TraceEventType.Verbose,16,methodName);
      }

      /// <summary>
      /// Every PropertyChanged handler ignores which property changed and copies all of the
      /// control's values. Each one returns early while no normalizer is attached, so edits made
      /// before attachment are not forwarded.
      /// </summary>
      private void resamplerUserControl_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
      {
          string methodName  = className + "::resamplerUserControl_PropertyChanged";
          Debugging.TRACE_EVENT(TraceEventType.Verbose,16,methodName);
          if (null == normalizer)
          {
              return;
          }
          normalizer.ResamplerEnabled       = resamplerUserControl.EffectEnabled;
          // Going through the helper keeps the low-pass cutoff maximum at half the newly selected
          // output rate.
          setAudioNormalizerOutputFormat(resamplerUserControl.OutputFormat);
      }

      private void normalizerUserControl_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
      {
          string methodName  = className + "::normalizerUserControl_PropertyChanged";
          Debugging.TRACE_EVENT(TraceEventType.Verbose,16,methodName);
          if (null == normalizer)
          {
              return;
          }
          // Both normalizer values are copied on any change to either one.
          normalizer.NormalizerEnabled      = normalizerUserControl.EffectEnabled;
          normalizer.NormalizerFactor       = normalizerUserControl.NormalizerFactor;
      }

      private void trimUserControl_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
      {
          string methodName  = className + "::trimUserControl_PropertyChanged";
          Debugging.TRACE_EVENT(TraceEventType.Verbose,16,methodName);
          if (null == normalizer)
          {
              return;
          }
          // Copies enablement and noise floor together from the trim control.
          normalizer.TrimEnabled            = trimUserControl.EffectEnabled;
          normalizer.NoiseFloor             = trimUserControl.NoiseFloor;
      }

      private void compressorUserControl_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
      {
          string methodName  = className + "::compressorUserControl_PropertyChanged";
          Debugging.TRACE_EVENT(TraceEventType.Verbose,16,methodName);
          if (null == normalizer)
          {
              return;
          }
          normalizer.CompressorEnabled      = compressorUserControl.EffectEnabled;
          normalizer.AttackTime             = compressorUserControl.AttackTime;
          normalizer.ReleaseTime            = compressorUserControl.ReleaseTime;
          normalizer.MakeUpGain             = compressorUserControl.MakeUpGain;
          normalizer.Ratio                  = compressorUserControl.Ratio;
          normalizer.Threshold              = compressorUserControl.Threshold;
          // Mix is forwarded only here. This class has no public property for it, and it is
          // neither loaded nor saved.
          normalizer.Mix                    = compressorUserControl.Mix;
      }

      private void filterBaseUserControlLpf_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
      {
          string methodName  = className + "::filterBaseUserControlLpf_PropertyChanged";
          Debugging.TRACE_EVENT(TraceEventType.Verbose,16,methodName);
          if (null == normalizer)
          {
              return;
          }
          // Copies all four low-pass values at once. The cutoff sent here is whatever the control
          // holds within its current maximum.
          normalizer.LowPassFilterEnabled       = filterBaseUserControlLpf.EffectEnabled;
          normalizer.LowPassFilterCutoffFrequency= filterBaseUserControlLpf.FilterCutoffFrequency;
          normalizer.LowPassFilterQ             = filterBaseUserControlLpf.FilterQ;
          normalizer.LowPassFilterCount         = filterBaseUserControlLpf.FilterCount;
      }

      private void filterBaseUserControlHpf_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
      {
          string methodName  = className + "::filterBaseUserControlHpf_PropertyChanged";
          Debugging.TRACE_EVENT(TraceEventType.Verbose,16,methodName);
          if (null == normalizer)
          {
              return;
          }
          // The high-pass counterpart; all four values are copied on any change.
          normalizer.HighPassFilterEnabled      = filterBaseUserControlHpf.EffectEnabled;
          normalizer.HighPassFilterCutoffFrequency= filterBaseUserControlHpf.FilterCutoffFrequency;
          normalizer.HighPassFilterQ            = filterBaseUserControlHpf.FilterQ;
          normalizer.HighPassFilterCount        = filterBaseUserControlHpf.FilterCount;
      }

      private void fadeInOutUserControl_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
      {
          string methodName  = className + "::fadeInOutUserControl_PropertyChanged";
          Debugging.TRACE_EVENT(TraceEventType.Verbose,16,methodName);
          if (null == normalizer)
          {
              return;
          }
          // This is the path by which fade values the user edits reach the normalizer.
          normalizer.FadeInOutEnabled           = fadeInOutUserControl.EffectEnabled;
          normalizer.FadeIn                     = fadeInOutUserControl.FadeIn;
          normalizer.FadeOut                    = fadeInOutUserControl.FadeOut;
      }

      /// <summary>
      /// Only traces. Recording delay changes are persisted later through SaveSettings.
      /// </summary>
      private void recordingDelayUserControl_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
      {
          string methodName  = className + "::recordingDelayUserControl_PropertyChanged";
          Debugging.TRACE_EVENT(TraceEventType.Verbose,16,methodName);
      }

      private void toolStripStatusLabelRestoreDefaults_Click(object sender, EventArgs e)
      {
          string methodName  = className + "::toolStripStatusLabelRestoreDefaults_Click";
          Debugging.TRACE_EVENT(TraceEventType.Verbose,16,methodName);

          // The prompt and caption are literal strings, unlike the effect names localized in
          // initializeLocale.
          string message                = "You are about to overwrite the current options with the default option. Do you want to proceed?";
          string caption                = "Restore Defaults";
          MessageBoxIcon messageBoxIcon = System.Windows.Forms.MessageBoxIcon.Question;
          MessageBoxButtons buttons     = System.Windows.Forms.MessageBoxButtons.YesNoCancel;
          DialogResult dlgResults       = ShowMessageDialog(message,caption,buttons,messageBoxIcon);
          // No and Cancel are treated the same; either leaves the settings untouched.
          if (dlgResults != DialogResult.Yes)
          {
              return;
          }          

          // Reset the settings
          NAudio.DataManager.Instance.Reset();
          // After Reset, reloading pushes the default values into the normalizer and the controls,
          // and the following Save persists them. The older-OS override in LoadSettings is not
          // reapplied by this path.
          loadOptionsTabSettings();
          NAudio.DataManager.Instance.Save();
      }

      #endregion  // Private Methods

#region Component Designer generated code

      /// <summary>
      /// Designer-created child controls. initializeLocale, the properties and the handlers
      /// dereference them, and they are valid from InitializeComponent onward.
      /// </summary>
      private System.Windows.Forms.Panel panelOptions;
      private FadeInOutUserControl fadeInOutUserControl;
      private RecordingDelayUserControl recordingDelayUserControl;
      private NormalizerUserControl normalizerUserControl;
      private TrimUserControl trimUserControl;
      private ResamplerUserControl resamplerUserControl;
      private FilterBaseUserControl filterBaseUserControlHpf;
      private FilterBaseUserControl filterBaseUserControlLpf;
      private CompressorUserControl compressorUserControl;

      /// <summary> 
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.IContainer components = null;

      /// <summary> 
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose( bool disposing )
      {
          // Releases designer components only when called with disposing true.
          if( disposing && (components != null) )
          {
              components.Dispose();
          }
          base.Dispose( disposing );
          // Runs after base.Dispose and regardless of the disposing flag. SaveSettings therefore
          // reads the child controls' values at the very end of teardown.
          dispose();
      }

      /// <summary> 
      /// Required method for Designer support - do not modify 
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
          System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserControlNormalizerSettings));
          this.panelOptions = new System.Windows.Forms.Panel();
          this.fadeInOutUserControl = new FadeInOutUserControl();
          this.recordingDelayUserControl = new RecordingDelayUserControl();
          this.normalizerUserControl = new NormalizerUserControl();
          this.trimUserControl = new TrimUserControl();
          this.resamplerUserControl = new ResamplerUserControl();
          this.filterBaseUserControlHpf = new FilterBaseUserControl();
          this.filterBaseUserControlLpf = new FilterBaseUserControl();
          this.compressorUserControl = new CompressorUserControl();
          this.PanelMain.SuspendLayout();
          this.panelOptions.SuspendLayout();
          this.SuspendLayout();
          // 
          // PanelMain
          // 
          this.PanelMain.Controls.Add(this.panelOptions);
          this.PanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
          this.PanelMain.Size = new System.Drawing.Size(433, 1118);
          // 
          // panelOptions
          // 
          this.panelOptions.Controls.Add(this.fadeInOutUserControl);
          this.panelOptions.Controls.Add(this.recordingDelayUserControl);
          this.panelOptions.Controls.Add(this.normalizerUserControl);
          this.panelOptions.Controls.Add(this.trimUserControl);
          this.panelOptions.Controls.Add(this.resamplerUserControl);
          this.panelOptions.Controls.Add(this.filterBaseUserControlHpf);
          this.panelOptions.Controls.Add(this.filterBaseUserControlLpf);
          this.panelOptions.Controls.Add(this.compressorUserControl);
          this.panelOptions.Dock = System.Windows.Forms.DockStyle.Top;
          this.panelOptions.Location = new System.Drawing.Point(0, 0);
          this.panelOptions.Margin = new System.Windows.Forms.Padding(2);
          this.panelOptions.Name = "panelOptions";
          this.panelOptions.Size = new System.Drawing.Size(433, 1115);
          this.panelOptions.TabIndex = 10;
          // 
          // fadeInOutUserControl
          // 
          this.fadeInOutUserControl.AutoSize = true;
          this.fadeInOutUserControl.BackColor = System.Drawing.Color.Transparent;
          this.fadeInOutUserControl.EffectDescription = ((string)(resources.GetObject("fadeInOutUserControl.EffectDescription")));
          this.fadeInOutUserControl.EffectEnabled = false;
          this.fadeInOutUserControl.EffectName = "Fade In/Out";
          this.fadeInOutUserControl.Location = new System.Drawing.Point(4, 938);
          this.fadeInOutUserControl.Name = "fadeInOutUserControl";
          this.fadeInOutUserControl.Size = new System.Drawing.Size(416, 176);
          this.fadeInOutUserControl.TabIndex = 8;
          this.fadeInOutUserControl.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.fadeInOutUserControl_PropertyChanged);
          // 
          // recordingDelayUserControl
          // 
          this.recordingDelayUserControl.AutoSize = true;
          this.recordingDelayUserControl.BackColor = System.Drawing.Color.Transparent;
          this.recordingDelayUserControl.EffectDescription = "Delay after microphone button is pressed before recording starts.";
          this.recordingDelayUserControl.EffectEnabled = false;
          this.recordingDelayUserControl.EffectName = "Recording Delay";
          this.recordingDelayUserControl.Location = new System.Drawing.Point(5, 848);
          this.recordingDelayUserControl.Margin = new System.Windows.Forms.Padding(2);
          this.recordingDelayUserControl.Name = "recordingDelayUserControl";
          this.recordingDelayUserControl.Size = new System.Drawing.Size(419, 87);
          this.recordingDelayUserControl.TabIndex = 7;
          this.recordingDelayUserControl.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.recordingDelayUserControl_PropertyChanged);
          // 
          // normalizerUserControl
          // 
          this.normalizerUserControl.AutoSize = true;
          this.normalizerUserControl.BackColor = System.Drawing.Color.Transparent;
          this.normalizerUserControl.EffectDescription = "Peak normalization changes the gain to bring the highest sample value to a given" +
              " level.";
          this.normalizerUserControl.EffectEnabled = false;
          this.normalizerUserControl.EffectName = "Normalizer";
          this.normalizerUserControl.Location = new System.Drawing.Point(4, 165);
          this.normalizerUserControl.Margin = new System.Windows.Forms.Padding(2);
          this.normalizerUserControl.Name = "normalizerUserControl";
          this.normalizerUserControl.Size = new System.Drawing.Size(419, 117);
          this.normalizerUserControl.TabIndex = 3;
          this.normalizerUserControl.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.normalizerUserControl_PropertyChanged);
          // 
          // trimUserControl
          // 
          this.trimUserControl.AutoSize = true;
          this.trimUserControl.BackColor = System.Drawing.Color.Transparent;
          this.trimUserControl.EffectDescription = "Removes silence from the beginning and end of audo.";
          this.trimUserControl.EffectEnabled = false;
          this.trimUserControl.EffectName = "Trim";
          this.trimUserControl.Location = new System.Drawing.Point(4, 77);
          this.trimUserControl.Margin = new System.Windows.Forms.Padding(2);
          this.trimUserControl.Name = "trimUserControl";
          this.trimUserControl.Size = new System.Drawing.Size(420, 84);
          this.trimUserControl.TabIndex = 2;
          this.trimUserControl.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.trimUserControl_PropertyChanged);
          // 
          // resamplerUserControl
          // 
          this.resamplerUserControl.AutoSize = true;
          this.resamplerUserControl.BackColor = System.Drawing.Color.Transparent;
          this.resamplerUserControl.EffectDescription = "Convert the input format to the specified output format.";
          this.resamplerUserControl.EffectEnabled = false;
          this.resamplerUserControl.EffectName = "Re-sampler";
          this.resamplerUserControl.Location = new System.Drawing.Point(4, 5);
          this.resamplerUserControl.Margin = new System.Windows.Forms.Padding(2);
          this.resamplerUserControl.Name = "resamplerUserControl";
          this.resamplerUserControl.OutputFormat = NAudio.Telvotec.Dsp.OutputFormatTypes.PCM16_44100_Mono;
          this.resamplerUserControl.Size = new System.Drawing.Size(420, 68);
          this.resamplerUserControl.TabIndex = 1;
          this.resamplerUserControl.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.resamplerUserControl_PropertyChanged);
          // 
          // filterBaseUserControlHpf
          // 
          this.filterBaseUserControlHpf.AutoSize = true;
          this.filterBaseUserControlHpf.BackColor = System.Drawing.Color.Transparent;
          this.filterBaseUserControlHpf.EffectDescription = "Run the input audio signal through a high pass filter.";
          this.filterBaseUserControlHpf.EffectEnabled = false;
          this.filterBaseUserControlHpf.EffectName = "High Pass Filter";
          this.filterBaseUserControlHpf.FilterCount = 1;
          this.filterBaseUserControlHpf.FilterCutoffFrequency = 260;
          this.filterBaseUserControlHpf.FilterCutoffFrequencyMaximum = 1000;
          this.filterBaseUserControlHpf.FilterCutoffFrequencyMinimum = 1;
          this.filterBaseUserControlHpf.FilterQ = 0.85F;
          this.filterBaseUserControlHpf.Location = new System.Drawing.Point(4, 698);
          this.filterBaseUserControlHpf.Margin = new System.Windows.Forms.Padding(2);
          this.filterBaseUserControlHpf.Name = "filterBaseUserControlHpf";
          this.filterBaseUserControlHpf.Size = new System.Drawing.Size(420, 146);
          this.filterBaseUserControlHpf.TabIndex = 6;
          this.filterBaseUserControlHpf.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.filterBaseUserControlHpf_PropertyChanged);
          // 
          // filterBaseUserControlLpf
          // 
          this.filterBaseUserControlLpf.AutoSize = true;
          this.filterBaseUserControlLpf.BackColor = System.Drawing.Color.Transparent;
          this.filterBaseUserControlLpf.EffectDescription = "Run the input audio signal through a low pass filter.";
          this.filterBaseUserControlLpf.EffectEnabled = false;
          this.filterBaseUserControlLpf.EffectName = "Low Pass Filter";
          this.filterBaseUserControlLpf.FilterCount = 1;
          this.filterBaseUserControlLpf.FilterCutoffFrequency = 260;
          this.filterBaseUserControlLpf.FilterCutoffFrequencyMaximum = 1000;
          this.filterBaseUserControlLpf.FilterCutoffFrequencyMinimum = 1;
          this.filterBaseUserControlLpf.FilterQ = 0.71F;
          this.filterBaseUserControlLpf.Location = new System.Drawing.Point(4, 548);
          this.filterBaseUserControlLpf.Margin = new System.Windows.Forms.Padding(2);
          this.filterBaseUserControlLpf.Name = "filterBaseUserControlLpf";
          this.filterBaseUserControlLpf.Size = new System.Drawing.Size(420, 146);
          this.filterBaseUserControlLpf.TabIndex = 5;
          this.filterBaseUserControlLpf.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.filterBaseUserControlLpf_PropertyChanged);
          // 
          // compressorUserControl
          // 
          this.compressorUserControl.BackColor = System.Drawing.Color.Transparent;
          this.compressorUserControl.Location = new System.Drawing.Point(4, 286);
          this.compressorUserControl.Margin = new System.Windows.Forms.Padding(2);
          this.compressorUserControl.Name = "compressorUserControl";
          this.compressorUserControl.Size = new System.Drawing.Size(420, 258);
          this.compressorUserControl.TabIndex = 4;
          this.compressorUserControl.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.compressorUserControl_PropertyChanged);
          // 
          // UserControlNormalizerSettings
          // 
          this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
          this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
          this.Name = "UserControlNormalizerSettings";
          this.Size = new System.Drawing.Size(433, 1118);
          this.PanelMain.ResumeLayout(false);
          this.panelOptions.ResumeLayout(false);
          this.panelOptions.PerformLayout();
          this.ResumeLayout(false);

      }

#endregion    // Component Designer generated code

	  #endregion   // Methods

    }
}
