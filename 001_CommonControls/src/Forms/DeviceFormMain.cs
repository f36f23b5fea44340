namespace CommonControls.Forms
{
	/// <summary>
	/// A main window that can also be opened as the child of another window.
	/// </summary>
	public class DeviceFormMain : FormBase
	{
		/// <summary>
		/// Set by the parent that creates this window as its child.
		/// </summary>
		public bool ChildForm { get; set; }
	}
}
