using System;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using CommonLibrary;

namespace CommonControls.UserControls
{
	/// <summary>
	/// About panel: title, version, description, product, copyright and company, read from the
	/// assembly attributes through the GetAssembly*Attribute methods, which a program's own about
	/// control overrides to name its own assembly.
	/// </summary>
	public class UserControlAbout : UserControlBase
	{
		private const string className = "UserControlAbout";

		protected TableLayoutPanel PanelTable;
		private Label labelTitle;
		private Label labelVersion;
		private Label labelDescription;
		private Label labelProduct;
		private Label labelCopyright;
		private Label labelCompany;

		public UserControlAbout()
		{
			const string methodName = "::UserControlAbout";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			InitializeComponent();
		}

		#region Assembly attributes

		/// <summary>
		/// Each getter reads the attribute of the assembly that declares this control's type, and
		/// gives an empty string when the attribute is missing.
		/// </summary>
		protected virtual string GetAssemblyTitleAttribute()
		{
			// GetType() gives the runtime type, so a control derived in another assembly reads
			// that assembly's attributes even without overriding.
			AssemblyTitleAttribute attribute = getAttribute<AssemblyTitleAttribute>();
			return (attribute == null) ? string.Empty : attribute.Title;
		}

		protected virtual string GetAssemblyVersionAttribute()
		{
			// This getter reads the version from the assembly name instead of from an attribute,
			// and Version.ToString prints each of its parts, such as 1.2.0.0.
			return GetType().Assembly.GetName().Version.ToString();
		}

		protected virtual string GetAssemblyDescriptionAttribute()
		{
			AssemblyDescriptionAttribute attribute = getAttribute<AssemblyDescriptionAttribute>();
			return (attribute == null) ? string.Empty : attribute.Description;
		}

		protected virtual string GetAssemblyProductAttribute()
		{
			AssemblyProductAttribute attribute = getAttribute<AssemblyProductAttribute>();
			return (attribute == null) ? string.Empty : attribute.Product;
		}

		protected virtual string GetAssemblyCopyrightAttribute()
		{
			AssemblyCopyrightAttribute attribute = getAttribute<AssemblyCopyrightAttribute>();
			return (attribute == null) ? string.Empty : attribute.Copyright;
		}

		protected virtual string GetAssemblyCompanyAttribute()
		{
			AssemblyCompanyAttribute attribute = getAttribute<AssemblyCompanyAttribute>();
			return (attribute == null) ? string.Empty : attribute.Company;
		}

		private T getAttribute<T>() where T : Attribute
		{
			// Only the first matching attribute is used, and the false for inheritance has no
			// effect on assembly attributes.
			object[] attributes = GetType().Assembly.GetCustomAttributes(typeof(T), false);
			return (attributes.Length == 0) ? null : (T)attributes[0];
		}

		#endregion Assembly attributes

		/// <summary>
		/// The texts are filled in when the control loads, after the deriving control is built.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			const string methodName = "::OnLoad";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE_STARTING_POINT, className + methodName);

			// base.OnLoad raises the Load event first, so Load handlers run before the label texts
			// are set.
			base.OnLoad(e);

			labelTitle.Text = GetAssemblyTitleAttribute();
			labelVersion.Text = StringResourceManager.GetString("StringVersion") + " " + GetAssemblyVersionAttribute();
			labelDescription.Text = GetAssemblyDescriptionAttribute();
			labelProduct.Text = GetAssemblyProductAttribute();
			labelCopyright.Text = GetAssemblyCopyrightAttribute();
			labelCompany.Text = GetAssemblyCompanyAttribute();
		}

		#region Component Designer generated code

		/// <summary>
		/// Each label auto-sizes with a maximum width of 400 and no height limit, so long text
		/// wraps onto more lines, and each label adds one AutoSize row, matching RowCount 6. The
		/// title uses 12-point bold in the control's own font family.
		/// </summary>
		private void InitializeComponent()
		{
			this.PanelTable = new System.Windows.Forms.TableLayoutPanel();
			this.labelTitle = new System.Windows.Forms.Label();
			this.labelVersion = new System.Windows.Forms.Label();
			this.labelDescription = new System.Windows.Forms.Label();
			this.labelProduct = new System.Windows.Forms.Label();
			this.labelCopyright = new System.Windows.Forms.Label();
			this.labelCompany = new System.Windows.Forms.Label();
			this.PanelMain.SuspendLayout();
			this.PanelTable.SuspendLayout();
			this.SuspendLayout();
			// 
			// PanelMain
			// 
			this.PanelMain.Controls.Add(this.PanelTable);
			// 
			// PanelTable
			// 
			this.PanelTable.ColumnCount = 1;
			this.PanelTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.PanelTable.Controls.Add(this.labelTitle, 0, 0);
			this.PanelTable.Controls.Add(this.labelVersion, 0, 1);
			this.PanelTable.Controls.Add(this.labelDescription, 0, 2);
			this.PanelTable.Controls.Add(this.labelProduct, 0, 3);
			this.PanelTable.Controls.Add(this.labelCopyright, 0, 4);
			this.PanelTable.Controls.Add(this.labelCompany, 0, 5);
			this.PanelTable.Dock = System.Windows.Forms.DockStyle.Fill;
			this.PanelTable.Name = "PanelTable";
			this.PanelTable.Padding = new System.Windows.Forms.Padding(10);
			this.PanelTable.RowCount = 6;
			this.PanelTable.TabIndex = 0;
			// 
			// labels
			// 
			this.labelTitle.Name = "labelTitle";
			this.labelTitle.Font = new System.Drawing.Font(this.Font.FontFamily, 12F, System.Drawing.FontStyle.Bold);
			this.labelVersion.Name = "labelVersion";
			this.labelDescription.Name = "labelDescription";
			this.labelProduct.Name = "labelProduct";
			this.labelCopyright.Name = "labelCopyright";
			this.labelCompany.Name = "labelCompany";
			foreach (Label label in new Label[] { labelTitle, labelVersion, labelDescription, labelProduct, labelCopyright, labelCompany })
			{
				label.AutoSize = true;
				label.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
				label.MaximumSize = new System.Drawing.Size(400, 0);
				this.PanelTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.AutoSize));
			}
			// 
			// UserControlAbout
			// 
			this.Name = "UserControlAbout";
			this.Size = new System.Drawing.Size(425, 369);
			this.PanelTable.ResumeLayout(false);
			this.PanelTable.PerformLayout();
			this.PanelMain.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
