using System;
using System.Diagnostics;
using System.Windows.Forms;

using CommonControls.Forms;
using CommonLibrary;

namespace WelveVel
{
	/// <summary>
	/// The Options and Settings dialog: the options tree of OptionsUserControl. Its OK button
	/// saves every page, the normalizer pages into NAudio.DataManager, and closes with
	/// DialogResult.OK; Cancel closes without saving.
	/// </summary>
	public class FormOptions : DialogBase
	{
		private const string className = "FormOptions";

		private OptionsUserControl optionsUserControl;

		public FormOptions()
		{
			const string methodName = "::FormOptions";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.EventIdentifier.MethodEnter, className + methodName);

			InitializeComponent();
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.optionsUserControl = new WelveVel.OptionsUserControl();
			this.PanelMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// PanelMain
			// 
			this.PanelMain.Controls.Add(this.optionsUserControl);
			this.PanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
			// 
			// optionsUserControl
			// 
			this.optionsUserControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.optionsUserControl.Name = "optionsUserControl";
			this.optionsUserControl.TabIndex = 0;
			// 
			// FormOptions
			// 
			this.ClientSize = new System.Drawing.Size(744, 409);
			this.Name = "FormOptions";
			this.Text = "Options and Settings";
			this.PanelMain.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
