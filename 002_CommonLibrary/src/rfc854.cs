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

		/// <summary>
		/// The one option a telnet client agrees to so a login session can run: the server stops
		/// sending Go Ahead, and the login and shell prompts arrive without waiting for one (the
		/// client refuses echo, terminal type and the rest). Telnet has no option of its own for
		/// logging in.
		/// </summary>
		public const byte LOGIN = SUPPRESS_GO_AHEAD;
	}
}
