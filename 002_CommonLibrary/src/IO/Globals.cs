namespace CommonLibrary.IO
{
	/// <summary>
	/// Event ids passed to Debugging.TRACE_EVENT by InterfaceSocketTerminal.
	/// </summary>
	public static class Globals
	{
		public const int errorHandle = 2;
		public const int warningHandle = 4;
		public const int infoHandle = 8;
		public const int dataHandle = 16;
	}
}
