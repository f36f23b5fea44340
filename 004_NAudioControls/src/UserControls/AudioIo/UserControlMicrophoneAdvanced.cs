using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

using CommonControls.UserControls;

using CommonLibrary;

using NAudio;
using DataManager = NAudio.DataManager;
using NAudio.Telvotec.AudioIo;
using NAudio.Wave;

namespace NAudioControls.UserControls.AudioIo
{
    /// <summary>
    /// This class represents a microphone advanced user control.
    /// </summary>
    public partial class UserControlMicrophoneAdvanced : UserControlBase
    {
        /// <summary>
        /// The class name.
        /// </summary>
        private const string className = "UserControlMicrophoneAdvanced";

        /// <summary>
        /// The microphone manager instance.
        /// </summary>
        MicrophoneDeviceManager microphoneManager;

        /// <summary>
        /// The microphone manager property changed event handler.
        /// </summary>
        private EventHandler microphoneManagerPropertyChangedEventHandler;

        /// <summary>
        /// The comboBoxMicrophoneSampleRate selected index changed event handler.
        /// </summary>
        private EventHandler comboBoxMicrophoneSampleRateSelectedIndexChanged;

        /// <summary>
        /// Whether PCM compression is the only compression allowed.
        /// </summary>
        private bool pcmCompressionOnly = false;
        /// <summary>
        /// Gets or sets a value indicating whether PCM is the only compression allowed.
        /// </summary>
        [
        Category( "Values" )
        ,
        DefaultValue( false )
        ,
        Description( "Gets or sets a value indicating whether PCM is the only compression allowed." )
        ]
        public bool PcmCompressionOnly
        {
            get
            {
                return pcmCompressionOnly;
            }
            set
            {
                // Rebuilding the list only on a real change avoids clearing the user's selection
                // when the same value is assigned again.
                if ( pcmCompressionOnly != value )
                {
                    pcmCompressionOnly = value;

                    // The rebuilt list may no longer contain the microphone's current compression
                    // type. In that case the last entry is selected, which raises the compression
                    // handler and applies that entry to the microphone.
                    initializeCompressionTypeComboBox();
                }
            }
        }

        /// <summary>
        /// The device manager of the panel holding this control.
        /// </summary>
        private IAudioDeviceManager audioDeviceManager;
        /// <summary>
        /// Gets or sets the device manager of the panel holding this control. The compression
        /// type and sample rate shown are those of its acquired device, which only a microphone
        /// holds; without a manager, those of the microphone MicrophoneDeviceManager has acquired.
        /// </summary>
        [Browsable( false )]
        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        public IAudioDeviceManager AudioDeviceManager
        {
            get
            {
                return audioDeviceManager;
            }
            set
            {
                audioDeviceManager = value;

                // show what the acquired device of this manager holds
                initializeCompressionTypeComboBox();
                initializeMicrophoneSampleRateComboBox();
                updateControlEnableStates();
            }
        }

        /// <summary>
        /// Gets the acquired device of AudioDeviceManager if it is a microphone, else null; without
        /// a manager, the microphone MicrophoneDeviceManager has acquired.
        /// </summary>
        private MicrophoneProperties microphoneAcquired
        {
            get
            {
                return AudioDeviceManager == null ? microphoneManager.MicrophoneAcquired : AudioDeviceManager.AudioDeviceAcquired as MicrophoneProperties;
            }
        }

        #region Public Methods

        /// <summary>
        /// Constructs an instance of UserControlMicrophoneAdvanced.
        /// </summary>
        public UserControlMicrophoneAdvanced()
            : base()
        {
            string methodName = "::UserControlMicrophoneAdvanced";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, (int) Debugging.TraceEventIds.USER_INTERFACE, className + methodName );

            // InitializeComponent must run first because initializePropterties subscribes to the
            // combo boxes it creates.
            InitializeComponent();

            // initialize the winform control properties and events
            initializePropterties();
        }

