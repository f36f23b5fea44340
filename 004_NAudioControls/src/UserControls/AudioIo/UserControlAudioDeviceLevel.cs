/*
 * Ties a microphone volume slider and a peak meter to an AudioInputDeviceManager. Assigning
 * AudioDeviceManager subscribes to its PropertyChanged and MaximumCalculated events and calls
 * initializeVolumeControl. That method looks up the mixer volume control, choosing the lookup by
 * OS version, and enables the slider only when a control is found. Slider moves write to that
 * control, and each MaximumCalculated report drives the meter and the Clip label through showPeak.
 * LoadOptionSettings and SaveOptionSettings copy the level between the control and the stored
 * microphone setting; both do nothing while no control is found.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using CommonControls.Components;
using CommonControls.UserControls;
using CommonLibrary;

using NAudio.Mixer;
using NAudio.Telvotec.AudioIo;

namespace NAudioControls.UserControls.AudioIo
{
	/// <summary>
	/// The Mic Level slider, which sets the volume control of the acquired input device, and the
	/// Monitor, which shows the device's peak level and lights Clip when it reaches full scale.
	/// </summary>
	public class UserControlAudioDeviceLevel : UserControlBase
	{
		#region Private constants...

		private const string className = "UserControlAudioDeviceLevel";

		/// <summary>
		/// A peak from this sample value up is shown as clipping.
		/// </summary>
		private const float CLIP_LEVEL = 0.999f;

		#endregion Private constants...

		#region Private members...

		private AudioInputDeviceManager audioDeviceManager;

		/// <summary>
		/// Null while no manager is set or the manager returns no control. Every method that
		/// touches it checks for null first.
		/// </summary>
		private UnsignedMixerControl volumeControl;

		private string xpAudioInput = string.Empty;

		private PropertyChangedEventHandler eventHandlerAudioDeviceManagerPropertyChanged;

		/// <summary>
		/// Both handler references are kept so detach can remove the pair from the same manager.
		/// </summary>
		private EventHandler<MaxSampleEventArgs> eventHandlerAudioDeviceManagerMaximumCalculated;

		#endregion Private members...

		#region Public properties...

		/// <summary>
		/// The manager whose acquired device this control shows and adjusts.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public AudioInputDeviceManager AudioDeviceManager
		{
			get { return this.audioDeviceManager; }
			set
			{
				// Unhooks the old manager before replacing it. With null, the lookup below then
				// disables the slider and zeroes the meter.
				detach();
				this.audioDeviceManager = value;
				if (this.audioDeviceManager != null)
				{
					this.eventHandlerAudioDeviceManagerPropertyChanged = new PropertyChangedEventHandler(audioDeviceManager_PropertyChanged);
					this.eventHandlerAudioDeviceManagerMaximumCalculated = new EventHandler<MaxSampleEventArgs>(audioDeviceManager_MaximumCalculated);
					this.audioDeviceManager.PropertyChanged += this.eventHandlerAudioDeviceManagerPropertyChanged;
					this.audioDeviceManager.MaximumCalculated += this.eventHandlerAudioDeviceManagerMaximumCalculated;
				}
				initializeVolumeControl();
			}
		}

		/// <summary>
		/// Below OS major version 6: the mixer source line whose volume the slider sets.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string XpAudioInput
		{
			get { return this.xpAudioInput; }
			set
			{
				this.xpAudioInput = value;
				initializeVolumeControl();
			}
		}

		#endregion Public properties...

		#region Construction...

		public UserControlAudioDeviceLevel()
		{
			const string method = "::UserControlAudioDeviceLevel";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + method);

			InitializeComponent();
		}

		#endregion Construction...

		#region Public methods...

		/// <summary>
		/// Sets the device's level to the stored microphone level.
		/// </summary>
		public void LoadOptionSettings()
		{
			const string method = "::LoadOptionSettings";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + method);

			if (this.volumeControl != null)
			{
				// Writes the stored level, then sets the slider from the control's own Percent
				// rather than from the stored value. The ValueChanged that follows sees equal
				// rounded values and writes nothing back.
				this.volumeControl.Percent = NAudio.DataManager.Instance.SettingMicrophoneLevel;
				this.trackBarMicLevel.Value = (int)Math.Round(this.volumeControl.Percent);
			}
		}

		/// <summary>
		/// Stores the device's level as the microphone level.
		/// </summary>
		public void SaveOptionSettings()
		{
			const string method = "::SaveOptionSettings";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + method);

			if (this.volumeControl != null)
			{
				NAudio.DataManager.Instance.SettingMicrophoneLevel = this.volumeControl.Percent;
				NAudio.DataManager.Instance.Save();
			}
		}

		#endregion Public methods...

		#region Non-public methods...

		/// <summary>
		/// Finds the volume control of the acquired device and shows its level; without one the
		/// slider is disabled.
		/// </summary>
		private void initializeVolumeControl()
		{
			const string method = "::initializeVolumeControl";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + method);

			// Cleared first so a skipped or failed lookup never leaves the previous device's
			// control in use.
			this.volumeControl = null;
			if (this.audioDeviceManager != null)
			{
				// On major version 6 and up the manager picks the control itself. Below that, the
				// control is looked up by the XpAudioInput line name.
				if (Environment.OSVersion.Version.Major >= 6)
				{
					this.volumeControl = this.audioDeviceManager.GetVolumeControl();
				}
				else
				{
					this.volumeControl = this.audioDeviceManager.GetVolumeControl(this.xpAudioInput);
				}
			}

			SetControlEnableState(this.trackBarMicLevel, this.volumeControl != null);
			if (this.volumeControl != null)
			{
				this.trackBarMicLevel.Value = (int)Math.Round(this.volumeControl.Percent);
			}
			else
			{
				// With no control, this resets the meter to 0 and clears the Clip color.
				showPeak(0);
			}
		}

		private void showPeak(float peak)
		{
			// peak is a sample magnitude where 1.0 is full scale, so 0.5 shows 50%. The int cast
			// truncates: 0.9995 shows 99%, while Clip still turns red because it is at least
			// 0.999.
			this.progressBarMonitor.Percentage = (int)(peak * 100);
			this.labelClip.BackColor = (peak >= CLIP_LEVEL) ? Color.Red : Color.Transparent;
		}

		private void detach()
		{
			if (this.audioDeviceManager != null)
			{
				this.audioDeviceManager.PropertyChanged -= this.eventHandlerAudioDeviceManagerPropertyChanged;
				this.audioDeviceManager.MaximumCalculated -= this.eventHandlerAudioDeviceManagerMaximumCalculated;
				this.audioDeviceManager = null;
			}
		}

		private void audioDeviceManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			initializeVolumeControl();
		}

		private void audioDeviceManager_MaximumCalculated(object sender, MaxSampleEventArgs e)
		{
			// Uses the larger magnitude of the two extremes: MaxSample 0.4 and MinSample -0.7 give
			// a peak of 0.7.
			showPeak(Math.Max(e.MaxSample, Math.Abs(e.MinSample)));
		}

		private void trackBarMicLevel_ValueChanged(object sender, EventArgs e)
		{
			const string method = "::trackBarMicLevel_ValueChanged";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + method);

			// Compares rounded values so that a slider set from the control (49.6 shows as 50)
			// does not write 50 back over the device's own value. Only an actual change of the
			// slider value writes.
			if (this.volumeControl != null && (int)Math.Round(this.volumeControl.Percent) != this.trackBarMicLevel.Value)
			{
				this.volumeControl.Percent = this.trackBarMicLevel.Value;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);

			// Runs after base.Dispose and unhooks both events, so the manager stops calling the
			// disposed control.
			detach();
		}

		#endregion Non-public methods...

		#region Component Designer generated code

		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.Label labelMicLevel;
		private System.Windows.Forms.TrackBar trackBarMicLevel;
		private System.Windows.Forms.Label labelMonitor;
		private ProgressBarFastResponse progressBarMonitor;
		private System.Windows.Forms.Label labelClip;

		private void InitializeComponent()
		{
			this.labelMicLevel = new System.Windows.Forms.Label();
			this.trackBarMicLevel = new System.Windows.Forms.TrackBar();
			this.labelMonitor = new System.Windows.Forms.Label();
			this.progressBarMonitor = new ProgressBarFastResponse();
			this.labelClip = new System.Windows.Forms.Label();
			this.PanelMain.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackBarMicLevel)).BeginInit();
			this.SuspendLayout();
			// 
			// PanelMain
			// 
			this.PanelMain.Controls.Add(this.labelClip);
			this.PanelMain.Controls.Add(this.progressBarMonitor);
			this.PanelMain.Controls.Add(this.labelMonitor);
			this.PanelMain.Controls.Add(this.trackBarMicLevel);
			this.PanelMain.Controls.Add(this.labelMicLevel);
			this.PanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.PanelMain.Size = new System.Drawing.Size(155, 165);
			// 
			// labelMicLevel
			// 
			this.labelMicLevel.AutoSize = true;
			this.labelMicLevel.Location = new System.Drawing.Point(3, 4);
			this.labelMicLevel.Name = "labelMicLevel";
			this.labelMicLevel.Size = new System.Drawing.Size(52, 13);
			this.labelMicLevel.TabIndex = 0;
			this.labelMicLevel.Text = "Mic Level";
			// 
			// trackBarMicLevel
			// 
			this.trackBarMicLevel.Location = new System.Drawing.Point(3, 22);
			this.trackBarMicLevel.Maximum = 100;
			this.trackBarMicLevel.Name = "trackBarMicLevel";
			this.trackBarMicLevel.Size = new System.Drawing.Size(147, 45);
			this.trackBarMicLevel.TabIndex = 1;
			this.trackBarMicLevel.TickFrequency = 10;
			this.trackBarMicLevel.Value = 100;
			this.trackBarMicLevel.ValueChanged += new System.EventHandler(this.trackBarMicLevel_ValueChanged);
			// 
			// labelMonitor
			// 
			this.labelMonitor.AutoSize = true;
			this.labelMonitor.Location = new System.Drawing.Point(3, 80);
			this.labelMonitor.Name = "labelMonitor";
			this.labelMonitor.Size = new System.Drawing.Size(42, 13);
			this.labelMonitor.TabIndex = 2;
			this.labelMonitor.Text = "Monitor";
			// 
			// progressBarMonitor
			// 
			this.progressBarMonitor.Location = new System.Drawing.Point(6, 98);
			this.progressBarMonitor.Name = "progressBarMonitor";
			this.progressBarMonitor.Size = new System.Drawing.Size(141, 20);
			this.progressBarMonitor.TabIndex = 3;
			// 
			// labelClip
			// 
			this.labelClip.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.labelClip.Location = new System.Drawing.Point(6, 128);
			this.labelClip.Name = "labelClip";
			this.labelClip.Size = new System.Drawing.Size(40, 20);
			this.labelClip.TabIndex = 4;
			this.labelClip.Text = "Clip";
			this.labelClip.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// UserControlAudioDeviceLevel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "UserControlAudioDeviceLevel";
			this.Size = new System.Drawing.Size(155, 165);
			((System.ComponentModel.ISupportInitialize)(this.trackBarMicLevel)).EndInit();
			this.PanelMain.ResumeLayout(false);
			this.PanelMain.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion Component Designer generated code
	}
}
