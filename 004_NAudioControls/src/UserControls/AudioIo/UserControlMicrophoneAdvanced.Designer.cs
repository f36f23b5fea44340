namespace NAudioControls.UserControls.AudioIo
{
    partial class UserControlMicrophoneAdvanced
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.comboBoxCompressionType = new System.Windows.Forms.ComboBox();
            this.comboBoxMicrophoneSampleRate = new System.Windows.Forms.ComboBox();
            this.PanelMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // PanelMain
            // 
            this.PanelMain.Controls.Add( this.comboBoxMicrophoneSampleRate );
            this.PanelMain.Controls.Add( this.comboBoxCompressionType );
            this.PanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PanelMain.Size = new System.Drawing.Size( 297, 21 );
            this.PanelMain.TabIndex = 0;
            // 
            // comboBoxCompressionType
            // 
            this.comboBoxCompressionType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxCompressionType.FormattingEnabled = true;
            this.comboBoxCompressionType.Location = new System.Drawing.Point( 0, 0 );
            this.comboBoxCompressionType.Margin = new System.Windows.Forms.Padding( 0, 0, 3, 0 );
            this.comboBoxCompressionType.Name = "comboBoxCompressionType";
            this.comboBoxCompressionType.Size = new System.Drawing.Size( 182, 21 );
            this.comboBoxCompressionType.TabIndex = 1;
            this.comboBoxCompressionType.SelectedIndexChanged += new System.EventHandler( this.comboBoxCompressionType_SelectedIndexChanged );
            // 
            // comboBoxMicrophoneSampleRate
            // 
            this.comboBoxMicrophoneSampleRate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxMicrophoneSampleRate.FormattingEnabled = true;
            this.comboBoxMicrophoneSampleRate.Location = new System.Drawing.Point( 188, 0 );
            this.comboBoxMicrophoneSampleRate.Margin = new System.Windows.Forms.Padding( 3, 0, 0, 0 );
            this.comboBoxMicrophoneSampleRate.Name = "comboBoxMicrophoneSampleRate";
            this.comboBoxMicrophoneSampleRate.Size = new System.Drawing.Size( 109, 21 );
            this.comboBoxMicrophoneSampleRate.TabIndex = 2;
            // 
            // UserControlMicrophoneAdvanced
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "UserControlMicrophoneAdvanced";
            this.Size = new System.Drawing.Size( 297, 21 );
            this.PanelMain.ResumeLayout( false );
            this.ResumeLayout( false );
        }

        #endregion

        private System.Windows.Forms.ComboBox comboBoxCompressionType;
        private System.Windows.Forms.ComboBox comboBoxMicrophoneSampleRate;
    }
}
