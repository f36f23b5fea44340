namespace WelveVel
{
    partial class UserControlAbout
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

		private System.Windows.Forms.Button buttonOpenTraceLogFolder;
		private System.Windows.Forms.Button buttonOpenSettingsFolder;
        private System.Windows.Forms.CheckBox checkBoxShowAdvancedOptions;
        private System.Windows.Forms.Panel panelBottom;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			this.buttonOpenTraceLogFolder = new System.Windows.Forms.Button();
			this.buttonOpenSettingsFolder = new System.Windows.Forms.Button();
            this.checkBoxShowAdvancedOptions = new System.Windows.Forms.CheckBox();
            this.panelBottom = new System.Windows.Forms.Panel();
            this.PanelMain.SuspendLayout();
            this.panelBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // PanelTable
            // 
            this.PanelTable.Dock = System.Windows.Forms.DockStyle.Top;
            this.PanelTable.Size = new System.Drawing.Size(425, 341);
            // 
            // PanelMain
            // 
            this.PanelMain.Controls.Add(this.panelBottom);
            this.PanelMain.Margin = new System.Windows.Forms.Padding(5);
            this.PanelMain.Size = new System.Drawing.Size(425, 369);
            this.PanelMain.Controls.SetChildIndex(this.panelBottom, 0);
            this.PanelMain.Controls.SetChildIndex(this.PanelTable, 0);
            // 
            // buttonOpenTraceLogFolder
            // 
            this.buttonOpenTraceLogFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOpenTraceLogFolder.Location = new System.Drawing.Point(160, 3);
            this.buttonOpenTraceLogFolder.Name = "buttonOpenTraceLogFolder";
            this.buttonOpenTraceLogFolder.Size = new System.Drawing.Size(128, 23);
			this.buttonOpenTraceLogFolder.TabIndex = 5;
			this.buttonOpenTraceLogFolder.Text = "Open Trace Log Folder";
			this.buttonOpenTraceLogFolder.UseVisualStyleBackColor = true;
			this.buttonOpenTraceLogFolder.Visible = false;
			this.buttonOpenTraceLogFolder.VisibleChanged += new System.EventHandler(this.buttonOpenTraceLogFolder_VisibleChanged);
			this.buttonOpenTraceLogFolder.Click += new System.EventHandler(this.buttonOpenTraceLogFolder_Click);
			// 
            // buttonOpenSettingsFolder
            // 
			this.buttonOpenSettingsFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOpenSettingsFolder.Location = new System.Drawing.Point(294, 3);
            this.buttonOpenSettingsFolder.Name = "buttonOpenSettingsFolder";
            this.buttonOpenSettingsFolder.Size = new System.Drawing.Size(128, 23);
			this.buttonOpenSettingsFolder.TabIndex = 6;
			this.buttonOpenSettingsFolder.Text = "Open Settings Folder";
            this.buttonOpenSettingsFolder.UseVisualStyleBackColor = true;
            this.buttonOpenSettingsFolder.Visible = false;
			this.buttonOpenSettingsFolder.Click += new System.EventHandler(this.buttonOpenSettingsFolder_Click);
			// 
            // checkBoxShowAdvancedOptions
            // 
            this.checkBoxShowAdvancedOptions.AutoSize = true;
            this.checkBoxShowAdvancedOptions.Location = new System.Drawing.Point(3, 7);
            this.checkBoxShowAdvancedOptions.Name = "checkBoxShowAdvancedOptions";
            this.checkBoxShowAdvancedOptions.Size = new System.Drawing.Size(144, 17);
            this.checkBoxShowAdvancedOptions.TabIndex = 4;
            this.checkBoxShowAdvancedOptions.Text = "Show Advanced Options";
            this.checkBoxShowAdvancedOptions.UseVisualStyleBackColor = true;
            this.checkBoxShowAdvancedOptions.Visible = false;
            this.checkBoxShowAdvancedOptions.CheckedChanged += new System.EventHandler(this.checkBoxShowAdvancedOptions_CheckedChanged);
            // 
            // panelBottom
            // 
            this.panelBottom.Controls.Add(this.buttonOpenSettingsFolder);
            this.panelBottom.Controls.Add(this.buttonOpenTraceLogFolder);
            this.panelBottom.Controls.Add(this.checkBoxShowAdvancedOptions);
            this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelBottom.Location = new System.Drawing.Point(0, 340);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new System.Drawing.Size(425, 29);
            this.panelBottom.TabIndex = 7;
            // 
            // UserControlAbout
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "UserControlAbout";
            this.Size = new System.Drawing.Size(425, 369);
            this.PanelMain.ResumeLayout(false);
            this.panelBottom.ResumeLayout(false);
            this.panelBottom.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

    }
}
