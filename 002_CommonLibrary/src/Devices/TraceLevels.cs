namespace CommonLibrary.Devices
{
	/// <summary>
	/// Event ids passed to Debugging.TRACE_EVENT by MulticastStreamDevice.
	/// </summary>
	public static class TraceLevels
	{
		public const int Critical = 1;
		public const int Network = 8;
		public const int General = 8;
		public const int Properties = 16;
		public const int Methods = 16;
	}
}
