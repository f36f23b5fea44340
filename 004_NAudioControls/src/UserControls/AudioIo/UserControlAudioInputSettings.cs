/*
 * Hosts the microphone settings panel. It takes the AudioInputDeviceManager singleton, hands it to
 * the level, advanced and debug child controls, and fills a device combo box from the manager's
 * AudioDeviceList. Picking a device calls Acquire on the manager. Every PropertyChanged from the
 * manager is moved onto the UI thread and rebuilds both combo boxes, so the selection follows the
 * acquired device. Before Windows version 6, a second combo box lists the acquired device's mixer
 * sources that have a volume control and passes the chosen one to the level control; from version
 * 6 on that row is hidden and the Advanced row moves up into its place. Loading, saving and
 * resetting option settings are forwarded to the manager and the children, and disposal unhooks
 * the manager event.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

using NAudio.Telvotec.AudioIo;

using CommonControls;
using CommonControls.UserControls;
using CommonLibrary;

namespace NAudioControls.UserControls.AudioIo
{
    /// <summary>
    /// The user control for specifying microphone settings.
    /// </summary>
    public class UserControlAudioInputSettings : UserControlBase
    {
        #region Private constants...

        #region Private constants...

        /// <summary>
        /// Prefix for every trace message written by this class; each method appends its own method
        /// name after it.
        /// </summary>
        private const string className = "UserControlAudioInputSettings";

        private const string DEFAULT_DIRECTIONS_TEXT = "Speak normally into the microphone.\r\n" +
                                                     "Adjust the Mic Level slider so that the Clip indicator does not light while speaking into the Mic.";

        /// <summary>
        /// Removed from the first colon-separated part of a device entry before the device number
        /// is parsed; its length of 7 characters is what getAudioInputDeviceNumber skips.
        /// </summary>
        private const string DEFAULT_DEVICE_INDEX_PREFIX = "Device ";

        private const SampleRatesSupportedType MICROPHONE_DEFAULT_SAMPLE_RATE = SampleRatesSupportedType.Pcm24KHz;

        /// <summary>
        /// The default title text.
        /// </summary>
        private const string DEFAULT_TITLE = "Mic Settings";

        #endregion Private constants...

        #endregion Private constants...

        #region Private members...

        /// <summary>
        /// Singleton instance.
        /// </summary>
        private AudioInputDeviceManager audioInputDeviceManager;

        /// <summary>
        /// True, the microphone is on; false otherwise. Based on audioInputDeviceManager.IsOn property.
        /// </summary>
        private bool microphoneIsOn;

        /// <summary>
        /// Kept in a field so the same delegate instance can be removed from the singleton's
        /// PropertyChanged in dispose, and reposted through BeginInvoke when the event arrives off
        /// the UI thread.
        /// </summary>
        private PropertyChangedEventHandler eventHandlerAudioInputDeviceManagerPropertyChanged;

        /// <summary>
        /// Filled from string resources in initializeLocale. It is the value ResetDirectionsText
        /// restores and ShouldSerializeDirectionsText compares against. The initial DirectionsText
        /// set at construction comes from a separate resource property.
        /// </summary>
        private string micVolumeAdjustDirectionsHelpText;

        #endregion Private members...

        #region Public properties...

        /// <summary>
        /// True, the debug controls are visible; false, otherwise.
        /// </summary>
        [Description("Indicates whether debug controls are visible")]
        [Category("Values")]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public bool DebugMode { get; set; }

        /// <summary>
        /// Gets or sets the text of the prompt to directly the user to perform the microphone setup.
        /// </summary>
        [Description("The text describing the directions for this control.")]
        [Category("Values")]
        [DefaultValue(false)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public string DirectionsText { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the microphone is On. 
        /// True, the microphone is On; false, otherwise.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public bool MicrophoneIsOn
        {
            get { return this.microphoneIsOn;  }
            set
            {
                // Work happens only on a real change, so setting the same value again does not
                // touch any control.
                if (this.microphoneIsOn != value)
                {
                    this.microphoneIsOn = value;

                    // While the microphone is on, the device choice, mixer input and advanced
                    // controls are disabled, so the user cannot trigger Acquire or advanced
                    // changes; they are enabled again when it turns off.
                    SetControlEnableState(this.comboBoxAudioInput, !this.microphoneIsOn);
                    SetControlEnableState(this.comboBoxXpAudioInput, !this.microphoneIsOn);
                    SetControlEnableState(this.userControlAudioDeviceAdvanced, !this.microphoneIsOn);

                    // Microphone on/off buttons and indicator.
                    this.userControlAudioDeviceDebug.MicrophoneIsOn = value;
                }
            }
        } // MicrophoneIsOn

        /// <summary>
        /// Gets or sets a value indicating whether PCM is the only compression allowed.
        /// </summary>
        [Description("Gets or sets a value indicating whether PCM is the only compression allowed.")]
        [Category("Values")]
        [DefaultValue(false)]
        public bool PcmCompressionOnly
        {
            get
            {
                // There is no backing field: the value lives in the advanced child control, so
                // reads and writes pass straight through to it.
                return this.userControlAudioDeviceAdvanced.PcmCompressionOnly;
            }
            set
            {
                this.userControlAudioDeviceAdvanced.PcmCompressionOnly = value;
            }
        } // PcmCompressionOnly

        /// <summary>
        /// Gets or sets the title text.
        /// </summary>
        [Description("Gets or sets the title text.")]
        [Category("Values")]
        [DefaultValue(DEFAULT_TITLE)]
        public string Title 
        {
            get { return labelTitle.Text; }
            set { SetControlText(labelTitle, value); }
        }

        #endregion Public properties...

        #region Construction...

        public UserControlAudioInputSettings()
        {
            const string method = "::UserControlAudioInputSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + method);

            // InitializeComponent must run first, because both following calls write to the child
            // controls it creates.
            InitializeComponent();

            initializeLocale();

            initializePropterties();
        } // UserControlAudioInputSettings

        #endregion Construction...

        #region Public methods...

        /// <summary>
        /// Loads option settings.
        /// </summary>
        public void LoadOptionSettings()
        {
            const string method = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + method);

            // Each target is null-checked, so loading skips any part that does not exist,
            // including the manager after dispose has cleared it.
            if (this.audioInputDeviceManager != null)
            {
                // The manager loads first, then the level and advanced controls, which share that
                // same manager instance.
                this.audioInputDeviceManager.LoadOptionSettings();
            }

            if (this.userControlAudioDeviceLevel != null)
            {
                this.userControlAudioDeviceLevel.LoadOptionSettings();
            }

            if (this.userControlAudioDeviceAdvanced != null)
            {
                this.userControlAudioDeviceAdvanced.LoadOptionSettings();
            }
        } // LoadOptionSettings

        /// <summary>
        /// Saves the option settings.
        /// </summary>
        public void SaveOptionSettings()
        {
            const string method = "::SaveOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + method);

            // Saving runs in the reverse order of LoadOptionSettings: advanced control, level
            // control, then the manager.
            if (this.userControlAudioDeviceAdvanced != null)
            {
                this.userControlAudioDeviceAdvanced.SaveOptionSettings();
            }

            if (this.userControlAudioDeviceLevel != null)
            {
                this.userControlAudioDeviceLevel.SaveOptionSettings();
            }

            if (this.audioInputDeviceManager != null)
            {
                this.audioInputDeviceManager.SaveOptionSettings();
            }
        } // SaveOptionSettings

        /// <summary>
        /// Restore default microphone input option settings.
        /// </summary>
        public void RestoreDefaultOptionSettings()
        {
            const string method = "::RestoreDefaultOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + method);

            try
            {
                // Resetting the shared data store and then reloading makes the manager and both
                // child controls pick up the reset values; an exception from either step is only
                // traced, never rethrown.
                NAudio.DataManager.Instance.Reset();

                LoadOptionSettings();
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Error, TRACE_ERROR, className + method + ": Error restoring default option settings: " + ex.ToString());
            }
        } // RestoreDefaultOptionSettings

        #endregion Public methods..

        #region Non-public methods...

        #region Event handling...

        protected override void OnLoad(EventArgs e)
        {
            const string method = "::OnLoad";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + method);

            base.OnLoad(e);

            // Major version 6 and above is Windows Vista and later; earlier versions such as XP
            // get the XP directions appended after a blank line.
            if (Environment.OSVersion.Version.Major >= 6)
            {
                labelDirections.Text = DirectionsText;
            }
            else
            {
                labelDirections.Text = DirectionsText + Environment.NewLine + Environment.NewLine + StringResourceManager.Instance.MicrophoneSettingsDirectionsXp;
            }

            // DebugMode is read only here at load; the debug panel is hidden in the designer and
            // only made visible by this step.
            if (DebugMode == true)
            {
                this.userControlAudioDeviceDebug.Visible = true;
            }

            // Forces OnLayout so that the version-dependent rearrangement and the sizing of the
            // directions label take effect now.
            this.PerformLayout();
        } // OnLoad

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);

            // A layout pass can run before InitializeComponent has assigned these fields, so the
            // method returns until all of them exist.
            if (this.labelAdvanced == null ||
                this.userControlAudioDeviceAdvanced == null ||
                this.labelXpAudioInput == null ||
                this.comboBoxXpAudioInput == null ||
                this.labelAudioDevice == null ||
                this.comboBoxAudioInput == null)
            {
                return;
            }

            // From version 6 on, the XP mixer-input row is disabled and hidden, and the Advanced
            // label and control move up into that row. With the designer values, the label moves
            // to (58, 228) and the control to (135, 225).
            if (Environment.OSVersion.Version.Major >= 6)
            {
                SetControlEnableState(this.comboBoxXpAudioInput, false);
                SetControlVisibleState(this.comboBoxXpAudioInput, false);

                SetControlEnableState(this.labelXpAudioInput, false);
                SetControlVisibleState(this.labelXpAudioInput, false);

                if (this.labelAdvanced != null &&
                    this.labelXpAudioInput != null &&
                    this.userControlAudioDeviceAdvanced != null &&
                    this.comboBoxAudioInput != null)
                {
                    this.labelAdvanced.Location = new System.Drawing.Point(this.labelAudioDevice.Location.X,
                                                                           this.labelXpAudioInput.Location.Y);
                    this.userControlAudioDeviceAdvanced.Location = new System.Drawing.Point(this.comboBoxAudioInput.Location.X,
                                                                                           this.comboBoxXpAudioInput.Location.Y);
                }
            }

            if (this.comboBoxAudioInput != null &&
                this.labelDirections != null &&
                this.userControlAudioDeviceLevel != null)
            {
                // The directions box takes the level control's height (165), and its right edge is
                // stretched to the device combo's right edge: 135 + 297 - 169 = 263 with the
                // designer values.
                this.labelDirections.Height = this.userControlAudioDeviceLevel.Height;
                this.labelDirections.Width = this.comboBoxAudioInput.Location.X +
                                             this.comboBoxAudioInput.Width -
                                             this.labelDirections.Location.X;
            }
        } // OnLayout

        #endregion Event handling...

        #region Initialization...

        private void initializeLocale()
        {
            // Replaces the designer's literal Debug title with the localized string.
            this.userControlAudioDeviceDebug.Title = StringResourceManager.GetString("StringDebug");
            this.micVolumeAdjustDirectionsHelpText = StringResourceManager.GetString("StringMicVolumeAdjustDirectionsHelpText");
        } // initializeLocale

        private void initializePropterties()
        {
            const string method = "::initializePropterties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + method);

            // labelDirections is only assigned from this property in OnLoad, so changes made to
            // DirectionsText after the control has loaded do not reach the label.
            DirectionsText = StringResourceManager.Instance.MicrophoneSettingsDirections;

            // One manager instance is given to all three child controls, so each of them sees the
            // same acquired device and the same settings.
            this.audioInputDeviceManager = AudioInputDeviceManager.Instance;

            this.userControlAudioDeviceAdvanced.AudioDeviceManager = this.audioInputDeviceManager;
            this.userControlAudioDeviceDebug.AudioDeviceManager = this.audioInputDeviceManager;
            this.userControlAudioDeviceLevel.AudioDeviceManager = this.audioInputDeviceManager;

            if (this.audioInputDeviceManager != null)
            {
                // The handler is subscribed only when the singleton exists; the stored delegate is
                // later used both for removal and for BeginInvoke.
                this.eventHandlerAudioInputDeviceManagerPropertyChanged = new PropertyChangedEventHandler(audioInputDeviceManager_PropertyChanged);

                this.audioInputDeviceManager.PropertyChanged += this.eventHandlerAudioInputDeviceManagerPropertyChanged;
            }

            // With no wave-in devices, the whole control is disabled and both combo boxes are left
            // unfilled.
            if (NAudio.Wave.WaveIn.DeviceCount > 0)
            {
                comboBoxAudioInputInitialize();

                comboBoxXpAudioInputInitialize();
            }
            else
            {
                Disable();
            }
        } // initializePropterties

        #endregion Initialization...

        private void dispose()
        {
            const string method = "::dispose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + method);

            if (this.audioInputDeviceManager != null &&
                this.eventHandlerAudioInputDeviceManagerPropertyChanged != null)
            {
                // Removing the handler matters because the singleton outlives this control;
                // otherwise it would keep the control reachable and call back into it after
                // disposal.
                this.audioInputDeviceManager.PropertyChanged -= this.eventHandlerAudioInputDeviceManagerPropertyChanged;

                // Clearing the reference makes LoadOptionSettings and SaveOptionSettings skip the
                // manager from here on.
                this.audioInputDeviceManager = null;

                this.eventHandlerAudioInputDeviceManagerPropertyChanged = null;
            }
        } // dispose

        /// <summary>
        /// MicrophoneManager prooperty changed event occurred either by user action or after responding
        /// to a device acquisition request; thus, synchronize UI with microphone manager properties.
        /// </summary>
        /// <param name="sender">The object which sent the event.</param>
        /// <param name="e">The event arguments.</param>
        private void audioInputDeviceManager_PropertyChanged(object sender, EventArgs e)
        {
            const string method = "::microphoneManager_PropertyChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + method);

            // Perform on UI thread if invoke required.
            if (InvokeRequired)
            {
                try
                {
                    // Reposts the same handler to the UI thread, where InvokeRequired is false and
                    // the else branch runs. BeginInvoke throws when the control has no window
                    // handle; that exception is traced and dropped.
                    BeginInvoke(this.eventHandlerAudioInputDeviceManagerPropertyChanged, new object[2] { sender, e });
                }
                catch (Exception ex)
                {
                    string exMsg = ": BeginInvoke Exception: " + ex.ToString();
                    Debugging.TRACE_EVENT(TraceEventType.Error, TRACE_ERROR, className + method + exMsg);
                }
            }
            else
            {
                // Rebuilds both lists from the manager's current state, which also moves the
                // selection to the device that is now acquired.
                comboBoxAudioInputInitialize();

                comboBoxXpAudioInputInitialize();
            }
        } // audioInputDeviceManager_PropertyChanged

        /// <summary>
        /// Initializes combo box audio input devices.
        /// </summary>
        private void comboBoxAudioInputInitialize()
        {
            const string method = "::comboBoxAudioInputInitialize";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + method);

            // Clearing first means every call rebuilds the list from scratch, so repeated calls
            // from the PropertyChanged handler never duplicate entries.
            this.comboBoxAudioInput.Items.Clear();

            if (this.audioInputDeviceManager.AudioDeviceList == null ||
                this.audioInputDeviceManager.AudioDeviceList.Count <= 0)
            {
                // The warning is logged only while the control is still enabled, so repeated
                // rebuilds after Disable do not log it again.
                if (this.Enabled)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, TRACE_WARNING, className + method + ": No audio devices found.");
                }

                this.Disable();

                this.comboBoxAudioInput.SelectedIndex = -1;

                this.comboBoxAudioInput.Text = StringResourceManager.Instance.ConnectMicrophone;
            }
            else
            {
                // Entries are added in list order, so a combo index equals the AudioDeviceList
                // index; comboBoxAudioInput_SelectedIndexChanged relies on this.
                foreach (IAudioDeviceProperties iap in this.audioInputDeviceManager.AudioDeviceList)
                {
                    this.comboBoxAudioInput.Items.Add(iap.ToString());

                    Debugging.TRACE_EVENT(TraceEventType.Information, TRACE_INFORMATION, className + method + ": " + iap.ToString());
                }

                // Setting SelectedIndex raises SelectedIndexChanged when the index actually
                // changes, and that handler calls Acquire for the device at this index; a value of
                // -1 leaves nothing selected.
                this.comboBoxAudioInput.SelectedIndex = this.audioInputDeviceManager.AudioDeviceAcquiredIndex;

                this.Enable();
            }
        } // comboBoxAudioInputInitialize

        /// <summary>
        /// Finds the IAudioDeviceProperties for the indicated microphone.
        /// </summary>
        /// <returns>The IAudioDeviceProperties for the indicated microphone.</returns>
        private IAudioDeviceProperties getSelectedAudioDeviceProperties()
        {
            const string method = "::getSelectedAudioDeviceProperties";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + method);

            if (this.comboBoxAudioInput == null ||
                this.comboBoxAudioInput.Items.Count < 0)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, TRACE_WARNING, className + method + ": comboBoxAudioInput == null || comboBoxAudioInput.Items.Count < 0");
                return null;
            }

            if (this.audioInputDeviceManager.AudioDeviceList == null ||
                this.audioInputDeviceManager.AudioDeviceList.Count <= 0)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, TRACE_WARNING, className + method + ": this.microphoneManager.AudioDeviceList == null || this.microphoneManager.AudioDeviceList.Count <= 0");
                return null;
            }

            // Both helpers throw ArgumentNullException when nothing is selected, because
            // SelectedItem is then null.
            int index = getAudioInputDeviceNumber((string)this.comboBoxAudioInput.SelectedItem);
            string productName = getAudioInputProductName((string)this.comboBoxAudioInput.SelectedItem);

            // Fast path: the parsed number is trusted when that slot's product name matches. For
            // "Device 2: USB Audio Device", slot 2 is checked first against "USB Audio Device".
            if (this.audioInputDeviceManager.AudioDeviceList.Count > index &&
                this.audioInputDeviceManager.AudioDeviceList[index].ProductName == productName)
            {
                return this.audioInputDeviceManager.AudioDeviceList[index];
            }

            // Otherwise the first device with the same product name is returned, so duplicate
            // product names resolve to the earliest entry in the list.
            foreach (IAudioDeviceProperties iap in this.audioInputDeviceManager.AudioDeviceList)
            {
                if (iap.ProductName == productName)
                {
                    return iap;
                }
            }

            Debugging.TRACE_EVENT(TraceEventType.Warning, TRACE_WARNING, className + method + ": " + productName + " not found.");

            return null;
        } // getSelectedAudioDeviceProperties

        /// <summary>
        /// Gets the position of the specified device in the device list.
        /// </summary>
        /// <param name="microphoneDescription">Ex. "Device #0: USB Audio Device"</param>
        /// <returns>The position of the specified device in the device list.</returns>
        private int getAudioInputDeviceNumber(string microphoneDescription)
        {
            const string method = "::getAudioInputDeviceNumber";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + method);

            if (string.IsNullOrEmpty(microphoneDescription))
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, TRACE_WARNING, className + method + ": invalid argument.");
                throw new ArgumentNullException(className + method);
            }

            // Example: "Device 2: USB Audio Device" splits into "Device 2" and " USB Audio
            // Device"; the first part minus the 7-character prefix is "2", which parses to 2.
            string[] splits = microphoneDescription.Split(new char[] { ':' });

            int index = -1;
            bool isNumber = false;
            if (splits.Length > 0)
            {
                isNumber = int.TryParse(splits[0].Substring(DEFAULT_DEVICE_INDEX_PREFIX.Length), out index);
            }

            if (!isNumber)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, TRACE_WARNING, className + method + ": failed to parse device number integer: " + microphoneDescription);
            }

            return index;
        } // getAudioInputDeviceNumber

        /// <summary>
        /// Gets the Windows audio device product name.
        /// </summary>
        /// <param name="microphoneDescription">Ex. "Device #0: USB Audio Device"</param>
        /// <returns>Windows audio device product name.</returns>
        private string getAudioInputProductName(string microphoneDescription)
        {
            const string method = "::getAudioInputProductName";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + method);

            if (string.IsNullOrEmpty(microphoneDescription))
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, TRACE_WARNING, className + method + ": invalid argument.");
                throw new ArgumentNullException(className + method);
            }

            string[] splits = microphoneDescription.Split(new char[] { ':' });

            string productName = string.Empty;
            // Takes only the text between the first and second colon, and Remove(0, 1) drops the
            // single space after the colon, so " USB Audio Device" becomes "USB Audio Device".
            // With no colon, the result stays empty.
            if (splits.Length > 1 && splits[1].Length > 0)
            {
                productName = splits[1].Remove(0, 1);
            }

            return productName;
        } // getAudioInputProductName

        /// <summary>
        /// XP only (Win2000, 2003): Gets a list of microphone inputs; e.g. "Microphone" and "Line in".
        /// </summary>
        private void comboBoxXpAudioInputInitialize()
        {
            const string method = "::comboBoxXpAudioInputInitialize";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + method);

            // The mixer-input list is built only before Windows version 6; later versions return
            // at once, and OnLayout keeps that row hidden.
            if (Environment.OSVersion.Version.Major >= 6)
            {
                return;
            }

            // An acquired device is required, because its DeviceNumber selects the mixer that is
            // opened.
            if (this.audioInputDeviceManager == null ||
                this.audioInputDeviceManager.AudioDeviceAcquired == null)
            {
                return;
            }

            this.comboBoxXpAudioInput.Items.Clear();

            NAudio.Mixer.Mixer mixer = new NAudio.Mixer.Mixer(this.audioInputDeviceManager.AudioDeviceAcquired.DeviceNumber);

            Debugging.TRACE_EVENT(TraceEventType.Information, TRACE_INFORMATION, className + method + ": " + mixer.ToString());

            // Scans wave-in destinations for sources whose TargetName equals the acquired device's
            // product name, and adds the source's name once for each Volume control it has.
            foreach (NAudio.Mixer.MixerLine ml in mixer.Destinations)
            {
                Debugging.TRACE_EVENT(TraceEventType.Information, TRACE_INFORMATION, className + method + ": " + ml.ToString());

                if (ml.ComponentType == NAudio.Mixer.MixerLineComponentType.DestinationWaveIn)
                {
                    foreach (NAudio.Mixer.MixerLine ml2 in ml.Sources)
                    {
                        if (ml2.TargetName == this.audioInputDeviceManager.AudioDeviceAcquired.ProductName)
                        {
                            foreach (NAudio.Mixer.MixerControl mc in ml2.Controls)
                            {
                                Debugging.TRACE_EVENT(TraceEventType.Information, TRACE_INFORMATION, className + method + ": " + mc.ToString());

                                if (mc.ControlType == NAudio.Mixer.MixerControlType.Volume)
                                {
                                    this.comboBoxXpAudioInput.Items.Add((string)ml2.Name);
                                }
                            }
                        }
                    }
                }

                // The enable state is set after each destination is scanned, based on the items
                // gathered so far. Selecting index 0 raises
                // comboBoxXpAudioInput_SelectedIndexChanged, which passes that source to the level
                // control.
                if (this.comboBoxXpAudioInput.Items.Count > 0)
                {
                    this.comboBoxXpAudioInput.SelectedIndex = 0;

                    SetControlEnableState(this.comboBoxXpAudioInput, true);
                    SetControlEnableState(this.labelXpAudioInput, true);
                }
                else
                {
                    SetControlEnableState(this.comboBoxXpAudioInput, false);
                    SetControlEnableState(this.labelXpAudioInput, false);
                }
            }
        } // comboBoxXpAudioInputInitialize

        /// <summary>
        /// User selected a different microphone.
        /// Microphone selection changed.
        /// </summary>
        private void comboBoxAudioInput_SelectedIndexChanged(object sender, EventArgs e)
        {
            const string method = "::comboBoxAudioInput_SelectedIndexChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + method);

            // SelectedIndex is -1 after an empty rebuild, so that case returns without acquiring
            // anything.
            if (this.userControlAudioDeviceLevel == null ||
                this.comboBoxAudioInput.SelectedIndex < 0)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, TRACE_WARNING, className + method);
                return;
            }

            // The combo index is used directly as the AudioDeviceList index, relying on
            // comboBoxAudioInputInitialize having added devices in list order. The mixer list is
            // then rebuilt for the newly acquired device.
            this.audioInputDeviceManager.Acquire(this.audioInputDeviceManager.AudioDeviceList[this.comboBoxAudioInput.SelectedIndex]);

            this.comboBoxXpAudioInputInitialize();
        } // comboBoxAudioInput_SelectedIndexChanged

        /// <summary>
        /// XP only (PC: Compaq-Windows 2000, Server 2003): When a new XP audio source is picked, do the following:
        ///     Update the selected microphone level control
        /// </summary>
        private void comboBoxXpAudioInput_SelectedIndexChanged(object sender, EventArgs e)
        {
            const string method = "::comboBoxXpAudioInput_SelectedIndexChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + method);

            if (this.userControlAudioDeviceLevel == null ||
                this.comboBoxXpAudioInput.SelectedIndex < 0)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, TRACE_WARNING, className + method);
                return;
            }

            // The items are mixer source line names, so the level control receives the chosen name
            // as a string.
            this.userControlAudioDeviceLevel.XpAudioInput = (string)this.comboBoxXpAudioInput.SelectedItem;
        } // comboBoxXpAudioInput_SelectedIndexChanged

        /// <summary>
        /// Restores the default directions text from the string resources.
        /// </summary>
        public void ResetDirectionsText()
        {
            // The designer finds ResetDirectionsText and ShouldSerializeDirectionsText by their
            // names. They drive Reset in the property grid and decide whether the value is written
            // into designer code.
            DirectionsText = this.micVolumeAdjustDirectionsHelpText;
        }

        /// <summary>
        /// Indicates whether the DirectionsText property should be persisted.
        /// </summary>
        /// <returns>True, indicates that the DirectionsText property should be persisted; false, otherwise.</returns>
        public bool ShouldSerializeDirectionsText()
        {
            // DirectionsText is written to designer code only when it differs from the help-text
            // resource loaded in initializeLocale.
            return DirectionsText != this.micVolumeAdjustDirectionsHelpText;
        }

        /// <summary>
        /// Resets the PcmCompressionOnly property to its default value.
        /// </summary>
        public void ResetPcmCompressionOnly()
        {
            PcmCompressionOnly = false;
        } // ResetPcmCompressionOnly

        /// <summary>
        /// Indicates whether the value of the PcmCompressionOnly property should be serialized.
        /// </summary>
        public bool ShouldSerializePcmCompressionOnly()
        {
            // Don't persist when it has the default value.
            return PcmCompressionOnly;
        } // ShouldSerializePcmCompressionOnly

        /// <summary>
        /// Sets the Title property to the default value.
        /// </summary>
        public virtual void ResetTitle()
        {
            // DEFAULT_TITLE is both the value Reset applies and the value ShouldSerializeTitle
            // compares with. The designer sets the label from the Microphone resource, so that
            // text is serialized unless it equals DEFAULT_TITLE.
            this.Title = DEFAULT_TITLE;
        } // ResetTitle

        /// <summary>
        /// Indicates whether the value of the Title property should be serialized.
        /// </summary>
        public virtual bool ShouldSerializeTitle()
        {
            // Don't persist when it has the default value.
            return this.Title != DEFAULT_TITLE;
        } // ShouldSerializeTitle

        /// <summary>
        /// Releases the unmanaged resources used by the User Control and optionally releases 
        /// the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; 
        /// false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // components stays null unless the designer adds components, hence the check.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);

            // The singleton event is unhooked after base disposal, whether disposing is true or
            // false.
            this.dispose();
        } // Dispose

        #endregion Non-public methods...

        #region Component Designer generated code

        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.ComboBox comboBoxAudioInput;
        private System.Windows.Forms.Label labelAudioDevice;
        private System.Windows.Forms.Label labelDirections;
        private System.Windows.Forms.Label labelXpAudioInput;
        private System.Windows.Forms.ComboBox comboBoxXpAudioInput;
        private System.Windows.Forms.Label labelAdvanced;
        private UserControlMicrophoneAdvanced userControlAudioDeviceAdvanced;
        private System.Windows.Forms.Label labelTitle;
        private UserControlAudioDeviceDebug userControlAudioDeviceDebug;
        private UserControlAudioDeviceLevel userControlAudioDeviceLevel;

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelDirections = new System.Windows.Forms.Label();
            this.labelAudioDevice = new System.Windows.Forms.Label();
            this.comboBoxAudioInput = new System.Windows.Forms.ComboBox();
            this.labelXpAudioInput = new System.Windows.Forms.Label();
            this.comboBoxXpAudioInput = new System.Windows.Forms.ComboBox();
            this.labelAdvanced = new System.Windows.Forms.Label();
            this.labelTitle = new System.Windows.Forms.Label();
            this.userControlAudioDeviceDebug = new UserControlAudioDeviceDebug();
            this.userControlAudioDeviceAdvanced = new UserControlMicrophoneAdvanced();
            this.userControlAudioDeviceLevel = new UserControlAudioDeviceLevel();
            this.PanelMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // PanelMain
            // 
            this.PanelMain.Controls.Add(this.userControlAudioDeviceLevel);
            this.PanelMain.Controls.Add(this.userControlAudioDeviceDebug);
            this.PanelMain.Controls.Add(this.labelTitle);
            this.PanelMain.Controls.Add(this.labelAdvanced);
            this.PanelMain.Controls.Add(this.userControlAudioDeviceAdvanced);
            this.PanelMain.Controls.Add(this.labelXpAudioInput);
            this.PanelMain.Controls.Add(this.comboBoxXpAudioInput);
            this.PanelMain.Controls.Add(this.comboBoxAudioInput);
            this.PanelMain.Controls.Add(this.labelDirections);
            this.PanelMain.Controls.Add(this.labelAudioDevice);
            this.PanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PanelMain.Size = new System.Drawing.Size(442, 279);
            // 
            // labelDirections
            // 
            this.labelDirections.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.labelDirections.Location = new System.Drawing.Point(169, 28);
            this.labelDirections.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelDirections.Name = "labelDirections";
            this.labelDirections.Padding = new System.Windows.Forms.Padding(8);
            this.labelDirections.Size = new System.Drawing.Size(263, 163);
            this.labelDirections.TabIndex = 3;
            this.labelDirections.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelAudioDevice
            // 
            this.labelAudioDevice.AutoSize = true;
            this.labelAudioDevice.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelAudioDevice.Location = new System.Drawing.Point(58, 200);
            this.labelAudioDevice.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelAudioDevice.Name = "labelAudioDevice";
            this.labelAudioDevice.Size = new System.Drawing.Size(71, 13);
            this.labelAudioDevice.TabIndex = 4;
            this.labelAudioDevice.Text = StringResourceManager.Instance.AudioDevice;
            // 
            // comboBoxAudioInput
            // 
            this.comboBoxAudioInput.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxAudioInput.FormattingEnabled = true;
            this.comboBoxAudioInput.Location = new System.Drawing.Point(135, 198);
            this.comboBoxAudioInput.Name = "comboBoxAudioInput";
            this.comboBoxAudioInput.Size = new System.Drawing.Size(297, 21);
            this.comboBoxAudioInput.TabIndex = 5;
            this.comboBoxAudioInput.SelectedIndexChanged += new System.EventHandler(this.comboBoxAudioInput_SelectedIndexChanged);
            // 
            // labelXpAudioInput
            // 
            this.labelXpAudioInput.AutoSize = true;
            this.labelXpAudioInput.Enabled = false;
            this.labelXpAudioInput.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelXpAudioInput.Location = new System.Drawing.Point(66, 228);
            this.labelXpAudioInput.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelXpAudioInput.Name = "labelXpAudioInput";
            this.labelXpAudioInput.Size = new System.Drawing.Size(61, 13);
            this.labelXpAudioInput.TabIndex = 6;
            this.labelXpAudioInput.Text = StringResourceManager.Instance.AudioInput;
            this.labelXpAudioInput.Visible = false;
            // 
            // comboBoxXpAudioInput
            // 
            this.comboBoxXpAudioInput.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxXpAudioInput.Enabled = false;
            this.comboBoxXpAudioInput.FormattingEnabled = true;
            this.comboBoxXpAudioInput.Location = new System.Drawing.Point(135, 225);
            this.comboBoxXpAudioInput.Name = "comboBoxXpAudioInput";
            this.comboBoxXpAudioInput.Size = new System.Drawing.Size(297, 21);
            this.comboBoxXpAudioInput.TabIndex = 7;
            this.comboBoxXpAudioInput.Visible = false;
            this.comboBoxXpAudioInput.SelectedIndexChanged += new System.EventHandler(this.comboBoxXpAudioInput_SelectedIndexChanged);
            // 
            // labelAdvanced
            // 
            this.labelAdvanced.AutoSize = true;
            this.labelAdvanced.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelAdvanced.Location = new System.Drawing.Point(73, 253);
            this.labelAdvanced.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelAdvanced.Name = "labelAdvanced";
            this.labelAdvanced.Size = new System.Drawing.Size(56, 13);
            this.labelAdvanced.TabIndex = 8;
            this.labelAdvanced.Text = StringResourceManager.Instance.Advanced;
            // 
            // labelTitle
            // 
            this.labelTitle.AutoSize = true;
            this.labelTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelTitle.Location = new System.Drawing.Point(4, 3);
            this.labelTitle.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(82, 17);
            this.labelTitle.TabIndex = 1;
            this.labelTitle.Text = StringResourceManager.Instance.Microphone;
            // 
            // userControlAudioDeviceDebug
            // 
            this.userControlAudioDeviceDebug.BackColor = System.Drawing.Color.Transparent;
            this.userControlAudioDeviceDebug.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.userControlAudioDeviceDebug.Location = new System.Drawing.Point(7, 277);
            this.userControlAudioDeviceDebug.Margin = new System.Windows.Forms.Padding(1);
            this.userControlAudioDeviceDebug.Name = "userControlAudioDeviceDebug";
            this.userControlAudioDeviceDebug.Size = new System.Drawing.Size(425, 93);
            this.userControlAudioDeviceDebug.TabIndex = 10;
            this.userControlAudioDeviceDebug.Title = "Debug";
            this.userControlAudioDeviceDebug.Visible = false;
            // 
            // userControlAudioDeviceAdvanced
            // 
            this.userControlAudioDeviceAdvanced.BackColor = System.Drawing.Color.Transparent;
            this.userControlAudioDeviceAdvanced.Location = new System.Drawing.Point(135, 250);
            this.userControlAudioDeviceAdvanced.Margin = new System.Windows.Forms.Padding(1);
            this.userControlAudioDeviceAdvanced.Name = "userControlAudioDeviceAdvanced";
            this.userControlAudioDeviceAdvanced.Size = new System.Drawing.Size(297, 21);
            this.userControlAudioDeviceAdvanced.TabIndex = 9;
            // 
            // userControlAudioDeviceLevel
            // 
            this.userControlAudioDeviceLevel.BackColor = System.Drawing.Color.Transparent;
            this.userControlAudioDeviceLevel.Location = new System.Drawing.Point(7, 26);
            this.userControlAudioDeviceLevel.Margin = new System.Windows.Forms.Padding(1);
            this.userControlAudioDeviceLevel.Name = "userControlAudioDeviceLevel";
            this.userControlAudioDeviceLevel.Size = new System.Drawing.Size(155, 165);
            this.userControlAudioDeviceLevel.TabIndex = 11;
            // 
            // UserControlAudioInputSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Margin = new System.Windows.Forms.Padding(0);
            this.MinimumSize = new System.Drawing.Size(442, 279);
            this.Name = "UserControlAudioInputSettings";
            this.Size = new System.Drawing.Size(442, 279);
            this.PanelMain.ResumeLayout(false);
            this.PanelMain.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion Component Designer generated code
    } // class UserControlAudioInputSettings
} // namespace NAudioControls.UserControls.AudioIo
