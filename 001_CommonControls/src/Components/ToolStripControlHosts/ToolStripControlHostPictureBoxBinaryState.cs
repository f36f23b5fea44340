/*
 * Hosts a PictureBoxBinaryState in a tool strip item and forwards State and SizeMode to it.
 */
using System.Windows.Forms;

namespace CommonControls.Components.ToolStripControlHosts
{
	/// <summary>
	/// Tool strip item holding a PictureBoxBinaryState.
	/// </summary>
	public class ToolStripControlHostPictureBoxBinaryState : ToolStripControlHostBase
	{
		public ToolStripControlHostPictureBoxBinaryState()
			: base(new PictureBoxBinaryState())
		{
		}

		public PictureBoxBinaryState PictureBoxBinaryStateControl
		{
			get { return Control as PictureBoxBinaryState; }
		}

		public bool State
		{
			get { return PictureBoxBinaryStateControl.State; }
			// Setting State also sets the hosted control's border: Fixed3D when true, none when
			// false.
			set { PictureBoxBinaryStateControl.State = value; }
		}

		public PictureBoxSizeMode SizeMode
		{
			get { return PictureBoxBinaryStateControl.SizeMode; }
			set { PictureBoxBinaryStateControl.SizeMode = value; }
		}
	}
}
