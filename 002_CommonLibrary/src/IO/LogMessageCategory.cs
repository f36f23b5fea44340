namespace CommonLibrary.IO
{
	/// <summary>
	/// Event ids passed to Debugging.TRACE_EVENT by InterfaceSocket.
	/// </summary>
	public static class LogMessageCategory
	{
		public const int Error = 2;
		public const int Warning = 4;
		public const int Connect = 8;
		public const int Entry = 16;
		public const int Close = 512;
	}
}
