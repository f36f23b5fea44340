namespace CommonControls.MenuStrips
{
	/// <summary>
	/// A main menu strip whose events a FormBase subscribes to when it becomes the form's
	/// MainMenuStrip.
	/// </summary>
	public interface IDeviceMenuStripMain
	{
	}
}
