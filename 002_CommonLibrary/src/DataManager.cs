/*
 * Gives one shared object over Settings.Default. Each Setting property reads and writes the
 * setting of the same name, and the private constructor forwards every Settings.Default
 * PropertyChanged with this object as sender. Load, Save and Reset map to the settings' Reload,
 * Save and Reset. The static helpers Upgrade, SetAllValues, Export and Import work on any
 * ApplicationSettingsBase. Export and Import share one XML shape, so a file written by one can be
 * read by the other.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Xml;
using CommonLibrary.Properties;

namespace CommonLibrary
{
	/// <summary>
	/// The library's user settings (Properties.Settings), reached through one instance.
	/// </summary>
	public class DataManager : IDataManager
	{
		private const string className = "DataManager";
		/// <summary>
		/// The type initializer creates this once, before Instance is first read, so every caller
		/// shares one object and one subscription to Settings.Default.
		/// </summary>
		private static readonly DataManager instance = new DataManager();

		public event PropertyChangedEventHandler PropertyChanged;

		private DataManager()
		{
			// Subscribers get the original event args, so PropertyName is the setting's name, for
			// example "SettingDeviceList". The subscription is never removed.
			Settings.Default.PropertyChanged += (sender, e) => PropertyChanged?.Invoke(this, e);
		}

		public static DataManager Instance
		{
			get { return instance; }
		}

		#region Settings

		/// <summary>
		/// Upgrade() sets this to false and saves it.
		/// </summary>
		public bool SettingUpgrade
		{
			get { return Settings.Default.SettingUpgrade; }
			set { Settings.Default.SettingUpgrade = value; }
		}

		public long SettingEventLogMaximumFileLength
		{
			get { return Settings.Default.SettingEventLogMaximumFileLength; }
			set { Settings.Default.SettingEventLogMaximumFileLength = value; }
		}

		public string SettingDefaultTour
		{
			get { return Settings.Default.SettingDefaultTour; }
			set { Settings.Default.SettingDefaultTour = value; }
		}

		public bool SettingReconnectLostConnection
		{
			get { return Settings.Default.SettingReconnectLostConnection; }
			set { Settings.Default.SettingReconnectLostConnection = value; }
		}

		public int SettingReconnectLostConnectionDelay
		{
			get { return Settings.Default.SettingReconnectLostConnectionDelay; }
			set { Settings.Default.SettingReconnectLostConnectionDelay = value; }
		}

		public int SettingMulticastTimeToLive
		{
			get { return Settings.Default.SettingMulticastTimeToLive; }
			set { Settings.Default.SettingMulticastTimeToLive = value; }
		}

		public int SettingDefaultDiscoveryResponseWaitTime
		{
			get { return Settings.Default.SettingDefaultDiscoveryResponseWaitTime; }
			set { Settings.Default.SettingDefaultDiscoveryResponseWaitTime = value; }
		}

		public bool SettingLogWebListenerRequests
		{
			get { return Settings.Default.SettingLogWebListenerRequests; }
			set { Settings.Default.SettingLogWebListenerRequests = value; }
		}

		public string SettingDefaultDocumentDirectory
		{
			get { return Settings.Default.SettingDefaultDocumentDirectory; }
			set { Settings.Default.SettingDefaultDocumentDirectory = value; }
		}

		public long SettingWebListenerRequestFolderSizeLimit
		{
			get { return Settings.Default.SettingWebListenerRequestFolderSizeLimit; }
			set { Settings.Default.SettingWebListenerRequestFolderSizeLimit = value; }
		}

		public bool SettingInformationServerAllowMultipleConnections
		{
			get { return Settings.Default.SettingInformationServerAllowMultipleConnections; }
			set { Settings.Default.SettingInformationServerAllowMultipleConnections = value; }
		}

		public int SettingInformationStreamPort
		{
			get { return Settings.Default.SettingInformationStreamPort; }
			set { Settings.Default.SettingInformationStreamPort = value; }
		}

		public string SettingInformationServerEncoding
		{
			get { return Settings.Default.SettingInformationServerEncoding; }
			set { Settings.Default.SettingInformationServerEncoding = value; }
		}

		public int SettingNetworkDeviceSelected
		{
			get { return Settings.Default.SettingNetworkDeviceSelected; }
			set { Settings.Default.SettingNetworkDeviceSelected = value; }
		}

		/// <summary>
		/// The getter returns the stored collection itself, so editing its items raises no
		/// PropertyChanged; only assigning a collection does.
		/// </summary>
		public StringCollection SettingDeviceList
		{
			get { return Settings.Default.SettingDeviceList; }
			set { Settings.Default.SettingDeviceList = value; }
		}

		#endregion Settings

		#region IDataManager

		public void Load()
		{
			// Reload drops any unsaved changes and rereads the stored values.
			Settings.Default.Reload();
		}

		public void Save()
		{
			Settings.Default.Save();
		}

		public void Reset()
		{
			Settings.Default.Reset();
		}

		/// <summary>
		/// Takes the settings of the previous version and clears SettingUpgrade, so it runs once.
		/// </summary>
		public void Upgrade()
		{
			// Upgrading comes first, then the flag is cleared, and Save stores both the upgraded
			// values and the cleared flag. Without the Save the flag would read true again on the
			// next start.
			Upgrade(Settings.Default);
			Settings.Default.SettingUpgrade = false;
			Settings.Default.Save();
		}

		public void Import(string path)
		{
			Import(Settings.Default, path);
		}

		public void Export(string path)
		{
			Export(Settings.Default, path);
		}

		/// <summary>
		/// Releases nothing, and the subscription made in the constructor stays in place.
		/// </summary>
		public void Dispose()
		{
		}

		#endregion IDataManager

		/// <summary>
		/// Takes the previous version's values, where the settings provider keeps one.
		/// </summary>
		public static void Upgrade(ApplicationSettingsBase settings)
		{
			// A NotImplementedException from the settings provider is traced as a warning and the
			// current values stay. Any other exception passes to the caller.
			try
			{
				settings.Upgrade();
			}
			catch (NotImplementedException e)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.WARNING, className + "::Upgrade: " + e.Message);
			}
		}

		/// <summary>
		/// Sets every value of the settings to itself. Under Mono the settings provider saves each
		/// value not set in this run as empty, so the Settings classes call this before saving.
		/// </summary>
		public static void SetAllValues(ApplicationSettingsBase settings)
		{
			foreach (SettingsProperty property in settings.Properties)
			{
				// Each assignment also raises PropertyChanged for that setting, so calling this
				// with Settings.Default makes DataManager forward one event per setting.
				settings[property.Name] = settings[property.Name];
			}
		}

		/// <summary>
		/// Writes every setting as &lt;setting name="..."&gt;serialized value&lt;/setting&gt;.
		/// </summary>
		public static void Export(ApplicationSettingsBase settings, string path)
		{
			XmlDocument document = new XmlDocument();
			XmlElement root = document.CreateElement("settings");
			document.AppendChild(root);
			foreach (SettingsProperty property in settings.Properties)
			{
				// SettingsPropertyValue gives the same serialized text the provider would store
				// for that type. For example, a bool becomes "True" and a StringCollection becomes
				// XML text, which InnerText then escapes.
				SettingsPropertyValue propertyValue = new SettingsPropertyValue(property);
				propertyValue.PropertyValue = settings[property.Name];
				XmlElement element = document.CreateElement("setting");
				element.SetAttribute("name", property.Name);
				// Convert.ToString turns a null serialized value into an empty string.
				element.InnerText = Convert.ToString(propertyValue.SerializedValue);
				root.AppendChild(element);
			}
			// Save replaces any file already at the path.
			document.Save(path);
		}

		/// <summary>
		/// Reads a file written by Export; names the settings do not hold are skipped.
		/// </summary>
		public static void Import(ApplicationSettingsBase settings, string path)
		{
			XmlDocument document = new XmlDocument();
			document.Load(path);
			// GetElementsByTagName searches all descendants, and the root element's name is not
			// checked.
			foreach (XmlElement element in document.DocumentElement.GetElementsByTagName("setting"))
			{
				// An element without a name attribute gives "", which matches no property and is
				// skipped like an unknown name.
				SettingsProperty property = settings.Properties[element.GetAttribute("name")];
				if (property == null) continue;
				SettingsPropertyValue propertyValue = new SettingsPropertyValue(property);
				// Reading PropertyValue after setting SerializedValue turns the text back into the
				// property's type. The new values stay in memory only until Save is called.
				propertyValue.SerializedValue = element.InnerText;
				settings[property.Name] = propertyValue.PropertyValue;
			}
		}
	}
}
