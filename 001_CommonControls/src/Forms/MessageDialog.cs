using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using CommonLibrary;

namespace CommonControls.Forms
{
	/// <summary>
	/// A message box as a form: icon, message, the buttons of a MessageBoxButtons value and, on
	/// request, a "show this dialog" check box.
	/// </summary>
	public class MessageDialog : Form
	{
		private const string className = "MessageDialog";

		private CheckBox checkBoxShowThisDialog;

		public MessageDialog(string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
			: this(message, caption, buttons, icon, false)
		{
		}

		/// <param name="showCheckBox">Shows the "show this dialog" check box, checked.</param>
		public MessageDialog(string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, bool showCheckBox)
		{
			const string methodName = "::MessageDialog";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceMessages.Enter, className + methodName + ": " + caption);

			InitializeComponent(message, caption, buttons, icon, showCheckBox);
		}

		/// <summary>
		/// The state of the "show this dialog" check box; true when it is not shown.
		/// </summary>
		public bool ShowThisDialog
		{
			// The check box always exists and starts checked, so this stays true unless the user
			// unchecks a visible box.
			get { return checkBoxShowThisDialog.Checked; }
		}

		private static Icon getIcon(MessageBoxIcon icon)
		{
			switch (icon)
			{
				case MessageBoxIcon.Error: return SystemIcons.Error;
				case MessageBoxIcon.Warning: return SystemIcons.Warning;
				case MessageBoxIcon.Question: return SystemIcons.Question;
				case MessageBoxIcon.Information: return SystemIcons.Information;
				// Any other value, such as None, gives no icon, and the picture box is then
				// hidden.
				default: return null;
			}
		}

		private static DialogResult[] getResults(MessageBoxButtons buttons)
		{
			switch (buttons)
			{
				case MessageBoxButtons.OKCancel: return new[] { DialogResult.OK, DialogResult.Cancel };
				case MessageBoxButtons.AbortRetryIgnore: return new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore };
				case MessageBoxButtons.YesNoCancel: return new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
				case MessageBoxButtons.YesNo: return new[] { DialogResult.Yes, DialogResult.No };
				case MessageBoxButtons.RetryCancel: return new[] { DialogResult.Retry, DialogResult.Cancel };
				// OK, and any value not listed above, gives a single OK button, which then serves
				// as both accept and cancel button.
				default: return new[] { DialogResult.OK };
			}
		}

		/// <summary>
		/// Buttons are added last to first into a right-to-left flow, so they appear left to right
		/// in result order; for OKCancel, Cancel is added first and sits rightmost, and the first
		/// result becomes the AcceptButton.
		/// </summary>
		private void InitializeComponent(string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, bool showCheckBox)
		{
			TableLayoutPanel table = new TableLayoutPanel();
			PictureBox pictureBoxIcon = new PictureBox();
			Label labelMessage = new Label();
			FlowLayoutPanel panelButtons = new FlowLayoutPanel();
			checkBoxShowThisDialog = new CheckBox();
			SuspendLayout();

			table.AutoSize = true;
			table.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			table.ColumnCount = 2;
			table.Dock = DockStyle.Fill;
			table.Padding = new Padding(10);

			Icon image = getIcon(icon);
			pictureBoxIcon.Size = new Size(32, 32);
			pictureBoxIcon.Image = (image == null) ? null : image.ToBitmap();
			pictureBoxIcon.Visible = (image != null);
			table.Controls.Add(pictureBoxIcon, 0, 0);

			labelMessage.AutoSize = true;
			labelMessage.MaximumSize = new Size(600, 0);
			labelMessage.Name = "labelMessage";
			labelMessage.Text = message;
			table.Controls.Add(labelMessage, 1, 0);

			checkBoxShowThisDialog.AutoSize = true;
			checkBoxShowThisDialog.Checked = true;
			checkBoxShowThisDialog.Name = "checkBoxShowThisDialog";
			checkBoxShowThisDialog.Text = "Show this dialog";
			checkBoxShowThisDialog.Visible = showCheckBox;
			table.Controls.Add(checkBoxShowThisDialog, 1, 1);

			panelButtons.AutoSize = true;
			panelButtons.Anchor = AnchorStyles.Right;
			panelButtons.FlowDirection = FlowDirection.RightToLeft;
			panelButtons.WrapContents = false;
			DialogResult[] results = getResults(buttons);
			for (int i = results.Length - 1; i >= 0; i--)
			{
				Button button = new Button();
				button.DialogResult = results[i];
				button.Name = "button" + results[i];
				button.Text = results[i].ToString();
				panelButtons.Controls.Add(button);
				if (i == 0) AcceptButton = button;
				if (results[i] == DialogResult.Cancel || results[i] == DialogResult.No || results.Length == 1) CancelButton = button;
			}
			table.Controls.Add(panelButtons, 1, 2);

			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			Controls.Add(table);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = className;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			Text = caption;
			ResumeLayout(true);
		}
	}
}
