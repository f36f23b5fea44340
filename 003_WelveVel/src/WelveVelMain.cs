/*
 * Main window that records microphone audio to a WAV file, plays recorded and processed files
 * back, and runs files through the DSP Normalizer to write a WAV or MP3 output. One
 * AudioNormalizerState value steers the controls: each start path sets it, setAudioNormalizerState
 * enables or disables whole panels for it, and setButtonEnableStates then applies per-button
 * rules. Recording writes microphone buffers through waveFileWriter, while playback opens
 * audioFileReader and then waveOut. stop() is the shared exit that logs, closes those three
 * objects and returns to Stopped. Ending a recording moves the file to its folder and then starts
 * normalization.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Configuration;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Diagnostics;

using DBG = CommonLibrary.Debugging;
using DSP = NAudio.Telvotec.Dsp;
using WAV = NAudio.Wave;

namespace WelveVel
{
	#region WelveVelMain

	/// <summary>
	/// Form built on FormBase, whose SetControlEnableState, SetControlVisibleState, SetControlText,
	/// ShowMessageDialog and ShowDialog helpers most control changes and dialogs here go through;
	/// PanelMain, which the designer code fills, also comes from the base.
	/// </summary>
	public class WelveVelMain : CommonControls.Forms.FormBase
	{
		/// <summary> The class name of this object. </summary>
		private const string className = "WelveVelMain";

		private const string FILTER_MP3 = "MP3 audio files (*.mp3)|*.mp3";
		private const string FILTER_WAVE = "Wave audio files (*.wav)|*.wav";
		private const string FILTER_ALL_FILES = "All files (*.*)|*.*";

		/// <summary>
		/// Filter entries are description|pattern pairs joined by bars. The first pair lists .mp3
		/// and .wav together, so the open dialog starts on it, followed by MP3 only, Wave only and
		/// all files.
		/// </summary>
		private const string DEFAULT_OPEN_FILE_DIALOG_FILTER = "(*.mp3;*.wav)|*.mp3;*.wav|" + FILTER_MP3 + "|" + FILTER_WAVE + "|" + FILTER_ALL_FILES;
		private const string DEFAULT_audioFileName = @"\phoenix_1901_intro.wav";
		/// <summary>
		/// Placeholder shown in an empty file name box. It is not empty text, so the full-path
		/// properties accept it; the enable rules and click handlers compare against it and treat
		/// it like an empty name.
		/// </summary>
		private const string DEFAULT_FILE_NAME = "-Enter Filename-";
		/// <summary>
		/// Suffix for normalized output names: a typed recorded name "take1" gives
		/// "take1_NORMALIZED", and a dropped "song.wav" gives "song_NORMALIZED.wav".
		/// </summary>
		private const string DEFAULT_NORMALIZED_FILE = "_NORMALIZED";
		private const string DEFAULT_WAVE_FILE_EXTENSION = ".wav";
		private const string DEFAULT_MP3_FILE_EXTENSION = ".mp3";
		/// <summary>
		/// Defaults that initializeProperties copies into InputBufferCount and InputBufferSize.
		/// </summary>
		private const int DEFAULT_INPUT_BUFFER_COUNT = 3;
		private const int DEFAULT_INPUT_BUFFER_SIZE = 4800;
		/// <summary>
		/// Set at run time to the user's Music folder, so it cannot be const. It is the fallback
		/// folder whenever a saved recorded or normalized folder no longer exists.
		/// </summary>
		private string DEFAULT_INITIAL_DIRECTORY;
		/// <summary>
		/// Temp-folder path with a GUID name, built once in initializeProperties.
		/// </summary>
		private string tempAudioFile;
		/// <summary>
		/// This reader and the writer and player below are null while closed. Each close method
		/// sets its field to null in a finally block, so calling it again, or from stop() with
		/// nothing open, does nothing.
		/// </summary>
		private WAV.AudioFileReader audioFileReader;
		private WAV.WaveFileWriter waveFileWriter;
		private WAV.WaveOut waveOut;
		/// <summary>
		/// Fixed 44100 Hz, 16-bit, mono format set in initializeProperties. Recording does not use
		/// it, since initializeWaveFileWriter is given the acquired microphone's own format.
		/// </summary>
		private WAV.WaveFormat waveFileWriterWaveFormat;
		/// <summary>
		/// Backing field of AudioNormalizerState. Assign the property instead, so that the status
		/// label and panel enable states follow the change.
		/// </summary>
		private AudioNormalizerStateType audioNormalizerState;
		private DSP.Normalizer audioNormalizer;
		/// <summary>
		/// This flag and the next three are read from the app settings by loadAdvancedSettings and
		/// written back by SaveSettings when the form closes.
		/// </summary>
		private bool automaticallyOverwriteOutputFile;
		private bool showFileButton;
		private bool allowDragAndDrop;
		private bool useXpDefaults;
		/// <summary>
		/// All characters Path.GetInvalidFileNameChars reports, kept as one string so
		/// isValidFilename can escape it into a regular-expression character class.
		/// </summary>
		private string invalidFileNameChars;
		
		/// <summary>
		/// Times the current recording, playback or normalization for the trace lines in stop().
		/// Starting paths call Restart; resuming paths call Start, so the total continues from the
		/// time before the pause.
		/// </summary>
		private Stopwatch stopwatch;
		
		/// <summary>
		/// Number of samples to discard at the start of a recording. It is computed from
		/// RecordingDelay when a recording starts and is zero when the delay setting is off.
		/// </summary>
		private int recordingSampleDelay;
		/// <summary>
		/// Running sample total since the current recording started. It is reset to zero on each
		/// start and compared against recordingSampleDelay for every buffer.
		/// </summary>
		private long recordingSampleCount;
		/// <summary>
		/// File the writer records into: the final recorded path when its drive is fixed, otherwise
		/// a temp file that is moved to the final path when recording stops.
		/// </summary>
		private string tempRecordedAudioFilePath;

        /// <summary>
        /// This handler field and the next three keep delegate instances so the same ones can be
        /// removed later: closeWaveOut removes the playback one, and Dispose removes the three
        /// microphone ones.
        /// </summary>
        System.EventHandler<WAV.WaveInEventArgs> microphoneManagerDataAvailableEventHandler = null;
		System.EventHandler<WAV.StoppedEventArgs> microphoneManagerRecordingStoppedEventHandler;
		System.EventHandler microphoneManagerPropertyChangedEventHandler;
		System.EventHandler<WAV.StoppedEventArgs> waveOutPlaybackStoppedEventHandler;

		/// <summary>
		/// reference to the microphone device manager.
		/// </summary>
		private NAudio.Telvotec.AudioIo.MicrophoneDeviceManager microphoneManager;

		/// <summary>
		/// Copies of the fade-in and fade-out settings, refreshed together with the normalizer's
		/// own values in loadNormalizerSettings.
		/// </summary>
		int fadeIn;
		int fadeOut;

		#region Private Members

		/// <summary>
		/// Public read, private write. The setter forwards to setAudioNormalizerState only when the
		/// value changes, so assigning the current state again neither rewrites the status label
		/// nor reapplies the panel enable states.
		/// </summary>
		public AudioNormalizerStateType AudioNormalizerState
		{
			get { return this.audioNormalizerState; }
			private set
			{
				if (this.audioNormalizerState != value)
				{
					this.setAudioNormalizerState(value);
				}
			}
		}

		/// <summary>
		/// Set to DEFAULT_INPUT_BUFFER_SIZE (4800) and, for the count, DEFAULT_INPUT_BUFFER_COUNT
		/// (3) by initializeProperties.
		/// </summary>
		public int InputBufferSize
		{
			get;
			set;
		}

		public int InputBufferCount
		{
			get;
			set;
		}

		/// <summary>
		/// Combines the recorded folder, a backslash, the name box text and .wav; e.g. C:\Music and
		/// "take1" give C:\Music\take1.wav. A missing folder or an empty name yields string.Empty,
		/// which File.Exists rejects and which the recording paths treat as a folder to choose
		/// again.
		/// </summary>
		public string RecordedFilePathFull
		{
			get
			{
				bool valid = true;
				string dir = folderBrowserDialogRecordedFilePath.SelectedPath;

				if (!Directory.Exists(dir))
					valid = false;
				string file = textBoxRecordedFileName.Text;
				if (string.IsNullOrEmpty(file))
					valid = false;

				return valid ? dir + @"\" + file + DEFAULT_WAVE_FILE_EXTENSION : string.Empty;
			}
			private set { }
		}

		/// <summary>
		/// Same rule as RecordedFilePathFull for the normalized folder and name, but the extension
		/// comes from the normalizer's OutputFormat: .mp3 only for Mp3_24Kbps, and .wav for any
		/// other value. It reads audioNormalizer, so initializeProperties must have run first.
		/// </summary>
		public string NormalizedFilePathFull
		{
			get
			{
				bool valid = true;
				string dir = folderBrowserDialogNormalizedFilePath.SelectedPath;

				if (!Directory.Exists(dir))
					valid = false;
				string file = textBoxNormalizedFileName.Text;
				if (string.IsNullOrEmpty(file))
					valid = false;
				string ext = DEFAULT_WAVE_FILE_EXTENSION;
				if (audioNormalizer.OutputFormat == DSP.OutputFormatTypes.Mp3_24Kbps)
					ext = DEFAULT_MP3_FILE_EXTENSION;

				return valid ? dir + @"\" + file + ext : string.Empty;
			}
			private set { }
		}

		/// <summary>
		/// This and the following properties read NAudio.DataManager on every access, so values
		/// changed in the options dialog are seen without reloading. OutputFormat casts the stored
		/// setting to OutputFormatTypes.
		/// </summary>
		private NAudio.Telvotec.Dsp.OutputFormatTypes OutputFormat
		{
			get { return (NAudio.Telvotec.Dsp.OutputFormatTypes)NAudio.DataManager.Instance.SettingResamplerOutputFormat; }
		}

		private bool ResamplerEnabled
		{
			get { return NAudio.DataManager.Instance.SettingResamplerEnabled; }
		}

		private bool RecordingDelayEnabled
		{
			get { return NAudio.DataManager.Instance.SettingRecordingDelayEnabled; }
		}

		/// <summary>
		/// Delay in milliseconds; buttonMicrophone_Click converts it to a sample count when a
		/// recording starts.
		/// </summary>
		private int RecordingDelay
		{
			get { return NAudio.DataManager.Instance.SettingRecordingDelay; }
		}

		private int LowPassFilterCutoffFrequency
		{
			get { return NAudio.DataManager.Instance.SettingLowPassFilterCutoffFrequency; }
		}


		#endregion

		#region Constructors


		/// <summary>
		/// Reads the upgrade flag first to force the settings file to load. If that throws and the
		/// per-user configuration folder is missing or cannot be checked, it shows an error, closes
		/// the form and returns before any controls or audio objects are created. Otherwise it
		/// builds the controls and then the fields.
		/// </summary>
		public WelveVelMain()
		{
			const string methodName = className + "::WelveVelMain";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			try
			{
				// manually accessing the settings file to see if we need to upgrade
				_ = CommonLibrary.DataManager.Instance.SettingUpgrade;
			}
			catch (Exception)
			{
				try
				{
					// At this point we are possibly upgrading the application. We need to verify the apps' configuration dir is valid.
					// Otherwise, the setting upgrade access will crash with an unhandled exception (dog ear).
					System.Configuration.Configuration config =
						   ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);

					// Cuts config.FilePath at its last backslash to get the folder that holds the
					// per-user configuration file.
					string configDir = config.FilePath.Substring(0, config.FilePath.LastIndexOf('\\'));

					if (!Directory.Exists(configDir))
					{
						string msg = "Invalid application configuration file: " + configDir;

						DBG.TRACE_EVENT
						(
							TraceEventType.Error,
							DBG.TRACE_MSGTYPE.APPLICATION_ERROR,
							methodName + ": " + msg
						);

						ShowErrorDialog(msg);
						// Returning right after Close skips the rest of the constructor, including
						// InitializeComponent and initializeProperties.
						Close();
						return;
					}
				}
				catch (Exception e)
				{
					string msg = "Invalid application configuration file: ";

					DBG.TRACE_EVENT
					(
						TraceEventType.Error,
						DBG.TRACE_MSGTYPE.APPLICATION_ERROR,
						methodName + ": " + msg + Environment.NewLine + e.ToString()
					);

					ShowErrorDialog(msg + e.Message);
					Close();
					return;
				}
			}

			// InitializeComponent must run first, because initializeProperties writes text, paths
			// and sizes into the controls it creates.
			InitializeComponent();
			initializeProperties();
		}

		#endregion Constructors

		#region Override Base


		/// <summary>
		/// Loads all applications settings.
		/// </summary>
		protected override void LoadSettings()
		{
			const string methodName = className + "::LoadSettings";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			// Each loader runs inside one try, in this order. An exception in one skips the later
			// ones, including setButtonEnableStates, and is only traced, so the form stays up with
			// whatever was loaded.
			try
			{
				// load main form setting
				Point settingFormMainPosition = CommonControls.Properties.Settings.Default.SettingFormMainPosition;

				// If the form's location is the same as PointZero, then assume no user defined location has been saved.
				if (settingFormMainPosition != PointZero)
				{
					// Mono centres a CenterScreen form after OnLoad, over this location.
					StartPosition = FormStartPosition.Manual;
					Location = settingFormMainPosition;
				}

				// Load Normalizer settings.
				loadNormalizerSettings();

				// Load audio tab settings.
				loadAudioTabSettings();

				// Load advanced settings.
				loadAdvancedSettings();

				// Set control enable states.
				setButtonEnableStates();
			}
			catch (Exception ex)
			{
				DBG.TRACE_EVENT
				(
					TraceEventType.Error,
					DBG.TRACE_MSGTYPE.APPLICATION_ERROR,
					methodName + ": Error loading settings: " + ex.ToString()
				);
			}
		}

		/// <summary>
		/// Saves all appplication settings.
		/// </summary>
		protected override void SaveSettings()
		{
			const string methodName = className + "::SaveSettings";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			// The form position goes to the shared control settings and is saved before the app
			// settings are written, so a failure while writing the second store still keeps the
			// position.
			try
			{
				// save form layout settings
				CommonControls.Properties.Settings.Default.SettingFormMainPosition = Location;
				CommonControls.Properties.Settings.Default.Save();

				// save other settings
				WelveVel.Properties.Settings.Default.SettingRecordedFilePath = folderBrowserDialogRecordedFilePath.SelectedPath;
				WelveVel.Properties.Settings.Default.SettingNormalizedFilePath = folderBrowserDialogNormalizedFilePath.SelectedPath;
				WelveVel.Properties.Settings.Default.SettingAutomaticallyOverwrite = this.automaticallyOverwriteOutputFile;
				WelveVel.Properties.Settings.Default.SettingShowFileButton = this.showFileButton;
				WelveVel.Properties.Settings.Default.SettingAllowDragAndDrop = this.allowDragAndDrop;
				WelveVel.Properties.Settings.Default.SettingUseXpDefaults = this.useXpDefaults;
				WelveVel.Properties.Settings.Default.Save();
			}
			catch (Exception ex)
			{
				DBG.TRACE_EVENT
				(
					TraceEventType.Error,
					DBG.TRACE_MSGTYPE.APPLICATION_ERROR,
					methodName + ": Error saving settings: " + ex.ToString()
				);
			}
		}

		/// <summary>
		/// Upgrades all settings.
		/// </summary>
		protected void UpgradeSettings()
		{
			const string methodName = className + "::UpgradeSettings";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			//
			// Upgrade previous settings...
			//
			// CommonLibrary.DataManager.Instance.Upgrade() will set the settings upgrade flag to false,
			// so do this first...
			//
			// app settings
			WelveVel.Properties.Settings.Default.Upgrade();
			WelveVel.Properties.Settings.Default.Save();

			// user controls
			NAudioControls.Properties.Settings.Default.Upgrade();
			NAudioControls.Properties.Settings.Default.Save();

			// forms
			CommonControls.Properties.Settings.Default.Upgrade();
			// After the control settings are upgraded, the saved main-form size is replaced by an
			// empty Size, so the upgraded settings carry the position but not an earlier size.
			CommonControls.Properties.Settings.Default.SettingFormMainSize = new Size();
			CommonControls.Properties.Settings.Default.Save();

			// data managers
			NAudio.DataManager.Instance.Upgrade();
			CommonLibrary.DataManager.Instance.Upgrade();
		}

		/// <summary>
		/// Called when the form is first loaded.
		/// </summary>
		/// <param name="e">The e.</param>
		protected override void OnLoad(EventArgs e)
		{
			const string methodName = className + "::OnLoad";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			// base.OnLoad runs before any settings are touched. The upgrade below must finish
			// before LoadSettings, so that migrated values, not defaults, are the ones loaded.
			base.OnLoad(e);

			// NOTE: Note default properties need to be set before call to LoadSettings()

			// Upgrade previous user settings if necessary
			try
			{
				if (CommonLibrary.DataManager.Instance.SettingUpgrade)
				{
					// The previous form position serves as the test for whether an earlier
					// installation left settings. A null value means there is nothing to migrate,
					// so only the data manager's upgrade step runs.
					object prevVersion = CommonControls.Properties.Settings.Default.GetPreviousVersion("SettingFormMainPosition");

					if (prevVersion != null)
					{
						UpgradeSettings();
					}
					else
					{
						// no previous settings, so don't do unnecessary upgrade
						CommonLibrary.DataManager.Instance.Upgrade();
					}
				}
			}
			catch (Exception ex)
			{
				DBG.TRACE_EVENT
				(
					TraceEventType.Warning,
					DBG.TRACE_MSGTYPE.APPLICATION_EXCEPTION,
					methodName + ": Can't upgrade from previous settings (unknown failure):" + Environment.NewLine + ex.ToString()
				);
				// Can't upgrade, so don't do it again.
				CommonLibrary.DataManager.Instance.Upgrade();
			}

			// user settings:
			// If settings do not exist, then default copy constructor will hold.
			// Need to call LoadSettings, since previous user settings need to override defaults.
			LoadSettings();
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			const string methodName = className + "::OnClosing";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			// base.OnClosing runs first. stop() then ends any recording, playback or normalization
			// before SaveSettings stores the folders and flags.
			base.OnClosing(e);

			this.stop();
			this.SaveSettings();
		}

		/// <summary>
		/// Normalizes a dropped file into a sibling file. The output name is the source path
		/// without its extension, plus _NORMALIZED and an extension. .mp3 is chosen when
		/// OutputFormat is Mp3_24Kbps, or when the source is an .mp3 and either OutputFormat is
		/// Mp3_64Kbps or the resampler is off.
		/// </summary>
		protected override void OnDragDrop(DragEventArgs drgevent)
		{
			const string methodName = className + "::OnDragDrop";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			base.OnDragDrop(drgevent);

			string sourceFile;

			drgevent.Effect = this.getFilename(out sourceFile, drgevent);

			string destFile = sourceFile.Remove(sourceFile.LastIndexOf('.'));
			string ext = DEFAULT_WAVE_FILE_EXTENSION;
			// Example: C:\in\song.mp3 with the resampler on and a non-MP3 output format fails both
			// tests and gives C:\in\song_NORMALIZED.wav. The same source with the resampler off
			// gives C:\in\song_NORMALIZED.mp3, and a .wav source gives .wav unless the format is
			// Mp3_24Kbps.
			if ((OutputFormat == NAudio.Telvotec.Dsp.OutputFormatTypes.Mp3_24Kbps)	||
				(((OutputFormat == NAudio.Telvotec.Dsp.OutputFormatTypes.Mp3_64Kbps) || (!ResamplerEnabled)) &&
				(sourceFile.EndsWith(DEFAULT_MP3_FILE_EXTENSION, StringComparison.OrdinalIgnoreCase))))
			{
				ext = DEFAULT_MP3_FILE_EXTENSION;
			}
			destFile += DEFAULT_NORMALIZED_FILE + ext;

			// overwriteFile asks before replacing an existing output unless automatic overwrite is
			// on. Declining leaves the drop without effect.
			if (this.overwriteFile(destFile))
			{
				this.normalize(sourceFile, destFile);
			}
		}

		/// <summary>
		/// Runs the same checks as the drop through getFilename, so the cursor shows Link only for
		/// a file the drop would accept.
		/// </summary>
		protected override void OnDragEnter(DragEventArgs drgevent)
		{
			const string methodName = className + "::OnDragEnter";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			base.OnDragEnter(drgevent);

			string file;

			drgevent.Effect = this.getFilename(out file, drgevent);
		}

		#endregion Override Base

		#region Initialization Methods

		/// <summary>
		/// Initializes the properties.
		/// </summary>
		private void initializeProperties()
		{
			const string methodName = className + "::initializeProperties";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			// Starts false; loadAdvancedSettings later replaces it with the saved setting when the
			// form loads.
			this.automaticallyOverwriteOutputFile = false;
			
			this.stopwatch = new Stopwatch();
			
			// One normalizer serves the form's lifetime. Its completion event calls stop(), which
			// returns the form to Stopped after a normalization ends.
			this.audioNormalizer = new NAudio.Telvotec.Dsp.Normalizer();
			this.audioNormalizer.ProgressChanged += this.backgroundWorkerNormalize_ProgressChanged;
			this.audioNormalizer.RunWorkerCompleted += this.backgroundWorkerNormalize_RunWorkerCompleted;

			this.DEFAULT_INITIAL_DIRECTORY = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);

			this.invalidFileNameChars = new String(Path.GetInvalidFileNameChars());

			// The placeholders and the Music folder are only starting values. OnLoad's
			// LoadSettings replaces the folders with saved ones that still exist.
			this.textBoxRecordedFileName.Text = DEFAULT_FILE_NAME;
			this.folderBrowserDialogRecordedFilePath.SelectedPath = DEFAULT_INITIAL_DIRECTORY;
			this.setTextBoxRecordedAudioPath();

			this.openFileDialog1.InitialDirectory = this.folderBrowserDialogRecordedFilePath.SelectedPath;
			this.openFileDialog1.Filter = DEFAULT_OPEN_FILE_DIALOG_FILTER;

			this.textBoxNormalizedFileName.Text = DEFAULT_FILE_NAME;
			this.folderBrowserDialogNormalizedFilePath.SelectedPath = DEFAULT_INITIAL_DIRECTORY;
			this.setTextBoxNormalizedAudioPath();

			InputBufferCount = DEFAULT_INPUT_BUFFER_COUNT;
			InputBufferSize = DEFAULT_INPUT_BUFFER_SIZE;

			this.waveOut = null;
			this.audioFileReader = null;
			this.waveFileWriter = null;
			
			// Assigned through the property, so the status label and panel states are set only if
			// Stopped differs from the field's initial value.
			this.AudioNormalizerState = AudioNormalizerStateType.Stopped;
			this.waveFileWriterWaveFormat = new WAV.WaveFormat(44100, 16, 1);
			string path = Path.GetTempPath() + Guid.NewGuid().ToString() + DEFAULT_WAVE_FILE_EXTENSION;
			// Built from the temp folder, a new GUID and .wav, so each form instance gets its own
			// name.
			this.tempAudioFile = path;

			// NOTE: The toolStripProgressBar1 has AutoSize = false.
			// The following prevents the progressBar1 from changing the statusStrip1 layout.
			this.toolStripProgressBar1.Size = new Size(this.toolStripProgressBar1.Size.Width, this.toolStripStatusLabelState.Size.Height);

			// These delegates are created once and kept in fields. The microphone ones are
			// subscribed just below and removed in Dispose; the playback one is attached in
			// initializeWaveOut and detached in closeWaveOut.
			this.waveOutPlaybackStoppedEventHandler = new EventHandler<WAV.StoppedEventArgs>(this.waveOut_PlaybackStopped);
            this.microphoneManagerDataAvailableEventHandler = new EventHandler<NAudio.Wave.WaveInEventArgs>(microphoneManager_DataAvailable);
            this.microphoneManagerRecordingStoppedEventHandler = new EventHandler<NAudio.Wave.StoppedEventArgs>(microphoneManager_RecordingStopped);
            this.microphoneManagerPropertyChangedEventHandler = new EventHandler(this.microphoneManager_PropertyChanged);
			//
			// Microphone
			//
            this.microphoneManager = NAudio.Telvotec.AudioIo.MicrophoneDeviceManager.Instance;
            // Subscribing to the shared manager means its events reach this form until Dispose
            // removes these three handlers.
            this.microphoneManager.DataAvailable += microphoneManagerDataAvailableEventHandler;
            this.microphoneManager.RecordingStopped += microphoneManagerRecordingStoppedEventHandler;
            this.microphoneManager.PropertyChanged += this.microphoneManagerPropertyChangedEventHandler;

            // Windows XP or earlier can't enumerate audio devices without Windows mixer
            if (Environment.OSVersion.Version.Major >= 6)
            {
                // Chosen for OS major version 6 or later. Older systems get single line breaks and
                // an extra note to pick the microphone in the Windows mixer.
                userControlMicrophoneSettings1.DirectionsText =
                    "Step 1: Speak normally into the microphone and adjust the Mic Level slider so that the Monitor does not clip." + Environment.NewLine + Environment.NewLine +
                    "Step 2: Enter filenames for the Recorded Audio and Normalized Output files." + Environment.NewLine + Environment.NewLine +
                    "Step 3: Press the record button to start recording and press it again to stop. WelveVel will automatically create the normalized output.";
            }
            else
            {
                userControlMicrophoneSettings1.DirectionsText =
                    "Step 1: Speak normally into the microphone and adjust the Mic Level slider so that the Monitor does not clip." + Environment.NewLine +
                    "Step 2: Enter filenames for the Recorded Audio and Normalized Output files." + Environment.NewLine +
                    "Step 3: Press the record button to start recording and press it again to stop. WelveVel will automatically create the normalized output." + Environment.NewLine +
                    "Note: Windows XP users must use the Windows mixer to select the microphone.";
            }
		}

		/// <summary>
		/// Loads the normalizer settings.
		/// </summary>
		private void loadNormalizerSettings()
		{
			const string methodName = className + "::loadNormalizerSettings";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			// Returns after an error trace when no normalizer exists yet. initializeProperties
			// creates it in the constructor, before OnLoad calls LoadSettings.
			if (this.audioNormalizer == null)
			{
				DBG.TRACE_EVENT
				(
						TraceEventType.Error,
						DBG.TRACE_MSGTYPE.APPLICATION_ERROR,
						methodName
				);
				return;
			}

			// Settings are copied from NAudio.DataManager into the normalizer in groups: low-pass,
			// high-pass, normalizer, trim, resampler, compressor and fade. The options dialog's OK
			// reruns this method to apply changes.
			this.audioNormalizer.LowPassFilterEnabled = NAudio.DataManager.Instance.SettingLowPassFilterEnabled;
			this.audioNormalizer.LowPassFilterCutoffFrequency = NAudio.DataManager.Instance.SettingLowPassFilterCutoffFrequency;
			this.audioNormalizer.LowPassFilterQ = NAudio.DataManager.Instance.SettingLowPassFilterQ;
			this.audioNormalizer.LowPassFilterCount = NAudio.DataManager.Instance.SettingLowPassFilterCount;

			this.audioNormalizer.HighPassFilterEnabled = NAudio.DataManager.Instance.SettingHighPassFilterEnabled;
			this.audioNormalizer.HighPassFilterCutoffFrequency = NAudio.DataManager.Instance.SettingHighPassFilterCutoffFrequency;
			this.audioNormalizer.HighPassFilterQ = NAudio.DataManager.Instance.SettingHighPassFilterQ;
			this.audioNormalizer.HighPassFilterCount = NAudio.DataManager.Instance.SettingHighPassFilterCount;

			this.audioNormalizer.NormalizerEnabled = NAudio.DataManager.Instance.SettingNormalizerEnabled;
			this.audioNormalizer.NormalizerFactor = NAudio.DataManager.Instance.SettingNormalizerFactor;
			
			this.audioNormalizer.TrimEnabled = NAudio.DataManager.Instance.SettingTrimEnabled;
			this.audioNormalizer.NoiseFloor = NAudio.DataManager.Instance.SettingTrimNoiseFloor;
			
			this.audioNormalizer.ResamplerEnabled = NAudio.DataManager.Instance.SettingResamplerEnabled;
			// OutputFormat also decides the extension NormalizedFilePathFull builds, so the
			// normalized path follows this value.
			this.audioNormalizer.OutputFormat = (NAudio.Telvotec.Dsp.OutputFormatTypes)NAudio.DataManager.Instance.SettingResamplerOutputFormat;
			
			this.audioNormalizer.MakeUpGain = NAudio.DataManager.Instance.SettingCompressionMakeUpGain;
			this.audioNormalizer.CompressorEnabled = NAudio.DataManager.Instance.SettingCompressionEnabled;
			this.audioNormalizer.Ratio = NAudio.DataManager.Instance.SettingCompressorRatio;
			this.audioNormalizer.Threshold = NAudio.DataManager.Instance.SettingCompressorThreshold;
			this.audioNormalizer.AttackTime = NAudio.DataManager.Instance.SettingCompressorAttackTime;
			this.audioNormalizer.ReleaseTime = NAudio.DataManager.Instance.SettingCompressorReleaseTime;

			this.audioNormalizer.FadeInOutEnabled = NAudio.DataManager.Instance.SettingFadeInOutEnabled;
			this.audioNormalizer.FadeIn = NAudio.DataManager.Instance.SettingFadeIn;
			// fadeIn and fadeOut keep copies of the same two settings.
			this.fadeIn = NAudio.DataManager.Instance.SettingFadeIn;
			this.audioNormalizer.FadeOut = NAudio.DataManager.Instance.SettingFadeOut;
			this.fadeOut = NAudio.DataManager.Instance.SettingFadeOut;
		}

		/// <summary>
		/// Loads the audio tab settings.
		/// </summary>
		private void loadAudioTabSettings()
		{
			const string methodName = className + "::loadAudioTabSettings";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			this.folderBrowserDialogRecordedFilePath.SelectedPath = WelveVel.Properties.Settings.Default.SettingRecordedFilePath;
			// A saved folder that no longer exists, or an empty one, falls back to the Music
			// folder before the read-only path box is refreshed.
			if (!Directory.Exists(this.folderBrowserDialogRecordedFilePath.SelectedPath))
			{
				this.folderBrowserDialogRecordedFilePath.SelectedPath = DEFAULT_INITIAL_DIRECTORY;
			}
			this.setTextBoxRecordedAudioPath();

			this.folderBrowserDialogNormalizedFilePath.SelectedPath = WelveVel.Properties.Settings.Default.SettingNormalizedFilePath;
			if (!Directory.Exists(this.folderBrowserDialogNormalizedFilePath.SelectedPath))
			{
				this.folderBrowserDialogNormalizedFilePath.SelectedPath = DEFAULT_INITIAL_DIRECTORY;
			}
			this.setTextBoxNormalizedAudioPath();

			// The open-file dialog starts in the recorded folder.
			this.openFileDialog1.InitialDirectory = this.folderBrowserDialogRecordedFilePath.SelectedPath;
		}

		/// <summary>
		/// Loads the advanced settings.
		/// </summary>
		private void loadAdvancedSettings()
		{
			const string methodName = className + "::loadAdvancedSettings";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);
			
			this.automaticallyOverwriteOutputFile = WelveVel.Properties.Settings.Default.SettingAutomaticallyOverwrite;
			this.showFileButton = WelveVel.Properties.Settings.Default.SettingShowFileButton;
			// The File button is shown only when the saved setting asks for it; the designer
			// creates it hidden.
			base.SetControlVisibleState(this.buttonFile, this.showFileButton);
			this.allowDragAndDrop = WelveVel.Properties.Settings.Default.SettingAllowDragAndDrop;
			this.useXpDefaults = WelveVel.Properties.Settings.Default.SettingUseXpDefaults;
		}

		#endregion Initialization Methods
		#region Normalizer Utilities

		/// <summary>
		/// Common shutdown path. It stops the stopwatch, then logs and updates buttons for the
		/// state being left, and stops the normalizer if it is running. Next it closes the player,
		/// reader and writer, hides the progress bar, returns to Stopped and reapplies the enable
		/// rules. When called while already Stopped, no case matches and the close methods find
		/// null fields, so it only reapplies control states.
		/// </summary>
		private void stop()
		{
			const string methodName = className + "::stop";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			bool showNormalizeDialog = false;

			// Stopped first, so the Elapsed value in each trace line covers only the activity
			// itself.
			this.stopwatch.Stop();
			
			string msg;
			switch (this.AudioNormalizerState)
			{
				case AudioNormalizerStateType.Recording:
					// For a recording, this switches the microphone off and restores the mic_off
					// image. The writer is closed below by closeWaveFileWriter, which must happen
					// before buttonMicrophone_Click moves or normalizes the file.
					this.userControlMicrophoneSettings1.MicrophoneIsOn = false;
					this.buttonMicrophone.Image = WelveVel.Properties.Resources.mic_off;
					this.buttonPlayRecorded.Select();
					msg = ": Recording stopped: " + DateTime.Now.ToLongTimeString() + ", recording time =  " + this.stopwatch.Elapsed + ", " + this.RecordedFilePathFull;
					DBG.TRACE_EVENT(TraceEventType.Stop, DBG.TRACE_MSGTYPE.APPLICATION_STOP, methodName + msg);
					break;
				case AudioNormalizerStateType.Normalizing:
					msg = ": Normalizing stopped: " + DateTime.Now.ToLongTimeString() + ", processing time =  " + this.stopwatch.Elapsed + ", " + this.audioNormalizer.OutputFilePath;
					DBG.TRACE_EVENT(TraceEventType.Stop, DBG.TRACE_MSGTYPE.APPLICATION_STOP, methodName + msg);
					// Stops the running normalizer. The completion dialog below is shown only if
					// the saved setting asks for it.
					this.audioNormalizer.Stop();
					this.buttonPlayNormalized.Select();
					showNormalizeDialog = WelveVel.Properties.Settings.Default.SettingShowNormalizationCompleteDialog;
					break;
				case AudioNormalizerStateType.Playing_Microphone:
					this.buttonPlayRecorded.Image = WelveVel.Properties.Resources.play;
					msg = ": Microphone audio play stop: " + DateTime.Now.ToLongTimeString() + ", play time =  " + this.stopwatch.Elapsed + ", " + this.RecordedFilePathFull;
					DBG.TRACE_EVENT(TraceEventType.Stop, DBG.TRACE_MSGTYPE.APPLICATION_STOP, methodName + msg);
					break;
				case AudioNormalizerStateType.Playing_Normalized:
					this.buttonPlayNormalized.Image = WelveVel.Properties.Resources.play;
					msg = ": Normalized audio play stop: " + DateTime.Now.ToLongTimeString() + ", play time =  " + this.stopwatch.Elapsed + ", " + this.NormalizedFilePathFull;
					DBG.TRACE_EVENT(TraceEventType.Stop, DBG.TRACE_MSGTYPE.APPLICATION_STOP, methodName + msg);
					break;
				case AudioNormalizerStateType.Paused_Microphone:
					msg = ": Microphone audio play paused: " + DateTime.Now.ToLongTimeString() + ", play time =  " + this.stopwatch.Elapsed + ", " + this.RecordedFilePathFull;
					DBG.TRACE_EVENT(TraceEventType.Stop, DBG.TRACE_MSGTYPE.APPLICATION_STOP, methodName + msg);
					break;
				case AudioNormalizerStateType.Paused_Normalized:
					msg = ": Normalized audio play paused: " + DateTime.Now.ToLongTimeString() + ", play time =  " + this.stopwatch.Elapsed + ", " + this.NormalizedFilePathFull;
					DBG.TRACE_EVENT(TraceEventType.Stop, DBG.TRACE_MSGTYPE.APPLICATION_STOP, methodName + msg);
					break;
			}

			// closeWaveOut comes first and detaches PlaybackStopped before stopping the player, so
			// that Stop does not call back into this method. The reader it played from is closed
			// next, then the writer, whose close completes the recorded WAV file.
			this.closeWaveOut();
			this.closeAudioFileReader();
			this.closeWaveFileWriter();

			// NOTE: The toolStripProgressBar1 has AutoSize = false.
			// The following prevents the progressBar1 from changing the statusStrip1 layout.
			if (this.toolStripProgressBar1.Visible)
			{
				// The bar is disabled and hidden only if it is visible, so stops with no bar shown
				// leave the status strip alone.
				base.SetControlEnableState(this.toolStripProgressBar1, false);
				base.SetControlVisibleState(this.toolStripProgressBar1, false);
			}

			// The state goes to Stopped before setButtonEnableStates, whose default case
			// re-enables the buttons, browse buttons and name boxes and resets the Normalize text.
			this.AudioNormalizerState = AudioNormalizerStateType.Stopped;
			this.setButtonEnableStates();
			
			if (showNormalizeDialog)
			{
				// The dialog shows the folder of the output file and returns the user's choice
				// about seeing it again, which is saved at once.
				FormNormalizeComplete dlg = new FormNormalizeComplete();
				// Shows the folder of the output.
				dlg.NormalizedFilePath = Path.GetDirectoryName(this.audioNormalizer.OutputFilePath);
                dlg.ShowThisDialog = showNormalizeDialog;
                dlg.Owner = this.FindForm();
                dlg.StartPosition = FormStartPosition.CenterParent;
                dlg.ShowDialog();
				WelveVel.Properties.Settings.Default.SettingShowNormalizationCompleteDialog = dlg.ShowThisDialog;

				WelveVel.Properties.Settings.Default.Save();
			}
		}

		/// <summary>
		/// Detaches the handler, stops the player if it is not already stopped, and disposes it.
		/// Errors are traced as warnings, and the field is cleared either way.
		/// </summary>
		private void closeWaveOut()
		{
			const string methodName = className + "::closeWaveOut";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			if (this.waveOut != null)
			{
				try
				{
					this.waveOut.PlaybackStopped -= this.waveOutPlaybackStoppedEventHandler;
					if (this.waveOut.PlaybackState != WAV.PlaybackState.Stopped)
					{
						this.waveOut.Stop();
					}
					this.waveOut.Dispose();
					string msg = "waveOut Dispose.";
					DBG.TRACE_EVENT
					(
						TraceEventType.Information,
						DBG.TRACE_MSGTYPE.APPLICATION_INFO,
						methodName + ": " + msg
					);
				}
				catch (Exception e)
				{
					string msg = ": Error disposing waveOut" + Environment.NewLine + e.ToString();
					DBG.TRACE_EVENT
					(
							TraceEventType.Warning,
							DBG.TRACE_MSGTYPE.APPLICATION_EXCEPTION,
							methodName + msg
					);
				}
				finally
				{
					this.waveOut = null;
				}
			}
		}

		/// <summary>
		/// Replaces any previous player with a new one on device 0 that plays audioFileReader, then
		/// attaches PlaybackStopped so the end of playback calls stop(). The handler is attached
		/// after Init, so a failing Init leaves no subscription.
		/// </summary>
		private void initializeWaveOut()
		{
			const string methodName = className + "::initializeWaveOut";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			this.closeWaveOut();

			this.waveOut = new WAV.WaveOut();
			this.waveOut.DeviceNumber = 0;
			// Init must follow initializeAudioFileReader. If that reader failed to open, the field
			// is null and Init throws, which callers catch.
			this.waveOut.Init(this.audioFileReader);
			this.waveOut.PlaybackStopped += this.waveOutPlaybackStoppedEventHandler;

			string msg = this.getWaveFormatString(this.audioFileReader.WaveFormat);
			DBG.TRACE_EVENT
			(
				TraceEventType.Information,
				DBG.TRACE_MSGTYPE.APPLICATION_INFO,
				methodName + ": " + msg
			);
		}

		/// <summary>
		/// Close and Dispose are both called. A failure is traced, and the field is cleared either
		/// way, so the next recording starts with a fresh writer.
		/// </summary>
		private void closeWaveFileWriter()
		{
			const string methodName = className + "::closeWaveFileWriter";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			if (this.waveFileWriter == null)
				return;

			try
			{
				this.waveFileWriter.Close();
				this.waveFileWriter.Dispose();
				string msg = "waveFileWriter closed.";
				DBG.TRACE_EVENT
				(
					TraceEventType.Information,
					DBG.TRACE_MSGTYPE.APPLICATION_INFO,
					methodName + ": " + msg
				);
			}
			catch (Exception e)
			{
				string msg = ": Error closing waveFileWriter" + Environment.NewLine + e.ToString();
				DBG.TRACE_EVENT
				(
						TraceEventType.Warning,
						DBG.TRACE_MSGTYPE.APPLICATION_EXCEPTION,
						methodName + msg
				);
			}
			finally
			{
				this.waveFileWriter = null;
			}
		}

		/// <summary>
		/// Creates the recording writer, looping while the user answers Retry to a file-in-use
		/// error from an access or I/O exception. Cancel, or any other error after an OK dialog, is
		/// traced and rethrown; buttonMicrophone_Click catches it and abandons starting the
		/// recording.
		/// </summary>
		private void initializeWaveFileWriter(string filePath, WAV.WaveFormat waveFormat)
		{
			const string methodName = className + "::initializeWaveFileWriter";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			// A Retry answer sets done to false so the writer is constructed again after the user
			// frees the file.
			bool done = true;

			do
			{
				try
				{
					// Each attempt first closes any writer left from an earlier one.
					closeWaveFileWriter();
					waveFileWriter = new WAV.WaveFileWriter(filePath, waveFormat);
					string msg = filePath + Environment.NewLine + getWaveFormatString(waveFormat);
					DBG.TRACE_EVENT
					(
						TraceEventType.Information,
						DBG.TRACE_MSGTYPE.APPLICATION_INFO,
						methodName + ": " + msg
					);
					done = true;
				}
				catch (UnauthorizedAccessException e)
				{
					string msg = "The following file is in use: " +
						filePath + Environment.NewLine +
						"Please close any application that may be using this file and press Retry to continue. Otherwise, click Cancel.";
					string caption = "File In Use";
					MessageBoxIcon icon = MessageBoxIcon.Error;
					MessageBoxButtons buttons = MessageBoxButtons.RetryCancel;
					DialogResult r = this.ShowMessageDialog(msg, caption, buttons, icon);
					if (r == DialogResult.Retry)
					{
						done = false;
					}
					else
					{
						DBG.TRACE_EVENT
						(
							TraceEventType.Warning,
							DBG.TRACE_MSGTYPE.APPLICATION_EXCEPTION,
							methodName + ": " + e.ToString()
						);
						throw e;
					}
				}
				catch (IOException e)
				{
					string msg = "The following file is in use: " +
						filePath + Environment.NewLine +
						"Please close any application that may be using this file and press Retry to continue. Otherwise, click Cancel.";
					string caption = "File In Use";
					MessageBoxIcon icon = MessageBoxIcon.Error;
					MessageBoxButtons buttons = MessageBoxButtons.RetryCancel;
					DialogResult r = this.ShowMessageDialog(msg, caption, buttons, icon);
					if (r == DialogResult.Retry)
					{
						done = false;
					}
					else
					{
						DBG.TRACE_EVENT
						(
							TraceEventType.Warning,
							DBG.TRACE_MSGTYPE.APPLICATION_EXCEPTION,
							methodName + ": " + e.ToString()
						);
						throw e;
					}
				}
				catch (Exception exception)
				{
					string msg = "Error creating output file." + Environment.NewLine + exception.ToString();
					string caption = "Audio Output Error";
					MessageBoxIcon icon = MessageBoxIcon.Error;
					MessageBoxButtons buttons = MessageBoxButtons.OK;
					this.ShowMessageDialog(msg, caption, buttons, icon);

					DBG.TRACE_EVENT
					(
						TraceEventType.Warning,
						DBG.TRACE_MSGTYPE.APPLICATION_EXCEPTION,
						methodName + ": " + msg
					);

					throw exception;
				}
			} while (!done);
		}

		/// <summary>
		/// Closes the reader, tracing any error, and clears the field in all cases.
		/// </summary>
		private void closeAudioFileReader()
		{
			const string methodName = className + "::closeAudioFileReader";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			if (this.audioFileReader != null)
			{
				try
				{
					this.audioFileReader.Close();
					string msg = "audioFileReader closed.";
					DBG.TRACE_EVENT
					(
						TraceEventType.Information,
						DBG.TRACE_MSGTYPE.APPLICATION_INFO,
						methodName + ": " + msg
					);
				}
				catch (Exception e)
				{
					string msg = ": Error closing audioFileReader" + Environment.NewLine + e.ToString();
					DBG.TRACE_EVENT
					(
							TraceEventType.Warning,
							DBG.TRACE_MSGTYPE.APPLICATION_EXCEPTION,
							methodName + msg
					);
				}
				finally
				{
					this.audioFileReader = null;
				}
			}
		}

		/// <summary>
		/// Opens filePath for reading and does not throw. Any failure is shown in an Audio Format
		/// Error dialog and traced, leaving audioFileReader null, which is what initializeWaveOut's
		/// Init then receives.
		/// </summary>
		private void initializeAudioFileReader(string filePath)
		{
			const string methodName = className + "::initializeAudioFileReader";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			this.closeAudioFileReader();

			try
			{
				this.audioFileReader = new WAV.AudioFileReader(filePath);
				string msg = filePath + Environment.NewLine + getWaveFormatString(this.audioFileReader.WaveFormat);
				DBG.TRACE_EVENT
				(
					TraceEventType.Information,
					DBG.TRACE_MSGTYPE.APPLICATION_INFO,
					methodName + ": " + msg
				);
			}
			catch (Exception e)
			{
				string msg;
				msg = "An error occurred while trying to open the following audio file:" + Environment.NewLine +
					filePath + Environment.NewLine + e.Message;
				string caption = "Audio Format Error";
				System.Windows.Forms.MessageBoxIcon icon = System.Windows.Forms.MessageBoxIcon.Error;
				System.Windows.Forms.MessageBoxButtons buttons = System.Windows.Forms.MessageBoxButtons.OK;
				this.ShowMessageDialog(msg, caption, buttons, icon);
				DBG.TRACE_EVENT
				(
						TraceEventType.Warning,
						DBG.TRACE_MSGTYPE.APPLICATION_EXCEPTION,
						methodName + ": " + msg
				);
			}
		}

		/// <summary>
		/// Builds one trace line from seven WaveFormat fields. For example, the 44100 Hz 16-bit
		/// mono format gives AverageBytesPerSecond = 88200 (44100 samples × 2 bytes), BitsPerSample
		/// = 16, BlockAlign = 2, Channels = 1, Encoding = Pcm, ExtraSize = 0, SampleRate = 44100.
		/// </summary>
		private string getWaveFormatString(WAV.WaveFormat waveFormat)
		{
			const string methodName = className + "::getWaveFormatString";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			string s = "AverageBytesPerSecond = ";
			s += waveFormat.AverageBytesPerSecond.ToString();
			s += ", BitsPerSample = ";
			s += waveFormat.BitsPerSample.ToString();
			s += ", BlockAlign = ";
			s += waveFormat.BlockAlign.ToString();
			s += ", Channels = ";
			s += waveFormat.Channels.ToString();
			s += ", Encoding = ";
			s += waveFormat.Encoding.ToString();
			s += ", ExtraSize = ";
			s += waveFormat.ExtraSize.ToString();
			s += ", SampleRate = ";
			s += waveFormat.SampleRate.ToString();
			return s;
		}

		/// <summary>
		/// Disables both browse buttons and both name boxes, so neither output path can change
		/// while an activity runs. setButtonEnableStates' default case enables them again.
		/// </summary>
		private void disableCommonButtons()
		{
			const string methodName = className + "::disableCommonButtons";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);
			
			base.SetControlEnableState(this.buttonBrowseRecordedFilePath, false);
			base.SetControlEnableState(this.textBoxRecordedFileName, false);

			base.SetControlEnableState(this.buttonBrowseNormalizedPath, false);
			base.SetControlEnableState(this.textBoxNormalizedFileName, false);
		}

		/// <summary>
		/// Applies the per-state button rules after setAudioNormalizerState has set whole panels.
		/// Each setButtonXEnableState call can still force its button off; e.g. Play Recorded stays
		/// disabled in Stopped when the recorded file does not exist.
		/// </summary>
		private void setButtonEnableStates()
		{
			const string methodName = className + "::setButtonEnableStates";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			switch (this.AudioNormalizerState)
			{
				case AudioNormalizerStateType.Recording:
					this.setButtonPlayRecordedEnableState(false);
					this.setButtonPlayNormalizedEnableState(false);
					this.setButtonNormalizeEnableState(false);
					// The microphone button stays enabled while recording, because clicking it
					// again is how a recording is stopped.
					this.setButtonMicrophoneEnableState(true);
					this.disableCommonButtons();
					break;

				case AudioNormalizerStateType.Normalizing:
					this.setButtonPlayRecordedEnableState(false);
					// The Normalize button is not disabled here and reads Stop. A click while
					// Normalizing makes normalize() stop the normalizer.
					this.buttonNormalize.Text = "Stop";
					this.setButtonPlayNormalizedEnableState(false);
					this.setButtonMicrophoneEnableState(false);
					this.disableCommonButtons();
					break;

				case AudioNormalizerStateType.Playing_Microphone:
					this.setButtonPlayNormalizedEnableState(false);
					this.setButtonMicrophoneEnableState(false);
					this.setButtonNormalizeEnableState(false);
					this.disableCommonButtons();
					break;

				case AudioNormalizerStateType.Playing_Normalized:
					this.setButtonPlayRecordedEnableState(false);
					this.setButtonMicrophoneEnableState(false);
					this.setButtonNormalizeEnableState(false);
					this.disableCommonButtons();
					break;

				case AudioNormalizerStateType.Paused_Microphone:
					this.setButtonPlayNormalizedEnableState(false);
					this.setButtonMicrophoneEnableState(false);
					this.setButtonNormalizeEnableState(false);
					this.disableCommonButtons();
					break;

				case AudioNormalizerStateType.Paused_Normalized:
					this.setButtonPlayRecordedEnableState(false);
					this.setButtonMicrophoneEnableState(false);
					this.setButtonNormalizeEnableState(false);
					this.disableCommonButtons();
					break;

				// Stopped, and any state without a case above, lands here.
				default:
					this.setButtonPlayRecordedEnableState(true);
					this.setButtonNormalizeEnableState(true);
					this.setButtonPlayNormalizedEnableState(true);
					this.setButtonMicrophoneEnableState(true);
					base.SetControlEnableState(this.buttonBrowseRecordedFilePath, true);
					base.SetControlEnableState(this.textBoxRecordedFileName, true);
					base.SetControlEnableState(this.buttonBrowseNormalizedPath, true);
					base.SetControlEnableState(this.textBoxNormalizedFileName, true);

					base.SetControlText(this.buttonNormalize, "Normalize");


					break;
			}
		}

		/// <summary>
		/// Forces the microphone button off whenever no device is acquired, whatever state is
		/// requested.
		/// </summary>
		private void setButtonMicrophoneEnableState(bool state)
		{
			const string methodName = className + "::setButtonMicrophoneEnableState";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			if (this.microphoneManager == null || this.microphoneManager.MicrophoneAcquired == null)
			{
				base.SetControlEnableState(this.buttonMicrophone, false);
			}
			else
			{
				base.SetControlEnableState(this.buttonMicrophone, state);
			}
		}

		/// <summary>
		/// The File button follows the normalized name box: it is disabled while the box holds the
		/// placeholder or nothing.
		/// </summary>
		private void setButtonFileEnableState(bool state)
		{
			const string methodName = className + "::setButtonFileEnableState";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			if (this.textBoxNormalizedFileName.Text == DEFAULT_FILE_NAME ||
				string.IsNullOrEmpty(this.textBoxNormalizedFileName.Text))
			{
				base.SetControlEnableState(this.buttonFile, false);
			}
			else
			{
				base.SetControlEnableState(this.buttonFile, state);
			}
		}

		/// <summary>
		/// Normalize needs real names in both boxes; otherwise it is disabled regardless of the
		/// requested state.
		/// </summary>
		private void setButtonNormalizeEnableState(bool state)
		{
			const string methodName = className + "::setButtonNormalizeEnableState";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			if (this.textBoxRecordedFileName.Text == DEFAULT_FILE_NAME ||
				string.IsNullOrEmpty(this.textBoxRecordedFileName.Text) ||
				this.textBoxNormalizedFileName.Text == DEFAULT_FILE_NAME ||
				string.IsNullOrEmpty(this.textBoxNormalizedFileName.Text))
			{
				base.SetControlEnableState(this.buttonNormalize, false);
			}
			else
			{
				base.SetControlEnableState(this.buttonNormalize, state);
			}
		}

		/// <summary>
		/// Play Recorded needs a real name and an existing file at RecordedFilePathFull. The empty
		/// path returned for a missing folder fails File.Exists.
		/// </summary>
		private void setButtonPlayRecordedEnableState(bool state)
		{
			const string methodName = className + "::setButtonPlayRecordedEnableState";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			if (this.textBoxRecordedFileName.Text == DEFAULT_FILE_NAME ||
				string.IsNullOrEmpty(this.textBoxRecordedFileName.Text) ||
				!File.Exists(this.RecordedFilePathFull))
			{
				base.SetControlEnableState(this.buttonPlayRecorded, false);
			}
			else
			{
				base.SetControlEnableState(this.buttonPlayRecorded, state);
			}
		}

		/// <summary>
		/// Same test for Play Normalized, using NormalizedFilePathFull, whose extension depends on
		/// OutputFormat.
		/// </summary>
		private void setButtonPlayNormalizedEnableState(bool state)
		{
			const string methodName = className + "::setButtonPlayNormalizedEnableState";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			if (this.textBoxNormalizedFileName.Text == DEFAULT_FILE_NAME ||
				string.IsNullOrEmpty(this.textBoxNormalizedFileName.Text) ||
				!File.Exists(this.NormalizedFilePathFull))
			{
				base.SetControlEnableState(this.buttonPlayNormalized, false);
			}
			else
			{
				base.SetControlEnableState(this.buttonPlayNormalized, state);
			}
		}


		/// <summary>
		/// Escapes the invalid-name characters into one regex character class and returns false on
		/// a match. For example, "a\b" or "take:1" fails, because backslash and colon are invalid
		/// in Windows file names.
		/// </summary>
		private bool isValidFilename(string testName)
		{
			const string methodName = className + "::isValidFilename";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			string s = Regex.Escape(this.invalidFileNameChars);
			Regex containsABadCharacter = new Regex("[" + s + @"]");
			if (containsABadCharacter.IsMatch(testName))
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns true when the file is absent, or when automatic overwrite is on, without
		/// deleting in the latter case. Otherwise it asks Yes/No/Cancel: only Yes continues,
		/// deleting the file first, while No, Cancel or a failed delete return false.
		/// </summary>
		private bool overwriteFile(string filePath)
		{
			const string methodName = className + "::overwriteFile";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);
			
			if (!File.Exists(filePath))
			{
				return true;
			}

			if (!this.automaticallyOverwriteOutputFile)
			{
				string msg = "Output file exists. Overwrite?";
				string caption = "Output File Exists";
				System.Windows.Forms.MessageBoxIcon icon = System.Windows.Forms.MessageBoxIcon.Question;
				System.Windows.Forms.MessageBoxButtons buttons = System.Windows.Forms.MessageBoxButtons.YesNoCancel;
				DialogResult r = this.ShowMessageDialog(msg, caption, buttons, icon);
				if (r != DialogResult.Yes)
				{
					return false;
				}

				try
				{
					this.deleteFile(filePath);
				}
				catch (Exception e)
				{
					DBG.TRACE_EVENT
					(
						TraceEventType.Warning,
						DBG.TRACE_MSGTYPE.APPLICATION_EXCEPTION,
						methodName + ": " + e.ToString()
					);
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Deletes filePath with the same Retry/Cancel loop as initializeWaveFileWriter. Cancel and
		/// other errors are traced and rethrown, so callers must expect an exception.
		/// </summary>
		private void deleteFile(string filePath)
		{
			const string methodName = className + "::deleteFile";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			bool done = true;
			
			do
			{
				try
				{
					System.IO.File.Delete(filePath);
					done = true;
				}
				catch (UnauthorizedAccessException e)
				{
					string msg = "The following file is in use: " +
						filePath + Environment.NewLine +
						"Please close any application that may be using this file and press Retry to continue. Otherwise, click Cancel.";
					string caption = "File In Use";
					MessageBoxIcon icon = MessageBoxIcon.Error;
					MessageBoxButtons buttons = MessageBoxButtons.RetryCancel;
					DialogResult r = this.ShowMessageDialog(msg, caption, buttons, icon);
					if (r == DialogResult.Retry)
					{
						done = false;
					}
					else
					{
						DBG.TRACE_EVENT
						(
							TraceEventType.Warning,
							DBG.TRACE_MSGTYPE.APPLICATION_EXCEPTION,
							methodName + ": " + e.ToString()
						);
						throw e;
					}
				}
				catch (IOException e)
				{
					string msg = "The following file is in use: " +
						filePath + Environment.NewLine +
						"Please close any application that may be using this file and press Retry to continue. Otherwise, click Cancel.";
					string caption = "File In Use";
					MessageBoxIcon icon = MessageBoxIcon.Error;
					MessageBoxButtons buttons = MessageBoxButtons.RetryCancel;
					DialogResult r = this.ShowMessageDialog(msg, caption, buttons, icon);
					if (r == DialogResult.Retry)
					{
						done = false;
					}
					else
					{
						DBG.TRACE_EVENT
						(
							TraceEventType.Warning,
							DBG.TRACE_MSGTYPE.APPLICATION_EXCEPTION,
							methodName + ": " + e.ToString()
						);
						throw e;
					}
				}
				catch (Exception exception)
				{
					string msg = "Error creating output file." + Environment.NewLine + exception.ToString();
					string caption = "Audio Output Error";
					MessageBoxIcon icon = MessageBoxIcon.Error;
					MessageBoxButtons buttons = MessageBoxButtons.OK;
					this.ShowMessageDialog(msg, caption, buttons, icon);

					DBG.TRACE_EVENT
					(
						TraceEventType.Warning,
						DBG.TRACE_MSGTYPE.APPLICATION_EXCEPTION,
						methodName + ": " + msg
					);

					throw exception;
				}
			} while (!done);
		}


		/// <summary>
		/// Starts a normalization of inputFilePath into outputFilePath, or, when one is already
		/// running, asks the normalizer to stop and returns. A missing input, including an empty
		/// path, shows a message. An existing output is deleted first, and a failed delete is only
		/// traced.
		/// </summary>
		private void normalize(string inputFilePath, string outputFilePath)
		{
			const string methodName = className + "::normalize";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			if (this.AudioNormalizerState == AudioNormalizerStateType.Normalizing)
			{
				this.audioNormalizer.Stop();
				return;
			}

			if (!File.Exists(inputFilePath))
			{
				string msg = "Input file does not exists.";
				string caption = "Input File Does Not Exists";
				System.Windows.Forms.MessageBoxIcon icon = System.Windows.Forms.MessageBoxIcon.Error;
				System.Windows.Forms.MessageBoxButtons buttons = System.Windows.Forms.MessageBoxButtons.OK;
				this.ShowMessageDialog(msg, caption, buttons, icon);
				return;
			}

			if (File.Exists(outputFilePath))
			{
				try
				{
					this.deleteFile(outputFilePath);
				}
				catch (Exception e)
				{
					DBG.TRACE_EVENT
					(
						TraceEventType.Warning,
						DBG.TRACE_MSGTYPE.APPLICATION_EXCEPTION,
						methodName + ": " + e.ToString()
					);
				}
			}

			// The state is set to Normalizing before Start, so the panels are locked first;
			// setButtonEnableStates then turns Normalize into the Stop button.
			this.AudioNormalizerState = AudioNormalizerStateType.Normalizing;
			// NOTE: The toolStripProgressBar1 has AutoSize = false.
			// The following prevents the progressBar1 from changing the statusStrip1 layout.
			if (!this.toolStripProgressBar1.Visible)
			{
				this.toolStripProgressBar1.Style = ProgressBarStyle.Marquee;
				base.SetControlEnableState(this.toolStripProgressBar1, true);
				this.toolStripProgressBar1.Size = new Size(this.toolStripProgressBar1.Size.Width, this.toolStripStatusLabelState.Size.Height);
				base.SetControlVisibleState(this.toolStripProgressBar1, true);
			}
			
			this.audioNormalizer.InputFilePath = inputFilePath;
			this.audioNormalizer.OutputFilePath = outputFilePath;
			// UI updates follow Start at once. Completion arrives through RunWorkerCompleted,
			// which runs stop().
			this.audioNormalizer.Start();
			this.setButtonEnableStates();
			this.stopwatch.Restart();
		}

		/// <summary>
		/// Changes the output format, which NormalizedFilePathFull reads to choose .mp3 or .wav.
		/// </summary>
		private void setAudioNormalizerOutputFormat(NAudio.Telvotec.Dsp.OutputFormatTypes outputFormat)
		{
			const string methodName = className + "::setAudioNormalizerOutputFormat";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			this.audioNormalizer.OutputFormat = outputFormat;
		}

		/// <summary>
		/// Shows the recorded folder in its read-only box, or blanks the box when the folder is
		/// missing. The caret is placed at 0 with no selection.
		/// </summary>
		private void setTextBoxRecordedAudioPath()
		{
			const string methodName = className + "::setTextBoxRecordedAudioPath";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			string path = this.folderBrowserDialogRecordedFilePath.SelectedPath;

			if (!Directory.Exists(path))
			{
				this.textBoxRecordedAudioPath.Text = string.Empty;
				return;
			}

			this.textBoxRecordedAudioPath.Text = path;
			this.textBoxRecordedAudioPath.SelectionLength = 0;
			this.textBoxRecordedAudioPath.SelectionStart = 0;
		}

		/// <summary>
		/// Same display rule for the normalized folder.
		/// </summary>
		private void setTextBoxNormalizedAudioPath()
		{
			const string methodName = className + "::setTextBoxNormalizedAudioPath";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			string path = this.folderBrowserDialogNormalizedFilePath.SelectedPath;

			if (!Directory.Exists(path))
			{
				this.textBoxNormalizedAudioPath.Text = string.Empty;
				return;
			}

			this.textBoxNormalizedAudioPath.Text = path;
			this.textBoxNormalizedAudioPath.SelectionLength = 0;
			this.textBoxNormalizedAudioPath.SelectionStart = 0;
		}

		/// <summary>
		/// Stores the state, shows it in the status label and sets enable states by whole
		/// containers; setButtonEnableStates refines individual buttons afterwards.
		/// </summary>
		private void setAudioNormalizerState(AudioNormalizerStateType value)
		{
			const string methodName = className + "::setAudioNormalizerState";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			this.audioNormalizerState = value;
			// Underscores become spaces, so Playing_Microphone reads "Playing Microphone".
			this.toolStripStatusLabelState.Text = this.audioNormalizerState.ToString().Replace('_', ' ');

			// Stopped enables every child of the tool strip container (the strip panels and the
			// content panel) before panel1's children below.
			if (this.audioNormalizerState == AudioNormalizerStateType.Stopped)
			{
				foreach (Control ctrl in this.toolStripContainer1.Controls)
				{
					base.SetControlEnableState(ctrl, true);
				}
				// Recording disabled all of panel1: its labels and folder lines come back, the
				// buttons follow their rules here and in setButtonEnableStates.
				foreach (Control ctrl in this.panel1.Controls)
				{
					base.SetControlEnableState(ctrl, true);
				}
				this.setButtonFileEnableState(true);
			}
			else if (this.audioNormalizerState == AudioNormalizerStateType.Recording)
			{
				// Recording disables the container's strip panels, including the one holding the
				// menu, but skips the content panel, so the microphone settings control keeps its
				// state. Inside panel1, only the microphone button stays enabled, because it stops
				// the recording.
				foreach (Control ctrl in this.toolStripContainer1.Controls)
				{
					if (ctrl is ToolStripContentPanel)
						continue;
					base.SetControlEnableState(ctrl, false);
				}
				base.SetControlEnableState(this.panel1, true);
				base.SetControlEnableState(this.buttonPlayRecorded, false);
				foreach (Control ctrl in this.panel1.Controls)
				{
					if (ctrl == this.buttonMicrophone)
					{
						base.SetControlEnableState(ctrl, true);
					}
					else
					{
						base.SetControlEnableState(ctrl, false);
					}
				}
			}
			else
			{
				// Every other active state disables the container but its content panel, as
				// Recording does, and the File button; setButtonEnableStates then disables the
				// buttons that state does not allow, so the ones it leaves can be clicked.
				foreach (Control ctrl in this.toolStripContainer1.Controls)
				{
					if (ctrl is ToolStripContentPanel)
						continue;
					base.SetControlEnableState(ctrl, false);
				}
				this.setButtonFileEnableState(false);
			}
		}

		#endregion Normalizer Utilities

		/// <summary>
		/// Appends microphone buffers to the recording writer. It does so only while the state is
		/// Recording, and only once the running sample count has passed recordingSampleDelay.
		/// </summary>
		private void microphoneManager_DataAvailable(object sender, WAV.WaveInEventArgs e)
		{
			const string methodName = className + "::microphoneManager_DataAvailable";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			if (this.AudioNormalizerState != AudioNormalizerStateType.Recording)
			{
				return;
			}

			int bytesRecorded = e.BytesRecorded;
			// The running total counts samples, as recordingSampleDelay does, and grows with every
			// buffer, including those dropped during the delay, so the threshold test below
			// compares against everything received since recording started.
			this.recordingSampleCount += bytesRecorded / (this.microphoneManager.MicrophoneAcquired.WaveFormat.BitsPerSample / 8);
			// Example: a 500 ms delay at 44100 Hz mono gives 22050. With 4800-byte 16-bit buffers
			// (2400 samples each), the first nine (21600) are dropped and the tenth (24000) is
			// written whole, so the cut falls on a buffer boundary.
			if (this.recordingSampleCount > this.recordingSampleDelay)
			{
                // A missing writer is traced and the buffer discarded; recording continues.
                if (this.waveFileWriter == null)
                {
                    string msg = "waveFileWriter == null";
                    DBG.TRACE_EVENT
                    (
                        TraceEventType.Warning,
                        DBG.TRACE_MSGTYPE.APPLICATION_EXCEPTION,
                        methodName + ": " + msg
                    );
                }
                else
                {
                    byte[] buffer = e.Buffer;
                    this.waveFileWriter.Write(buffer, 0, bytesRecorded);
                }
			}
		}

		/// <summary>
		/// When the manager reports that capture ended, the form runs the common stop() path.
		/// </summary>
		private void microphoneManager_RecordingStopped(object sender, WAV.StoppedEventArgs e)
		{
			const string methodName = className + "::microphoneManager_RecordingStopped";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			this.stop();
		}

		/// <summary>
		/// Raised when playback ends; stop() resets the play button image and the state.
		/// closeWaveOut detaches this handler first, so stopping the player from stop() does not
		/// arrive here.
		/// </summary>
		private void waveOut_PlaybackStopped(object sender, WAV.StoppedEventArgs e)
		{
			const string methodName = className + "::waveOut_PlaybackStopped";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			this.stop();
		}

		//
		// AudioNormalizer
		//

		private void backgroundWorkerNormalize_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			// Progress reports are only traced; the progress bar runs as a marquee.
			const string methodName = className + "::backgroundWorkerNormalize_ProgressChanged";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);
		}

		/// <summary>
		/// When the normalizer reports completion, stop() handles the Normalizing state: it traces,
		/// selects Play Normalized and may show the completion dialog.
		/// </summary>
		private void backgroundWorkerNormalize_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			const string methodName = className + "::backgroundWorkerNormalize_RunWorkerCompleted";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			this.stop();
		}

		//
		// Events
		//
		private void microphoneManager_PropertyChanged(object sender, EventArgs e)
		{
			const string methodName = className + "::microphoneManager_PropertyChanged";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			// Re-evaluates the microphone button when the manager's properties change. The button
			// is off with no device and turned on again only in Stopped; other states keep their
			// current setting.
			if (this.microphoneManager == null || this.microphoneManager.MicrophoneAcquired == null)
			{
				base.SetControlEnableState(this.buttonMicrophone, false);
			}
			else if (this.AudioNormalizerState == AudioNormalizerStateType.Stopped)
			{
				base.SetControlEnableState(this.buttonMicrophone, true);
			}
		}

		/// <summary>
		/// The shown path changes only when the dialog returns OK; the folder itself lives in the
		/// dialog's SelectedPath.
		/// </summary>
		private void buttonBrowseRecordedFilePath_Click(object sender, EventArgs e)
		{
			const string methodName = className + "::buttonBrowseRecordedFilePath_Click";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			if (this.ShowDialog(this.folderBrowserDialogRecordedFilePath) == DialogResult.OK)
			{
				this.setTextBoxRecordedAudioPath();
			}
		}

		private void buttonBrowseNormalizedFilePath_Click(object sender, EventArgs e)
		{
			const string methodName = className + "::buttonBrowseNormalizedFilePath_Click";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			if (this.ShowDialog(this.folderBrowserDialogNormalizedFilePath) == DialogResult.OK)
			{
				this.setTextBoxNormalizedAudioPath();
			}
		}

		/// <summary>
		/// Clears the placeholder on focus so typing starts from empty. The resulting TextChanged
		/// sets the normalized name back to the placeholder.
		/// </summary>
		private void textBoxRecordedFileName_Enter(object sender, EventArgs e)
		{
			const string methodName = className + "::textBoxRecordedFileName_Enter";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			if (this.textBoxRecordedFileName.Text == DEFAULT_FILE_NAME)
			{
				this.textBoxRecordedFileName.Text = string.Empty;
			}
		}

		/// <summary>
		/// Keeps the recorded name usable as a file name and mirrors it into the normalized name
		/// box. A name that FileInfo rejects, or that still holds an invalid file-name character,
		/// loses one character. A valid name sets the normalized name to it plus _NORMALIZED; e.g.
		/// "take1" gives "take1_NORMALIZED".
		/// </summary>
		private void textBoxRecordedFileName_TextChanged(object sender, EventArgs e)
		{
			const string methodName = className + "::textBoxRecordedFileName_TextChanged";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			if (this.textBoxRecordedFileName.Text == DEFAULT_FILE_NAME ||
				string.IsNullOrEmpty(this.textBoxRecordedFileName.Text))
			{
				this.textBoxNormalizedFileName.Text = DEFAULT_FILE_NAME;
			}
			else
			{
				bool valid = false;
				try
				{
					// FileInfo is built only as a test: its constructor throws for text it cannot
					// take as a path, and the three catches turn that into valid = false.
					FileInfo info = new FileInfo(this.textBoxRecordedFileName.Text);
					valid = true;
				}
				catch (ArgumentException) { }
				catch (PathTooLongException) { }
				catch (NotSupportedException) { }
				if (!valid)
				{
					int start = this.textBoxRecordedFileName.SelectionStart;
					// Removes the first invalid character wherever it stands (typed or pasted); a
					// text invalid without one (blank) loses the character just before the caret,
					// or the first one with the caret at 0. Setting Text moves the caret to 0 and
					// raises TextChanged again, which removes the next one; the caret is then put
					// back.
					int index = this.textBoxRecordedFileName.Text.IndexOfAny(Path.GetInvalidFileNameChars());
					if (index < 0)
						index = Math.Max(start - 1, 0);
					this.textBoxRecordedFileName.Text = this.textBoxRecordedFileName.Text.Remove(index, 1);
					this.textBoxRecordedFileName.SelectionStart = index < start ? start - 1 : start;
				}
				else
				{
					// A path can pass FileInfo yet hold characters not allowed in a file name,
					// such as a backslash separator. isValidFilename catches those, and the first
					// one is removed.
					if (!this.isValidFilename(this.textBoxRecordedFileName.Text))
					{
						int start = this.textBoxRecordedFileName.SelectionStart;
						int index = this.textBoxRecordedFileName.Text.IndexOfAny(Path.GetInvalidFileNameChars());
						this.textBoxRecordedFileName.Text = this.textBoxRecordedFileName.Text.Remove(index, 1);
						this.textBoxRecordedFileName.SelectionStart = index < start ? start - 1 : start;
					}
				}

				// Checked again after a removal, since deleting the only character leaves an empty
				// box, which maps to the placeholder.
				if (this.textBoxRecordedFileName.Text == DEFAULT_FILE_NAME ||
					string.IsNullOrEmpty(this.textBoxRecordedFileName.Text))
				{
					this.textBoxNormalizedFileName.Text = DEFAULT_FILE_NAME;
				}
				else
				{
					this.textBoxNormalizedFileName.Text = this.textBoxRecordedFileName.Text + DEFAULT_NORMALIZED_FILE;
				}
			}
		}

		/// <summary>
		/// An emptied box gets the placeholder back and disables Normalize. Any other text asks for
		/// Normalize to be enabled, which still requires a real normalized name.
		/// </summary>
		private void textBoxRecordedFileName_Leave(object sender, EventArgs e)
		{
			const string methodName = className + "::textBoxRecordedFileName_Leave";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			if (string.IsNullOrEmpty(this.textBoxRecordedFileName.Text))
			{
				this.textBoxRecordedFileName.Text = DEFAULT_FILE_NAME;
				this.setButtonNormalizeEnableState(false);
			}
			else
				this.setButtonNormalizeEnableState(true);
		}

		/// <summary>
		/// Clears the placeholder on focus; unlike the recorded box, no other box is changed.
		/// </summary>
		private void textBoxNormalizedFileName_Enter(object sender, EventArgs e)
		{
			const string methodName = className + "::textBoxNormalizedFileName_Enter";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			if (this.textBoxNormalizedFileName.Text == DEFAULT_FILE_NAME)
			{
				this.textBoxNormalizedFileName.Text = string.Empty;
			}
		}

		/// <summary>
		/// Enter ('\r') in the recorded name box acts as a microphone button click, starting or
		/// stopping a recording with null event arguments.
		/// </summary>
		private void textBoxRecordedFileName_KeyPress(object sender, KeyPressEventArgs e)
		{
			const string methodName = className + "::textBoxRecordedFileName_KeyPress";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			if (e.KeyChar == '\r')
			{
				this.buttonMicrophone_Click(sender, null);
			}
		}

		/// <summary>
		/// Applies the same character removal as the recorded box but mirrors nothing. The
		/// placeholder and empty text return before validation.
		/// </summary>
		private void textBoxNormalizedFileName_TextChanged(object sender, EventArgs e)
		{
			const string methodName = className + "::textBoxNormalizedFileName_TextChanged";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			if (this.textBoxNormalizedFileName.Text == DEFAULT_FILE_NAME ||
				string.IsNullOrEmpty(this.textBoxNormalizedFileName.Text))
			{
				return;
			}

			bool valid = false;
			try
			{
				FileInfo info = new FileInfo(this.textBoxNormalizedFileName.Text);
				valid = true;
			}
			catch (ArgumentException) { }
			catch (PathTooLongException) { }
			catch (NotSupportedException) { }
			// Same removal as in textBoxRecordedFileName_TextChanged: the first invalid character,
			// else the one just typed, and the caret put back.
			if (!valid)
			{
				int start = this.textBoxNormalizedFileName.SelectionStart;
				int index = this.textBoxNormalizedFileName.Text.IndexOfAny(Path.GetInvalidFileNameChars());
				if (index < 0)
					index = Math.Max(start - 1, 0);
				this.textBoxNormalizedFileName.Text = this.textBoxNormalizedFileName.Text.Remove(index, 1);
				this.textBoxNormalizedFileName.SelectionStart = index < start ? start - 1 : start;
			}
			else
			{
				if (!this.isValidFilename(this.textBoxNormalizedFileName.Text))
				{
					int start = this.textBoxNormalizedFileName.SelectionStart;
					int index = this.textBoxNormalizedFileName.Text.IndexOfAny(Path.GetInvalidFileNameChars());
					this.textBoxNormalizedFileName.Text = this.textBoxNormalizedFileName.Text.Remove(index, 1);
					this.textBoxNormalizedFileName.SelectionStart = index < start ? start - 1 : start;
				}
			}
		}

		/// <summary>
		/// Puts the placeholder back when the box is left empty.
		/// </summary>
		private void textBoxNormalizedFileName_Leave(object sender, EventArgs e)
		{
			const string methodName = className + "::textBoxNormalizedFileName_Leave";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			if (string.IsNullOrEmpty(this.textBoxNormalizedFileName.Text))
			{
				this.textBoxNormalizedFileName.Text = DEFAULT_FILE_NAME;
			}
		}

		/// <summary>
		/// Runs normalize on the current full paths. An empty RecordedFilePathFull fails
		/// normalize's existence check with a message, and while Normalizing the click stops the
		/// normalizer instead.
		/// </summary>
		private void buttonNormalize_Click(object sender, EventArgs e)
		{
			const string methodName = className + "::buttonNormalize_Click";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			this.normalize(this.RecordedFilePathFull, this.NormalizedFilePathFull);
		}

		/// <summary>
		/// Toggles recording after three checks: a recorded name, a normalized name and an acquired
		/// device. Stopping ends capture through stop(), moves the recording into its chosen folder
		/// if it was written elsewhere, checks folders and free space, then normalizes. Starting
		/// asks about overwriting, makes sure the folder exists, picks the file to record into,
		/// opens the writer and switches to Recording with the sample delay set.
		/// </summary>
		private void buttonMicrophone_Click(object sender, EventArgs e)
		{
			const string methodName = className + "::buttonMicrophone_Click";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			if (string.IsNullOrEmpty(this.textBoxRecordedFileName.Text) ||
				this.textBoxRecordedFileName.Text == DEFAULT_FILE_NAME)
			{
				string msg = "Please specify the \"Recorded Audio File Name\"";
				string caption = "Invalid Recorded Audio File Name";
				System.Windows.Forms.MessageBoxIcon icon = System.Windows.Forms.MessageBoxIcon.Error;
				System.Windows.Forms.MessageBoxButtons buttons = System.Windows.Forms.MessageBoxButtons.OK;
				this.ShowMessageDialog(msg, caption, buttons, icon);
				this.textBoxRecordedFileName.Select();
			}
			else if (string.IsNullOrEmpty(this.textBoxNormalizedFileName.Text) ||
				this.textBoxNormalizedFileName.Text == DEFAULT_FILE_NAME)
			{
				string msg = "Please specify the \"Normalized Ouptut Audio File Name\"";
				string caption = "Invalid Normalized Ouptut Audio File Name";
				System.Windows.Forms.MessageBoxIcon icon = System.Windows.Forms.MessageBoxIcon.Error;
				System.Windows.Forms.MessageBoxButtons buttons = System.Windows.Forms.MessageBoxButtons.OK;
				this.ShowMessageDialog(msg, caption, buttons, icon);
				this.textBoxRecordedFileName.Select();
			}
			else if (this.microphoneManager == null || this.microphoneManager.MicrophoneAcquired == null)
			{
				string msg = "Please connect a valid audio input device.";
				string caption = "Invalid Audio Input";
				System.Windows.Forms.MessageBoxIcon icon = System.Windows.Forms.MessageBoxIcon.Error;
				System.Windows.Forms.MessageBoxButtons buttons = System.Windows.Forms.MessageBoxButtons.OK;
				this.ShowMessageDialog(msg, caption, buttons, icon);
			}
			else
			{
				// Stop audio recording...
				if (this.AudioNormalizerState == AudioNormalizerStateType.Recording)
				{
					// NOTE: do this first so if critical error happens we don't end up recording forever!
					this.stop();

					// Move the temp recorded file to the user specified location.
					if (this.tempRecordedAudioFilePath != this.RecordedFilePathFull)
					{
						// Allow user to change output directory if previous output directory is now invalid.
						bool done = false;
						// Repeats until RecordedFilePathFull is non-empty. Yes opens the folder
						// dialog and, after OK, keeps the new folder only if overwriteFile allows;
						// a cancelled dialog asks again. No deletes the temporary recording and
						// returns, with the state already Stopped.
						do
						{
							if (string.IsNullOrEmpty(this.RecordedFilePathFull))
							{
								string msg = "The recorded audio output directory no longer exists. Would you like to choose a different output directory?" + Environment.NewLine +
										"Warning: selecting No will result in loss of data.";
								string caption = "Output Directory Error";
								System.Windows.Forms.MessageBoxIcon icon = System.Windows.Forms.MessageBoxIcon.Error;
								MessageBoxButtons buttons = MessageBoxButtons.YesNo;
								DialogResult r = this.ShowMessageDialog(msg, caption, buttons, icon);
								if (r == DialogResult.Yes)
								{
									string previousPath = this.folderBrowserDialogRecordedFilePath.SelectedPath;
									if (this.ShowDialog(this.folderBrowserDialogRecordedFilePath) == DialogResult.OK)
									{
										// overwriteFile returning false leaves done false, so the
										// old folder is restored and the question is asked again.
										done = this.overwriteFile(this.RecordedFilePathFull);
										if (!done)
										{
											this.folderBrowserDialogRecordedFilePath.SelectedPath = previousPath;
										}
									}
								}
								else
								{
									// User doesn't want to choose a new directory, so discard the temporary recording...
									try
									{
										this.deleteFile(this.tempRecordedAudioFilePath);
									}
									catch (Exception ex)
									{
										DBG.TRACE_EVENT
										(
											TraceEventType.Warning,
											DBG.TRACE_MSGTYPE.APPLICATION_EXCEPTION,
											methodName + ": " + ex.ToString()
										);
									}
									return;
								}
							}
							else
							{
								done = true;
							}
						} while (!done);

						done = true;
						// Checks the target drive's free space against the temporary file's
						// length, looping the same way. A missing temporary file ends the click
						// with an error.
						do
						{
							// Make sure there is enough recorded audio disk space...
							FileInfo fi = new FileInfo(this.tempRecordedAudioFilePath);
							if (!fi.Exists)
							{
								string msg = "An unknown error occurred while recording the microphone audio. The temporary file does not exist: " +
										this.tempRecordedAudioFilePath;
								string caption = "Recording Error";
								System.Windows.Forms.MessageBoxIcon icon = System.Windows.Forms.MessageBoxIcon.Error;
								System.Windows.Forms.MessageBoxButtons buttons = System.Windows.Forms.MessageBoxButtons.OK;
								this.ShowMessageDialog(msg, caption, buttons, icon);
								this.setButtonEnableStates();
								return;
							}
							// The drive name is the path's first character; e.g.
							// D:\Music\take1.wav gives "D". Free space must exceed the file's
							// length, so an equal amount counts as too little.
							DriveInfo dir = new DriveInfo(this.RecordedFilePathFull[0].ToString());
							if (dir.AvailableFreeSpace <= fi.Length)
							{
								string msg = "There is not enough disk space for the recorded audio output file. Would you like to choose a different output directory?" + Environment.NewLine +
											"Warning: selecting No will result in loss of data.";
								string caption = "Insufficient Disk Space";
								System.Windows.Forms.MessageBoxIcon icon = System.Windows.Forms.MessageBoxIcon.Error;
								System.Windows.Forms.MessageBoxButtons buttons = System.Windows.Forms.MessageBoxButtons.YesNo;
								DialogResult r = this.ShowMessageDialog(msg, caption, buttons, icon);
								if (r == DialogResult.Yes)
								{
									string previousPath = this.folderBrowserDialogRecordedFilePath.SelectedPath;
									if (this.ShowDialog(this.folderBrowserDialogRecordedFilePath) == DialogResult.OK)
									{
										done = this.overwriteFile(this.RecordedFilePathFull);
										if (!done)
										{
											this.folderBrowserDialogRecordedFilePath.SelectedPath = previousPath;
										}
									}
								}
								else
								{
									// User doesn't want to choose a new directory, so discard the temporary recording...
									try
									{
										this.deleteFile(this.tempRecordedAudioFilePath);
									}
									catch (Exception ex)
									{
										DBG.TRACE_EVENT
										(
											TraceEventType.Warning,
											DBG.TRACE_MSGTYPE.APPLICATION_EXCEPTION,
											methodName + ": " + ex.ToString()
										);
									}
									return;
								}
							}
							else
							{
								done = true;
							}
						} while (!done);

						// File.Move throws if the target exists. The overwriteFile calls above
						// delete it only when automatic overwrite is off, so with it on an existing
						// target is deleted here, as recording straight to it would replace it.
						if (this.automaticallyOverwriteOutputFile)
							this.deleteFile(this.RecordedFilePathFull);
						// Moves the finished temporary recording into RecordedFilePathFull; when
						// the recording was written there directly, this whole block is skipped.
						File.Move(this.tempRecordedAudioFilePath, this.RecordedFilePathFull);
					}

					// Allow user to change output directory if previous output directory is now invalid.
					bool normalizedDone = false;
					// Same loop for the normalized folder. No returns without normalizing, but the
					// recorded file has already been moved and is kept.
					do
					{
						if (string.IsNullOrEmpty(this.NormalizedFilePathFull))
						{
							string msg = "The NORMALIZED audio output directory no longer exists. Would you like to choose a different output directory?" + Environment.NewLine +
											"Warning: selecting No will result in loss of data.";
							string caption = "Output Directory Error";
							System.Windows.Forms.MessageBoxIcon icon = System.Windows.Forms.MessageBoxIcon.Error;
							MessageBoxButtons buttons = MessageBoxButtons.YesNo;
							DialogResult r = this.ShowMessageDialog(msg, caption, buttons, icon);
							if (r == DialogResult.Yes)
							{
								string previousPath = this.folderBrowserDialogNormalizedFilePath.SelectedPath;
								if (this.ShowDialog(this.folderBrowserDialogNormalizedFilePath) == DialogResult.OK)
								{
									normalizedDone = this.overwriteFile(this.NormalizedFilePathFull);
									if (!normalizedDone)
									{
										this.folderBrowserDialogNormalizedFilePath.SelectedPath = previousPath;
									}
								}
							}
							else
							{
								return;
							}
						}
						else
						{
							normalizedDone = true;
						}
					} while (!normalizedDone);

					// The recorded file's length stands in for the normalized output size when
					// checking free space on the normalized drive.
					normalizedDone = true;
					do
					{
						// Make sure there is enough disk space for the normaize output file...
						FileInfo fi = new FileInfo(this.RecordedFilePathFull);
						if (!fi.Exists)
						{
							string msg = "An unknown error occurred while recording the microphone audio. The recorded file does not exist: " +
									this.RecordedFilePathFull;
							string caption = "Recording Error";
							System.Windows.Forms.MessageBoxIcon icon = System.Windows.Forms.MessageBoxIcon.Error;
							System.Windows.Forms.MessageBoxButtons buttons = System.Windows.Forms.MessageBoxButtons.OK;
							this.ShowMessageDialog(msg, caption, buttons, icon);
							this.setButtonEnableStates();
							return;
						}
						DriveInfo dir = new DriveInfo(this.NormalizedFilePathFull[0].ToString());
						if (dir.AvailableFreeSpace <= fi.Length)
						{
							string msg = "There is not enough disk space for the NORMALIZED audio output file. Would you like to choose a different output directory?" + Environment.NewLine +
										"Warning: selecting No will result in loss of data.";
							string caption = "Insufficient Disk Space";
							System.Windows.Forms.MessageBoxIcon icon = System.Windows.Forms.MessageBoxIcon.Error;
							System.Windows.Forms.MessageBoxButtons buttons = System.Windows.Forms.MessageBoxButtons.YesNo;
							DialogResult r = this.ShowMessageDialog(msg, caption, buttons, icon);
							if (r == DialogResult.Yes)
							{
								string previousPath = this.folderBrowserDialogNormalizedFilePath.SelectedPath;
								if (this.ShowDialog(this.folderBrowserDialogNormalizedFilePath) == DialogResult.OK)
								{
									normalizedDone = this.overwriteFile(this.NormalizedFilePathFull);
									if (!normalizedDone)
									{
										this.folderBrowserDialogNormalizedFilePath.SelectedPath = previousPath;
									}
								}
							}
							else
							{
								return;
							}
						}
						else
						{
							normalizedDone = true;
						}
					} while (!normalizedDone);

					// Make sure the GUI matches the actual normalized output directory...
					this.setTextBoxRecordedAudioPath();
					this.setTextBoxNormalizedAudioPath();

					// Normalize...
					this.normalize(this.RecordedFilePathFull, this.NormalizedFilePathFull);
				}
				else
				{
					// Allow user to choose a new file...
					if (!this.overwriteFile(this.RecordedFilePathFull))
					{
						return;
					}

					// Allow user to change output directory if previous output directory is now invalid.
					bool done = false;
					// overwriteFile returns true for an empty path, since File.Exists is false for
					// it, so a missing recorded folder is handled by this loop. An accepted new
					// folder is shown in the path box.
					do
					{
						if (string.IsNullOrEmpty(this.RecordedFilePathFull))
						{
							string msg = "The recorded audio output directory no longer exists. Would you like to choose a different output directory?";
							string caption = "Output Directory Error";
							System.Windows.Forms.MessageBoxIcon icon = System.Windows.Forms.MessageBoxIcon.Error;
							MessageBoxButtons buttons = MessageBoxButtons.YesNo;
							DialogResult r = this.ShowMessageDialog(msg, caption, buttons, icon);
							if (r == DialogResult.Yes)
							{
								string previousPath = this.folderBrowserDialogRecordedFilePath.SelectedPath;
								if (this.ShowDialog(this.folderBrowserDialogRecordedFilePath) == DialogResult.OK)
								{
									done = this.overwriteFile(this.RecordedFilePathFull);
									if (!done)
									{
										this.folderBrowserDialogRecordedFilePath.SelectedPath = previousPath;
									}
									else
									{
										this.setTextBoxRecordedAudioPath();
									}
								}
							}
							else
							{
								return;
							}
						}
						else
						{
							done = true;
						}
					} while (!done);

					// Records straight to the final path on a fixed drive. On any other drive
					// type, such as removable or network, it records to a temp file and moves it
					// when recording stops.
					this.tempRecordedAudioFilePath = this.RecordedFilePathFull;
					string driveName = this.tempRecordedAudioFilePath[0].ToString();
					DriveInfo drive = new DriveInfo(driveName);
					if (drive.DriveType != DriveType.Fixed)
					{
						// The "WelveVel_" prefix and a GUID give each temp recording a unique
						// name.
						this.tempRecordedAudioFilePath = Path.GetTempPath() + "WelveVel_" + Guid.NewGuid().ToString() + DEFAULT_WAVE_FILE_EXTENSION;
					}

					// Repeats the device check from above just before the writer uses the device's
					// format.
					if (this.microphoneManager == null || this.microphoneManager.MicrophoneAcquired == null)
					{
						DBG.TRACE_EVENT
						(
							TraceEventType.Error,
							DBG.TRACE_MSGTYPE.APPLICATION_ERROR,
							methodName + ": this.microphoneManager == null || this.microphoneManager.MicrophoneAcquired == null"
						);
						this.setButtonEnableStates();
						return;
					}

					try
					{
						// Records in the microphone's own wave format. Any exception has already
						// been shown or traced by initializeWaveFileWriter, so this only restores
						// the buttons and returns with the state unchanged.
						this.initializeWaveFileWriter(this.tempRecordedAudioFilePath, this.microphoneManager.MicrophoneAcquired.WaveFormat);
					}
					catch (Exception)
					{
						this.setButtonEnableStates();
						return;
					}

					this.buttonMicrophone.Image = WelveVel.Properties.Resources.mic_on;
					// NOTE: The toolStripProgressBar1 has AutoSize = false.
					// The following prevents the progressBar1 from changing the statusStrip1 layout.
					this.toolStripProgressBar1.Style = ProgressBarStyle.Marquee;
					this.toolStripProgressBar1.Size = new Size(this.toolStripProgressBar1.Size.Width, this.toolStripStatusLabelState.Size.Height);
					base.SetControlEnableState(this.toolStripProgressBar1, true);
					base.SetControlVisibleState(this.toolStripProgressBar1, true);
					// The microphone is switched on before the state becomes Recording.
					// microphoneManager_DataAvailable drops any buffer delivered while the state
					// is not yet Recording.
					this.userControlMicrophoneSettings1.MicrophoneIsOn = true;
					this.AudioNormalizerState = AudioNormalizerStateType.Recording;
					string traceMsg = ": Recording started: " + DateTime.Now.ToLongTimeString() + "," + Environment.NewLine +
                        "Microphone settings: (" + this.microphoneManager.MicrophoneAcquired.DeviceNumber.ToString() + ") " + 
                        this.microphoneManager.MicrophoneAcquired.ToString() +
                        ", Compression: " + this.microphoneManager.MicrophoneAcquired.CompressionType.ToString() +
                        ", Sample rate: " + ((int)this.microphoneManager.MicrophoneAcquired.SampleRate).ToString() +
                        ", Channels: " + this.microphoneManager.MicrophoneAcquired.ChannelCount;
					DBG.TRACE_EVENT
					(
						TraceEventType.Start,
						DBG.TRACE_MSGTYPE.APPLICATION_START,
						methodName + traceMsg
					);
					// The count restarts at zero for each recording, so the delay is measured from
					// this start.
					this.recordingSampleCount = 0;
					if (this.RecordingDelayEnabled)
					{
						// Converts milliseconds to samples across all channels; e.g. 250 ms at
						// 48000 Hz stereo gives 0.25 × 48000 × 2 = 24000. Float division keeps
						// fractions until the final cast, so 1 ms at 44100 Hz mono gives 44.
						this.recordingSampleDelay =
							(int)(((float)this.RecordingDelay / 1000) *
							this.microphoneManager.MicrophoneAcquired.WaveFormat.SampleRate *
							this.microphoneManager.MicrophoneAcquired.WaveFormat.Channels);
                        traceMsg = ": Recording delay = " + this.RecordingDelay.ToString() + " msec, " + this.recordingSampleDelay.ToString() + " samples";
						DBG.TRACE_EVENT
						(
								TraceEventType.Information,
								DBG.TRACE_MSGTYPE.APPLICATION_INFO,
								methodName + traceMsg
						);
					}
					else
					{
						this.recordingSampleDelay = 0;
						traceMsg = ": Recording delay = disabled";
						DBG.TRACE_EVENT
						(
								TraceEventType.Information,
								DBG.TRACE_MSGTYPE.APPLICATION_INFO,
								methodName + traceMsg
						);
					}
				}
				// Both the stop and start branches end by reapplying the button rules for the new
				// state.
				this.setButtonEnableStates();
			}
		}

		/// <summary>
		/// Plays the recorded file, stops it if it is playing, or resumes it if paused. A missing
		/// file shows a message and disables the button. Starting opens the reader and then the
		/// player, and any failure there runs stop().
		/// </summary>
		private void buttonPlayRecorded_Click(object sender, EventArgs e)
		{
			const string methodName = className + "::buttonPlayRecorded_Click";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			// Show diaog if input file is not found.
			if (!File.Exists(this.RecordedFilePathFull))
			{
				string msg = "Input file does not exists.";
				string caption = "Input File Does Not Exists";
				System.Windows.Forms.MessageBoxIcon icon = System.Windows.Forms.MessageBoxIcon.Error;
				System.Windows.Forms.MessageBoxButtons buttons = System.Windows.Forms.MessageBoxButtons.OK;
				this.ShowMessageDialog(msg, caption, buttons, icon);
				this.setButtonPlayRecordedEnableState(false);
				return;
			}

			// Stop audio playback...
			if (this.AudioNormalizerState == AudioNormalizerStateType.Playing_Microphone)
			{
				this.stop();
			}
			// Resume audio playback...
			else if (this.AudioNormalizerState == AudioNormalizerStateType.Paused_Microphone)
			{
				try
				{
					this.waveOut.Play();
				}
				catch (Exception)
				{
					string msg;

					msg = "Error playing audio file:" + Environment.NewLine + this.RecordedFilePathFull;
					string caption = "File Playback Error";
					System.Windows.Forms.MessageBoxIcon icon = System.Windows.Forms.MessageBoxIcon.Error;
					System.Windows.Forms.MessageBoxButtons buttons = System.Windows.Forms.MessageBoxButtons.OK;
					this.ShowMessageDialog(msg, caption, buttons, icon);

					DBG.TRACE_EVENT
					(
						TraceEventType.Warning,
						DBG.TRACE_MSGTYPE.APPLICATION_EXCEPTION,
						methodName + ": " + msg
					);

					this.stop();
					return;
				}
				// Start, not Restart, so Elapsed continues from the time played before the pause.
				this.stopwatch.Start();
				this.AudioNormalizerState = AudioNormalizerStateType.Playing_Microphone;
				this.buttonPlayRecorded.Image = WelveVel.Properties.Resources.pause;
				string traceMsg = ": Microphone audio play resumed.";
				DBG.TRACE_EVENT
				(
					TraceEventType.Resume,
					DBG.TRACE_MSGTYPE.APPLICATION_RESUME,
					methodName + traceMsg
				);
			}
			// Start audio playback...
			else
			{
				try
				{
					this.initializeAudioFileReader(this.RecordedFilePathFull);
					this.initializeWaveOut();
				}
				catch (Exception ex)
				{
					DBG.TRACE_EVENT
					(
						TraceEventType.Warning,
						DBG.TRACE_MSGTYPE.APPLICATION_EXCEPTION,
						methodName + ": " + ex.ToString()
					);

					this.stop();
					return;
				}

				this.buttonPlayRecorded.Image = WelveVel.Properties.Resources.stop;
				this.stopwatch.Restart();
				// The state is set before setButtonEnableStates and before Play, so the panels are
				// locked while audio starts.
				this.AudioNormalizerState = AudioNormalizerStateType.Playing_Microphone;
				this.setButtonEnableStates();
				this.toolStripProgressBar1.Style = ProgressBarStyle.Marquee;
				base.SetControlEnableState(this.toolStripProgressBar1, true);
				base.SetControlVisibleState(this.toolStripProgressBar1, true);
				this.waveOut.Play();
				string msg = ": Microphone audio play start: " + DateTime.Now.ToLongTimeString() + ", " + this.RecordedFilePathFull;
				DBG.TRACE_EVENT
				(
					TraceEventType.Start,
					DBG.TRACE_MSGTYPE.APPLICATION_START,
					methodName + msg
				);
			}
		}

		/// <summary>
		/// Both Stop buttons route here, and stop() decides what to end from the current state.
		/// </summary>
		private void buttonStop_Click(object sender, EventArgs e)
		{
			const string methodName = className + "::buttonStop_Click";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			this.stop();
		}

		/// <summary>
		/// Plays, stops or resumes the normalized file by the same rules as
		/// buttonPlayRecorded_Click. It uses NormalizedFilePathFull, whose extension follows the
		/// output format.
		/// </summary>
		private void buttonPlayNormalized_Click(object sender, EventArgs e)
		{
			const string methodName = className + "::buttonPlayNormalized_Click";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			// Show diaog if input file is not found.
			if (!File.Exists(this.NormalizedFilePathFull))
			{
				string msg = "Input file does not exists.";
				string caption = "Input File Does Not Exists";
				System.Windows.Forms.MessageBoxIcon icon = System.Windows.Forms.MessageBoxIcon.Error;
				System.Windows.Forms.MessageBoxButtons buttons = System.Windows.Forms.MessageBoxButtons.OK;
				this.ShowMessageDialog(msg, caption, buttons, icon);
				this.setButtonPlayNormalizedEnableState(false);
				return;
			}
			
			// Stop audio playback...
			if (this.AudioNormalizerState == AudioNormalizerStateType.Playing_Normalized)
			{
				this.stop();
			}
			// Resume audio playback...
			else if (this.AudioNormalizerState == AudioNormalizerStateType.Paused_Normalized)
			{
				try
				{
					this.waveOut.Play();
				}
				catch (Exception)
				{
					string msg;

					msg = "Error playing audio file:" + Environment.NewLine + this.NormalizedFilePathFull;
					string caption = "File Playback Error";
					System.Windows.Forms.MessageBoxIcon icon = System.Windows.Forms.MessageBoxIcon.Error;
					System.Windows.Forms.MessageBoxButtons buttons = System.Windows.Forms.MessageBoxButtons.OK;
					this.ShowMessageDialog(msg, caption, buttons, icon);

					DBG.TRACE_EVENT
					(
						TraceEventType.Warning,
						DBG.TRACE_MSGTYPE.APPLICATION_EXCEPTION,
						methodName + ": " + msg
					);

					this.stop();
					return;
				}
				this.stopwatch.Start();
				this.AudioNormalizerState = AudioNormalizerStateType.Playing_Normalized;
				this.buttonPlayNormalized.Image = WelveVel.Properties.Resources.pause;
				string traceMsg = ": Normalized audio play resumed.";
				DBG.TRACE_EVENT
				(
					TraceEventType.Resume,
					DBG.TRACE_MSGTYPE.APPLICATION_RESUME,
					methodName + traceMsg
				);
			}
			else
			{
				// As in the recorded path, a failure to open the reader (already shown to the
				// user) or the player stops instead of propagating from the click handler.
				try
				{
					this.initializeAudioFileReader(this.NormalizedFilePathFull);
					this.initializeWaveOut();
				}
				catch (Exception ex)
				{
					DBG.TRACE_EVENT
					(
						TraceEventType.Warning,
						DBG.TRACE_MSGTYPE.APPLICATION_EXCEPTION,
						methodName + ": " + ex.ToString()
					);

					this.stop();
					return;
				}
				this.AudioNormalizerState = AudioNormalizerStateType.Playing_Normalized;
				this.buttonPlayNormalized.Image = WelveVel.Properties.Resources.stop;
				this.stopwatch.Restart();
				this.setButtonEnableStates();
				this.toolStripProgressBar1.Style = ProgressBarStyle.Marquee;
				base.SetControlEnableState(this.toolStripProgressBar1, true);
				base.SetControlVisibleState(this.toolStripProgressBar1, true);
				this.waveOut.Play();
				string msg = ": Normalized audio play start: " + DateTime.Now.ToLongTimeString() + ", " + this.NormalizedFilePathFull;
				DBG.TRACE_EVENT
				(
					TraceEventType.Start,
					DBG.TRACE_MSGTYPE.APPLICATION_START,
					methodName + msg
				);
			}
		}

		private void buttonMicrophone_MouseHover(object sender, EventArgs e)
		{
			const string methodName = className + "::buttonMicrophone_MouseHover";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			// Shows the tooltip for 5000 ms.
			this.toolTip1.Show("Record microphone audio", this.buttonMicrophone, 5000);
		}

		private void buttonNormalize_MouseHover(object sender, EventArgs e)
		{
			const string methodName = className + "::buttonNormalize_MouseHover";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			this.toolTip1.Show("Normalize recorded audio", this.buttonNormalize, 5000);
		}

		/// <summary>
		/// Normalizes a file picked in the open dialog into a sibling file, named as in OnDragDrop.
		/// For example, C:\in\talk.wav with a non-MP3 output format gives
		/// C:\in\talk_NORMALIZED.wav.
		/// </summary>
		private void buttonFile_Click(object sender, EventArgs e)
		{
			const string methodName = className + "::buttonFile_Click";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);
			
			DialogResult r = base.ShowDialog(this.openFileDialog1);
			if (r == DialogResult.OK)
			{
				string destFile = this.openFileDialog1.FileName.Remove(this.openFileDialog1.FileName.LastIndexOf('.'));
				string ext = DEFAULT_WAVE_FILE_EXTENSION;
				if ((OutputFormat == NAudio.Telvotec.Dsp.OutputFormatTypes.Mp3_24Kbps)	||
					(((OutputFormat == NAudio.Telvotec.Dsp.OutputFormatTypes.Mp3_64Kbps) || (!ResamplerEnabled)) &&
					(this.openFileDialog1.FileName.EndsWith(DEFAULT_MP3_FILE_EXTENSION, StringComparison.OrdinalIgnoreCase))))
				{
					ext = DEFAULT_MP3_FILE_EXTENSION;
				}
				destFile += DEFAULT_NORMALIZED_FILE + ext;

				if (this.overwriteFile(destFile))
				{
					this.normalize(this.openFileDialog1.FileName, destFile);
				}
			}
		}

		private void openToolStripMenuItem_Click(object sender, EventArgs e)
		{
			const string methodName = className + "::openToolStripMenuItem_Click";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			// The Open menu item reuses the File button handler, so it works even while that
			// button is hidden.
			this.buttonFile_Click(sender, e);
		}

        /// <summary>
        /// Shows the options dialog modally and, on OK, reapplies only the normalizer settings. The
        /// properties that read NAudio.DataManager directly see new values without this step.
        /// </summary>
        private void optionsAndSettingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            const string methodName = className + "::optionsAndSettingsToolStripMenuItem_Click";

            DBG.TRACE_EVENT
            (
                TraceEventType.Verbose,
                DBG.TRACE_MSGTYPE.METHOD_ENTER,
                methodName
            );

            using (FormOptions dlg = new FormOptions())
            {
                DialogResult r = dlg.ShowDialog();
                if (r == DialogResult.OK)
                {
                    this.loadNormalizerSettings();
                }
            }
        }

        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            const string methodName = className + "::aboutToolStripMenuItem_Click";

            DBG.TRACE_EVENT
            (
                TraceEventType.Verbose,
                DBG.TRACE_MSGTYPE.METHOD_ENTER,
                methodName
            );

            // using disposes the About box once its modal display ends.
            using (Form dlg = new AboutBox())
            {
                dlg.ShowDialog();
            }
        }

		/// <summary>
		/// Decides whether a drag may drop: Link is returned only when the source allows linking
		/// and offers exactly one file path. A .wav also needs drag-and-drop enabled and a
		/// supported format read from its header. An .mp3 is accepted without either check. The
		/// extension is lower-cased first, so .WAV counts too.
		/// </summary>
		private DragDropEffects getFilename(out string filename, DragEventArgs e)
		{
			const string methodName = className + "::getFilename";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			DragDropEffects result = DragDropEffects.None;
			// filename stays empty and the result stays None unless a single path is found.
			filename = string.Empty;

			// We can accept links.
			if ((e.AllowedEffect & DragDropEffects.Link) == DragDropEffects.Link)
			{
				// See if there are any files.
				Array aryFiles = e.Data.GetData(DataFormats.FileDrop) as Array;
				if (aryFiles != null )
				{
					// See if there is exactly one file.
					if (aryFiles.Length == 1 && aryFiles.GetValue(0) is String )
					{
						// Return Effects.Link.
						filename = ((string[])aryFiles)[0];
						string ext = Path.GetExtension(filename).ToLower();
						if (ext == DEFAULT_WAVE_FILE_EXTENSION)
						{
							if (this.allowDragAndDrop)
							{
								using (WAV.WaveFileReader wfr = new WAV.WaveFileReader(filename))
								{
									WAV.WaveFormat wf = wfr.WaveFormat;
									string msg = ": Drag-and-Drop input file format";
									// Accepted formats are 16 or 24 bits, 32 bits with Extensible
									// encoding, or any IEEE float. For example, 8-bit PCM fails
									// every test and is rejected, and 32-bit PCM without
									// Extensible encoding is rejected too, while 32-bit IEEE float
									// passes the last test.
									if (wf.BitsPerSample == 16 ||
									   wf.BitsPerSample == 24 ||
									   (wf.BitsPerSample == 32 && wf.Encoding == WAV.WaveFormatEncoding.Extensible) ||
									   wf.Encoding == WAV.WaveFormatEncoding.IeeeFloat)
									{
										result = DragDropEffects.Link;
										msg += ": " + this.getWaveFormatString(wf);
									}
									else
									{
										msg += " not supported: " + this.getWaveFormatString(wf);
									}
									DBG.TRACE_EVENT
									(
										TraceEventType.Information,
										DBG.TRACE_MSGTYPE.APPLICATION_INFO,
										methodName + msg
									);
								}
							}
						}
						else if (ext == DEFAULT_MP3_FILE_EXTENSION)
						{
							string msg = ": Drag-and-Drop input file format: mp3";
							result = DragDropEffects.Link;
							DBG.TRACE_EVENT
							(
								TraceEventType.Information,
								DBG.TRACE_MSGTYPE.APPLICATION_INFO,
								methodName + msg
							);
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Disposes the designer components and the base form, then detaches the three microphone
		/// handlers and disposes the shared manager. Nulling the field makes a second Dispose call
		/// skip this part.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);

			if (this.microphoneManager != null)
			{
                if (this.microphoneManagerDataAvailableEventHandler != null)
                {
                    this.microphoneManager.DataAvailable -= this.microphoneManagerDataAvailableEventHandler;
                    this.microphoneManagerDataAvailableEventHandler = null;
                }
                if (this.microphoneManagerRecordingStoppedEventHandler != null)
                {
                    this.microphoneManager.RecordingStopped -= this.microphoneManagerRecordingStoppedEventHandler;
                    this.microphoneManagerRecordingStoppedEventHandler = null;
                }
                if (this.microphoneManagerPropertyChangedEventHandler != null)
                {
                    this.microphoneManager.PropertyChanged -= this.microphoneManagerPropertyChangedEventHandler;
                    this.microphoneManagerPropertyChangedEventHandler = null;
                }
                this.microphoneManager.Dispose();
                this.microphoneManager = null;
			}
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.TextBox textBoxRecordedFileName;
		private System.Windows.Forms.Button buttonBrowseRecordedFilePath;
		/// <summary>
		/// Created hidden and disabled by the designer; setButtonEnableStates changes its enabled
		/// state and text, not its visibility.
		/// </summary>
		private System.Windows.Forms.Button buttonNormalize;
		private System.Windows.Forms.Label labelOutputFileName;
		/// <summary>
		/// This Stop button and buttonStopNormalized are both created hidden, and both call
		/// buttonStop_Click.
		/// </summary>
		private System.Windows.Forms.Button buttonStop;
		private System.Windows.Forms.Button buttonPlayRecorded;
		private System.Windows.Forms.Button buttonStopNormalized;
		private System.Windows.Forms.Button buttonPlayNormalized;
		private System.Windows.Forms.Label labelOutputFileNormalized;
		private System.Windows.Forms.Button buttonBrowseNormalizedPath;
		private System.Windows.Forms.TextBox textBoxNormalizedFileName;
		private System.Windows.Forms.StatusStrip statusStrip1;
		private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelState;
		/// <summary>
		/// AutoSize is off and the bar starts hidden. The start paths show it as a marquee matched
		/// to the status label's height, and stop() hides it.
		/// </summary>
		private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar1;
		/// <summary>
		/// Holds the name boxes, folder lines and action buttons whose enable states
		/// setAudioNormalizerState sets as a group.
		/// </summary>
		private System.Windows.Forms.Panel panel1;
		/// <summary>
		/// Its top panel holds the menu, its bottom panel the status strip, and its content panel
		/// holds panel1 and the microphone settings control.
		/// </summary>
		private System.Windows.Forms.ToolStripContainer toolStripContainer1;
		private System.Windows.Forms.ToolTip toolTip1;
		private System.Windows.Forms.Label labelRecordedAudio;
		private System.Windows.Forms.Label labelNormalizedAudio;
		/// <summary>
		/// This dialog's SelectedPath, and the next one's, is the stored output folder: the
		/// full-path properties read it, LoadSettings restores it and SaveSettings saves it.
		/// </summary>
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialogRecordedFilePath;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialogNormalizedFilePath;
		private System.Windows.Forms.Label labelRecord;
		private System.Windows.Forms.Button buttonMicrophone;
		/// <summary>
		/// Hidden by the designer and shown by loadAdvancedSettings when the setting asks for it.
		/// </summary>
		private System.Windows.Forms.Button buttonFile;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
		/// <summary>
		/// This box and the next are read-only, borderless and outside the tab order;
		/// setTextBoxRecordedAudioPath and setTextBoxNormalizedAudioPath fill them.
		/// </summary>
		private System.Windows.Forms.TextBox textBoxRecordedAudioPath;
		private System.Windows.Forms.TextBox textBoxNormalizedAudioPath;
		/// <summary>
		/// Recording start sets MicrophoneIsOn true, stop() sets it false, and initializeProperties
		/// fills DirectionsText.
		/// </summary>
		private NAudioControls.UserControls.AudioIo.UserControlAudioInputSettings userControlMicrophoneSettings1;
		private System.Windows.Forms.MenuStrip menuStrip1;
		private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem openToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem optionsAndSettingsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WelveVelMain));
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.folderBrowserDialogRecordedFilePath = new System.Windows.Forms.FolderBrowserDialog();
            this.folderBrowserDialogNormalizedFilePath = new System.Windows.Forms.FolderBrowserDialog();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.toolStripContainer1 = new System.Windows.Forms.ToolStripContainer();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabelState = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripProgressBar1 = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.userControlMicrophoneSettings1 = new NAudioControls.UserControls.AudioIo.UserControlAudioInputSettings();
            this.panel1 = new System.Windows.Forms.Panel();
            this.textBoxNormalizedAudioPath = new System.Windows.Forms.TextBox();
            this.textBoxRecordedAudioPath = new System.Windows.Forms.TextBox();
            this.buttonFile = new System.Windows.Forms.Button();
            this.labelNormalizedAudio = new System.Windows.Forms.Label();
            this.labelRecord = new System.Windows.Forms.Label();
            this.buttonBrowseNormalizedPath = new System.Windows.Forms.Button();
            this.textBoxNormalizedFileName = new System.Windows.Forms.TextBox();
            this.buttonMicrophone = new System.Windows.Forms.Button();
            this.buttonNormalize = new System.Windows.Forms.Button();
            this.buttonStopNormalized = new System.Windows.Forms.Button();
            this.labelRecordedAudio = new System.Windows.Forms.Label();
            this.labelOutputFileNormalized = new System.Windows.Forms.Label();
            this.buttonPlayRecorded = new System.Windows.Forms.Button();
            this.buttonPlayNormalized = new System.Windows.Forms.Button();
            this.textBoxRecordedFileName = new System.Windows.Forms.TextBox();
            this.buttonBrowseRecordedFilePath = new System.Windows.Forms.Button();
            this.buttonStop = new System.Windows.Forms.Button();
            this.labelOutputFileName = new System.Windows.Forms.Label();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.optionsAndSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.PanelMain.SuspendLayout();
            this.toolStripContainer1.BottomToolStripPanel.SuspendLayout();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // PanelMain
            // 
            this.PanelMain.Controls.Add(this.toolStripContainer1);
            this.PanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PanelMain.Margin = new System.Windows.Forms.Padding(4);
            this.PanelMain.Size = new System.Drawing.Size(452, 503);
            // 
            // toolStripContainer1
            // 
            // 
            // toolStripContainer1.BottomToolStripPanel
            // 
            this.toolStripContainer1.BottomToolStripPanel.Controls.Add(this.statusStrip1);
            // 
            // toolStripContainer1.ContentPanel
            // 
            this.toolStripContainer1.ContentPanel.AutoScroll = true;
            this.toolStripContainer1.ContentPanel.Controls.Add(this.userControlMicrophoneSettings1);
            this.toolStripContainer1.ContentPanel.Controls.Add(this.panel1);
            this.toolStripContainer1.ContentPanel.Margin = new System.Windows.Forms.Padding(2);
            this.toolStripContainer1.ContentPanel.Size = new System.Drawing.Size(452, 457);
            this.toolStripContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripContainer1.LeftToolStripPanelVisible = false;
            this.toolStripContainer1.Location = new System.Drawing.Point(0, 0);
            this.toolStripContainer1.Margin = new System.Windows.Forms.Padding(2);
            this.toolStripContainer1.Name = "toolStripContainer1";
            this.toolStripContainer1.RightToolStripPanelVisible = false;
            this.toolStripContainer1.Size = new System.Drawing.Size(452, 503);
            this.toolStripContainer1.TabIndex = 14;
            this.toolStripContainer1.Text = "toolStripContainer1";
            // 
            // toolStripContainer1.TopToolStripPanel
            // 
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.menuStrip1);
            // 
            // statusStrip1
            // 
            this.statusStrip1.BackColor = System.Drawing.SystemColors.Control;
            this.statusStrip1.Dock = System.Windows.Forms.DockStyle.None;
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabelState,
            this.toolStripProgressBar1,
            this.toolStripStatusLabel1});
            this.statusStrip1.Location = new System.Drawing.Point(0, 0);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.statusStrip1.Size = new System.Drawing.Size(452, 22);
            this.statusStrip1.SizingGrip = false;
            this.statusStrip1.TabIndex = 13;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripStatusLabelState
            // 
            this.toolStripStatusLabelState.Name = "toolStripStatusLabelState";
            this.toolStripStatusLabelState.Size = new System.Drawing.Size(51, 17);
            this.toolStripStatusLabelState.Text = "Stopped";
            // 
            // toolStripProgressBar1
            // 
            this.toolStripProgressBar1.AutoSize = false;
            this.toolStripProgressBar1.Name = "toolStripProgressBar1";
            this.toolStripProgressBar1.Size = new System.Drawing.Size(100, 18);
            this.toolStripProgressBar1.Visible = false;
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            this.toolStripStatusLabel1.Size = new System.Drawing.Size(386, 17);
            this.toolStripStatusLabel1.Spring = true;
            // 
            // userControlMicrophoneSettings1
            // 
            this.userControlMicrophoneSettings1.BackColor = System.Drawing.Color.Transparent;
            this.userControlMicrophoneSettings1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.userControlMicrophoneSettings1.DirectionsText = "";
            this.userControlMicrophoneSettings1.Location = new System.Drawing.Point(0, 174);
            this.userControlMicrophoneSettings1.Margin = new System.Windows.Forms.Padding(2);
            this.userControlMicrophoneSettings1.MinimumSize = new System.Drawing.Size(440, 279);
            this.userControlMicrophoneSettings1.Name = "userControlMicrophoneSettings1";
            this.userControlMicrophoneSettings1.PcmCompressionOnly = true;
            this.userControlMicrophoneSettings1.Size = new System.Drawing.Size(452, 279);
            this.userControlMicrophoneSettings1.TabIndex = 2;
            this.userControlMicrophoneSettings1.Title = "Microphone";
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.textBoxNormalizedAudioPath);
            this.panel1.Controls.Add(this.textBoxRecordedAudioPath);
            this.panel1.Controls.Add(this.buttonFile);
            this.panel1.Controls.Add(this.labelNormalizedAudio);
            this.panel1.Controls.Add(this.labelRecord);
            this.panel1.Controls.Add(this.buttonBrowseNormalizedPath);
            this.panel1.Controls.Add(this.textBoxNormalizedFileName);
            this.panel1.Controls.Add(this.buttonMicrophone);
            this.panel1.Controls.Add(this.buttonNormalize);
            this.panel1.Controls.Add(this.buttonStopNormalized);
            this.panel1.Controls.Add(this.labelRecordedAudio);
            this.panel1.Controls.Add(this.labelOutputFileNormalized);
            this.panel1.Controls.Add(this.buttonPlayRecorded);
            this.panel1.Controls.Add(this.buttonPlayNormalized);
            this.panel1.Controls.Add(this.textBoxRecordedFileName);
            this.panel1.Controls.Add(this.buttonBrowseRecordedFilePath);
            this.panel1.Controls.Add(this.buttonStop);
            this.panel1.Controls.Add(this.labelOutputFileName);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Margin = new System.Windows.Forms.Padding(2);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(452, 170);
            this.panel1.TabIndex = 0;
            // 
            // textBoxNormalizedAudioPath
            // 
            this.textBoxNormalizedAudioPath.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxNormalizedAudioPath.Location = new System.Drawing.Point(59, 150);
            this.textBoxNormalizedAudioPath.Name = "textBoxNormalizedAudioPath";
            this.textBoxNormalizedAudioPath.ReadOnly = true;
            this.textBoxNormalizedAudioPath.Size = new System.Drawing.Size(274, 13);
            this.textBoxNormalizedAudioPath.TabIndex = 16;
            this.textBoxNormalizedAudioPath.TabStop = false;
            // 
            // textBoxRecordedAudioPath
            // 
            this.textBoxRecordedAudioPath.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxRecordedAudioPath.Location = new System.Drawing.Point(59, 68);
            this.textBoxRecordedAudioPath.Name = "textBoxRecordedAudioPath";
            this.textBoxRecordedAudioPath.ReadOnly = true;
            this.textBoxRecordedAudioPath.Size = new System.Drawing.Size(273, 13);
            this.textBoxRecordedAudioPath.TabIndex = 15;
            this.textBoxRecordedAudioPath.TabStop = false;
            // 
            // buttonFile
            // 
            this.buttonFile.AutoSize = true;
            this.buttonFile.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonFile.Location = new System.Drawing.Point(391, 123);
            this.buttonFile.Margin = new System.Windows.Forms.Padding(2);
            this.buttonFile.Name = "buttonFile";
            this.buttonFile.Size = new System.Drawing.Size(33, 23);
            this.buttonFile.TabIndex = 23;
            this.buttonFile.Text = "File";
            this.buttonFile.UseVisualStyleBackColor = true;
            this.buttonFile.Visible = false;
            this.buttonFile.Click += new System.EventHandler(this.buttonFile_Click);
            // 
            // labelNormalizedAudio
            // 
            this.labelNormalizedAudio.AutoSize = true;
            this.labelNormalizedAudio.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelNormalizedAudio.Location = new System.Drawing.Point(9, 87);
            this.labelNormalizedAudio.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelNormalizedAudio.Name = "labelNormalizedAudio";
            this.labelNormalizedAudio.Size = new System.Drawing.Size(119, 17);
            this.labelNormalizedAudio.TabIndex = 10;
            this.labelNormalizedAudio.Text = "Normalized Audio";
            // 
            // labelRecord
            // 
            this.labelRecord.AutoSize = true;
            this.labelRecord.Location = new System.Drawing.Point(388, 6);
            this.labelRecord.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelRecord.Name = "labelRecord";
            this.labelRecord.Size = new System.Drawing.Size(42, 13);
            this.labelRecord.TabIndex = 20;
            this.labelRecord.Text = "Record";
            // 
            // buttonBrowseNormalizedPath
            // 
            this.buttonBrowseNormalizedPath.AutoSize = true;
            this.buttonBrowseNormalizedPath.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonBrowseNormalizedPath.Location = new System.Drawing.Point(337, 123);
            this.buttonBrowseNormalizedPath.Margin = new System.Windows.Forms.Padding(2);
            this.buttonBrowseNormalizedPath.Name = "buttonBrowseNormalizedPath";
            this.buttonBrowseNormalizedPath.Size = new System.Drawing.Size(26, 23);
            this.buttonBrowseNormalizedPath.TabIndex = 15;
            this.buttonBrowseNormalizedPath.Text = "...";
            this.buttonBrowseNormalizedPath.UseVisualStyleBackColor = true;
            this.buttonBrowseNormalizedPath.Click += new System.EventHandler(this.buttonBrowseNormalizedFilePath_Click);
            // 
            // textBoxNormalizedFileName
            // 
            this.textBoxNormalizedFileName.Location = new System.Drawing.Point(59, 125);
            this.textBoxNormalizedFileName.Margin = new System.Windows.Forms.Padding(2);
            this.textBoxNormalizedFileName.Name = "textBoxNormalizedFileName";
            this.textBoxNormalizedFileName.Size = new System.Drawing.Size(274, 20);
            this.textBoxNormalizedFileName.TabIndex = 14;
            this.textBoxNormalizedFileName.Text = DEFAULT_FILE_NAME;
            this.textBoxNormalizedFileName.TextChanged += new System.EventHandler(this.textBoxNormalizedFileName_TextChanged);
            this.textBoxNormalizedFileName.Enter += new System.EventHandler(this.textBoxNormalizedFileName_Enter);
            this.textBoxNormalizedFileName.Leave += new System.EventHandler(this.textBoxNormalizedFileName_Leave);
            // 
            // buttonMicrophone
            // 
            this.buttonMicrophone.AutoSize = true;
            this.buttonMicrophone.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonMicrophone.Image = global::WelveVel.Properties.Resources.mic_off;
            this.buttonMicrophone.Location = new System.Drawing.Point(382, 24);
            this.buttonMicrophone.Margin = new System.Windows.Forms.Padding(1, 1, 2, 1);
            this.buttonMicrophone.Name = "buttonMicrophone";
            this.buttonMicrophone.Size = new System.Drawing.Size(54, 54);
            this.buttonMicrophone.TabIndex = 21;
            this.buttonMicrophone.UseVisualStyleBackColor = true;
            this.buttonMicrophone.Click += new System.EventHandler(this.buttonMicrophone_Click);
            // 
            // buttonNormalize
            // 
            this.buttonNormalize.Enabled = false;
            this.buttonNormalize.Location = new System.Drawing.Point(375, 92);
            this.buttonNormalize.Margin = new System.Windows.Forms.Padding(2);
            this.buttonNormalize.Name = "buttonNormalize";
            this.buttonNormalize.Size = new System.Drawing.Size(62, 19);
            this.buttonNormalize.TabIndex = 22;
            this.buttonNormalize.Text = "Normalize";
            this.buttonNormalize.UseVisualStyleBackColor = true;
            this.buttonNormalize.Visible = false;
            this.buttonNormalize.Click += new System.EventHandler(this.buttonNormalize_Click);
            this.buttonNormalize.MouseHover += new System.EventHandler(this.buttonNormalize_MouseHover);
            // 
            // buttonStopNormalized
            // 
            this.buttonStopNormalized.Image = global::WelveVel.Properties.Resources.stop;
            this.buttonStopNormalized.Location = new System.Drawing.Point(335, 83);
            this.buttonStopNormalized.Margin = new System.Windows.Forms.Padding(2);
            this.buttonStopNormalized.Name = "buttonStopNormalized";
            this.buttonStopNormalized.Size = new System.Drawing.Size(31, 36);
            this.buttonStopNormalized.TabIndex = 12;
            this.buttonStopNormalized.TabStop = false;
            this.buttonStopNormalized.UseVisualStyleBackColor = true;
            this.buttonStopNormalized.Visible = false;
            this.buttonStopNormalized.Click += new System.EventHandler(this.buttonStop_Click);
            // 
            // labelRecordedAudio
            // 
            this.labelRecordedAudio.AutoSize = true;
            this.labelRecordedAudio.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelRecordedAudio.Location = new System.Drawing.Point(4, 3);
            this.labelRecordedAudio.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelRecordedAudio.Name = "labelRecordedAudio";
            this.labelRecordedAudio.Size = new System.Drawing.Size(110, 17);
            this.labelRecordedAudio.TabIndex = 0;
            this.labelRecordedAudio.Text = "Recorded Audio";
            // 
            // labelOutputFileNormalized
            // 
            this.labelOutputFileNormalized.AutoSize = true;
            this.labelOutputFileNormalized.Location = new System.Drawing.Point(59, 109);
            this.labelOutputFileNormalized.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelOutputFileNormalized.Name = "labelOutputFileNormalized";
            this.labelOutputFileNormalized.Size = new System.Drawing.Size(147, 13);
            this.labelOutputFileNormalized.TabIndex = 13;
            this.labelOutputFileNormalized.Text = "Normalized Output File Name:";
            // 
            // buttonPlayRecorded
            // 
            this.buttonPlayRecorded.AutoSize = true;
            this.buttonPlayRecorded.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonPlayRecorded.Image = global::WelveVel.Properties.Resources.play;
            this.buttonPlayRecorded.Location = new System.Drawing.Point(12, 25);
            this.buttonPlayRecorded.Margin = new System.Windows.Forms.Padding(2);
            this.buttonPlayRecorded.Name = "buttonPlayRecorded";
            this.buttonPlayRecorded.Size = new System.Drawing.Size(39, 40);
            this.buttonPlayRecorded.TabIndex = 1;
            this.buttonPlayRecorded.UseVisualStyleBackColor = true;
            this.buttonPlayRecorded.Click += new System.EventHandler(this.buttonPlayRecorded_Click);
            // 
            // buttonPlayNormalized
            // 
            this.buttonPlayNormalized.AutoSize = true;
            this.buttonPlayNormalized.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonPlayNormalized.Image = global::WelveVel.Properties.Resources.play;
            this.buttonPlayNormalized.Location = new System.Drawing.Point(12, 107);
            this.buttonPlayNormalized.Margin = new System.Windows.Forms.Padding(2);
            this.buttonPlayNormalized.Name = "buttonPlayNormalized";
            this.buttonPlayNormalized.Size = new System.Drawing.Size(39, 40);
            this.buttonPlayNormalized.TabIndex = 11;
            this.buttonPlayNormalized.UseVisualStyleBackColor = true;
            this.buttonPlayNormalized.Click += new System.EventHandler(this.buttonPlayNormalized_Click);
            // 
            // textBoxRecordedFileName
            // 
            this.textBoxRecordedFileName.Location = new System.Drawing.Point(59, 43);
            this.textBoxRecordedFileName.Margin = new System.Windows.Forms.Padding(2);
            this.textBoxRecordedFileName.Name = "textBoxRecordedFileName";
            this.textBoxRecordedFileName.Size = new System.Drawing.Size(274, 20);
            this.textBoxRecordedFileName.TabIndex = 4;
            this.textBoxRecordedFileName.Text = DEFAULT_FILE_NAME;
            this.textBoxRecordedFileName.TextChanged += new System.EventHandler(this.textBoxRecordedFileName_TextChanged);
            this.textBoxRecordedFileName.Enter += new System.EventHandler(this.textBoxRecordedFileName_Enter);
            this.textBoxRecordedFileName.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxRecordedFileName_KeyPress);
            this.textBoxRecordedFileName.Leave += new System.EventHandler(this.textBoxRecordedFileName_Leave);
            // 
            // buttonBrowseRecordedFilePath
            // 
            this.buttonBrowseRecordedFilePath.AutoSize = true;
            this.buttonBrowseRecordedFilePath.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.buttonBrowseRecordedFilePath.Location = new System.Drawing.Point(337, 42);
            this.buttonBrowseRecordedFilePath.Margin = new System.Windows.Forms.Padding(2);
            this.buttonBrowseRecordedFilePath.Name = "buttonBrowseRecordedFilePath";
            this.buttonBrowseRecordedFilePath.Size = new System.Drawing.Size(26, 23);
            this.buttonBrowseRecordedFilePath.TabIndex = 5;
            this.buttonBrowseRecordedFilePath.Text = "...";
            this.buttonBrowseRecordedFilePath.UseVisualStyleBackColor = true;
            this.buttonBrowseRecordedFilePath.Click += new System.EventHandler(this.buttonBrowseRecordedFilePath_Click);
            // 
            // buttonStop
            // 
            this.buttonStop.Image = global::WelveVel.Properties.Resources.stop;
            this.buttonStop.Location = new System.Drawing.Point(335, 3);
            this.buttonStop.Margin = new System.Windows.Forms.Padding(2);
            this.buttonStop.Name = "buttonStop";
            this.buttonStop.Size = new System.Drawing.Size(31, 36);
            this.buttonStop.TabIndex = 2;
            this.buttonStop.TabStop = false;
            this.buttonStop.UseVisualStyleBackColor = true;
            this.buttonStop.Visible = false;
            this.buttonStop.Click += new System.EventHandler(this.buttonStop_Click);
            // 
            // labelOutputFileName
            // 
            this.labelOutputFileName.AutoSize = true;
            this.labelOutputFileName.Location = new System.Drawing.Point(59, 27);
            this.labelOutputFileName.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelOutputFileName.Name = "labelOutputFileName";
            this.labelOutputFileName.Size = new System.Drawing.Size(137, 13);
            this.labelOutputFileName.TabIndex = 3;
            this.labelOutputFileName.Text = "Recorded Audio File Name:";
            // 
            // menuStrip1
            // 
            this.menuStrip1.Dock = System.Windows.Forms.DockStyle.None;
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.viewToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(452, 24);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "File";
            // 
            // openToolStripMenuItem
            // 
            this.openToolStripMenuItem.Name = "openToolStripMenuItem";
            this.openToolStripMenuItem.Size = new System.Drawing.Size(103, 22);
            this.openToolStripMenuItem.Text = "Open";
            this.openToolStripMenuItem.Click += new System.EventHandler(this.openToolStripMenuItem_Click);
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.optionsAndSettingsToolStripMenuItem});
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.viewToolStripMenuItem.Text = "View";
            // 
            // optionsAndSettingsToolStripMenuItem
            // 
            this.optionsAndSettingsToolStripMenuItem.Name = "optionsAndSettingsToolStripMenuItem";
            this.optionsAndSettingsToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.optionsAndSettingsToolStripMenuItem.Text = "Options and Settings";
            this.optionsAndSettingsToolStripMenuItem.Click += new System.EventHandler(this.optionsAndSettingsToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.helpToolStripMenuItem.Text = "Help";
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(107, 22);
            this.aboutToolStripMenuItem.Text = "About";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // WelveVelMain
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new System.Drawing.Size(452, 503);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menuStrip1;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximizeBox = false;
            this.Name = "WelveVelMain";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "WelveVel";
            this.PanelMain.ResumeLayout(false);
            this.toolStripContainer1.BottomToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.BottomToolStripPanel.PerformLayout();
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);

		}

		#endregion

	}

	#endregion
}
