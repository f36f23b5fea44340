using System.Drawing;
using System.Windows.Forms;

namespace CommonControls.Forms
{
	/// <summary>
	/// A progress window from 0 to countFinal, with a Cancel button when the work may be aborted.
	/// </summary>
	public class DialogProgress : Form
	{
		private ProgressBar progressBar;

		public DialogProgress(string title, bool allowAbort, int countFinal)
		{
			progressBar = new ProgressBar();
			progressBar.Dock = DockStyle.Top;
			progressBar.Maximum = countFinal;
			Controls.Add(progressBar);

			if (allowAbort)
			{
				Button buttonCancel = new Button();
				buttonCancel.DialogResult = DialogResult.Cancel;
				buttonCancel.Dock = DockStyle.Bottom;
				buttonCancel.Text = "Cancel";
				Controls.Add(buttonCancel);
				CancelButton = buttonCancel;
			}

			ClientSize = new Size(300, allowAbort ? 60 : 30);
			ControlBox = false;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			Text = title;
		}
	}
}
