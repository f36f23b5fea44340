using System.Windows.Forms;

namespace CommonControls.Forms
{
	/// <summary>
	/// The layout the small entry dialogs share: a caption and a field per row, OK and Cancel
	/// below, filling the dialog's main panel.
	/// </summary>
	internal static class DialogFields
	{
		/// <summary>
		/// Fills panelMain; Cancel closes the dialog, what OK does is left to the dialog. Returns
		/// the OK button.
		/// </summary>
		internal static Button Fill(Form dialog, Panel panelMain, string[] captions, Control[] fields)
		{
			TableLayoutPanel tableLayoutPanel = new TableLayoutPanel();
			tableLayoutPanel.Name = "tableLayoutPanel";
			tableLayoutPanel.ColumnCount = 2;
			tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			tableLayoutPanel.Dock = DockStyle.Fill;
			tableLayoutPanel.Padding = new Padding(6);
			for (int row = 0; row < fields.Length; row++)
			{
				Label label = new Label();
				label.AutoSize = true;
				label.Anchor = AnchorStyles.Left;
				label.Text = captions[row];
				fields[row].Dock = DockStyle.Fill;
				tableLayoutPanel.Controls.Add(label, 0, row);
				tableLayoutPanel.Controls.Add(fields[row], 1, row);
			}

			Button buttonOk = new Button();
			buttonOk.Name = "buttonOk";
			buttonOk.Text = StringResourceManager.Instance.OK;
			Button buttonCancel = new Button();
			buttonCancel.Name = "buttonCancel";
			buttonCancel.Text = StringResourceManager.Instance.Cancel;
			buttonCancel.DialogResult = DialogResult.Cancel;
			FlowLayoutPanel buttons = new FlowLayoutPanel();
			buttons.FlowDirection = FlowDirection.RightToLeft;
			buttons.Dock = DockStyle.Fill;
			buttons.AutoSize = true;
			buttons.Controls.Add(buttonCancel);
			buttons.Controls.Add(buttonOk);
			tableLayoutPanel.Controls.Add(buttons, 0, fields.Length);
			tableLayoutPanel.SetColumnSpan(buttons, 2);

			panelMain.Dock = DockStyle.Fill;
			panelMain.Controls.Add(tableLayoutPanel);
			dialog.AcceptButton = buttonOk;
			dialog.CancelButton = buttonCancel;
			return buttonOk;
		}
	}
}
