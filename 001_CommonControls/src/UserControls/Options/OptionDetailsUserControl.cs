using System;
using System.Configuration;
using System.Diagnostics;
using System.Windows.Forms;
using CommonLibrary;

namespace CommonControls.UserControls.Options
{
	/// <summary>
	/// One page of the options tree. A page shows its settings in TableOptions, one row per
	/// setting, and loads, saves and restores the defaults of its own settings. This base page has
	/// no settings; its node text is DefaultTitle.
	/// </summary>
	public class OptionDetailsUserControl : UserControlBase
	{
		private const string className = "OptionDetailsUserControl";

		private TreeNode treeNodeDetails;
		protected TableLayoutPanel TableOptions;

		public OptionDetailsUserControl()
		{
			const string methodName = "::OptionDetailsUserControl";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			InitializeComponent();
		}

		/// <summary>
		/// The page's name in the options tree.
		/// </summary>
		public virtual string Title
		{
			get { return DefaultTitle; }
		}

		public string DefaultTitle
		{
			get { return StringResourceManager.GetString("StringOptions"); }
		}

		/// <summary>
		/// The page's node, made once with the page's title.
		/// </summary>
		public TreeNode TreeNodeDetails
		{
			get
			{
				if (treeNodeDetails == null)
				{
					treeNodeDetails = new TreeNode(Title);
				}
				return treeNodeDetails;
			}
		}

		/// <summary>
		/// Shows the stored settings in the page's controls.
		/// </summary>
		public virtual void LoadOptionSettings()
		{
		}

		/// <summary>
		/// Stores the page's controls in the settings and saves them.
		/// </summary>
		public virtual void SaveOptionSettings()
		{
		}

		/// <summary>
		/// Puts the page's settings back to their defaults, saves them and shows them.
		/// </summary>
		public virtual void RestoreDefaultOptionSettings()
		{
		}

		/// <summary>
		/// Adds a row: the label text on the left and the control on the right, or, without a
		/// label text, the control across the row.
		/// </summary>
		protected void AddOption(string labelText, Control control)
		{
			int row = TableOptions.RowCount++;
			TableOptions.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			if (labelText == null)
			{
				TableOptions.Controls.Add(control, 0, row);
				TableOptions.SetColumnSpan(control, 2);
				return;
			}
			Label label = new Label();
			label.AutoSize = true;
			label.Anchor = AnchorStyles.Left;
			label.Text = labelText;
			TableOptions.Controls.Add(label, 0, row);
			TableOptions.Controls.Add(control, 1, row);
		}

		/// <summary>
		/// Sets the named settings to the default values their settings class declares, saves
		/// them and shows them on the page.
		/// </summary>
		protected void RestoreDefaultSettings(ApplicationSettingsBase settings, params string[] names)
		{
			foreach (string name in names)
			{
				SettingsProperty property = settings.Properties[name];
				SettingsPropertyValue value = new SettingsPropertyValue(property);
				value.SerializedValue = property.DefaultValue;
				settings[name] = value.PropertyValue;
			}
			settings.Save();
			LoadOptionSettings();
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.TableOptions = new System.Windows.Forms.TableLayoutPanel();
			this.PanelMain.SuspendLayout();
			this.SuspendLayout();
			// 
			// PanelMain
			// 
			this.PanelMain.AutoScroll = true;
			this.PanelMain.Controls.Add(this.TableOptions);
			// 
			// TableOptions
			// 
			this.TableOptions.AutoSize = true;
			this.TableOptions.ColumnCount = 2;
			this.TableOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
			this.TableOptions.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.TableOptions.Dock = System.Windows.Forms.DockStyle.Top;
			this.TableOptions.Name = "TableOptions";
			this.TableOptions.RowCount = 0;
			this.TableOptions.TabIndex = 0;
			// 
			// OptionDetailsUserControl
			// 
			this.Name = "OptionDetailsUserControl";
			this.Size = new System.Drawing.Size(455, 357);
			this.PanelMain.ResumeLayout(false);
			this.PanelMain.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion
	}
}
