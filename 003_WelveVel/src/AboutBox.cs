/*
 * Builds the About dialog in DialogBase's PanelMain: the about control fills the panel above a
 * bottom-docked, right-to-left button row. OK is both accept and cancel button, so Enter and
 * Escape each close the dialog with DialogResult.OK.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

using CommonControls.Forms;
using CommonLibrary;

namespace WelveVel
{
	/// <summary>
	/// The About dialog: the program's UserControlAbout and an OK button.
	/// </summary>
	public class AboutBox : DialogBase
	{
		private const string className = "AboutBox";

		private UserControlAbout userControlAbout;
		private FlowLayoutPanel panelButtons;
		private Button buttonOk;

		public AboutBox()
		{
			const string methodName = "::AboutBox";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIdentifier.MethodEnter, className + methodName);

			InitializeComponent();
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.userControlAbout = new WelveVel.UserControlAbout();
			this.panelButtons = new System.Windows.Forms.FlowLayoutPanel();
			this.buttonOk = new System.Windows.Forms.Button();
			this.PanelMain.SuspendLayout();
			this.panelButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// PanelMain
			// 
			this.PanelMain.Controls.Add(this.userControlAbout);
			this.PanelMain.Controls.Add(this.panelButtons);
			this.PanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
			// 
			// userControlAbout
			// 
			this.userControlAbout.Dock = System.Windows.Forms.DockStyle.Fill;
			this.userControlAbout.Name = "userControlAbout";
			this.userControlAbout.TabIndex = 1;
			// 
			// panelButtons
			// 
			this.panelButtons.AutoSize = true;
			this.panelButtons.Controls.Add(this.buttonOk);
			this.panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelButtons.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
			this.panelButtons.Name = "panelButtons";
			this.panelButtons.TabIndex = 0;
			// 
			// buttonOk
			// 
			this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Size = new System.Drawing.Size(75, 23);
			this.buttonOk.TabIndex = 0;
			this.buttonOk.Text = "OK";
			this.buttonOk.UseVisualStyleBackColor = true;
			// 
			// AboutBox
			// 
			this.AcceptButton = this.buttonOk;
			this.CancelButton = this.buttonOk;
			this.ClientSize = new System.Drawing.Size(435, 409);
			this.Name = "AboutBox";
			this.Text = "About";
			this.panelButtons.ResumeLayout(false);
			this.PanelMain.ResumeLayout(false);
			this.PanelMain.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
