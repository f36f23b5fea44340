/*
 * A dialog that loads stored audio-processing settings into a shared Normalizer and a set of
 * effect user controls, then keeps the Normalizer in step while the user edits.
 * LoadOptionsAndSettings writes each stored value into audioNormalizer first and reads it back
 * from audioNormalizer into the matching control, so the control shows what the Normalizer holds.
 * Each control's PropertyChanged event, wired in InitializeComponent, runs a handler that copies
 * all of that control's values into audioNormalizer, whichever property changed. The caller must
 * assign audioNormalizer before loading or showing the dialog, because no method here creates it.
 * The chosen output format also caps the low pass cutoff at half the output sample rate.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

using CommonControls.Forms;
using CommonLibrary;

using NAudio.Telvotec.Dsp;
using NAudioControls.UserControls.Dsp;

namespace WelveVel
{
    /// <summary>
    /// Handlers write to audioNormalizer as soon as a control changes, whichever button later
    /// closes the dialog; only RestoreDefaults saves settings here.
    /// </summary>
    public class FormNormalizerOptions : DialogBase
    {
        /// <summary>
        /// Prefixed to each method's funcName in trace messages, giving text such as
        /// "FormOptions::RestoreDefaults".
        /// </summary>
        private String className = "FormOptions";

        /// <summary>
        /// Disposed in Dispose only when non-null; InitializeComponent here does not assign it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Shared Normalizer that every method reads or writes without a null check, so it must be
        /// assigned before LoadOptionsAndSettings, RestoreDefaults or any control event runs.
        /// </summary>
        public Normalizer audioNormalizer;

        /// <summary>
        /// Set only by LoadOptionsAndSettings from the stored settings; the fade handler writes to
        /// audioNormalizer directly, so after user edits these still hold the loaded values.
        /// </summary>
        public int fadeIn;
        public int fadeOut;
        
        public FormNormalizerOptions()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Order matters: the output format is applied before the low pass cutoff is loaded, so the
        /// cutoff control's maximum already matches the new sample rate when the stored cutoff is
        /// assigned. The recording delay goes only to its control, because audioNormalizer takes no
        /// delay value here.
        /// </summary>
        public void LoadOptionsAndSettings()
        {
            // Debug message
            string funcName = "::LoadOptionsAndSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);

            // Determine Resampler value and update the user interface
            this.audioNormalizer.ResamplerEnabled = Properties.Settings.Default.SettingResamplerEnabled;
            this.resamplerUserControl.EffectEnabled = this.audioNormalizer.ResamplerEnabled;
            // The stored setting is an integer cast to OutputFormatTypes; going through
            // setAudioNormalizerOutputFormat updates the low pass cutoff limit as well as the
            // Normalizer.
            setAudioNormalizerOutputFormat((OutputFormatTypes)Properties.Settings.Default.SettingOutputFormat);
            this.resamplerUserControl.OutputFormat = this.audioNormalizer.OutputFormat;

            // Determine lowpass filter value and update the user interface
            this.audioNormalizer.LowPassFilterEnabled = Properties.Settings.Default.SettingLowPassFilterEnabled;
            this.filterBaseUserControlLpf.EffectEnabled = this.audioNormalizer.LowPassFilterEnabled;
            // Loaded after the cutoff maximum was set above, so the value is compared against the
            // limit for the current output format.
            this.audioNormalizer.LowPassFilterCutoffFrequency = Properties.Settings.Default.SettingLowPassFilterCutoffFrequency;
            this.filterBaseUserControlLpf.FilterCutoffFrequency = this.audioNormalizer.LowPassFilterCutoffFrequency;
            this.audioNormalizer.LowPassFilterQ = Properties.Settings.Default.SettingLowPassFilterQ;
            this.filterBaseUserControlLpf.FilterQ = this.audioNormalizer.LowPassFilterQ;
            this.audioNormalizer.LowPassFilterCount = Properties.Settings.Default.SettingLowPassFilterCount;
            this.filterBaseUserControlLpf.FilterCount = this.audioNormalizer.LowPassFilterCount;

            // Determine high pass filter value and update the user interface
            this.audioNormalizer.HighPassFilterEnabled = Properties.Settings.Default.SettingHighPassFilterEnabled;
            this.filterBaseUserControlHpf.EffectEnabled = this.audioNormalizer.HighPassFilterEnabled;
            this.audioNormalizer.HighPassFilterCutoffFrequency = Properties.Settings.Default.SettingHighPassFilterCutoffFrequency;
            this.filterBaseUserControlHpf.FilterCutoffFrequency = this.audioNormalizer.HighPassFilterCutoffFrequency;
            this.audioNormalizer.HighPassFilterQ = Properties.Settings.Default.SettingHighPassFilterQ;
            this.filterBaseUserControlHpf.FilterQ = this.audioNormalizer.HighPassFilterQ;
            this.audioNormalizer.HighPassFilterCount = Properties.Settings.Default.SettingHighPassFilterCount;
            this.filterBaseUserControlHpf.FilterCount = this.audioNormalizer.HighPassFilterCount;

            // Determine normalizer value and update the user interface
            this.audioNormalizer.NormalizerEnabled = Properties.Settings.Default.SettingNormalizerEnabled;
            this.normalizerUserControl.EffectEnabled = this.audioNormalizer.NormalizerEnabled;
            this.audioNormalizer.NormalizerFactor = Properties.Settings.Default.SettingNormalizerFactor;
            this.normalizerUserControl.NormalizerFactor = this.audioNormalizer.NormalizerFactor;

            // Determine trim value and update the user interface
            this.audioNormalizer.TrimEnabled = Properties.Settings.Default.SettingTrimEnabled;
            this.trimUserControl.EffectEnabled = this.audioNormalizer.TrimEnabled;
            this.audioNormalizer.NoiseFloor = Properties.Settings.Default.SettingNoiseFloor;
            this.trimUserControl.NoiseFloor = this.audioNormalizer.NoiseFloor;

            // Determined compressor value and update the user interface
            this.audioNormalizer.CompressorEnabled = Properties.Settings.Default.SettingCompressionEnabled;
            this.compressorUserControl.EffectEnabled = this.audioNormalizer.CompressorEnabled;
            this.audioNormalizer.MakeUpGain = Properties.Settings.Default.SettingCompressorGain;
            this.compressorUserControl.MakeUpGain = this.audioNormalizer.MakeUpGain;
            this.audioNormalizer.Ratio = Properties.Settings.Default.SettingCompressorRatio;
            this.compressorUserControl.Ratio = this.audioNormalizer.Ratio;
            this.audioNormalizer.Threshold = Properties.Settings.Default.SettingCompressorThreshold;
            this.compressorUserControl.Threshold = this.audioNormalizer.Threshold;
            this.audioNormalizer.AttackTime = Properties.Settings.Default.SettingCompressorAttackTime;
            this.compressorUserControl.AttackTime = this.audioNormalizer.AttackTime;
            this.audioNormalizer.ReleaseTime = Properties.Settings.Default.SettingCompressorReleaseTime;
            this.compressorUserControl.ReleaseTime = this.audioNormalizer.ReleaseTime;

            // Determine recording delay value and update the user interface
            this.recordingDelayUserControl.EffectEnabled = Properties.Settings.Default.SettingRecordingDelayEnabled;
            this.recordingDelayUserControl.RecordingDelay = Properties.Settings.Default.SettingRecordingDelay;

            // Determine fade in/out values and update the user interface
            this.audioNormalizer.FadeInOutEnabled = Properties.Settings.Default.SettingFadeInOutEnabled;
            this.fadeInOutUserControl.EffectEnabled = this.audioNormalizer.FadeInOutEnabled;
            // The loaded value is kept in the field and passed to both the Normalizer and the
            // control.
            this.fadeIn = Properties.Settings.Default.SettingFadeIn;
            this.audioNormalizer.FadeIn = this.fadeIn;
            this.fadeInOutUserControl.FadeIn = this.fadeIn;
            this.fadeOut = Properties.Settings.Default.SettingFadeOut;
            this.audioNormalizer.FadeOut = this.fadeOut;
            this.fadeInOutUserControl.FadeOut = this.fadeOut;
        }

        /// <summary>
        /// Its (object, EventArgs) signature lets it serve as an event handler. Only a Yes answer
        /// changes anything; No, Cancel or closing the message box leaves settings, Normalizer and
        /// controls as they were.
        /// </summary>
        public void RestoreDefaults(object sender, EventArgs e)
        {
            // Debug message
            string funcName = "::RestoreDefaults";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);
            
            // Collect user input
            String messageBoxText = "You are about to overwrite the current options with the default option. Do you want to proceed?";
            String caption = "Restore Defaults";
            MessageBoxIcon icon = MessageBoxIcon.Question;
            MessageBoxButtons buttons = MessageBoxButtons.YesNoCancel;
            DialogResult messageBoxResult = ShowMessageDialog(messageBoxText, caption, buttons, icon);

            // Determine what action is required to be taken
            if (messageBoxResult == DialogResult.Yes)
            {
                // Reset restores default values, LoadOptionsAndSettings then pushes them into
                // audioNormalizer and the controls, and Save persists them; skipping the load
                // would leave the dialog showing the old values.
                Properties.Settings.Default.Reset();
                LoadOptionsAndSettings();
                Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Applies a format to the Normalizer and keeps the low pass cutoff limit at half the
        /// output sample rate. For example, an OutputSampleRate of 48000 gives a maximum of 24000,
        /// and 11025 gives 5512 because the division is on integers.
        /// </summary>
        private void setAudioNormalizerOutputFormat(OutputFormatTypes outputFormat)
        {
            // Debug message
            string funcName = "::setAudioNormalizerOutputFormat";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);

            // Assigned before OutputSampleRate is read below, so the limit follows the new format
            // rather than the previous one.
            this.audioNormalizer.OutputFormat = outputFormat;
            Int32 lpfMaximum = ((int)this.audioNormalizer.OutputSampleRate / 2);
            // The maximum is written only when it differs, so repeating the same format leaves the
            // control untouched.
            if (this.filterBaseUserControlLpf.FilterCutoffFrequencyMaximum != lpfMaximum)
            {
                this.filterBaseUserControlLpf.FilterCutoffFrequencyMaximum = lpfMaximum;
            }
        }

        /// <summary>
        /// Runs on any resampler property change. When the change is to EffectEnabled and the
        /// effect is now off, the format is forced back to FormatPcmWave; in every case the
        /// control's current format is then applied to the Normalizer and the cutoff limit.
        /// </summary>
        private void resamplerUserControl_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Debug message
            string funcName = "::resamplerUserControl_PropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);

            this.audioNormalizer.ResamplerEnabled = this.resamplerUserControl.EffectEnabled;
            if ((e.PropertyName == "EffectEnabled") && (!this.resamplerUserControl.EffectEnabled))
            {
                this.resamplerUserControl.OutputFormat = OutputFormatTypes.FormatPcmWave;
            }

            setAudioNormalizerOutputFormat(this.resamplerUserControl.OutputFormat);
        }

        /// <summary>
        /// Copies both values whichever property changed, so the Normalizer always matches the
        /// whole control.
        /// </summary>
        private void normalizerUserControl_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Debug message
            string funcName = "::normalizerUserControl_PropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);

            this.audioNormalizer.NormalizerEnabled = this.normalizerUserControl.EffectEnabled;
            this.audioNormalizer.NormalizerFactor = this.normalizerUserControl.NormalizerFactor;
        }

        /// <summary>
        /// Copies the enabled flag and noise floor together on any change to the trim control.
        /// </summary>
        private void trimUserControl_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Debug message
            string funcName = "::trimUserControl_PropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);

            this.audioNormalizer.TrimEnabled = this.trimUserControl.EffectEnabled;
            this.audioNormalizer.NoiseFloor = this.trimUserControl.NoiseFloor;
          }

        /// <summary>
        /// Also copies Mix, which LoadOptionsAndSettings does not load from settings, so Mix
        /// reaches audioNormalizer only through this handler.
        /// </summary>
        private void compressorUserControl_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Debug message
            string funcName = "::compressorUserControl_PropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);

            this.audioNormalizer.CompressorEnabled = this.compressorUserControl.EffectEnabled;
            this.audioNormalizer.AttackTime = this.compressorUserControl.AttackTime;
            this.audioNormalizer.ReleaseTime = this.compressorUserControl.ReleaseTime;
            this.audioNormalizer.MakeUpGain = this.compressorUserControl.MakeUpGain;
            this.audioNormalizer.Ratio = this.compressorUserControl.Ratio;
            this.audioNormalizer.Threshold = this.compressorUserControl.Threshold;
            this.audioNormalizer.Mix = this.compressorUserControl.Mix;
         }

        /// <summary>
        /// Copies all four filter values on any change; the cutoff the control reports is bounded
        /// by the maximum set in setAudioNormalizerOutputFormat.
        /// </summary>
        private void filterBaseUserControlLpf_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Debug message
            string funcName = "::filterBaseUserControlLpf_PropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);

            this.audioNormalizer.LowPassFilterEnabled = this.filterBaseUserControlLpf.EffectEnabled;
            this.audioNormalizer.LowPassFilterCutoffFrequency = this.filterBaseUserControlLpf.FilterCutoffFrequency;
            this.audioNormalizer.LowPassFilterQ = this.filterBaseUserControlLpf.FilterQ;
            this.audioNormalizer.LowPassFilterCount = this.filterBaseUserControlLpf.FilterCount;           
        }

        /// <summary>
        /// The high pass cutoff maximum keeps the 1000 set in InitializeComponent; output format
        /// changes do not touch it.
        /// </summary>
        private void filterBaseUserControlHpf_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Debug message
            string funcName = "::filterBaseUserControlHpf_PropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);

            this.audioNormalizer.HighPassFilterEnabled = this.filterBaseUserControlHpf.EffectEnabled;
            this.audioNormalizer.HighPassFilterCutoffFrequency = this.filterBaseUserControlHpf.FilterCutoffFrequency;
            this.audioNormalizer.HighPassFilterQ = this.filterBaseUserControlHpf.FilterQ;
            this.audioNormalizer.HighPassFilterCount = this.filterBaseUserControlHpf.FilterCount;
        }

        /// <summary>
        /// Writes the fade times straight to audioNormalizer without updating the fadeIn and
        /// fadeOut fields.
        /// </summary>
        private void fadeInOutUserControl_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Debug message
            string funcName = "::fadeInOutUserControl_PropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + funcName);

            this.audioNormalizer.FadeInOutEnabled = this.fadeInOutUserControl.EffectEnabled;
            this.audioNormalizer.FadeIn = this.fadeInOutUserControl.FadeIn;
            this.audioNormalizer.FadeOut = this.fadeInOutUserControl.FadeOut;
        }

        #region Windows Form Designer generated code.

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Components are released only on an explicit dispose and only if the container
            // exists; the base class is always called.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormNormalizerOptions));
            this.panel1 = new System.Windows.Forms.Panel();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOk = new System.Windows.Forms.Button();
            this.fadeInOutUserControl = new NAudioControls.UserControls.Dsp.FadeInOutUserControl();
            this.recordingDelayUserControl = new NAudioControls.UserControls.Dsp.RecordingDelayUserControl();
            this.normalizerUserControl = new NAudioControls.UserControls.Dsp.NormalizerUserControl();
            this.trimUserControl = new NAudioControls.UserControls.Dsp.TrimUserControl();
            this.resamplerUserControl = new NAudioControls.UserControls.Dsp.ResamplerUserControl();
            this.filterBaseUserControlHpf = new NAudioControls.UserControls.Dsp.FilterBaseUserControl();
            this.filterBaseUserControlLpf = new NAudioControls.UserControls.Dsp.FilterBaseUserControl();
            this.compressorUserControl = new NAudioControls.UserControls.Dsp.CompressorUserControl();
            this.PanelMain.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // PanelMain
            // 
            this.PanelMain.Controls.Add(this.panel1);
            this.PanelMain.Size = new System.Drawing.Size(449, 1061);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.fadeInOutUserControl);
            this.panel1.Controls.Add(this.recordingDelayUserControl);
            this.panel1.Controls.Add(this.normalizerUserControl);
            this.panel1.Controls.Add(this.trimUserControl);
            this.panel1.Controls.Add(this.resamplerUserControl);
            this.panel1.Controls.Add(this.filterBaseUserControlHpf);
            this.panel1.Controls.Add(this.filterBaseUserControlLpf);
            this.panel1.Controls.Add(this.compressorUserControl);
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Margin = new System.Windows.Forms.Padding(2);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(437, 1115);
            this.panel1.TabIndex = 14;
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(362, 928);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOk
            // 
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Location = new System.Drawing.Point(281, 928);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(75, 23);
            this.buttonOk.TabIndex = 2;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            // 
            // fadeInOutUserControl
            // 
            this.fadeInOutUserControl.AutoSize = true;
            this.fadeInOutUserControl.BackColor = System.Drawing.Color.Transparent;
            this.fadeInOutUserControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.fadeInOutUserControl.EffectDescription = resources.GetString("fadeInOutUserControl.EffectDescription");
            this.fadeInOutUserControl.EffectEnabled = false;
            this.fadeInOutUserControl.EffectName = "Fade In/Out";
            this.fadeInOutUserControl.Location = new System.Drawing.Point(4, 938);
            this.fadeInOutUserControl.Name = "fadeInOutUserControl";
            this.fadeInOutUserControl.Size = new System.Drawing.Size(416, 176);
            this.fadeInOutUserControl.TabIndex = 8;
            // 
            // recordingDelayUserControl
            // 
            this.recordingDelayUserControl.AutoSize = true;
            this.recordingDelayUserControl.BackColor = System.Drawing.Color.Transparent;
            this.recordingDelayUserControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.recordingDelayUserControl.EffectDescription = "Delay after microphone button is pressed before recording starts.";
            this.recordingDelayUserControl.EffectEnabled = false;
            this.recordingDelayUserControl.EffectName = "Recording Delay";
            this.recordingDelayUserControl.Location = new System.Drawing.Point(5, 848);
            this.recordingDelayUserControl.Margin = new System.Windows.Forms.Padding(2);
            this.recordingDelayUserControl.Name = "recordingDelayUserControl";
            this.recordingDelayUserControl.Size = new System.Drawing.Size(419, 87);
            this.recordingDelayUserControl.TabIndex = 7;
            // 
            // normalizerUserControl
            // 
            this.normalizerUserControl.AutoSize = true;
            this.normalizerUserControl.BackColor = System.Drawing.Color.Transparent;
            this.normalizerUserControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.normalizerUserControl.EffectDescription = "Peak normalization changes the gain to bring the highest sample value to a given" +
    " level.";
            this.normalizerUserControl.EffectEnabled = false;
            this.normalizerUserControl.EffectName = "Normalizer";
            this.normalizerUserControl.Location = new System.Drawing.Point(4, 165);
            this.normalizerUserControl.Margin = new System.Windows.Forms.Padding(2);
            this.normalizerUserControl.Name = "normalizerUserControl";
            this.normalizerUserControl.Size = new System.Drawing.Size(419, 117);
            this.normalizerUserControl.TabIndex = 3;
            // 
            // trimUserControl
            // 
            this.trimUserControl.AutoSize = true;
            this.trimUserControl.BackColor = System.Drawing.Color.Transparent;
            this.trimUserControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.trimUserControl.EffectDescription = "Removes silence from the beginning and end of audo.";
            this.trimUserControl.EffectEnabled = false;
            this.trimUserControl.EffectName = "Trim";
            this.trimUserControl.Location = new System.Drawing.Point(4, 77);
            this.trimUserControl.Margin = new System.Windows.Forms.Padding(2);
            this.trimUserControl.Name = "trimUserControl";
            this.trimUserControl.Size = new System.Drawing.Size(420, 84);
            this.trimUserControl.TabIndex = 2;
            // 
            // resamplerUserControl
            // 
            this.resamplerUserControl.AutoSize = true;
            this.resamplerUserControl.BackColor = System.Drawing.Color.Transparent;
            this.resamplerUserControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.resamplerUserControl.EffectDescription = "Convert the input format to the specified output format.";
            this.resamplerUserControl.EffectEnabled = false;
            this.resamplerUserControl.EffectName = "Re-sampler";
            this.resamplerUserControl.Location = new System.Drawing.Point(4, 5);
            this.resamplerUserControl.Margin = new System.Windows.Forms.Padding(2);
            this.resamplerUserControl.Name = "resamplerUserControl";
            this.resamplerUserControl.OutputFormat = NAudio.Telvotec.Dsp.OutputFormatTypes.FormatPcm16bit44k;
            this.resamplerUserControl.Size = new System.Drawing.Size(420, 68);
            this.resamplerUserControl.TabIndex = 1;
            // 
            // filterBaseUserControlHpf
            // 
            this.filterBaseUserControlHpf.AutoSize = true;
            this.filterBaseUserControlHpf.BackColor = System.Drawing.Color.Transparent;
            this.filterBaseUserControlHpf.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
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
            // 
            // filterBaseUserControlLpf
            // 
            this.filterBaseUserControlLpf.AutoSize = true;
            this.filterBaseUserControlLpf.BackColor = System.Drawing.Color.Transparent;
            this.filterBaseUserControlLpf.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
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
            // 
            // compressorUserControl
            // 
            this.compressorUserControl.BackColor = System.Drawing.Color.Transparent;
            this.compressorUserControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.compressorUserControl.EffectDescription = "Reduces the volume of loud sounds and amplifies quiet sounds by compressing the " +
    "audio signal\'s dynamic range.";
            this.compressorUserControl.EffectName = "Compressor";
            this.compressorUserControl.Location = new System.Drawing.Point(4, 286);
            this.compressorUserControl.Margin = new System.Windows.Forms.Padding(2);
            this.compressorUserControl.Name = "compressorUserControl";
            this.compressorUserControl.Size = new System.Drawing.Size(420, 244);
            this.compressorUserControl.TabIndex = 4;
            // 
            // FormNormalizerOptions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(449, 1061);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonCancel);
            this.Name = "FormNormalizerOptions";
            this.Text = "Options";
            this.Controls.SetChildIndex(this.PanelMain, 0);
            this.Controls.SetChildIndex(this.buttonCancel, 0);
            this.Controls.SetChildIndex(this.buttonOk, 0);
            this.resamplerUserControl.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.resamplerUserControl_PropertyChanged);
            this.normalizerUserControl.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.normalizerUserControl_PropertyChanged);
            this.trimUserControl.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.trimUserControl_PropertyChanged);
            this.compressorUserControl.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.compressorUserControl_PropertyChanged);
            this.filterBaseUserControlLpf.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.filterBaseUserControlLpf_PropertyChanged);
            this.filterBaseUserControlHpf.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.filterBaseUserControlHpf_PropertyChanged);
            this.fadeInOutUserControl.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.fadeInOutUserControl_PropertyChanged);
            this.PanelMain.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Holds every effect control; panel1 is placed inside PanelMain, which comes from
        /// DialogBase.
        /// </summary>
        private Panel panel1;
        private FadeInOutUserControl fadeInOutUserControl;
        private RecordingDelayUserControl recordingDelayUserControl;
        private NormalizerUserControl normalizerUserControl;
        private TrimUserControl trimUserControl;
        private ResamplerUserControl resamplerUserControl;
        /// <summary>
        /// Both filter controls share one type; they differ only in the settings and handler each
        /// is tied to and in their default Q values.
        /// </summary>
        private FilterBaseUserControl filterBaseUserControlHpf;
        private FilterBaseUserControl filterBaseUserControlLpf;
        private CompressorUserControl compressorUserControl;
        /// <summary>
        /// Cancel and OK set DialogResult, so clicking either closes a modal dialog with that
        /// result and needs no click handler.
        /// </summary>
        private Button buttonCancel;
        private Button buttonOk;
    }
}
