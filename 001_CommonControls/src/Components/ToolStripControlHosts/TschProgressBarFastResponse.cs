/*
 * Hosts a ProgressBarFastResponse in a tool strip item; Percentage passes through, so the control
 * clamps values to 0–100 and repaints only on a change.
 */
namespace CommonControls.Components.ToolStripControlHosts
{
	/// <summary>
	/// Tool strip item holding a ProgressBarFastResponse.
	/// </summary>
	public class TschProgressBarFastResponse : ToolStripControlHostBase
	{
		public TschProgressBarFastResponse()
			: base(new ProgressBarFastResponse())
		{
		}

		public ProgressBarFastResponse ProgressBarFastResponseControl
		{
			get { return Control as ProgressBarFastResponse; }
		}

		public int Percentage
		{
			get { return ProgressBarFastResponseControl.Percentage; }
			set { ProgressBarFastResponseControl.Percentage = value; }
		}
	}
}
