using System.Windows.Forms;

namespace CommonControls.Components
{
	/// <summary>
	/// An image button with an on/off state: pressed in while State is true.
	/// </summary>
	public class PictureBoxBinaryState : PictureBoxButton
	{
		private bool state;

		public bool State
		{
			get { return state; }
			set
			{
				state = value;
				BorderStyle = state ? BorderStyle.Fixed3D : BorderStyle.None;
			}
		}
	}
}
