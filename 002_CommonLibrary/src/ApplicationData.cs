namespace CommonLibrary
{
	/// <summary>
	/// Event ids passed to Debugging.TRACE_EVENT by the pan/tilt tour classes.
	/// </summary>
	public static class ApplicationData
	{
		public const int EventIdPanTiltError = 2;
		public const int EventIdPanTiltWarning = 4;
		public const int EventIdPanTilt = 16;
		public const int EventIdPanTiltStart = 256;
		public const int EventIdPanTiltStop = 512;
	}
}
