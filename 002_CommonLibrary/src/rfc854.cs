namespace CommonLibrary
{
	/// <summary>
	/// Telnet command bytes: IAC (255) introduces each command, followed by a verb and an option
	/// code.
	/// </summary>
	internal enum Verbs : int
	{
		WILL = 251,
		WONT = 252,
		DO = 253,
		DONT = 254,
		IAC = 255
	}

	internal enum Options : int
	{
		/// <summary>
		/// Suppress Go Ahead.
		/// </summary>
		SGA = 3
	}
}
