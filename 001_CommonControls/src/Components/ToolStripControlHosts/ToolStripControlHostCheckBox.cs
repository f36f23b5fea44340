using System;
using System.Windows.Forms;

namespace CommonControls.Components.ToolStripControlHosts
{
	/// <summary>
	/// Tool strip item holding a CheckBox; with Appearance Button it is a toggle button. Click
	/// follows every click of the check box.
	/// </summary>
	public class ToolStripControlHostCheckBox : ToolStripControlHostBase
	{
		public new event EventHandler Click;

		public ToolStripControlHostCheckBox()
			: base(new CheckBox())
		{
			CheckBoxControl.Click += (sender, e) => Click?.Invoke(this, e);
		}

		public CheckBox CheckBoxControl
		{
			get { return Control as CheckBox; }
		}

		public bool Checked
		{
			get { return CheckBoxControl.Checked; }
			set { CheckBoxControl.Checked = value; }
		}

		public CheckState CheckState
		{
			get { return CheckBoxControl.CheckState; }
			set { CheckBoxControl.CheckState = value; }
		}

		/// <summary>
		/// False leaves Checked to the owner's Click handler.
		/// </summary>
		public bool AutoCheck
		{
			get { return CheckBoxControl.AutoCheck; }
			set { CheckBoxControl.AutoCheck = value; }
		}

		public Appearance Appearance
		{
			get { return CheckBoxControl.Appearance; }
			set { CheckBoxControl.Appearance = value; }
		}

		public FlatStyle FlatStyle
		{
			get { return CheckBoxControl.FlatStyle; }
			set { CheckBoxControl.FlatStyle = value; }
		}
	}
}
