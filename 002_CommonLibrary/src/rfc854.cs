namespace CommonLibrary
{
	/// <summary>
	/// Telnet command bytes: IAC (255) introduces each command, followed by a verb and an option
	/// code.
	/// </summary>
	internal static class Verbs
	{
		public const byte NULL = 0;
		public const byte WILL = 251;
		public const byte WONT = 252;
		public const byte DO = 253;
		public const byte DONT = 254;
		public const byte IAC = 255;
	}

	internal static class Options
	{
		/// <summary>
		/// Suppress Go Ahead.
		/// </summary>
		public const byte SUPPRESS_GO_AHEAD = 3;
	}
}
