namespace CommonLibrary.Devices
{
	/// <summary>
	/// Event ids passed to Debugging.TRACE_EVENT by the stream and terminal devices.
	/// </summary>
	public static class Enums
	{
		public static class TraceEventID
		{
			public const int Exceptions = 2;
			public const int DeviceCreated = 8;
			public const int DeviceDebug = 16;
			public const int DeviceStartup = 256;
			public const int DeviceStarted = 256;
			public const int DeviceStopped = 512;
		}
	}
}
