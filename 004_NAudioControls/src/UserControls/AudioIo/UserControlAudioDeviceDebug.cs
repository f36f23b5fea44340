/*
 * Shows, in three labels, which device an audio device manager has acquired and whether the
 * microphone is on. Assigning AudioDeviceManager unhooks the previous manager, subscribes to the
 * new one's PropertyChanged and redraws the device label. Each later change notification redraws
 * it again from AudioDeviceAcquired. The microphone label changes only when a caller sets
 * MicrophoneIsOn. Dispose unhooks the manager last.
 */
using System.ComponentModel;
using System.Diagnostics;

using CommonControls.UserControls;
using CommonLibrary;

using NAudio.Telvotec.AudioIo;

namespace NAudioControls.UserControls.AudioIo
{
	/// <summary>
	/// Debug view of an audio device panel: the acquired device and whether the microphone is on.
	/// </summary>
	public class UserControlAudioDeviceDebug : UserControlBase
	{
		#region Private constants...

		private const string className = "UserControlAudioDeviceDebug";

		#endregion Private constants...

		#region Private members...

		private IAudioDeviceManager audioDeviceManager;

		/// <summary>
		/// Kept so that detach removes the same handler that was added to the current manager.
		/// </summary>
		private PropertyChangedEventHandler eventHandlerAudioDeviceManagerPropertyChanged;

		#endregion Private members...

		#region Public properties...

		/// <summary>
		/// The manager whose acquired device is shown.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IAudioDeviceManager AudioDeviceManager
		{
			get { return this.audioDeviceManager; }
			set
			{
				// Unhooks first so a replaced manager no longer calls into this control. Assigning
				// null therefore ends with the label showing "No device acquired".
				detach();
				this.audioDeviceManager = value;
				if (this.audioDeviceManager != null)
				{
					this.eventHandlerAudioDeviceManagerPropertyChanged = new PropertyChangedEventHandler(audioDeviceManager_PropertyChanged);
					this.audioDeviceManager.PropertyChanged += this.eventHandlerAudioDeviceManagerPropertyChanged;
				}
				showAudioDevice();
			}
		}

		/// <summary>
		/// Shows whether the microphone is on (recording).
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool MicrophoneIsOn
		{
			set { SetControlText(this.labelMicrophoneIsOn, value ? "Microphone on" : "Microphone off"); }
		}

		public string Title
		{
			get { return this.labelTitle.Text; }
			set { SetControlText(this.labelTitle, value); }
		}

		#endregion Public properties...

		#region Construction...

		public UserControlAudioDeviceDebug()
		{
			const string method = "::UserControlAudioDeviceDebug";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + method);

			InitializeComponent();
		}

		#endregion Construction...

		#region Non-public methods...

		private void showAudioDevice()
		{
			// A missing manager and a manager with no acquired device both show the same text.
			// Otherwise the device's own ToString is shown.
			IAudioDeviceProperties audioDevice = (this.audioDeviceManager == null) ? null : this.audioDeviceManager.AudioDeviceAcquired;
			SetControlText(this.labelAudioDevice, (audioDevice == null) ? "No device acquired" : audioDevice.ToString());
		}

		private void detach()
		{
			if (this.audioDeviceManager != null)
			{
				this.audioDeviceManager.PropertyChanged -= this.eventHandlerAudioDeviceManagerPropertyChanged;
				this.audioDeviceManager = null;
			}
		}

		/// <summary>
		/// Redraws on any property change, whatever e.PropertyName names.
		/// </summary>
		private void audioDeviceManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			showAudioDevice();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);

			// Runs after base.Dispose so the manager's event no longer references the disposed
			// control.
			detach();
		}

		#endregion Non-public methods...

		#region Component Designer generated code

		private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.Label labelTitle;
		private System.Windows.Forms.Label labelAudioDevice;
		private System.Windows.Forms.Label labelMicrophoneIsOn;

		private void InitializeComponent()
		{
			this.labelTitle = new System.Windows.Forms.Label();
			this.labelAudioDevice = new System.Windows.Forms.Label();
			this.labelMicrophoneIsOn = new System.Windows.Forms.Label();
			this.PanelMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// PanelMain
			// 
			this.PanelMain.Controls.Add(this.labelMicrophoneIsOn);
			this.PanelMain.Controls.Add(this.labelAudioDevice);
			this.PanelMain.Controls.Add(this.labelTitle);
			this.PanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.PanelMain.Size = new System.Drawing.Size(425, 93);
			// 
			// labelTitle
			// 
			this.labelTitle.AutoSize = true;
			this.labelTitle.Location = new System.Drawing.Point(3, 3);
			this.labelTitle.Name = "labelTitle";
			this.labelTitle.Size = new System.Drawing.Size(39, 13);
			this.labelTitle.TabIndex = 0;
			this.labelTitle.Text = "Debug";
			// 
			// labelAudioDevice
			// 
			this.labelAudioDevice.AutoSize = true;
			this.labelAudioDevice.Location = new System.Drawing.Point(3, 25);
			this.labelAudioDevice.Name = "labelAudioDevice";
			this.labelAudioDevice.Size = new System.Drawing.Size(103, 13);
			this.labelAudioDevice.TabIndex = 1;
			this.labelAudioDevice.Text = "No device acquired";
			// 
			// labelMicrophoneIsOn
			// 
			this.labelMicrophoneIsOn.AutoSize = true;
			this.labelMicrophoneIsOn.Location = new System.Drawing.Point(3, 47);
			this.labelMicrophoneIsOn.Name = "labelMicrophoneIsOn";
			this.labelMicrophoneIsOn.Size = new System.Drawing.Size(78, 13);
			this.labelMicrophoneIsOn.TabIndex = 2;
			this.labelMicrophoneIsOn.Text = "Microphone off";
			// 
			// UserControlAudioDeviceDebug
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "UserControlAudioDeviceDebug";
			this.Size = new System.Drawing.Size(425, 93);
			this.PanelMain.ResumeLayout(false);
			this.PanelMain.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion Component Designer generated code
	}
}