        /// <summary>
        /// Loads the option settings.
        /// </summary>
        public void LoadOptionSettings()
        {
            string methodName = "::LoadOptionSettings";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, (int) Debugging.TraceEventIds.USER_INTERFACE, className + methodName );

            // Settings can only be applied to an acquired microphone. Without one, this returns
            // silently and the stored values stay as they are.
            if ( microphoneManager == null || microphoneAcquired == null )
            {
                return;
            }

            try
            {
                // get the compression type setting
                string compressionType = DataManager.Instance.SettingMicrophoneCompressionType;
                // The stored setting is a compression type name, so it is parsed back by name. A
                // name that no longer matches the enumeration throws and ends up in the warning
                // trace below, and the microphone is left unchanged.
                CompressionTypesSupportedType tempCompressionType = (CompressionTypesSupportedType) Enum.Parse( typeof( CompressionTypesSupportedType ), compressionType );

                // get the sample rate setting
                SampleRatesSupportedType tempSampleRate = (SampleRatesSupportedType) DataManager.Instance.SettingMicrophoneSampleRate;

                // restore the compression type and sample rate
                microphoneAcquired.UpdateProperties( tempCompressionType, tempSampleRate );
            }
            catch ( Exception thr )
            {
                Debugging.TRACE_EVENT( TraceEventType.Warning, (int) Debugging.TraceEventIds.WARNING, className + methodName + ": " + thr.ToString() );
            }
        }

        /// <summary>
        /// Saves the option settings.
        /// </summary>
        public void SaveOptionSettings()
        {
            string methodName = "::SaveOptionSettings";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, (int) Debugging.TraceEventIds.USER_INTERFACE, className + methodName );

            // Nothing is saved while no microphone is acquired, because the combo boxes then hold
            // only placeholder text rather than real values.
            if ( microphoneManager == null || microphoneAcquired == null )
            {
                return;
            }

            try
            {
                // save the compression type and sample rate local settings
                DataManager.Instance.SettingMicrophoneCompressionType = (string) comboBoxCompressionType.SelectedItem;
                // The sample rate combo box holds boxed ints taken from the sample rate
                // enumeration. The unboxing cast throws if the placeholder string is showing, and
                // the catch below records that as a warning.
                DataManager.Instance.SettingMicrophoneSampleRate = (int) comboBoxMicrophoneSampleRate.SelectedItem;

                // Values are written to DataManager first and then persisted in a single Save
                // call, so a cast failure above leaves the stored file untouched.
                DataManager.Instance.Save();
            }
            catch ( Exception thr )
            {
                Debugging.TRACE_EVENT( TraceEventType.Warning, (int) Debugging.TraceEventIds.WARNING, className + methodName + ": " + thr.ToString() );
            }
        }

        /// <summary>
        /// Restores the default option settings.
        /// </summary>
        public void RestoreDefaultOptionSettings()
        {
            string methodName = "::RestoreDefaultOptionSettings";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, (int) Debugging.TraceEventIds.USER_INTERFACE, className + methodName );

            try
            {
                // Reset returns DataManager to its defaults. Reloading then pushes those defaults
                // to the acquired microphone, whose PropertyChanged event brings the combo boxes
                // back into step.
                DataManager.Instance.Reset();

                LoadOptionSettings();
            }
            catch ( Exception thr )
            {
                Debugging.TRACE_EVENT( TraceEventType.Error, (int) Debugging.TraceEventIds.ERROR, className + methodName + ": Error restoring default option settings: " + thr.ToString() );
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Initializes the properties.
        /// </summary>
        private void initializePropterties()
        {
            string methodName = "::initializePropterties";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, (int) Debugging.TraceEventIds.USER_INTERFACE, className + methodName );

            // create the comboBoxMicrophoneSampleRate selected index changed event handler
            comboBoxMicrophoneSampleRateSelectedIndexChanged = new EventHandler( comboBoxMicrophoneSampleRate_SelectedIndexChanged );

            // add the comboBoxMicrophoneSampleRate selected index changed event handler
            comboBoxMicrophoneSampleRate.SelectedIndexChanged += comboBoxMicrophoneSampleRateSelectedIndexChanged;

            // get a reference to the microphone manager instance
            microphoneManager = MicrophoneDeviceManager.Instance;
            // Without a manager, no handler is attached and the combo boxes keep their designer
            // state. Every later method checks for this null case.
            if ( microphoneManager == null )
            {
                Debugging.TRACE_EVENT( TraceEventType.Warning, (int) Debugging.TraceEventIds.WARNING, className + methodName + ": microphoneManager == null" );
                return;
            }

            // create the microphone manager property changed event handler
            microphoneManagerPropertyChangedEventHandler = new EventHandler( microphoneManager_PropertyChanged );

            // add the microphone manager property changed event handler
            microphoneManager.PropertyChanged += microphoneManagerPropertyChangedEventHandler;

            // if there are any audio in devices
            if ( WaveIn.DeviceCount > 0 )
            {
                // initialize the combo box lists
                initializeCompressionTypeComboBox();
                initializeMicrophoneSampleRateComboBox();
            }
            else
            {
                // Without any audio input devices, the combo boxes are never filled and the whole
                // control is disabled.
                Disable();
            }
        }

        /// <summary>
        /// Disposes of resources.
        /// </summary>
        private void dispose()
        {
            string methodName = "::dispose";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, (int) Debugging.TraceEventIds.USER_INTERFACE, className + methodName );

            // This runs from Dispose after base disposal. Unhooking from the singleton manager
            // stops it from keeping this control alive or calling into it after disposal.
            if ( microphoneManager == null )
            {
                return;
            }

            // if the microphone manager property changed event handler is valid
            if ( microphoneManagerPropertyChangedEventHandler != null )
            {
                // remove the microphone manager property changed event handler
                microphoneManager.PropertyChanged -= microphoneManagerPropertyChangedEventHandler;
            }

            // dispose of the microphone manager property changed event handler
            microphoneManagerPropertyChangedEventHandler = null;

            microphoneManager = null;
        }

        /// <summary>
        /// This keeps the combo boxes in step with the acquired microphone whenever the manager
        /// reports a change, which can happen on a worker thread.
        /// </summary>
        private void microphoneManager_PropertyChanged( object sender, EventArgs e )
        {
            string methodName = "::microphoneManager_PropertyChanged";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, (int) Debugging.TraceEventIds.USER_INTERFACE, className + methodName );

            // if invoke is required
            if ( InvokeRequired )
            {
                // Note that the delegate can use the Invoke method to execute the method on the
                // proper thread. Because this callback is most likely fired from a non-UI thread
                // we need to use the BeginInvoke to do the actual work on the UI thread to create
                // and edit the visual tree of controls.
                try
                {
                    // push this method onto the UI thread
                    BeginInvoke( microphoneManagerPropertyChangedEventHandler, new object[] { sender, e } );
                }
                catch ( Exception thr )
                {
                    // BeginInvoke throws if the window handle has not been created yet or has
                    // already been destroyed. Logging here keeps that from escaping into the
                    // manager's thread.
                    string errorString = ": BeginInvoke Exception: " + thr.ToString();
                    Debugging.TRACE_EVENT( TraceEventType.Error, (int) Debugging.TraceEventIds.ERROR, className + methodName + errorString );
                }
            }
            else
            {
                // At most one combo box is updated per event. Changing the compression selection
                // raises its SelectedIndexChanged, which rebuilds the sample rate list, so the
                // sample rate is only compared when the compression type already matches.
                if ( microphoneManager == null || microphoneAcquired == null )
                {
                    return;
                }

                // get the compression type selectedIndex
                int index = getCompressionTypeIndex();

                // The lists hold only placeholders when no microphone was acquired before, so they
                // are filled for the microphone acquired now.
                if ( index < 0 )
                {
                    initializeCompressionTypeComboBox();
                    initializeMicrophoneSampleRateComboBox();
                }
                // if the index is not equal to the index of the most recent compression type
                else if ( index != (int) microphoneAcquired.CompressionType )
                {
                    // update the comboBoxCompressionType selected item
                    comboBoxCompressionType.SelectedItem = microphoneAcquired.CompressionType.ToString();

                    // if the selected item does not exist
                    if ( comboBoxCompressionType.SelectedItem == null )
                    {
                        // select the last item in the collection
                        comboBoxCompressionType.SelectedIndex = comboBoxCompressionType.Items.Count - 1;
                    }
                }
                // if the index is not equal to the index of the most recent sample rate
                else if ( (int) comboBoxMicrophoneSampleRate.SelectedItem != (int) microphoneAcquired.SampleRate )
                {
                    // update the comboBoxMicrophoneSampleRate selected item
                    comboBoxMicrophoneSampleRate.SelectedItem = (int) microphoneAcquired.SampleRate;
                }

                // update the control's enable states
                updateControlEnableStates();
            }
        }

        /// <summary>
        /// Initializes the compression combo box selections.
        /// </summary>
        private void initializeCompressionTypeComboBox()
        {
            // This rebuilds the compression list from the enumeration. It runs at startup and
            // whenever PcmCompressionOnly changes, and clearing the list first means a rebuild
            // never duplicates entries.
            string methodName = "::initializeCompressionTypeComboBox";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, (int) Debugging.TraceEventIds.USER_INTERFACE, className + methodName );

            // clear the combo box
            comboBoxCompressionType.Items.Clear();

            if ( microphoneManager == null || microphoneAcquired == null )
            {
                // This placeholder string is not a valid enumeration name, so
                // getCompressionTypeIndex returns -1 while it is shown.
                comboBoxCompressionType.Items.Add( "Compression Type" );
            }
            else
            {
                // get the compression type names
                string[] names = Enum.GetNames( typeof( CompressionTypesSupportedType ) );

                // Items are added in the enumeration's declared order, and with PcmCompressionOnly
                // set the list holds only the PCM entry.
                for ( int i = 0; i < names.Length; ++i )
                {
                    // if only PCM compression is allowed and this is not the PCM type compression to add
                    if ( PcmCompressionOnly && names[ i ] != CompressionTypesSupportedType.PCM.ToString() )
                    {
                        continue;
                    }
                    comboBoxCompressionType.Items.Add( names[ i ] );
                }

                // get the current microphone's compression type and use it as the selected item
                comboBoxCompressionType.SelectedItem = microphoneAcquired.CompressionType.ToString();

                // if the selected item does not exist
                if ( comboBoxCompressionType.SelectedItem == null )
                {
                    // select the last item in the collection
                    comboBoxCompressionType.SelectedIndex = comboBoxCompressionType.Items.Count - 1;
                }
            }
        }

        /// <summary>
        /// Initializes the sample rate combo box selections.
        /// </summary>
        private void initializeMicrophoneSampleRateComboBox()
        {
            // The sample rates offered depend on the selected compression type. They come from the
            // microphone's CompressionTypeSampleRates, indexed by that type's position in the
            // enumeration.
            string methodName = "::initializeMicrophoneSampleRateComboBox";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, (int) Debugging.TraceEventIds.USER_INTERFACE, className + methodName );

            // clear the combo box
            comboBoxMicrophoneSampleRate.Items.Clear();

            if ( microphoneManager == null || microphoneAcquired == null )
            {
                comboBoxMicrophoneSampleRate.Items.Add( "Sample Rate" );
                Debugging.TRACE_EVENT( TraceEventType.Warning, (int) Debugging.TraceEventIds.WARNING, className + methodName + ": microphoneManager == null || microphoneManager.MicrophoneAcquired == null" );
            }
            else
            {
                // get the index of the selected compression type
                int index = getCompressionTypeIndex();

                // if the index is not valid
                if ( index < 0 )
                {
                    // With no valid compression selection, there is no sample rate list to index,
                    // so only the placeholder is shown.
                    comboBoxMicrophoneSampleRate.Items.Add( "Sample Rate" );
                    Debugging.TRACE_EVENT( TraceEventType.Warning, (int) Debugging.TraceEventIds.WARNING, className + methodName + ": getCompressionTypeIndex < 0" );
                }
                else
                {
                    // add the desired collection of sample rates
                    foreach ( SampleRatesSupportedType item in microphoneAcquired. CompressionTypeSampleRates[ index ] )
                    {
                        // Rates are stored as ints, not enumeration values. The handlers and
                        // SaveOptionSettings rely on this when they unbox with (int).
                        comboBoxMicrophoneSampleRate.Items.Add( (int) item );
                    }

                    // update the combo box selected item to use the current microphone's sample rate
                    comboBoxMicrophoneSampleRate.SelectedItem = (int) microphoneAcquired.SampleRate;

                    // if the selected item does not exist
                    if ( comboBoxMicrophoneSampleRate.SelectedItem == null )
                    {
                        // select the last item in the collection
                        comboBoxMicrophoneSampleRate.SelectedIndex = comboBoxMicrophoneSampleRate.Items.Count - 1;
                    }
                }
            }
        }

        /// <summary>
        /// Updates the control's enable state.
        /// </summary>
        private void updateControlEnableStates()
        {
            string methodName = "::updateControlEnableStates";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, (int) Debugging.TraceEventIds.USER_INTERFACE, className + methodName );

            // Controls become enabled only while a microphone is acquired.
            bool enable = true;
            if ( microphoneManager == null || microphoneAcquired == null )
            {
                enable = false;
            }

            // for all the controls
            foreach ( Control control in Controls )
            {
                // if the control is a combo box or a numeric up down
                if ( control is ComboBox || control is NumericUpDown )
                {
                    // update the control enable state
                    SetControlEnableState( control, enable );
                }
            }
        }

        /// <summary>
        /// Gets the compression type selected index.
        /// </summary>
        /// <returns>The compression type selected index.</returns>
        private int getCompressionTypeIndex()
        {
            // The result is a position in the Enum.GetNames order, not in the combo box. Filtering
            // the list for PCM only does not shift it, which is what makes it usable as an index
            // into CompressionTypeSampleRates.
            string methodName = "::getCompressionTypeIndex";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, (int) Debugging.TraceEventIds.USER_INTERFACE, className + methodName );

            // get the compression names
            string[] names = Enum.GetNames( typeof( CompressionTypesSupportedType ) );
            for ( int i = 0; i < names.Length; ++i )
            {
                // if the names match
                if ( names[ i ] == (string) comboBoxCompressionType.SelectedItem )
                {
                    // return the item index
                    return i;
                }
            }

            // Reached when nothing is selected or a placeholder is showing. Callers treat -1 as
            // having no valid compression type.
            Debugging.TRACE_EVENT( TraceEventType.Verbose, (int) Debugging.TraceEventIds.USER_INTERFACE, className + methodName );
            return -1;
        }

        #endregion Private Methods

        #region Event Handlers

        /// <summary>
        /// Event handler for the comboBoxCompressionType selected index changed event.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The event data.</param>
        private void comboBoxCompressionType_SelectedIndexChanged( object sender, EventArgs e )
        {
            // Choosing a compression type also replaces the sample rate list, so one
            // UpdateProperties call sets both values together.
            string methodName = "::comboBoxCompressionType_SelectedIndexChanged";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, (int) Debugging.TraceEventIds.USER_INTERFACE, className + methodName );

            // The placeholder entry can only be selected while no microphone is acquired, so this
            // check also keeps the Enum.Parse below from seeing it.
            if ( microphoneManager == null || microphoneAcquired == null )
            {
                Debugging.TRACE_EVENT( TraceEventType.Warning, (int) Debugging.TraceEventIds.WARNING, className + methodName + ": microphone not acquired." );
                return;
            }

            // if the selected combo box item is equal to the currently selected microphone's compression type
            if ( microphoneAcquired.CompressionType.ToString() == (string) comboBoxCompressionType.SelectedItem )
            {
                // do nothing
                return;
            }

            // Enum.Parse throws on the placeholder text. The checks above keep that case from
            // reaching this line.
            CompressionTypesSupportedType tempCompressionType = (CompressionTypesSupportedType) Enum.Parse( typeof( CompressionTypesSupportedType ), (string) comboBoxCompressionType.SelectedItem );

            // remove the sample rate selected index changed event handler
            comboBoxMicrophoneSampleRate.SelectedIndexChanged -= comboBoxMicrophoneSampleRateSelectedIndexChanged;

            // initialize the sample rate combo box list
            initializeMicrophoneSampleRateComboBox();

            // add the sample rate selected index changed event handler
            comboBoxMicrophoneSampleRate.SelectedIndexChanged += comboBoxMicrophoneSampleRateSelectedIndexChanged;

            // get the selected sample rate name
            string selectedSampleRateName = Enum.GetName( typeof( SampleRatesSupportedType ), (int) comboBoxMicrophoneSampleRate.SelectedItem );

            // parse the selected sample rate name as a sample rate enumeration 
            SampleRatesSupportedType tempSampleRate = (SampleRatesSupportedType) Enum.Parse( typeof( SampleRatesSupportedType ), selectedSampleRateName );

            // update the microphoneAcquired properties
            microphoneAcquired.UpdateProperties( tempCompressionType, tempSampleRate );
        }

        /// <summary>
        /// Event handler for the comboBoxMicrophoneSampleRate selected index changed event.
        /// </summary>
        /// <param name="sender">The event source.</param>
        /// <param name="e">The event data.</param>
        private void comboBoxMicrophoneSampleRate_SelectedIndexChanged( object sender, EventArgs e )
        {
            // This handler is attached in code rather than by the designer, so that it can be
            // detached while the compression handler rebuilds the list.
            string methodName = "::comboBoxMicrophoneSampleRate_SelectedIndexChanged";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, (int) Debugging.TraceEventIds.USER_INTERFACE, className + methodName );

            if ( microphoneManager == null || microphoneAcquired == null )
            {
                Debugging.TRACE_EVENT( TraceEventType.Warning, (int) Debugging.TraceEventIds.WARNING, className + methodName + ": microphone not acquired." );
                return;
            }

            // get the selected sample rate name
            string selectedSampleRateName = Enum.GetName( typeof( SampleRatesSupportedType ), (int) comboBoxMicrophoneSampleRate.SelectedItem );

            // parse the selected sample rate name as a sample rate enumeration
            SampleRatesSupportedType tempSampleRate = (SampleRatesSupportedType) Enum.Parse( typeof( SampleRatesSupportedType ), selectedSampleRateName );

            // if the selected combo box item is equal to the currently selected microphone's sample rate
            if ( microphoneAcquired.SampleRate == tempSampleRate )
            {
                // do nothing
                return;
            }

            // update the audio properties
            microphoneAcquired.UpdateProperties( tempSampleRate );
        }

        #endregion Event Handlers

        /// <summary>
        /// Resets PCM compression only to its default value.
        /// </summary>
        public void ResetPcmCompressionOnly()
        {
            // reset PCM compression only to false
            PcmCompressionOnly = false;
        }

        /// <summary>
        /// Determines whether PCM compression is the only compression allowed.
        /// </summary>
        /// <returns>A value determining whether PCM compression should be serialized.</returns>
        public bool ShouldSerializePcmCompressionOnly()
        {
            // if PCM compression only is true
            if ( PcmCompressionOnly )
            {
                // use the designer to serialize PCM compression only
                return true;
            }

            // do not use the designer to serialize PCM compression only
            return false;
        }

        /// <summary>
        /// Releases the unmanaged resources used by the UserControlMicrophoneAdvanced and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose( bool disposing )
        {
            // The designer components are released first and the base class next. The manager
            // subscription is dropped last, in dispose.
            if ( disposing && ( components != null ) )
            {
                components.Dispose();
            }

            // dispose of the base class resources
            base.Dispose( disposing );

            // dispose
            dispose();
        }
    }
}
