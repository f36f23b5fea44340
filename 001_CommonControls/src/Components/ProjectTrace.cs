namespace CommonControls.Components
{
	/// <summary>
	/// Event ids passed to Debugging.TRACE_EVENT by PictureBoxButton.
	/// </summary>
	public enum ProjectTrace { GI = 16 }
}
