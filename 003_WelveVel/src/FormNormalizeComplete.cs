using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using DBG = CommonLibrary.Debugging;

namespace WelveVel
{
	/// <summary>
	/// Tells that normalizing finished and in which folder the normalized file is, with a "show
	/// this dialog" check box.
	/// </summary>
	public class FormNormalizeComplete : Form
	{
		/// <summary> The class name of this object. </summary>
		private const string className = "FormNormalizeComplete";

		private Label labelFolder;
		private CheckBox checkBoxShowThisDialog;

		public FormNormalizeComplete()
		{
			const string methodName = className + "::FormNormalizeComplete";

			DBG.TRACE_EVENT
			(
				TraceEventType.Verbose,
				DBG.TRACE_MSGTYPE.METHOD_ENTER,
				methodName
			);

			InitializeComponent();
		}

		/// <summary>
		/// The folder that holds the normalized file.
		/// </summary>
		public string NormalizedFilePath
		{
			set { this.labelFolder.Text = value; }
		}

		/// <summary>
		/// The "show this dialog" check box: cleared, the dialog is not shown again.
		/// </summary>
		public bool ShowThisDialog
		{
			get { return this.checkBoxShowThisDialog.Checked; }
			set { this.checkBoxShowThisDialog.Checked = value; }
		}

		private void InitializeComponent()
		{
			TableLayoutPanel table = new TableLayoutPanel();
			Label labelMessage = new Label();
			Button buttonOk = new Button();
			this.labelFolder = new Label();
			this.checkBoxShowThisDialog = new CheckBox();
			this.SuspendLayout();

			table.AutoSize = true;
			table.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			table.ColumnCount = 1;
			table.Dock = DockStyle.Fill;
			table.Padding = new Padding(10);

			labelMessage.AutoSize = true;
			labelMessage.Name = "labelMessage";
			labelMessage.Text = "Normalizing finished. The normalized file is in:";
			table.Controls.Add(labelMessage, 0, 0);

			this.labelFolder.AutoSize = true;
			this.labelFolder.MaximumSize = new Size(600, 0);
			this.labelFolder.Name = "labelFolder";
			table.Controls.Add(this.labelFolder, 0, 1);

			this.checkBoxShowThisDialog.AutoSize = true;
			this.checkBoxShowThisDialog.Checked = true;
			this.checkBoxShowThisDialog.Name = "checkBoxShowThisDialog";
			this.checkBoxShowThisDialog.Text = "Show this dialog";
			table.Controls.Add(this.checkBoxShowThisDialog, 0, 2);

			buttonOk.Anchor = AnchorStyles.Right;
			buttonOk.DialogResult = DialogResult.OK;
			buttonOk.Name = "buttonOK";
			buttonOk.Text = "OK";
			table.Controls.Add(buttonOk, 0, 3);

			this.AcceptButton = buttonOk;
			this.CancelButton = buttonOk;
			this.AutoSize = true;
			this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.Controls.Add(table);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = className;
			this.ShowInTaskbar = false;
			this.Text = "Normalizing Complete";
			this.ResumeLayout(true);
		}
	}
}
