/*
 * Hosts a standard ProgressBar in a tool strip item; a Value outside the bar's Minimum and Maximum
 * is refused by the ProgressBar itself.
 */
using System.Windows.Forms;

namespace CommonControls.Components.ToolStripControlHosts
{
	/// <summary>
	/// Tool strip item holding a ProgressBar.
	/// </summary>
	public class ToolStripControlHostProgressBar : ToolStripControlHostBase
	{
		public ToolStripControlHostProgressBar()
			: base(new ProgressBar())
		{
		}

		public ProgressBar ProgressBarControl
		{
			get { return Control as ProgressBar; }
		}

		public int Value
		{
			get { return ProgressBarControl.Value; }
			set { ProgressBarControl.Value = value; }
		}
	}
}
