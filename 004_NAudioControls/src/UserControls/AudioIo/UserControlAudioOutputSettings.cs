/*
 * Lets the user pick an audio output device from the manager returned by
 * AudioOutputDeviceManager.Instance and, on Windows versions before 6, pick a mixer input line for
 * it. The constructor builds the controls, loads localized text, then hands the same manager to
 * the advanced and debug child controls, subscribes to its PropertyChanged and fills both lists. A
 * manager change event is moved onto the UI thread and rebuilds both lists. Choosing a device
 * calls Acquire and rebuilds the input list. Load and save forward to the manager and the advanced
 * control, and dispose removes the subscription.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using CommonControls;
using CommonControls.UserControls;
using CommonLibrary;
using NAudio.Telvotec.AudioIo;
using NAudio.Mixer;
using NAudio.Wave;

namespace NAudioControls.UserControls.AudioIo
{
	public partial class UserControlAudioOutputSettings : UserControlBase
	{
		// Private constants.
		private const string className = "UserControlAudioOutputSettings";
		/// <summary>
		/// Stripped from the first colon-separated part of a list entry before parsing, so "Device
		/// 2: Speakers" yields "2".
		/// </summary>
		private const string DEFAULT_DEVICE_INDEX_PREFIX = "Device ";
		private const SampleRatesSupportedType MICROPHONE_DEFAULT_SAMPLE_RATE = SampleRatesSupportedType.SampleRate24000;
		/// <summary>
		/// Used by the Title DefaultValue attribute, ResetTitle and ShouldSerializeTitle.
		/// </summary>
		private const string DEFAULT_TITLE = "Audio Output Settings";

		// Private members.
		private AudioOutputDeviceManager audioOutputDeviceManager;
		/// <summary>
		/// The controls below are created and placed by InitializeComponent.
		/// </summary>
		private ComboBox comboBoxAudioDevice;
		private Label labelAudioDevice;
		private Label labelXpAudioInput;
		private ComboBox comboBoxXpAudioInput;
		/// <summary>
		/// Backing field for MicrophoneIsOn.
		/// </summary>
		private bool microphoneIsOn = false;
		private Label labelAdvanced;
		private UserControlMicrophoneAdvanced userControlAudioDeviceAdvanced;
		private Label labelTitle;
		private UserControlAudioDeviceDebug userControlAudioDeviceDebug;
		/// <summary>
		/// Kept so the same delegate can be reposted through BeginInvoke and later removed from the
		/// manager in dispose.
		/// </summary>
		private PropertyChangedEventHandler eventHandlerAudioOutputDeviceManagerPropertyChanged;

		/// <summary>
		/// Indicates whether debug controls are visible.
		/// </summary>
		[Category("Values"),
		DefaultValue(false),
		Description("Indicates whether debug controls are visible"),
		RefreshProperties(RefreshProperties.Repaint)]
		public bool DebugMode
		{
			// Read only in OnLoad, so setting it after the control has loaded does not change the
			// debug panel's visibility.
			get;
			set;
		}

		/// <summary>
		/// Indicates whether the microphone is on.
		/// </summary>
		[Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		EditorBrowsable(EditorBrowsableState.Advanced)]
		public bool MicrophoneIsOn {
			get { return microphoneIsOn; }
			set {
				// Returning early means setting the same value twice does not reapply enable
				// states or push the value to the debug panel again.
				if (microphoneIsOn == value) return;
				microphoneIsOn = value;
				// While the microphone is on, the device list, input list and advanced control are
				// disabled, and they are re-enabled when it turns off.
				SetControlEnableState(comboBoxAudioDevice, !microphoneIsOn);
				SetControlEnableState(comboBoxXpAudioInput, !microphoneIsOn);
				SetControlEnableState(userControlAudioDeviceAdvanced, !microphoneIsOn);
				userControlAudioDeviceDebug.MicrophoneIsOn = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether PCM is the only compression allowed.
		/// </summary>
		[Category("Values"),
		DefaultValue(false),
		Description("Gets or sets a value indicating whether PCM is the only compression allowed.")]
		public bool PcmCompressionOnly
		{
			// Has no field of its own; the value is stored in the advanced child control.
			set { userControlAudioDeviceAdvanced.PcmCompressionOnly = value; }
			get { return userControlAudioDeviceAdvanced.PcmCompressionOnly; }
		}

		/// <summary>
		/// Gets or sets the title text.
		/// </summary>
		[Category("Values"),
		DefaultValue(DEFAULT_TITLE),
		Description("Gets or sets the title text.")]
		public string Title
		{
			// The getter reads the label text, so before any set it returns the localized string
			// assigned in initializeLocale.
			set { SetControlText(labelTitle, value); }
			get { return labelTitle.Text; }
		}

		public UserControlAudioOutputSettings()
		{
			const string METHOD = "::UserControlAudioOutputSettings";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_DEEP_INFO, className + METHOD);

			// InitializeComponent must run first because the next two calls use the controls it
			// creates; initializePropterties may then disable the whole control.
			InitializeComponent();
			initializeLocale();
			initializePropterties();
		}

		public void LoadOptionSettings()
		{
			const string METHOD = "::LoadOptionSettings";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_DEEP_INFO, className + METHOD);
			// Loads the manager's settings before the advanced control's; SaveOptionSettings uses
			// the opposite order.
			if (audioOutputDeviceManager != null)
				audioOutputDeviceManager.LoadOptionSettings();
			if (userControlAudioDeviceAdvanced != null)
				userControlAudioDeviceAdvanced.LoadOptionSettings();
		}

		public void SaveOptionSettings()
		{
			const string METHOD = "::SaveOptionSettings";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_DEEP_INFO, className + METHOD);
			if (userControlAudioDeviceAdvanced != null)
				userControlAudioDeviceAdvanced.SaveOptionSettings();
			if (audioOutputDeviceManager != null)
				audioOutputDeviceManager.SaveOptionSettings();
		}

		public void RestoreDefaultOptionSettings()
		{
			const string METHOD = "::RestoreDefaultOptionSettings";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_DEEP_INFO, className + METHOD);
			try
			{
				// Resets the shared data store, then reloads so the controls show the default
				// values. Any exception is traced and not rethrown.
				NAudio.DataManager.Instance.Reset();
				LoadOptionSettings();
			}
			catch (Exception exception)
			{
				Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.DEBUG_ERROR, className + METHOD + ": Error restoring default option settings: " + exception);
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			const string METHOD = "::OnLoad";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_DEEP_INFO, className + METHOD);

			base.OnLoad(e);
			// The designer creates the debug panel hidden, so it only appears when DebugMode is
			// set before load.
			if (DebugMode)
				userControlAudioDeviceDebug.Visible = true;

			// Forces OnLayout so the row rearrangement for newer Windows versions is applied once
			// the control is loaded.
			PerformLayout();
		}

		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);

			// Layout can run before every designer field has been assigned, so nothing is moved
			// until all six controls exist.
			if (labelAdvanced == null || userControlAudioDeviceAdvanced == null || labelXpAudioInput == null || comboBoxXpAudioInput == null || labelAudioDevice == null || comboBoxAudioDevice == null)
				return;

			// On Windows major version 6 and later the input row is hidden and the Advanced row
			// moves into its place. With the designer values, the label goes to (8, 53) from
			// labelAudioDevice.X and labelXpAudioInput.Y, and the advanced control goes to (85,
			// 50) from comboBoxAudioDevice.X and comboBoxXpAudioInput.Y.
			if (Environment.OSVersion.Version.Major >= 6)
			{
				SetControlEnableState(comboBoxXpAudioInput, false);
				SetControlVisibleState(comboBoxXpAudioInput, false);
				SetControlEnableState(labelXpAudioInput, false);
				SetControlVisibleState(labelXpAudioInput, false);
				if (labelAdvanced != null && labelXpAudioInput != null && userControlAudioDeviceAdvanced != null && comboBoxAudioDevice != null)
				{
					labelAdvanced.Location = new System.Drawing.Point(labelAudioDevice.Location.X, labelXpAudioInput.Location.Y);
					userControlAudioDeviceAdvanced.Location = new System.Drawing.Point(comboBoxAudioDevice.Location.X, comboBoxXpAudioInput.Location.Y);
				}
			}
		}

		/// <summary>
		/// Sets the locale-dependent strings.
		/// </summary>
		private void initializeLocale()
		{
			// Replaces the designer's fixed English texts with resource strings.
			labelAudioDevice.Text = StringResourceManager.GetString("StringAudioDevice");
			labelXpAudioInput.Text = StringResourceManager.GetString("StringAudioInput");
			labelAdvanced.Text = StringResourceManager.GetString("StringAdvanced");
			labelTitle.Text = StringResourceManager.GetString("StringAudioOutput");
			userControlAudioDeviceDebug.Title = StringResourceManager.GetString("StringDebug");
		}

		private void initializePropterties()
		{
			const string METHOD = "::initializePropterties";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_DEEP_INFO, className + METHOD);

			// The same manager instance is shared with both child controls, so they all see the
			// same acquired device.
			audioOutputDeviceManager = AudioOutputDeviceManager.Instance;
			userControlAudioDeviceAdvanced.AudioDeviceManager = audioOutputDeviceManager;
			userControlAudioDeviceDebug.AudioDeviceManager = audioOutputDeviceManager;

			if (audioOutputDeviceManager != null)
			{
				eventHandlerAudioOutputDeviceManagerPropertyChanged = new PropertyChangedEventHandler(audioOutputDeviceManager_PropertyChanged);
				audioOutputDeviceManager.PropertyChanged += eventHandlerAudioOutputDeviceManagerPropertyChanged;
			}
			// With no wave-out devices at all, the lists are never built and the whole control
			// starts disabled.
			if (WaveOut.DeviceCount > 0)
			{
				comboBoxAudioOutputInitialize();
				comboBoxXpAudioInputInitialize();
			}
			else
				Disable();
		}

		private void dispose()
		{
			const string METHOD = "::dispose";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_DEEP_INFO, className + METHOD);

			// Removing the handler stops the manager from calling into this control after
			// disposal. Clearing both fields makes a second call do nothing.
			if (audioOutputDeviceManager != null && eventHandlerAudioOutputDeviceManagerPropertyChanged != null)
			{
				audioOutputDeviceManager.PropertyChanged -= eventHandlerAudioOutputDeviceManagerPropertyChanged;
				audioOutputDeviceManager = null;
				eventHandlerAudioOutputDeviceManagerPropertyChanged = null;
			}
		}

		private void audioOutputDeviceManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			const string METHOD = "::audioOutputDeviceManager_PropertyChanged";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_DEEP_INFO, className + METHOD);

			// The event may be raised on another thread. BeginInvoke reposts this same handler to
			// the UI thread, where InvokeRequired is false and the else branch runs. Failures, for
			// example when no window handle exists yet, are only traced.
			if (InvokeRequired)
			{
				try
				{
					BeginInvoke(eventHandlerAudioOutputDeviceManagerPropertyChanged, new object[] { sender, e });
				}
				catch (Exception ex)
				{
					string errorMsg = ": BeginInvoke Exception: " + ex;
					Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.DEBUG_ERROR, className + METHOD + errorMsg);
				}
			}
			else
			{
				// Every property change rebuilds both lists, whichever property it was.
				comboBoxAudioOutputInitialize();
				comboBoxXpAudioInputInitialize();
			}
		}

		private void comboBoxAudioOutputInitialize()
		{
			const string METHOD = "::comboBoxAudioOutputInitialize";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_DEEP_INFO, className + METHOD);

			// Clearing first keeps a rebuild from duplicating entries.
			comboBoxAudioDevice.Items.Clear();
			// With no devices the whole control is disabled and placeholder text is shown. The
			// warning is logged only while the control is still enabled, so later refreshes after
			// it is disabled do not repeat it.
			if (audioOutputDeviceManager.AudioDeviceList == null || audioOutputDeviceManager.AudioDeviceList.Count <= 0)
			{
				if (Enabled)
					Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.DEBUG_USER_ERROR, className + METHOD + ": No audio devices found.");
				Disable();
				comboBoxAudioDevice.SelectedIndex = -1;
				comboBoxAudioDevice.Text = "Connect Audio Device";
			}
			else
			{
				foreach (var audioDeviceProperties in audioOutputDeviceManager.AudioDeviceList)
				{
					comboBoxAudioDevice.Items.Add(audioDeviceProperties.ToString());
					Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.DEBUG_VERY_DEEP_INFO, className + METHOD + ": " + audioDeviceProperties);
				}
				// After Clear the index is -1, so any non-negative index raises
				// SelectedIndexChanged, which acquires that device. This relies on the entries
				// being added in AudioDeviceList order.
				comboBoxAudioDevice.SelectedIndex = audioOutputDeviceManager.AudioDeviceAcquiredIndex;
				Enable();
			}
		}

		/// <summary>
		/// Parses the device number and product name from the selected entry. It returns the list
		/// item at that number when its ProductName matches, otherwise the first item with that
		/// product name, otherwise null. For "Device 1: Speakers" it checks list[1] for "Speakers"
		/// before searching.
		/// </summary>
		private IAudioDeviceProperties getSelectedAudioDeviceProperties()
		{
			const string METHOD = "::getSelectedAudioDeviceProperties";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_DEEP_INFO, className + METHOD);

			if (comboBoxAudioDevice == null || comboBoxAudioDevice.Items.Count < 0)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.DEBUG_USER_ERROR, className + METHOD + ": comboBoxAudioDevice == null || comboBoxAudioDevice.Items.Count < 0");
				return null;
			}
			if (audioOutputDeviceManager.AudioDeviceList == null || audioOutputDeviceManager.AudioDeviceList.Count <= 0)
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.DEBUG_USER_ERROR, className + METHOD + ": this.audioDeviceManager.AudioDeviceList == null || this.audioDeviceManager.AudioDeviceList.Count <= 0");
				return null;
			}
			// Both helpers throw ArgumentNullException when nothing is selected, because
			// SelectedItem is then null.
			int deviceNumber = getAudioInputDeviceNumber((string)comboBoxAudioDevice.SelectedItem);
			string productName = getAudioInputProductName((string)comboBoxAudioDevice.SelectedItem);
			if (audioOutputDeviceManager.AudioDeviceList.Count > deviceNumber && audioOutputDeviceManager.AudioDeviceList[deviceNumber].ProductName == productName)
				return audioOutputDeviceManager.AudioDeviceList[deviceNumber];

			foreach (var audioDeviceProperties in audioOutputDeviceManager.AudioDeviceList)
			{
				if (audioDeviceProperties.ProductName == productName)
					return audioDeviceProperties;
			}

			Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.DEBUG_USER_ERROR, className + METHOD + ": " + productName + " not found.");
			return null;
		}

		private int getAudioInputDeviceNumber(string audioDeviceDescription)
		{
			const string METHOD = "::getAudioInputDeviceNumber";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_DEEP_INFO, className + METHOD);

			if (string.IsNullOrEmpty(audioDeviceDescription))
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.DEBUG_USER_ERROR, className + METHOD + ": invalid argument.");
				throw new ArgumentNullException(className + METHOD);
			}
			// For "Device 3: Line Out" the first part is "Device 3", and removing the 7-character
			// prefix leaves "3". If parsing fails, the method returns -1 and logs a warning.
			string[] audioDeviceStringArray = audioDeviceDescription.Split(new[] { ':' });
			int deviceNumber = -1;
			bool success = false;
			if (audioDeviceStringArray.Length > 0)
				success = Int32.TryParse(audioDeviceStringArray[0].Substring(DEFAULT_DEVICE_INDEX_PREFIX.Length), out deviceNumber);
			if (!success)
				Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.DEBUG_USER_ERROR, className + METHOD + ": failed to parse device number integer: " + audioDeviceDescription);
			return deviceNumber;
		}

		private string getAudioInputProductName(string audioDeviceDescription)
		{
			const string METHOD = "::getAudioInputProductName";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_DEEP_INFO, className + METHOD);

			if (string.IsNullOrEmpty(audioDeviceDescription))
			{
				Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.DEBUG_USER_ERROR, className + METHOD + ": invalid argument.");
				throw new ArgumentNullException(className + METHOD);
			}
			// The second part keeps its leading space, which Remove(0, 1) drops: "Device 0:
			// Speakers" gives "Speakers". Anything after a second colon is not included, and an
			// entry with no colon gives an empty string.
			string[] audioDeviceStringArray = audioDeviceDescription.Split(new[] { ':' });
			string audioName = string.Empty;
			if (audioDeviceStringArray.Length > 1)
				audioName = audioDeviceStringArray[1].Remove(0, 1);
			return audioName;
		}

		//--------------------------------------------------------------------
		// Audio input initialization (Windows XP only).
		private void comboBoxXpAudioInputInitialize()
		{
			const string METHOD = "::comboBoxXpAudioInputInitialize";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_DEEP_INFO, className + METHOD);

			// On newer Windows the input list is left as the designer created it, hidden and
			// disabled.
			if (Environment.OSVersion.Version.Major >= 6)
				return;

			// Without an acquired device the method returns before Clear, so the previous entries
			// stay.
			if (audioOutputDeviceManager == null || audioOutputDeviceManager.AudioDeviceAcquired == null)
				return;
			comboBoxXpAudioInput.Items.Clear();

			//Enumerate Mixers that are valid for us and populate the combo box accordingly.
			NAudio.Mixer.Mixer myMixer = new NAudio.Mixer.Mixer(audioOutputDeviceManager.AudioDeviceAcquired.DeviceNumber);
			Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.DEBUG_VERY_DEEP_INFO, className + METHOD + ": " + myMixer);
			// Only wave-in destinations are searched. A source line is listed when its TargetName
			// equals the acquired device's product name, and its name is added once for each
			// Volume control it has.
			foreach (MixerLine destinationLine in myMixer.Destinations)
			{
				Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.DEBUG_VERY_DEEP_INFO, className + METHOD + ": " + destinationLine);
				if (destinationLine.ComponentType == MixerLineComponentType.DestinationWaveIn)
				{
					foreach (MixerLine sourceLine in destinationLine.Sources)
					{
						if (sourceLine.TargetName == audioOutputDeviceManager.AudioDeviceAcquired.ProductName)
						{
							foreach (MixerControl control in sourceLine.Controls)
							{
								Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.DEBUG_VERY_DEEP_INFO, className + METHOD + ": " + control);
								if (control.ControlType == MixerControlType.Volume)
									comboBoxXpAudioInput.Items.Add(sourceLine.Name);
							}
						}
					}
				}
				// This check sits inside the destination loop. Entries build up across
				// destinations, and the enable state is reset after each one, so the state set for
				// the last destination is the one that remains. Setting index 0 raises the input
				// handler, which only traces.
				if (comboBoxXpAudioInput.Items.Count > 0)
				{
					comboBoxXpAudioInput.SelectedIndex = 0;
					SetControlEnableState(comboBoxXpAudioInput, true);
					SetControlEnableState(labelXpAudioInput, true);
				}
				else
				{
					SetControlEnableState(comboBoxXpAudioInput, false);
					SetControlEnableState(labelXpAudioInput, false);
				}
			}
		}

		private void comboBoxAudioDevice_SelectedIndexChanged(object sender, EventArgs e)
		{
			const string METHOD = "::comboBoxAudioDevice_SelectedIndexChanged";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_DEEP_INFO, className + METHOD);

			// Index -1 is raised when the list is cleared, so it is ignored.
			if (comboBoxAudioDevice.SelectedIndex < 0)
				return;
			// The list index is used directly as the AudioDeviceList index, which relies on
			// comboBoxAudioOutputInitialize adding entries in the same order.
			audioOutputDeviceManager.Acquire(audioOutputDeviceManager.AudioDeviceList[comboBoxAudioDevice.SelectedIndex]);
			// Rebuilds the input list for the device just acquired.
			comboBoxXpAudioInputInitialize();
		}

		private void comboBoxXpAudioInput_SelectedIndexChanged(object sender, EventArgs e)
		{
			const string METHOD = "::comboBoxXpAudioInput_SelectedIndexChanged";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.DEBUG_DEEP_INFO, className + METHOD);
            
			// A cleared selection is only traced; a valid selection is not acted on here.
			if (comboBoxXpAudioInput.SelectedIndex < 0)
				Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.DEBUG_USER_ERROR, className + METHOD);
		}

		/// <summary>
		/// Resets the control to the default value.
		/// </summary>
		public void ResetPcmCompressionOnly()
		{
			PcmCompressionOnly = false;
		}

		/// <summary>
		/// Should this property be serialized? Only if value is different than default.
		/// </summary>
		/// <returns></returns>
		public bool ShouldSerializePcmCompressionOnly()
		{
			// The default is false, so returning the value itself serializes it only when it is
			// true.
			return PcmCompressionOnly;
		}

		/// <summary>
		/// Resets the control to the default value.
		/// </summary>
		public virtual void ResetTitle()
		{
			Title = DEFAULT_TITLE;
		}

		/// <summary>
		/// Should this property be serialized? Only if value is different than default.
		/// </summary>
		public virtual bool ShouldSerializeTitle()
		{
			// The localized title set in initializeLocale counts as different from DEFAULT_TITLE,
			// so it is serialized unless the resource text matches exactly.
			return Title != DEFAULT_TITLE;
		}
	}
}
