using NAudioControls.UserControls.AudioIo;

namespace NAudioControls.UserControls.AudioIo
{
	public partial class UserControlAudioOutputSettings
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
			dispose();
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			labelAudioDevice = new System.Windows.Forms.Label();
			comboBoxAudioDevice = new System.Windows.Forms.ComboBox();
			labelXpAudioInput = new System.Windows.Forms.Label();
			comboBoxXpAudioInput = new System.Windows.Forms.ComboBox();
			labelAdvanced = new System.Windows.Forms.Label();
			labelTitle = new System.Windows.Forms.Label();
			userControlAudioDeviceAdvanced = new UserControlMicrophoneAdvanced();
			userControlAudioDeviceDebug = new UserControlAudioDeviceDebug();
			PanelMain.SuspendLayout();
			SuspendLayout();
			// 
			// PanelMain
			// 
			PanelMain.Controls.Add(userControlAudioDeviceDebug);
			PanelMain.Controls.Add(labelTitle);
			PanelMain.Controls.Add(labelAdvanced);
			PanelMain.Controls.Add(userControlAudioDeviceAdvanced);
			PanelMain.Controls.Add(labelXpAudioInput);
			PanelMain.Controls.Add(comboBoxXpAudioInput);
			PanelMain.Controls.Add(comboBoxAudioDevice);
			PanelMain.Controls.Add(labelAudioDevice);
			PanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
			PanelMain.Size = new System.Drawing.Size(387, 184);
			// 
			// labelAudioDevice
			// 
			labelAudioDevice.AutoSize = true;
			labelAudioDevice.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,
			                                                +0);
			labelAudioDevice.Location = new System.Drawing.Point(8, 25);
			labelAudioDevice.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			labelAudioDevice.Name = "labelAudioDevice";
			labelAudioDevice.Size = new System.Drawing.Size(71, 13);
			labelAudioDevice.TabIndex = 4;
			labelAudioDevice.Text = "Audio Device";
			// 
			// comboBoxAudioDevice
			// 
			comboBoxAudioDevice.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			comboBoxAudioDevice.FormattingEnabled = true;
			comboBoxAudioDevice.Location = new System.Drawing.Point(85, 23);
			comboBoxAudioDevice.Name = "comboBoxMicrophone";
			comboBoxAudioDevice.Size = new System.Drawing.Size(297, 21);
			comboBoxAudioDevice.TabIndex = 5;
			comboBoxAudioDevice.SelectedIndexChanged += comboBoxAudioDevice_SelectedIndexChanged;
			// 
			// labelXpAudioInput
			// 
			labelXpAudioInput.AutoSize = true;
			labelXpAudioInput.Enabled = false;
			labelXpAudioInput.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,
			                                                 +0);
			labelXpAudioInput.Location = new System.Drawing.Point(16, 53);
			labelXpAudioInput.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			labelXpAudioInput.Name = "labelXpAudioInput";
			labelXpAudioInput.Size = new System.Drawing.Size(61, 13);
			labelXpAudioInput.TabIndex = 6;
			labelXpAudioInput.Text = "Audio Input";
			labelXpAudioInput.Visible = false;
			// 
			// comboBoxXpAudioInput
			// 
			comboBoxXpAudioInput.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			comboBoxXpAudioInput.Enabled = false;
			comboBoxXpAudioInput.FormattingEnabled = true;
			comboBoxXpAudioInput.Location = new System.Drawing.Point(85, 50);
			comboBoxXpAudioInput.Name = "comboBoxXpAudioInput";
			comboBoxXpAudioInput.Size = new System.Drawing.Size(297, 21);
			comboBoxXpAudioInput.TabIndex = 7;
			comboBoxXpAudioInput.Visible = false;
			comboBoxXpAudioInput.SelectedIndexChanged += comboBoxXpAudioInput_SelectedIndexChanged;
			// 
			// labelAdvanced
			// 
			labelAdvanced.AutoSize = true;
			labelAdvanced.Font = new System.Drawing.Font("Microsoft Sans Serif", 7.8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,
			                                             +0);
			labelAdvanced.Location = new System.Drawing.Point(23, 78);
			labelAdvanced.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			labelAdvanced.Name = "labelAdvanced";
			labelAdvanced.Size = new System.Drawing.Size(56, 13);
			labelAdvanced.TabIndex = 8;
			labelAdvanced.Text = "Advanced";
			// 
			// labelTitle
			// 
			labelTitle.AutoSize = true;
			labelTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point,
			                                          +0);
			labelTitle.Location = new System.Drawing.Point(4, 3);
			labelTitle.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
			labelTitle.Name = "labelTitle";
			labelTitle.Size = new System.Drawing.Size(91, 17);
			labelTitle.TabIndex = 1;
			labelTitle.Text = "Audio Output";
			// 
			// userControlAudioDeviceAdvanced
			// 
			userControlAudioDeviceAdvanced.BackColor = System.Drawing.Color.Transparent;
			userControlAudioDeviceAdvanced.Location = new System.Drawing.Point(85, 75);
			userControlAudioDeviceAdvanced.Margin = new System.Windows.Forms.Padding(1);
			userControlAudioDeviceAdvanced.Name = "userControlAudioDeviceAdvanced";
			userControlAudioDeviceAdvanced.Size = new System.Drawing.Size(297, 21);
			userControlAudioDeviceAdvanced.TabIndex = 9;
			// 
			// userControlAudioDeviceDebug
			// 
			userControlAudioDeviceDebug.BackColor = System.Drawing.Color.Transparent;
			userControlAudioDeviceDebug.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			userControlAudioDeviceDebug.Location = new System.Drawing.Point(7, 98);
			userControlAudioDeviceDebug.Margin = new System.Windows.Forms.Padding(1);
			userControlAudioDeviceDebug.Name = "userControlMicrophoneDebug";
			userControlAudioDeviceDebug.Size = new System.Drawing.Size(375, 81);
			userControlAudioDeviceDebug.TabIndex = 10;
			userControlAudioDeviceDebug.Title = "Debug";
			userControlAudioDeviceDebug.Visible = false;
			// 
			// UserControlAudioOutputSettings
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			Margin = new System.Windows.Forms.Padding(0);
			MinimumSize = new System.Drawing.Size(387, 180);
			Name = "UserControlAudioOutputSettings";
			Size = new System.Drawing.Size(387, 184);
			PanelMain.ResumeLayout(false);
			PanelMain.PerformLayout();
			ResumeLayout(false);
		}

		#endregion
	}
}
