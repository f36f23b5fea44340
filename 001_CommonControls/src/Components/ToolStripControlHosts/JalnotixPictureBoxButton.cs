/*
 * Hosts a new PictureBoxButton in a tool strip item and forwards SizeMode to it through
 * PictureBoxButtonControl, which casts the hosted Control back.
 */
using System.Windows.Forms;

namespace CommonControls.Components.ToolStripControlHosts
{
	/// <summary>
	/// Tool strip item holding a PictureBoxButton.
	/// </summary>
	public class JalnotixPictureBoxButton : ToolStripControlHostBase
	{
		public JalnotixPictureBoxButton()
			: base(new PictureBoxButton())
		{
		}

		public PictureBoxButton PictureBoxButtonControl
		{
			get { return Control as PictureBoxButton; }
		}

		public PictureBoxSizeMode SizeMode
		{
			get { return PictureBoxButtonControl.SizeMode; }
			set { PictureBoxButtonControl.SizeMode = value; }
		}
	}
}
