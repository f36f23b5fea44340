using System;
using System.CodeDom.Compiler;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;

namespace CommonLibrary.Properties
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

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
        public bool SettingUpgrade
        {
            get
            {
                return (bool)this["SettingUpgrade"];
            }
            set
            {
                this["SettingUpgrade"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("5000000")]
        public long SettingEventLogMaximumFileLength
        {
            get
            {
                return (long)this["SettingEventLogMaximumFileLength"];
            }
            set
            {
                this["SettingEventLogMaximumFileLength"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("")]
        public string SettingDefaultTour
        {
            get
            {
                return (string)this["SettingDefaultTour"];
            }
            set
            {
                this["SettingDefaultTour"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
        public bool SettingReconnectLostConnection
        {
            get
            {
                return (bool)this["SettingReconnectLostConnection"];
            }
            set
            {
                this["SettingReconnectLostConnection"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("5000")]
        public int SettingReconnectLostConnectionDelay
        {
            get
            {
                return (int)this["SettingReconnectLostConnectionDelay"];
            }
            set
            {
                this["SettingReconnectLostConnectionDelay"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("1")]
        public int SettingMulticastTimeToLive
        {
            get
            {
                return (int)this["SettingMulticastTimeToLive"];
            }
            set
            {
                this["SettingMulticastTimeToLive"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("3000")]
        public int SettingDefaultDiscoveryResponseWaitTime
        {
            get
            {
                return (int)this["SettingDefaultDiscoveryResponseWaitTime"];
            }
            set
            {
                this["SettingDefaultDiscoveryResponseWaitTime"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("False")]
        public bool SettingLogWebListenerRequests
        {
            get
            {
                return (bool)this["SettingLogWebListenerRequests"];
            }
            set
            {
                this["SettingLogWebListenerRequests"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("")]
        public string SettingDefaultDocumentDirectory
        {
            get
            {
                return (string)this["SettingDefaultDocumentDirectory"];
            }
            set
            {
                this["SettingDefaultDocumentDirectory"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("100000000")]
        public long SettingWebListenerRequestFolderSizeLimit
        {
            get
            {
                return (long)this["SettingWebListenerRequestFolderSizeLimit"];
            }
            set
            {
                this["SettingWebListenerRequestFolderSizeLimit"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("True")]
        public bool SettingInformationServerAllowMultipleConnections
        {
            get
            {
                return (bool)this["SettingInformationServerAllowMultipleConnections"];
            }
            set
            {
                this["SettingInformationServerAllowMultipleConnections"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("8081")]
        public int SettingInformationStreamPort
        {
            get
            {
                return (int)this["SettingInformationStreamPort"];
            }
            set
            {
                this["SettingInformationStreamPort"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("utf-8")]
        public string SettingInformationServerEncoding
        {
            get
            {
                return (string)this["SettingInformationServerEncoding"];
            }
            set
            {
                this["SettingInformationServerEncoding"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("-1")]
        public int SettingNetworkDeviceSelected
        {
            get
            {
                return (int)this["SettingNetworkDeviceSelected"];
            }
            set
            {
                this["SettingNetworkDeviceSelected"] = value;
            }
        }

        [UserScopedSetting, DebuggerNonUserCode, DefaultSettingValue("<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n<ArrayOfString xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" />")]
        public System.Collections.Specialized.StringCollection SettingDeviceList
        {
            get
            {
                return (System.Collections.Specialized.StringCollection)this["SettingDeviceList"];
            }
            set
            {
                this["SettingDeviceList"] = value;
            }
        }
    }
}
