using System;
using System.CodeDom.Compiler;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;

namespace CommonControls.Properties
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

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("0, 0")]
        public Point SettingFormMainPosition
        {
            get
            {
                return (Point)this["SettingFormMainPosition"];
            }
            set
            {
                this["SettingFormMainPosition"] = value;
            }
        }

        [DefaultSettingValue("0, 0"), UserScopedSetting, DebuggerNonUserCode]
        public Size SettingFormMainSize
        {
            get
            {
                return (Size)this["SettingFormMainSize"];
            }
            set
            {
                this["SettingFormMainSize"] = value;
            }
        }

        [DefaultSettingValue("True"), DebuggerNonUserCode, UserScopedSetting]
        public bool SettingShowWarningWhenDisconnecting
        {
            get
            {
                return (bool)this["SettingShowWarningWhenDisconnecting"];
            }
            set
            {
                this["SettingShowWarningWhenDisconnecting"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
        public bool SettingShowWarningWhenClosing
        {
            get
            {
                return (bool)this["SettingShowWarningWhenClosing"];
            }
            set
            {
                this["SettingShowWarningWhenClosing"] = value;
            }
        }

        [DebuggerNonUserCode, DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\">\r\n  <string>192.168.1.140</string>\r\n</ArrayOfString>"), UserScopedSetting]
        public System.Collections.Specialized.StringCollection SettingIpAddressList
        {
            get
            {
                return (System.Collections.Specialized.StringCollection)this["SettingIpAddressList"];
            }
            set
            {
                this["SettingIpAddressList"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("Degrees_Minutes_Seconds")]
        public string SettingDefaultCoordinateFormat
        {
            get
            {
                return (string)this["SettingDefaultCoordinateFormat"];
            }
            set
            {
                this["SettingDefaultCoordinateFormat"] = value;
            }
        }

        [DefaultSettingValue("feet"), DebuggerNonUserCode, UserScopedSetting]
        public string SettingDefaultDistanceUnits
        {
            get
            {
                return (string)this["SettingDefaultDistanceUnits"];
            }
            set
            {
                this["SettingDefaultDistanceUnits"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("0, 0")]
        public Point SettingToolStripDeviceLocation
        {
            get
            {
                return (Point)this["SettingToolStripDeviceLocation"];
            }
            set
            {
                this["SettingToolStripDeviceLocation"] = value;
            }
        }

        [DefaultSettingValue("1"), UserScopedSetting, DebuggerNonUserCode]
        public double SettingUnitsPerPixel
        {
            get
            {
                return (double)this["SettingUnitsPerPixel"];
            }
            set
            {
                this["SettingUnitsPerPixel"] = value;
            }
        }

        [ApplicationScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool SettingTestMode
        {
            get
            {
                return (bool)this["SettingTestMode"];
            }
        }

        [UserScopedSetting, DefaultSettingValue("True"), DebuggerNonUserCode]
        public bool SettingShowDeviceCommunicationErrors
        {
            get
            {
                return (bool)this["SettingShowDeviceCommunicationErrors"];
            }
            set
            {
                this["SettingShowDeviceCommunicationErrors"] = value;
            }
        }

        [DefaultSettingValue("265"), DebuggerNonUserCode, UserScopedSetting]
        public int SettingOptionsSplitterDistance
        {
            get
            {
                return (int)this["SettingOptionsSplitterDistance"];
            }
            set
            {
                this["SettingOptionsSplitterDistance"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" />")]
        public System.Collections.Specialized.StringCollection SettingMapProperties
        {
            get
            {
                return (System.Collections.Specialized.StringCollection)this["SettingMapProperties"];
            }
            set
            {
                this["SettingMapProperties"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" />")]
        public System.Collections.Specialized.StringCollection SettingControlPortList
        {
            get
            {
                return (System.Collections.Specialized.StringCollection)this["SettingControlPortList"];
            }
            set
            {
                this["SettingControlPortList"] = value;
            }
        }

        [UserScopedSetting, DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" />"), DebuggerNonUserCode]
        public System.Collections.Specialized.StringCollection SettingStreamPortList
        {
            get
            {
                return (System.Collections.Specialized.StringCollection)this["SettingStreamPortList"];
            }
            set
            {
                this["SettingStreamPortList"] = value;
            }
        }

        [DefaultSettingValue("False"), ApplicationScopedSetting, DebuggerNonUserCode]
        public bool SettingMacrosTab
        {
            get
            {
                return (bool)this["SettingMacrosTab"];
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("-1")]
        public int SettingMapIndex
        {
            get
            {
                return (int)this["SettingMapIndex"];
            }
            set
            {
                this["SettingMapIndex"] = value;
            }
        }

        [DebuggerNonUserCode, DefaultSettingValue("28"), UserScopedSetting]
        public int SettingToolStripSize
        {
            get
            {
                return (int)this["SettingToolStripSize"];
            }
            set
            {
                this["SettingToolStripSize"] = value;
            }
        }

        [DebuggerNonUserCode, UserScopedSetting, DefaultSettingValue("True")]
        public bool SettingToolStripDeviceVisible
        {
            get
            {
                return (bool)this["SettingToolStripDeviceVisible"];
            }
            set
            {
                this["SettingToolStripDeviceVisible"] = value;
            }
        }

        [DebuggerNonUserCode, DefaultSettingValue("False"), UserScopedSetting]
        public bool SettingFormMainMaximized
        {
            get
            {
                return (bool)this["SettingFormMainMaximized"];
            }
            set
            {
                this["SettingFormMainMaximized"] = value;
            }
        }

        [DefaultSettingValue("1"), DebuggerNonUserCode, UserScopedSetting]
        public int SettingMapZoom
        {
            get
            {
                return (int)this["SettingMapZoom"];
            }
            set
            {
                this["SettingMapZoom"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("-2147483648, -2147483648")]
        public Point SettingMapLocation
        {
            get
            {
                return (Point)this["SettingMapLocation"];
            }
            set
            {
                this["SettingMapLocation"] = value;
            }
        }

        [DebuggerNonUserCode, DefaultSettingValue("True"), UserScopedSetting]
        public bool SettingShowPowerOffWarning
        {
            get
            {
                return (bool)this["SettingShowPowerOffWarning"];
            }
            set
            {
                this["SettingShowPowerOffWarning"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("0")]
        public float SettingDefaultMapAudioLevelOffset
        {
            get
            {
                return (float)this["SettingDefaultMapAudioLevelOffset"];
            }
            set
            {
                this["SettingDefaultMapAudioLevelOffset"] = value;
            }
        }

        [UserScopedSetting, DefaultSettingValue("RoyalBlue"), DebuggerNonUserCode]
        public Color SettingDefaultMapAudioColor
        {
            get
            {
                return (Color)this["SettingDefaultMapAudioColor"];
            }
            set
            {
                this["SettingDefaultMapAudioColor"] = value;
            }
        }

        [DebuggerNonUserCode, UserScopedSetting, DefaultSettingValue(@"")]
        public string SettingDefaultMapImagePath
        {
            get
            {
                return (string)this["SettingDefaultMapImagePath"];
            }
            set
            {
                this["SettingDefaultMapImagePath"] = value;
            }
        }

        [UserScopedSetting, DefaultSettingValue("False"), DebuggerNonUserCode]
        public bool SettingTemperatureFahrenheit
        {
            get
            {
                return (bool)this["SettingTemperatureFahrenheit"];
            }
            set
            {
                this["SettingTemperatureFahrenheit"] = value;
            }
        }

        [DebuggerNonUserCode, UserScopedSetting, DefaultSettingValue("Microsoft Sans Serif, 9.75pt, style=Bold")]
        public System.Drawing.Font SettingButtonFont
        {
            get
            {
                return (System.Drawing.Font)this["SettingButtonFont"];
            }
            set
            {
                this["SettingButtonFont"] = value;
            }
        }

        [DefaultSettingValue("00000000-0000-0000-0000-000000000000"), DebuggerNonUserCode, UserScopedSetting]
        public Guid SettingDirectInputDeviceInstanceGuid
        {
            get
            {
                return (Guid)this["SettingDirectInputDeviceInstanceGuid"];
            }
            set
            {
                this["SettingDirectInputDeviceInstanceGuid"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("500")]
        public double SettingDirectInputDevicePollRate
        {
            get
            {
                return (double)this["SettingDirectInputDevicePollRate"];
            }
            set
            {
                this["SettingDirectInputDevicePollRate"] = value;
            }
        }

        [DefaultSettingValue("3"), DebuggerNonUserCode, UserScopedSetting]
        public int SettingDirectInputDeviceDeadZone
        {
            get
            {
                return (int)this["SettingDirectInputDeviceDeadZone"];
            }
            set
            {
                this["SettingDirectInputDeviceDeadZone"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool SettingDirectInputInvertTiltAxis
        {
            get
            {
                return (bool)this["SettingDirectInputInvertTiltAxis"];
            }
            set
            {
                this["SettingDirectInputInvertTiltAxis"] = value;
            }
        }

        [DefaultSettingValue("False"), DebuggerNonUserCode, UserScopedSetting]
        public bool SettingDirectInputCameraZoom
        {
            get
            {
                return (bool)this["SettingDirectInputCameraZoom"];
            }
            set
            {
                this["SettingDirectInputCameraZoom"] = value;
            }
        }

        [DebuggerNonUserCode, DefaultSettingValue("0"), UserScopedSetting]
        public int SettingAutomationExecuteDialog
        {
            get
            {
                return (int)this["SettingAutomationExecuteDialog"];
            }
            set
            {
                this["SettingAutomationExecuteDialog"] = value;
            }
        }
    }
}
