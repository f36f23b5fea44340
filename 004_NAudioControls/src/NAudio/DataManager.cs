/*
 * Exposes the application settings object Settings.Default through one shared instance that
 * implements CommonLibrary.IDataManager. Each property reads and writes the setting of the same
 * name directly, with no copy held here, so a change made through Settings.Default shows here at
 * once, and the reverse. Settings changes come back out as this object's PropertyChanged. Load,
 * Save and Reset go straight to the settings object, while Upgrade, Import and Export hand it to
 * CommonLibrary.DataManager helpers.
 */
using System.ComponentModel;
using NAudioControls.Properties;

namespace NAudio
{
	/// <summary>
	/// The audio settings (NAudioControls' Properties.Settings), reached through one instance.
	/// </summary>
	public class DataManager : CommonLibrary.IDataManager
	{
		/// <summary>
		/// Created when the type is first initialized; the private constructor makes this the only
		/// instance.
		/// </summary>
		private static readonly DataManager instance = new DataManager();

		/// <summary>
		/// The settings' own event args are passed on unchanged, only the sender becomes this
		/// object, so the property names a subscriber sees match this class's property names.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		private DataManager()
		{
			// The handler stays attached for the life of the process; Dispose below does not
			// remove it.
			Settings.Default.PropertyChanged += (sender, e) => PropertyChanged?.Invoke(this, e);
		}

		public static DataManager Instance
		{
			get { return instance; }
		}

		#region Settings

		/// <summary>
		/// Each setter changes only the in-memory value of Settings.Default; the value is written
		/// to the store only when Save is called.
		/// </summary>
		public bool SettingLowPassFilterEnabled
		{
			get { return Settings.Default.SettingLowPassFilterEnabled; }
			set { Settings.Default.SettingLowPassFilterEnabled = value; }
		}

		public int SettingLowPassFilterCutoffFrequency
		{
			get { return Settings.Default.SettingLowPassFilterCutoffFrequency; }
			set { Settings.Default.SettingLowPassFilterCutoffFrequency = value; }
		}

		public float SettingLowPassFilterQ
		{
			get { return Settings.Default.SettingLowPassFilterQ; }
			set { Settings.Default.SettingLowPassFilterQ = value; }
		}

		public int SettingLowPassFilterCount
		{
			get { return Settings.Default.SettingLowPassFilterCount; }
			set { Settings.Default.SettingLowPassFilterCount = value; }
		}

		public bool SettingHighPassFilterEnabled
		{
			get { return Settings.Default.SettingHighPassFilterEnabled; }
			set { Settings.Default.SettingHighPassFilterEnabled = value; }
		}

		public int SettingHighPassFilterCutoffFrequency
		{
			get { return Settings.Default.SettingHighPassFilterCutoffFrequency; }
			set { Settings.Default.SettingHighPassFilterCutoffFrequency = value; }
		}

		public float SettingHighPassFilterQ
		{
			get { return Settings.Default.SettingHighPassFilterQ; }
			set { Settings.Default.SettingHighPassFilterQ = value; }
		}

		public int SettingHighPassFilterCount
		{
			get { return Settings.Default.SettingHighPassFilterCount; }
			set { Settings.Default.SettingHighPassFilterCount = value; }
		}

		public bool SettingNormalizerEnabled
		{
			get { return Settings.Default.SettingNormalizerEnabled; }
			set { Settings.Default.SettingNormalizerEnabled = value; }
		}

		public float SettingNormalizerFactor
		{
			get { return Settings.Default.SettingNormalizerFactor; }
			set { Settings.Default.SettingNormalizerFactor = value; }
		}

		public bool SettingTrimEnabled
		{
			get { return Settings.Default.SettingTrimEnabled; }
			set { Settings.Default.SettingTrimEnabled = value; }
		}

		public int SettingTrimNoiseFloor
		{
			get { return Settings.Default.SettingTrimNoiseFloor; }
			set { Settings.Default.SettingTrimNoiseFloor = value; }
		}

