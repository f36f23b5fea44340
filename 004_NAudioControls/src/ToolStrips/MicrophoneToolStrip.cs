using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using CommonControls;
using CommonControls.Components.ToolStripControlHosts;
using CommonControls.ToolStrips;
using CommonLibrary;
using NAudio;
using DataManager = NAudio.DataManager;
using NAudio.Telvotec.AudioIo;
using NAudio.Mixer;
using NAudio.Wave;

namespace NAudioControls.ToolStrips
{
	/// <summary>
	/// A tool for controlling microphone input levels.
	/// </summary>
	[ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ToolStrip)]
	public class MicrophoneToolStrip : ToolStripBase
	{
		#region Fields

		private const string className = "MicrophoneToolStrip";

		private const int DEFAULT_VOLUME = 100;

		private const string DEFAULT_DEVICE_INDEX_PREFIX = "Device ";

		/// <summary>
		/// Declare the required System.ComponentModel.Container instance.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// For processing PropertyChanged on another thread.
		/// </summary>
		private EventHandler eventHandlerMicrophoneManagerPropertyChanged;

		/// <summary>
		/// The microphone device manager.
		/// It is declared as a member to expedite disposal.
		/// </summary>
		private MicrophoneDeviceManager microphoneManager;

		/// <summary>
		/// Volume control of the current input device.
		/// </summary>
		private UnsignedMixerControl volumeControl;

		private double microphoneLevel;

		private float lastPeak = 0;

		private EventHandler<MaxSampleEventArgs> eventHandlerMicrophoneManagerMaximumCalculated;

		/// <summary>
		/// Our last known Xp Audio Input.
		/// </summary>
		private string xpAudioInput = string.Empty;

		/// <summary>
		/// Our last known microphone properties.
		/// </summary>
		private MicrophoneProperties currentMicrophoneProperties = null;

		/// <summary>
		/// Title label.
		/// </summary>
		private ToolStripLabel labelTitle;

		/// <summary>
		/// Input level adjustment.
		/// </summary>
		private ToolStripControlHostAsynchronousTrackBar asynchronousTrackBar;

		/// <summary>
		/// Input level indicator, used when visual styles are not supported.
		/// </summary>
		private ToolStripControlHostProgressBar progressBar;

		/// <summary>
		/// Input level indicator, used when visual styles are supported.
		/// </summary>
		private TschProgressBarFastResponse progressBarFastResponse;

		/// <summary>
		/// Microphone selection.
		/// </summary>
		private ToolStripControlHostComboBox comboBoxMicrophone;

		/// <summary>
		/// Xp audio input selection.
		/// </summary>
		private ToolStripControlHostComboBox comboBoxXpAudioInput;

		/// <summary>
		/// Minimum size of this tool strip.
		/// </summary>
		static System.Drawing.Size MINIMUM_SIZE_SMALL = new System.Drawing.Size(277, 31);

		#endregion

		#region Properties

		/// <summary>
		/// Gets the current input level.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		protected int CurrentInputLevel
		{
			// lastPeak is a sample magnitude and is scaled by 100 for the meter. For example, a
			// peak of 0.42 shows as 42. The cast truncates, so 0.999 shows as 99.
			get { return (int)(this.lastPeak * 100); }
		}

		/// <summary>
		/// Whether any element has keyboard focus.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Always)]
		[Browsable(false)]
		public override bool Focused
		{
			get
			{
				try
				{
					// Focus is also reported when it is inside the hosted microphone combo box.
					// Any failure is logged and reported as not focused.
					return base.Focused | this.comboBoxMicrophone.Focused;
				}
				catch (Exception error)
				{
					Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.TraceEventCode.operationFailed, "MicrophoneToolStrip::Focused.get: " + error.ToString());
					return false;
				}

			}
		}

		/// <summary>
		/// Gets or sets the current microphone level.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		protected double MicrophoneLevel
		{
			get { return this.microphoneLevel; }
			set
			{
				// Setting an equal value does nothing, so the hardware is not written again.
				if (this.microphoneLevel != value)
				{
					this.setMicrophoneLevel(value);
				}
			}
		}

		/// <summary>
		/// Gets or sets the Xp audio input name.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		protected string XpAudioInput
		{
			get { return this.xpAudioInput; }
			set
			{
				if (this.xpAudioInput != value)
				{
					this.setXpAudioInput(value);
				}
			}
		}

		/// <summary>
		/// Sets/gets the size of the tool strip, determining the size of its controls.
		/// </summary>
		public override ToolStripSizeType ToolStripSize
		{
			get
			{
				return base.ToolStripSize;
			}

			set
			{
				// The drop-down widths are recalculated only when the size actually changes.
				if (base.ToolStripSize != value)
				{
					this.setToolStripSize(value);
				}
			}
		}

		#endregion

		#region Constructors

		/// <summary>
		/// Creates the tool strip and its controls.
		/// </summary>
		public MicrophoneToolStrip()
		{
			string methodName = "::MicrophoneToolStrip";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceEventCode.function, className + methodName);

			this.InitializeComponent();
			this.initializeProperties();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Disable the toolstrip and all its controls.
		/// Title must remain visible.
		/// </summary>
		public override void Disable()
		{
			string methodName = "::Disable";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceEventCode.function, className + methodName);

			// The title stays enabled so that the strip can still be identified while everything
			// else is greyed out.
			foreach (ToolStripItem toolStripItem in this.Items)
			{
				// Keep title clear.
				if (toolStripItem == this.labelTitle)
					SetControlEnableState(toolStripItem, true);
				else
					SetControlEnableState(toolStripItem, false);
			}
		}

		/// <summary>
		/// Re-enable the toolstrip and all its controls.
		/// </summary>
		public override void Enable()
		{
			string methodName = "::Enable";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceEventCode.function, className + methodName);

			foreach (ToolStripItem toolStripItem in this.Items)
			{
				SetControlEnableState(toolStripItem, true);
			}
		}

		/// <summary>
		/// Loads the settings associated with this control.
		/// </summary>
		public override void LoadSettings()
		{
			string methodName = "::LoadOptionSettings";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceEventCode.function, className + methodName);

			base.LoadSettings();

			// Adjust combo-box widths in case language strings have changed.
			this.setComboBoxDropDownWidth(this.comboBoxMicrophone);
			this.setComboBoxDropDownWidth(this.comboBoxXpAudioInput);

			try
			{
				// Restore original value.
				this.MicrophoneLevel = DataManager.Instance.SettingMicrophoneLevel;

				// Load window location.
				this.LoadLocation();

				this.Visible = Properties.Settings.Default.SettingMicrophoneToolStripVisible;
			}
			catch (Exception error)
			{
				Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.TraceEventCode.exception,
					className + methodName +
					": Error loading option settings: " + error.ToString());
			}
		}

		/// <summary>
		/// Save settings associated with this control.
		/// </summary>
		public override void SaveSettings()
		{
			string methodName = "::SaveSettings";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceEventCode.function, className + methodName);

			try
			{
				// Save visibility state.
				Properties.Settings.Default.SettingMicrophoneToolStripVisible = this.Visible;

				// Save location.
				this.SaveLocation();

				// Save settings.
				Properties.Settings.Default.Save();

				// Save microphone level.
				DataManager.Instance.SettingMicrophoneLevel = this.MicrophoneLevel;
				DataManager.Instance.Save();
			}
			catch (Exception error)
			{
				Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.TraceEventCode.exception,
					className + methodName +
					": Error saving settings: " + error.ToString());
			}
		}

		/// <summary>
		/// Load the state from the last session.
		/// </summary>
		public override void LoadLocation()
		{
			string methodName = "::LoadLocation";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceEventCode.function, className + methodName);

			// SavedLocation must be set before the base call, which uses it to position the strip.
			this.SavedLocation = Properties.Settings.Default.SettingMicrophoneToolStripLocation;

			base.LoadLocation();
		}

		/// <summary>
		/// Save the state for the next session.
		/// </summary>
		public override void SaveLocation()
		{
			string methodName = "::SaveLocation";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceEventCode.function, className + methodName);

			// A location at PointZero is not saved, so an unplaced strip does not overwrite the
			// position stored from the last session.
			if (this.Location != ToolStripBase.PointZero)
			{
				Properties.Settings.Default.SettingMicrophoneToolStripLocation = this.Location;
				base.SaveLocation();
			}
		}

		/// <summary>
        /// Called after the control has been created.
        /// </summary>
        protected override void OnCreateControl()
        {
            string methodName = "::OnCreateControl";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceEventCode.function, className + methodName);

			base.OnCreateControl();

			// In case exception occurred in initializeProperties() or InitializeComponent().
			if (this.comboBoxXpAudioInput == null || this.comboBoxMicrophone == null)
				return;

			// Xp input selection is disabled on Windows Vista or later.
			if (Environment.OSVersion.Version.Major >= 6)
			{
				SetControlEnableState(this.comboBoxXpAudioInput, false);
				SetControlVisibleState(this.comboBoxXpAudioInput, false);
			}
        }

		/// <summary>
		/// Gets the minimum sized required by this toolstrip, 
		/// which is determined by its owner.
		/// </summary>
		/// <returns> Minimum size.</returns>
		protected override Size GetMinimumSize()
		{
			string methodName = "::GetMinimumSize";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceEventCode.function, className + methodName);

			// Only the small size has its own minimum. Every other size falls back to the base
			// rule.
			switch (this.ToolStripSize)
			{
				case ToolStripSizeType.Small:
					return MINIMUM_SIZE_SMALL;
			}

			return base.GetMinimumSize();
		}

		/// <summary>
        /// Connects to the microphone manager and fills the controls.
        /// </summary>
        private void initializeProperties()
        {
            string methodName = "::initializeProperties";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceEventCode.function, className + methodName);

			this.currentMicrophoneProperties = null;
			this.xpAudioInput = string.Empty;

			this.microphoneManager = MicrophoneDeviceManager.Instance;

			if (this.microphoneManager != null)
            {
                this.eventHandlerMicrophoneManagerPropertyChanged =
                    new EventHandler(this.microphoneManager_PropertyChanged);

                this.microphoneManager.PropertyChanged += this.eventHandlerMicrophoneManagerPropertyChanged;
            }

			// Check if an audio input is present.
            if (WaveIn.DeviceCount > 0)
            {
				this.comboBoxMicrophoneInitialize();
                this.comboBoxXpAudioInputInitialize();
            }
            else
            {
                this.Disable();
            }

			// The field is set directly rather than through the setter. This avoids writing the
			// default to hardware before a control exists; initializeVolumeControl then applies
			// this default.
			this.microphoneLevel = DEFAULT_VOLUME;
			this.initializeVolumeControl();
		}

		/// <summary>
		/// Changes the volume level to the specified value.
		/// </summary>
		/// <param name="value">Volume level;
		/// 0% is off, 100% is full.</param>
		private void setMicrophoneLevel(double value)
		{
			string methodName = "::setMicrophoneLevel";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceEventCode.function, className + methodName);

			this.microphoneLevel = value;

			// Set control.
			try
			{
				if (this.volumeControl != null &&
					this.volumeControl.Percent != this.microphoneLevel)
				{
					this.volumeControl.Percent = this.microphoneLevel;
				}
			}
			catch (MmException error)
			{
				Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.TraceEventCode.operationFailed, className + methodName + ": " + error.ToString());
			}

			if (this.asynchronousTrackBar != null)
			{
				int intValue = (int)this.microphoneLevel;
				if (this.asynchronousTrackBar.Value != intValue)
				{
					this.asynchronousTrackBar.Value = intValue;
				}
			}
		}

		/// <summary>
		/// Sets/gets the size of the tool strip, determining the size of its controls.
		/// </summary>
		/// <param name="value">New tool strip size.</param>
		private void setToolStripSize(ToolStripSizeType value)
		{
			string methodName = "::setToolStripSize";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceEventCode.function, className + methodName);

			base.ToolStripSize = value;

			// Adjust combo-box widths.
			this.setComboBoxDropDownWidth(this.comboBoxMicrophone);
			this.setComboBoxDropDownWidth(this.comboBoxXpAudioInput);
		}

		/// <summary>
		/// Sets the Xp audio input device name.
		/// </summary>
		/// <param name="value">
        /// Device name.
        /// </param>
        private void setXpAudioInput(string value)
		{
			string methodName = "::setXpAudioInput";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceEventCode.function, className + methodName);

			this.xpAudioInput = value;
			// On older Windows the volume control depends on the chosen input line, so a new line
			// means looking up the control again.
			this.initializeVolumeControl();
		}

		/// <summary>
		/// Connects the volume control of the acquired microphone.
		/// </summary>
		private void initializeVolumeControl()
		{
			string methodName = "::initializeVolumeControl";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceEventCode.function, className + methodName);

			// Check if all parameters are available for initialization.
			if (this.microphoneManager == null ||
				this.microphoneManager.MicrophoneAcquired == null)
			{
				this.currentMicrophoneProperties = null;

				// Any subscription already added to MaximumCalculated is removed before the field
				// is cleared.
				if (this.microphoneManager != null)
					this.microphoneManager.MaximumCalculated -= this.eventHandlerMicrophoneManagerMaximumCalculated;
				this.eventHandlerMicrophoneManagerMaximumCalculated = null;

				this.volumeControl = null;
				return;
			}

			// Only update if something has changed.
			// Note that the same device might have a new number after a restart.
			if (this.microphoneManager.MicrophoneAcquired.Equals(this.currentMicrophoneProperties))
			{
				// Nothing new to do.
				return;
			}

			// All three fields are cleared before the lookup. If no volume control is found, the
			// strip then holds no stale control and no stale properties, and the next
			// PropertyChanged retries the connection.
			this.currentMicrophoneProperties = null;

			this.microphoneManager.MaximumCalculated -= this.eventHandlerMicrophoneManagerMaximumCalculated;
			this.eventHandlerMicrophoneManagerMaximumCalculated = null;

			this.volumeControl = null;


			// Retrieve volume control of the capture device.
			// The control is platform dependent.
			if (Environment.OSVersion.Version.Major >= 6)
			{
				this.volumeControl = this.microphoneManager.GetVolumeControl();
			}
			else // Windows XP.
			{
				this.volumeControl = this.microphoneManager.GetVolumeControl(this.xpAudioInput);
			}


			// Check if we have a volume control.
			if (this.volumeControl != null)
			{
				// Make sure last known value is used.
				this.setMicrophoneLevel(this.MicrophoneLevel);

				// Set new parameters.
				this.currentMicrophoneProperties =
					new MicrophoneProperties(this.microphoneManager.MicrophoneAcquired.DeviceNumber,
						this.microphoneManager.MicrophoneAcquired.WaveInCapabilities);

				this.currentMicrophoneProperties.UpdateProperties(this.microphoneManager.MicrophoneAcquired.CompressionType,
					this.microphoneManager.MicrophoneAcquired.SampleRate);

				Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, Debugging.TraceEventCode.operation,
					className + methodName +
					": Audio input level trackbar is controlling the " +
					this.currentMicrophoneProperties.ProductName + ", " +
					this.volumeControl.ToString());

				this.eventHandlerMicrophoneManagerMaximumCalculated =
					new EventHandler<MaxSampleEventArgs>(this.microphoneManager_MaximumCalculated);

				// The level meter is hooked up only after a volume control has been found. A
				// device without one shows no live level.
				this.microphoneManager.MaximumCalculated += this.eventHandlerMicrophoneManagerMaximumCalculated;

				// A device has been connected, so controls that were disabled while no microphone
				// was present become usable again.
				this.Enable();
			}
		}

		/// <summary>
		/// Clear event handlers, dispose of NAudio resources.
		/// </summary>
		private void dispose()
		{
			string methodName = "::dispose";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceEventCode.function, className + methodName);

			// Remove listener if any.
			if (this.microphoneManager != null)
			{
				this.microphoneManager.PropertyChanged -= this.eventHandlerMicrophoneManagerPropertyChanged;
				this.microphoneManager.MaximumCalculated -= this.eventHandlerMicrophoneManagerMaximumCalculated;
				this.microphoneManager = null;
			}
		}

		/// <summary>
		/// Sets the progress bar value.
		/// </summary>
		/// <param name="value">Target value.</param>
		private void setProgressBarValue(int value)
		{
			string methodName = "::setProgressBarValue";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceEventCode.function, className + methodName);

			// This is the same test that chose which indicator to create. Only that indicator
			// exists, and the other field stays null.
			if (ProgressBarRenderer.IsSupported)
			{
				this.progressBarFastResponse.Percentage = value;
			}
			else if (this.progressBar != null)
			{
				this.progressBar.Value = value;
			}
		}

		/// <summary>
		/// Called when the microphone input level has changed.
		/// Makes sure the call is processed on the user interface thread.
		/// </summary>
		/// <param name="sender"><see cref="MicrophoneDeviceManager"/>.</param>
		/// <param name="e">Sample range.</param>
		private void microphoneManager_MaximumCalculated(object sender, MaxSampleEventArgs e)
		{
			string methodName = "::microphoneManager_MaximumCalculated";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceEventCode.function, className + methodName);

			// InvokeRequired required compares the thread ID of the calling thread to the thread ID of the creating thread. 
			// If these threads are different, it returns true.
			// Reference: http://msdn.microsoft.com/en-us/library/system.windows.forms.control.invokerequired.aspx. 
			if (this.InvokeRequired)
			{
				try
				{
					// The stored delegate is re-posted instead of a new one, so the marshalled
					// call comes back into this same method on the UI thread. There it takes the
					// else branch, because InvokeRequired is then false.
					this.BeginInvoke(this.eventHandlerMicrophoneManagerMaximumCalculated, new object[] { sender, e });
				}
				catch (Exception error)
				{
					string exceptionMessage = ": BeginInvoke Exception: " + error.ToString();
					Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.TraceEventCode.exception, className + methodName + exceptionMessage);
				}
			}
			else
			{
				try
				{
					if (this.microphoneManager == null ||
						this.microphoneManager.MicrophoneAcquired == null)
					{
						// With no microphone acquired the meter is forced to zero, so a late event
						// does not leave a stale level showing.
						this.lastPeak = 0;
					}
					else
					{
						// Calculate the peak.
						this.lastPeak = Math.Max(e.MaxSample, Math.Abs(e.MinSample));
					}


					// Use the lastPeak to update the progress bar.
					this.setProgressBarValue(this.CurrentInputLevel);
				}
				catch (Exception error)
				{
					Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.TraceEventCode.exception, className + methodName + ": " + error.ToString());
				}
			}
		}

		/// <summary>
        /// Called when the microphone properties have changed.
        /// Makes sure the call is processed on the user interface thread.
        /// </summary>
        /// <param name="sender">MicrophoneDeviceManager.</param>
        /// <param name="e">No arguments passed.</param>
        private void microphoneManager_PropertyChanged(object sender, EventArgs e)
        {
            string methodName = "::microphoneManager_PropertyChanged";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceEventCode.function, className + methodName);

            // InvokeRequired required compares the thread ID of the
            // calling thread to the thread ID of the creating thread. 
            // If these threads are different, it returns true.
            // Reference: http://msdn.microsoft.com/en-us/library/system.windows.forms.control.invokerequired.aspx 
            if (this.InvokeRequired)
            {
                try
                {
                    // BeginInvoke queues the call without waiting, so the manager's thread is
                    // never blocked by UI work. BeginInvoke can throw if the window handle does
                    // not exist yet or is already gone; that is caught and logged.
                    this.BeginInvoke(this.eventHandlerMicrophoneManagerPropertyChanged, new object[] { sender, e });
                }
                catch (Exception error)
                {
                    string exceptionMessage = ": BeginInvoke Exception: " + error.ToString();
                    Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.TraceEventCode.exception, className + methodName + exceptionMessage);
                }
            }
            else
            {
				try
				{
					// Make sure level indicator is not propped when microphone is removed.
					// Just in case the MaximumCalculated event handler doesn't fire.
					if (this.microphoneManager == null ||
						this.microphoneManager.MicrophoneAcquired == null)
					{
						// The meter is zeroed here as well, because no further MaximumCalculated
						// event may arrive once the device is gone.
						this.lastPeak = 0;
						this.setProgressBarValue(this.CurrentInputLevel);
					}


					// Plug and Play allows us to adjust settings automatically. 
					this.initializeVolumeControl();

					// We want the user to know we are actually responding to the device changing. 
					this.comboBoxMicrophoneInitialize();
					this.comboBoxXpAudioInputInitialize();
				}
				catch (Exception error)
				{
					Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.TraceEventCode.exception,
						className + methodName + ": " + error.ToString());
				}
			}
		}

		/// <summary>
		/// Responsible for handling ValueChanged event.
		/// Makes sure the call is processed on the user interface thread.
		/// </summary>
		/// <param name="sender">AsynchronousTrackBar.</param>
		/// <param name="e">Not used.</param>
		private void toolStripControlHostAsynchronousTrackBar_ValueChanged(object sender, EventArgs e)
		{
			string methodName = "::toolStripControlHostAsynchronousTrackBar_ValueChanged";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceEventCode.function, className + methodName);

			// InvokeRequired required compares the thread ID of the calling thread to the thread ID of the creating thread. 
			// If these threads are different, it returns true.
			// Reference: http://msdn.microsoft.com/en-us/library/system.windows.forms.control.invokerequired.aspx. 
			if (this.InvokeRequired)
			{
				try
				{
					// A fresh delegate is used here because no field holds one for this handler.
					// The effect is the same as the stored delegates: the call comes back into
					// this method on the UI thread.
					this.BeginInvoke(new EventHandler(this.toolStripControlHostAsynchronousTrackBar_ValueChanged), new object[] { sender, e });
				}
				catch (Exception error)
				{
					string exceptionMessage = ": BeginInvoke Exception: " + error.ToString();
					Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.TraceEventCode.exception, className + methodName + exceptionMessage);
				}
			}
			else
			{
				try
				{
					// Update if operator changes position.
					// This control is only used by the operator to update the volume control.
					this.MicrophoneLevel = this.asynchronousTrackBar.Value;
				}
				catch (Exception error)
				{
					Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.TraceEventCode.exception, className + methodName + ": " + error.ToString());
				}
			}
		}

		/// <summary>
        /// Initialize microphone list in the designated combo box.
        /// </summary>
        private void comboBoxMicrophoneInitialize()
        {
            string methodName = "::comboBoxMicrophoneInitialize";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceEventCode.function, className + methodName);

            // Clear out list. 
            this.comboBoxMicrophone.Items.Clear();

			if (this.microphoneManager.MicrophoneList != null &&
				this.microphoneManager.MicrophoneList.Count > 0)
			{
				// If the count of microphones from the manager is greater then 0 
				// (meaning we are connected to at least one), populate the combo box. 
				foreach (MicrophoneProperties microphone in this.microphoneManager.MicrophoneList)
				{
					this.comboBoxMicrophone.Items.Add(microphone.ToString());

					Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, Debugging.TraceEventCode.operation,
						className + methodName + ": " + microphone.ToString());
				}

				// Set current selection.
				this.comboBoxMicrophone.SelectedIndex = this.microphoneManager.MicrophoneAcquiredIndex;

				this.setComboBoxDropDownWidth(this.comboBoxMicrophone);

				// Make sure controls are enabled.
				this.Enable();
			}
			else
			{
				// No devices detected.
				if (this.Enabled)
				{
					Debugging.TRACE_EVENT(
						System.Diagnostics.TraceEventType.Warning, Debugging.TraceEventCode.operationFailed,
						className + methodName + ": No audio devices found.");
				}

				this.Disable();

				// Make sure no index is valid.
				this.comboBoxMicrophone.SelectedIndex = -1;

				// Update text.
				this.comboBoxMicrophone.Text = StringResourceManager.Instance.ConnectMicrophone;
			}
		}

		/// <summary>
		/// Make sure full text is displayed.
		/// </summary>
		/// <param name="comboBox">Combo box to adjust.</param>
		private void setComboBoxDropDownWidth(CommonControls.Components.ToolStripControlHosts.ToolStripControlHostComboBox comboBox)
		{
			string methodName = "::setComboBoxDropDownWidth";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceEventCode.function, className + methodName);

			using (Graphics graphics = comboBox.CreateGraphics())
			{
				// The drop-down is never made narrower than the combo box itself. It only widens
				// to fit the longest item text.
				int maxWidth = comboBox.Width;
				foreach (string item in comboBox.Items)
				{
					// MeasureString returns a float width; the cast truncates it.
					int itemWidth = (int)graphics.MeasureString(item, comboBox.Font).Width;
					if (maxWidth < itemWidth)
					{
						maxWidth = itemWidth;
					}
				}
				comboBox.DropDownWidth = maxWidth;
			}
		}

		/// <summary>
		/// Gets the properties of the microphone selected in the comboBox dropdown.
		/// </summary>
		/// <returns>The selected item if found, null otherwise.</returns>
		private MicrophoneProperties getSelectedMicrophoneProperties()
		{
			string methodName = "::getSelectedMicrophoneProperties";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceEventCode.function, className + methodName);

			if (this.comboBoxMicrophone == null || this.comboBoxMicrophone.Items.Count < 0)
			{
				Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.TraceEventCode.operationFailed,
					className + methodName + ": comboBoxMicrophone == null || comboBoxMicrophone.Items.Count < 0");
				return null;
			}

			if (this.microphoneManager.MicrophoneList == null ||
				this.microphoneManager.MicrophoneList.Count <= 0)
			{
				Debugging.TRACE_EVENT(
					System.Diagnostics.TraceEventType.Warning, Debugging.TraceEventCode.operationFailed,
					className + methodName + ": this.microphoneManager.MicrophoneList == null || this.microphoneManager.MicrophoneList.Count <= 0");
				return null;
			}


			// Extract hardware number.
			int audioInputDeviceNumber = this.getAudioInputDeviceNumber((string)this.comboBoxMicrophone.SelectedItem);
			// Extract product name. If no hardware match, we'll use this.
			string productName = this.getAudioInputProductName((string)this.comboBoxMicrophone.SelectedItem);


			// Return selected item immediately based on hardware number.
			if (this.microphoneManager.MicrophoneList.Count > audioInputDeviceNumber &&
				this.microphoneManager.MicrophoneList[audioInputDeviceNumber].ProductName == productName)
				return this.microphoneManager.MicrophoneList[audioInputDeviceNumber];

			// Otherwise, check the product name.
			foreach (MicrophoneProperties microphoneProperties in this.microphoneManager.MicrophoneList)
			{
				if (microphoneProperties.ProductName == productName)
					return microphoneProperties;
			}

			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning,
				Debugging.TraceEventCode.operationFailed,
				className + methodName + ": " + productName + " not found.");

			// Failed to find match.
			return null;
		}

		/// <summary>
		/// Extract hardware number from an audio input device.
		/// </summary>
		/// <param name="microphoneDescription">A string whose format matches "Device # : Product Name".</param>
		/// <returns>Device number; -1 if invalid.</returns>
		private int getAudioInputDeviceNumber(string microphoneDescription)
		{
			string methodName = "::getAudioInputDeviceNumber";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceEventCode.function, className + methodName);

			if (string.IsNullOrEmpty(microphoneDescription))
			{
				Debugging.TRACE_EVENT(
					System.Diagnostics.TraceEventType.Warning, Debugging.TraceEventCode.operationFailed,
					className + methodName + ": invalid argument.");
				throw new ArgumentNullException(className + methodName);
			}

			string[] pieces = microphoneDescription.Split(':');

			// Assume failure.
			int deviceNumber = -1;

			// Success indicator.
			bool parsed = false;
			if (pieces.Length > 0)
			{
				// Convert from string to integer.
				parsed = Int32.TryParse(pieces[0].Substring(DEFAULT_DEVICE_INDEX_PREFIX.Length), out deviceNumber);
			}

			if (!parsed)
				Debugging.TRACE_EVENT(
					System.Diagnostics.TraceEventType.Warning, Debugging.TraceEventCode.operationFailed,
					className + methodName + ": failed to parse device number integer: " + microphoneDescription);

			// The result is -1 when parsing fails. TryParse sets the out value to 0 on failure, so
			// the -1 assigned earlier does not survive a failed parse.
			return deviceNumber;
		}

		/// <summary>
		/// Extract audio device name from an audio input device.
		/// </summary>
		/// <param name="microphoneDescription">A string whose format matches "Device # : Product Name".</param>
		/// <returns>Product name.</returns>
		private string getAudioInputProductName(string microphoneDescription)
		{
			string methodName = "::getAudioInputProductName";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceEventCode.function, className + methodName);

			if (string.IsNullOrEmpty(microphoneDescription))
			{
				Debugging.TRACE_EVENT(
					System.Diagnostics.TraceEventType.Warning, Debugging.TraceEventCode.operationFailed,
					className + methodName + ": invalid argument.");
				throw new ArgumentNullException(className + methodName);
			}

			string[] pieces = microphoneDescription.Split(':');

			string productName = string.Empty;
			if (pieces.Length > 0)
			{
				// Remove space.
				productName = pieces[1].Remove(0, 1);
			}

			return productName;
		}

		/// <summary>
        /// Initialize Xp audio source select the displayed ComboBox.
        /// Required for Xp devices.
        /// </summary>
        private void comboBoxXpAudioInputInitialize()
        {
            string methodName = "::comboBoxXpAudioInputInitialize";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceEventCode.function, className + methodName);

			// Not used on Windows Vista or later.
			if (Environment.OSVersion.Version.Major >= 6)
			{
				return;
			}

			// Check parameters.
			if (this.microphoneManager == null ||
				this.microphoneManager.MicrophoneAcquired == null)
			{
				return;
			}


			// Clear list. 
			this.comboBoxXpAudioInput.Items.Clear();

			// Create a mixer on this device.
			Mixer mixer = new Mixer(this.microphoneManager.MicrophoneAcquired.DeviceNumber);

			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, Debugging.TraceEventCode.operation,
				className + methodName + ": " + mixer.ToString());

			// Iterate through mixer destinations.
			foreach (MixerLine mixerLine in mixer.Destinations)
			{
				Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, Debugging.TraceEventCode.operation,
					className + methodName + ": " + mixerLine.ToString());

				// Since the line that we are looking for is MIXERLINE_COMPONENTTYPE_DST_WAVEIN. 
				if (mixerLine.ComponentType == MixerLineComponentType.DestinationWaveIn)
				{
					// Look at our sources and make sure the target name is equal to the microphone 
					// product name. 
					foreach (MixerLine sourceLine in mixerLine.Sources)
					{
						// Make sure we match names. A device may have multiple sources. 
						if (sourceLine.TargetName == this.microphoneManager.MicrophoneAcquired.ProductName)
						{
							// Look at the controls on the source line and if we find the 
							// volume control, offer the source line.
							foreach (MixerControl control in sourceLine.Controls)
							{
								Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, Debugging.TraceEventCode.operation,
									className + methodName + ": " + control.ToString());

								// Volume control type (MIXERCONTROL_CONTROLTYPE_VOLUME).
								if ((int)control.ControlType == 0x50030001)
								{
									this.comboBoxXpAudioInput.Items.Add(sourceLine.Name);
								}
							}
						}
					}
				}

				// Set the combo box.
				if (this.comboBoxXpAudioInput.Items.Count > 0)
				{
					// The first matching line is selected. This raises SelectedIndexChanged, which
					// reconnects the volume control to that line.
					this.comboBoxXpAudioInput.SelectedIndex = 0;

					this.SetControlEnableState(this.comboBoxXpAudioInput, true);
					this.setComboBoxDropDownWidth(this.comboBoxXpAudioInput);
				}
				else
				{
					this.SetControlEnableState(this.comboBoxXpAudioInput, false);
				}
			}
		}

		/// <summary>
		/// Responsible for handling MicrophoneComboBox dropdown
		/// by handling selection changing.
		/// </summary>
		/// <param name="sender">T:System.Windows.Forms.ComboBox.</param>
		/// <param name="e">T:System.EventArgs.</param>
		private void comboBoxMicrophone_SelectedIndexChanged(object sender, EventArgs e)
		{
			string methodName = "::comboBoxMicrophone_SelectedIndexChanged";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceEventCode.function, className + methodName);

			// No selection means there is no microphone to acquire.
			if (this.comboBoxMicrophone.SelectedIndex < 0)
				return;

			// Make sure volumeControl gets updated.
			MicrophoneDeviceManager.Instance.AcquireMicrophone(
				MicrophoneDeviceManager.Instance.MicrophoneList[this.comboBoxMicrophone.SelectedIndex]);

			// Also, update Xp selection.
			this.comboBoxXpAudioInputInitialize();
		}

		/// <summary>
		/// Responsible for handling ComboBoxXpDeviceControl dropdown
		/// by handling selection changing.
		/// </summary>
		/// <param name="sender">T:System.Windows.Forms.ComboBox.</param>
		/// <param name="e">T:System.EventArgs.</param>
		private void comboBoxXpAudioInput_SelectedIndexChanged(object sender, EventArgs e)
		{
			string methodName = "::comboBoxXpAudioInput_SelectedIndexChanged";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceEventCode.function, className + methodName);

			// Make sure volumeControl gets updated.
			this.XpAudioInput = (string)this.comboBoxXpAudioInput.SelectedItem;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
			// The manager's PropertyChanged subscription is removed only after the base disposal.
			// Without this, the process-wide MicrophoneDeviceManager instance would keep this
			// disposed strip reachable and keep calling into it.
			this.dispose();
		}

		/// <summary>
		/// Creates the controls of this tool strip.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.SuspendLayout();

			// labelTitle
			this.labelTitle = new ToolStripLabel();
			this.labelTitle.Name = "labelTitle";
			this.labelTitle.Text = StringResourceManager.Instance.Mic;
			this.Items.Add(this.labelTitle);

			// comboBoxMicrophone
			this.comboBoxMicrophone = new ToolStripControlHostComboBox();
			this.comboBoxMicrophone.Name = "comboBoxMicrophone";
			this.comboBoxMicrophone.SelectedIndexChanged += new EventHandler(this.comboBoxMicrophone_SelectedIndexChanged);
			this.Items.Add(this.comboBoxMicrophone);

			// comboBoxXpAudioInput
			this.comboBoxXpAudioInput = new ToolStripControlHostComboBox();
			this.comboBoxXpAudioInput.Name = "comboBoxXpAudioInput";
			this.comboBoxXpAudioInput.Visible = false;
			this.comboBoxXpAudioInput.SelectedIndexChanged += new EventHandler(this.comboBoxXpAudioInput_SelectedIndexChanged);
			this.Items.Add(this.comboBoxXpAudioInput);

			// Input level indicator.
			if (ProgressBarRenderer.IsSupported)
			{
				this.progressBarFastResponse = new TschProgressBarFastResponse();
				this.progressBarFastResponse.Name = "progressBarFastResponse";
				this.progressBarFastResponse.Visible = false;
				this.Items.Add(this.progressBarFastResponse);
			}
			else
			{
				this.progressBar = new ToolStripControlHostProgressBar();
				this.progressBar.Name = "progressBar";
				this.progressBar.Visible = false;
				this.Items.Add(this.progressBar);
			}

			// asynchronousTrackBar
			this.asynchronousTrackBar = new ToolStripControlHostAsynchronousTrackBar();
			this.asynchronousTrackBar.Minimum = 0;
			this.asynchronousTrackBar.Maximum = DEFAULT_VOLUME;
			this.asynchronousTrackBar.Name = "asynchronousTrackBar";
			this.asynchronousTrackBar.TickFrequency = 5;
			this.asynchronousTrackBar.ValueChanged += new EventHandler(this.toolStripControlHostAsynchronousTrackBar_ValueChanged);
			this.Items.Add(this.asynchronousTrackBar);

			// MicrophoneToolStrip
			this.AutoSize = true;
			this.Text = StringResourceManager.Instance.Microphone;
			this.ResumeLayout(false);
		}

		#endregion
	}
}
