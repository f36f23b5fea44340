/*
 * Lays out the common frame of every effect panel as a two-column table. The bold switch and the
 * description sit in the first two rows and span both columns. Below them, derived panels add one
 * label-and-control row per value by calling AddValue from their own InitializeComponent, after
 * this constructor has built the table. Changes from the switch and from each number box all pass
 * through OnPropertyChanged, so a listener gets one PropertyChanged stream per panel.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using CommonLibrary;

namespace NAudioControls.UserControls.Dsp
{
	/// <summary>
	/// Base of the effect panels: a check box that switches the effect and carries its name, the
	/// effect's description and one row per value. Every change of the switch or of a value raises
	/// PropertyChanged with the property's name.
	/// </summary>
	public class EffectBaseUserControl : CommonControls.UserControls.UserControlBase, INotifyPropertyChanged
	{
		private const string className = "EffectBaseUserControl";

		private TableLayoutPanel tableLayoutPanelEffect;
		private CheckBox checkBoxEffectEnabled;
		private Label labelEffectDescription;

		public event PropertyChangedEventHandler PropertyChanged;

		public EffectBaseUserControl()
		{
			const string methodName = "::EffectBaseUserControl";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			InitializeComponent();
		}

		[Description("Indicates whether this effect is enabled.")]
		[Category("Values")]
		public bool EffectEnabled
		{
			get { return checkBoxEffectEnabled.Checked; }
			// Setting Checked to its current value raises no CheckedChanged, so only a real change
			// reports EffectEnabled.
			set { checkBoxEffectEnabled.Checked = value; }
		}

		[Description("The name of the effect.")]
		[Category("Values")]
		public string EffectName
		{
			get { return checkBoxEffectEnabled.Text; }
			set { checkBoxEffectEnabled.Text = value; }
		}

		[Description("What the effect does.")]
		[Category("Values")]
		public string EffectDescription
		{
			get { return labelEffectDescription.Text; }
			set { labelEffectDescription.Text = value; }
		}

		protected void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Adds a row with the label text and the control.
		/// </summary>
		protected void AddValue(string labelText, Control control)
		{
			// Post-increment returns the old count, which is the new row's index. The first value
			// lands in row 2, under the switch and the description, and RowCount becomes 3. The
			// added AutoSize style keeps that row as tall as its content.
			int row = tableLayoutPanelEffect.RowCount++;
			tableLayoutPanelEffect.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			Label label = new Label();
			label.AutoSize = true;
			label.Anchor = AnchorStyles.Left;
			label.Text = labelText;
			tableLayoutPanelEffect.Controls.Add(label, 0, row);
			tableLayoutPanelEffect.Controls.Add(control, 1, row);
		}

		/// <summary>
		/// Adds a row with a number box whose changes raise PropertyChanged for propertyName.
		/// </summary>
		protected NumericUpDown AddValue(string labelText, string propertyName, decimal minimum, decimal maximum, int decimalPlaces, decimal increment)
		{
			NumericUpDown numericUpDown = new NumericUpDown();
			numericUpDown.Name = "numericUpDown" + propertyName;
			numericUpDown.Minimum = minimum;
			numericUpDown.Maximum = maximum;
			numericUpDown.DecimalPlaces = decimalPlaces;
			numericUpDown.Increment = increment;
			// The lambda captures propertyName, so each box reports its own name; ValueChanged
			// fires only when Value actually changes.
			numericUpDown.ValueChanged += (sender, e) => OnPropertyChanged(propertyName);
			AddValue(labelText, numericUpDown);
			return numericUpDown;
		}

		private void checkBoxEffectEnabled_CheckedChanged(object sender, EventArgs e)
		{
			OnPropertyChanged("EffectEnabled");
		}

		#region Component Designer generated code

		/// <summary>
		/// The table's minimum width of 400 keeps the panel at least that wide. The description's
		/// maximum size of 400 by 0 makes it wrap at 400 and grow downward without a height limit.
		/// </summary>
		private void InitializeComponent()
		{
			this.tableLayoutPanelEffect = new System.Windows.Forms.TableLayoutPanel();
			this.checkBoxEffectEnabled = new System.Windows.Forms.CheckBox();
			this.labelEffectDescription = new System.Windows.Forms.Label();
			this.PanelMain.SuspendLayout();
			this.tableLayoutPanelEffect.SuspendLayout();
			this.SuspendLayout();
			// 
			// PanelMain
			// 
			// Not docked, so the panel's size is what this control sizes itself to.
			this.PanelMain.AutoSize = true;
			this.PanelMain.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.PanelMain.Dock = System.Windows.Forms.DockStyle.None;
			this.PanelMain.Controls.Add(this.tableLayoutPanelEffect);
			// 
			// tableLayoutPanelEffect
			// 
			this.tableLayoutPanelEffect.AutoSize = true;
			this.tableLayoutPanelEffect.ColumnCount = 2;
			this.tableLayoutPanelEffect.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
			this.tableLayoutPanelEffect.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanelEffect.Controls.Add(this.checkBoxEffectEnabled, 0, 0);
			this.tableLayoutPanelEffect.Controls.Add(this.labelEffectDescription, 0, 1);
			this.tableLayoutPanelEffect.SetColumnSpan(this.checkBoxEffectEnabled, 2);
			this.tableLayoutPanelEffect.SetColumnSpan(this.labelEffectDescription, 2);
			this.tableLayoutPanelEffect.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanelEffect.MinimumSize = new System.Drawing.Size(400, 0);
			this.tableLayoutPanelEffect.Name = "tableLayoutPanelEffect";
			this.tableLayoutPanelEffect.RowCount = 2;
			this.tableLayoutPanelEffect.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
			this.tableLayoutPanelEffect.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
			this.tableLayoutPanelEffect.TabIndex = 0;
			// 
			// checkBoxEffectEnabled
			// 
			this.checkBoxEffectEnabled.AutoSize = true;
			this.checkBoxEffectEnabled.Font = new System.Drawing.Font(this.Font, System.Drawing.FontStyle.Bold);
			this.checkBoxEffectEnabled.Name = "checkBoxEffectEnabled";
			this.checkBoxEffectEnabled.TabIndex = 0;
			this.checkBoxEffectEnabled.CheckedChanged += new System.EventHandler(this.checkBoxEffectEnabled_CheckedChanged);
			// 
			// labelEffectDescription
			// 
			this.labelEffectDescription.AutoSize = true;
			this.labelEffectDescription.MaximumSize = new System.Drawing.Size(400, 0);
			this.labelEffectDescription.Name = "labelEffectDescription";
			// 
			// EffectBaseUserControl
			// 
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.Name = "EffectBaseUserControl";
			this.Size = new System.Drawing.Size(420, 80);
			this.tableLayoutPanelEffect.ResumeLayout(false);
			this.tableLayoutPanelEffect.PerformLayout();
			this.PanelMain.ResumeLayout(false);
			this.PanelMain.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
