using System;
using System.CodeDom.Compiler;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;

namespace NAudioControls.Properties
{
    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "14.0.0.0")]
    public sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings) Synchronized(new Settings());

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        public override void Save()
        {
            CommonLibrary.DataManager.SetAllValues(this);
            base.Save();
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool SettingLowPassFilterEnabled
        {
            get
            {
                return (bool)this["SettingLowPassFilterEnabled"];
            }
            set
            {
                this["SettingLowPassFilterEnabled"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("7000")]
        public int SettingLowPassFilterCutoffFrequency
        {
            get
            {
                return (int)this["SettingLowPassFilterCutoffFrequency"];
            }
            set
            {
                this["SettingLowPassFilterCutoffFrequency"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("0.707")]
        public float SettingLowPassFilterQ
        {
            get
            {
                return (float)this["SettingLowPassFilterQ"];
            }
            set
            {
                this["SettingLowPassFilterQ"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("2")]
        public int SettingLowPassFilterCount
        {
            get
            {
                return (int)this["SettingLowPassFilterCount"];
            }
            set
            {
                this["SettingLowPassFilterCount"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool SettingHighPassFilterEnabled
        {
            get
            {
                return (bool)this["SettingHighPassFilterEnabled"];
            }
            set
            {
                this["SettingHighPassFilterEnabled"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("260")]
        public int SettingHighPassFilterCutoffFrequency
        {
            get
            {
                return (int)this["SettingHighPassFilterCutoffFrequency"];
            }
            set
            {
                this["SettingHighPassFilterCutoffFrequency"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("0.85")]
        public float SettingHighPassFilterQ
        {
            get
            {
                return (float)this["SettingHighPassFilterQ"];
            }
            set
            {
                this["SettingHighPassFilterQ"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("1")]
        public int SettingHighPassFilterCount
        {
            get
            {
                return (int)this["SettingHighPassFilterCount"];
            }
            set
            {
                this["SettingHighPassFilterCount"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
        public bool SettingNormalizerEnabled
        {
            get
            {
                return (bool)this["SettingNormalizerEnabled"];
            }
            set
            {
                this["SettingNormalizerEnabled"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("1")]
        public float SettingNormalizerFactor
        {
            get
            {
                return (float)this["SettingNormalizerFactor"];
            }
            set
            {
                this["SettingNormalizerFactor"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool SettingTrimEnabled
        {
            get
            {
                return (bool)this["SettingTrimEnabled"];
            }
            set
            {
                this["SettingTrimEnabled"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("-30")]
        public int SettingTrimNoiseFloor
        {
            get
            {
                return (int)this["SettingTrimNoiseFloor"];
            }
            set
            {
                this["SettingTrimNoiseFloor"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool SettingResamplerEnabled
        {
            get
            {
                return (bool)this["SettingResamplerEnabled"];
            }
            set
            {
                this["SettingResamplerEnabled"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("4")]
        public int SettingResamplerOutputFormat
        {
            get
            {
                return (int)this["SettingResamplerOutputFormat"];
            }
            set
            {
                this["SettingResamplerOutputFormat"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool SettingCompressionEnabled
        {
            get
            {
                return (bool)this["SettingCompressionEnabled"];
            }
            set
            {
                this["SettingCompressionEnabled"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("2")]
        public double SettingCompressionMakeUpGain
        {
            get
            {
                return (double)this["SettingCompressionMakeUpGain"];
            }
            set
            {
                this["SettingCompressionMakeUpGain"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("2")]
        public double SettingCompressorRatio
        {
            get
            {
                return (double)this["SettingCompressorRatio"];
            }
            set
            {
                this["SettingCompressorRatio"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("-20")]
        public double SettingCompressorThreshold
        {
            get
            {
                return (double)this["SettingCompressorThreshold"];
            }
            set
            {
                this["SettingCompressorThreshold"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("0")]
        public double SettingCompressorAttackTime
        {
            get
            {
                return (double)this["SettingCompressorAttackTime"];
            }
            set
            {
                this["SettingCompressorAttackTime"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("0")]
        public double SettingCompressorReleaseTime
        {
            get
            {
                return (double)this["SettingCompressorReleaseTime"];
            }
            set
            {
                this["SettingCompressorReleaseTime"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool SettingRecordingDelayEnabled
        {
            get
            {
                return (bool)this["SettingRecordingDelayEnabled"];
            }
            set
            {
                this["SettingRecordingDelayEnabled"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("500")]
        public int SettingRecordingDelay
        {
            get
            {
                return (int)this["SettingRecordingDelay"];
            }
            set
            {
                this["SettingRecordingDelay"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool SettingFadeInOutEnabled
        {
            get
            {
                return (bool)this["SettingFadeInOutEnabled"];
            }
            set
            {
                this["SettingFadeInOutEnabled"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("100")]
        public int SettingFadeIn
        {
            get
            {
                return (int)this["SettingFadeIn"];
            }
            set
            {
                this["SettingFadeIn"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("100")]
        public int SettingFadeOut
        {
            get
            {
                return (int)this["SettingFadeOut"];
            }
            set
            {
                this["SettingFadeOut"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("100")]
        public double SettingMicrophoneLevel
        {
            get
            {
                return (double)this["SettingMicrophoneLevel"];
            }
            set
            {
                this["SettingMicrophoneLevel"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("PCM")]
        public string SettingMicrophoneCompressionType
        {
            get
            {
                return (string)this["SettingMicrophoneCompressionType"];
            }
            set
            {
                this["SettingMicrophoneCompressionType"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("24000")]
        public int SettingMicrophoneSampleRate
        {
            get
            {
                return (int)this["SettingMicrophoneSampleRate"];
            }
            set
            {
                this["SettingMicrophoneSampleRate"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
        public bool SettingMicrophoneToolStripVisible
        {
            get
            {
                return (bool)this["SettingMicrophoneToolStripVisible"];
            }
            set
            {
                this["SettingMicrophoneToolStripVisible"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("0, 0")]
        public System.Drawing.Point SettingMicrophoneToolStripLocation
        {
            get
            {
                return (System.Drawing.Point)this["SettingMicrophoneToolStripLocation"];
            }
            set
            {
                this["SettingMicrophoneToolStripLocation"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool SettingUseXpDefaults
        {
            get
            {
                return (bool)this["SettingUseXpDefaults"];
            }
            set
            {
                this["SettingUseXpDefaults"] = value;
            }
        }
    }
}
