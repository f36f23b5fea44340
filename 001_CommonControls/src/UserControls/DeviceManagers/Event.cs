namespace CommonControls.UserControls.DeviceManagers
{
	/// <summary>
	/// Event ids passed to Debugging.TRACE_EVENT by DeviceManagerUserControl.
	/// </summary>
	public static class Event
	{
		public const int EXCEPTION = 2;
		public const int NULLPOINTER = 2;
		public const int CONSTRUCTOR = 16;
	}
}
