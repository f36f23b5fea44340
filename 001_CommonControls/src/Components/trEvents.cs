namespace CommonControls.Components
{
	/// <summary>
	/// Event ids passed to Debugging.TRACE_EVENT by the grid and thumbnail layout classes.
	/// </summary>
	public static class trEvents
	{
		public const int Exception = 2;
		public const int Warning = 4;
		public const int UserInterface = 8;
		public const int Methods = 16;
	}
}