		public bool SettingResamplerEnabled
		{
			get { return Settings.Default.SettingResamplerEnabled; }
			set { Settings.Default.SettingResamplerEnabled = value; }
		}

		public int SettingResamplerOutputFormat
		{
			get { return Settings.Default.SettingResamplerOutputFormat; }
			set { Settings.Default.SettingResamplerOutputFormat = value; }
		}

		public bool SettingCompressionEnabled
		{
			get { return Settings.Default.SettingCompressionEnabled; }
			set { Settings.Default.SettingCompressionEnabled = value; }
		}

		public double SettingCompressionMakeUpGain
		{
			get { return Settings.Default.SettingCompressionMakeUpGain; }
			set { Settings.Default.SettingCompressionMakeUpGain = value; }
		}

		public double SettingCompressorRatio
		{
			get { return Settings.Default.SettingCompressorRatio; }
			set { Settings.Default.SettingCompressorRatio = value; }
		}

		public double SettingCompressorThreshold
		{
			get { return Settings.Default.SettingCompressorThreshold; }
			set { Settings.Default.SettingCompressorThreshold = value; }
		}

		public double SettingCompressorAttackTime
		{
			get { return Settings.Default.SettingCompressorAttackTime; }
			set { Settings.Default.SettingCompressorAttackTime = value; }
		}

		public double SettingCompressorReleaseTime
		{
			get { return Settings.Default.SettingCompressorReleaseTime; }
			set { Settings.Default.SettingCompressorReleaseTime = value; }
		}

		public bool SettingRecordingDelayEnabled
		{
			get { return Settings.Default.SettingRecordingDelayEnabled; }
			set { Settings.Default.SettingRecordingDelayEnabled = value; }
		}

		public int SettingRecordingDelay
		{
			get { return Settings.Default.SettingRecordingDelay; }
			set { Settings.Default.SettingRecordingDelay = value; }
		}

		public bool SettingFadeInOutEnabled
		{
			get { return Settings.Default.SettingFadeInOutEnabled; }
			set { Settings.Default.SettingFadeInOutEnabled = value; }
		}

		public int SettingFadeIn
		{
			get { return Settings.Default.SettingFadeIn; }
			set { Settings.Default.SettingFadeIn = value; }
		}

		public int SettingFadeOut
		{
			get { return Settings.Default.SettingFadeOut; }
			set { Settings.Default.SettingFadeOut = value; }
		}

		public double SettingMicrophoneLevel
		{
			get { return Settings.Default.SettingMicrophoneLevel; }
			set { Settings.Default.SettingMicrophoneLevel = value; }
		}

		public string SettingMicrophoneCompressionType
		{
			get { return Settings.Default.SettingMicrophoneCompressionType; }
			set { Settings.Default.SettingMicrophoneCompressionType = value; }
		}

		public int SettingMicrophoneSampleRate
		{
			get { return Settings.Default.SettingMicrophoneSampleRate; }
			set { Settings.Default.SettingMicrophoneSampleRate = value; }
		}

		#endregion Settings

		#region IDataManager

		/// <summary>
		/// Reload drops in-memory changes not yet saved and reads the stored values again.
		/// </summary>
		public void Load()
		{
			Settings.Default.Reload();
		}

		public void Save()
		{
			Settings.Default.Save();
		}

		/// <summary>
		/// Restores the settings' default values.
		/// </summary>
		public void Reset()
		{
			Settings.Default.Reset();
		}

		/// <summary>
		/// Saves straight after the helper runs, so the carried-over values are stored before
		/// anything else reads them. Import does not save afterwards.
		/// </summary>
		public void Upgrade()
		{
			CommonLibrary.DataManager.Upgrade(Settings.Default);
			Settings.Default.Save();
		}

		public void Import(string path)
		{
			CommonLibrary.DataManager.Import(Settings.Default, path);
		}

		public void Export(string path)
		{
			CommonLibrary.DataManager.Export(Settings.Default, path);
		}

		/// <summary>
		/// This object holds nothing of its own to release, so after Dispose the instance and its
		/// subscription still work.
		/// </summary>
		public void Dispose()
		{
		}

		#endregion IDataManager
	}
}
