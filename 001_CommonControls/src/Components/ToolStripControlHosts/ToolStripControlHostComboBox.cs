/*
 * Hosts a ComboBox in a tool strip item and passes its items, selection, drop-down width and
 * CreateGraphics straight through to it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CommonControls.Components.ToolStripControlHosts
{
	/// <summary>
	/// Tool strip item holding a ComboBox.
	/// </summary>
	public class ToolStripControlHostComboBox : ToolStripControlHostBase
	{
		public event EventHandler SelectedIndexChanged;

		public ToolStripControlHostComboBox()
			: base(new ComboBox())
		{
			// Re-raises the event with this host as the sender, so handlers attached to the tool
			// strip item get the item, not the inner combo box.
			ComboBoxControl.SelectedIndexChanged += (sender, e) => SelectedIndexChanged?.Invoke(this, e);
		}

		public ComboBox ComboBoxControl
		{
			get { return Control as ComboBox; }
		}

		public ComboBox.ObjectCollection Items
		{
			get { return ComboBoxControl.Items; }
		}

		public int SelectedIndex
		{
			get { return ComboBoxControl.SelectedIndex; }
			set { ComboBoxControl.SelectedIndex = value; }
		}

		public object SelectedItem
		{
			get { return ComboBoxControl.SelectedItem; }
			set { ComboBoxControl.SelectedItem = value; }
		}

		public int DropDownWidth
		{
			get { return ComboBoxControl.DropDownWidth; }
			set { ComboBoxControl.DropDownWidth = value; }
		}

		/// <summary>
		/// The caller owns the returned Graphics and must dispose it.
		/// </summary>
		public Graphics CreateGraphics()
		{
			return ComboBoxControl.CreateGraphics();
		}
	}
}
