namespace CommonLibrary.Protocol.XML.Security
{
	/// <summary>
	/// Event ids passed to Debugging.TRACE_EVENT by the XML-Signature classes.
	/// </summary>
	public static class Colors
	{
		public const int Red = 2;
		public const int BlueViolet = 8;
		public const int DarkGreen = 8;
		public const int Green = 16;
	}
}
