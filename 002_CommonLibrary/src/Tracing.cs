namespace CommonLibrary
{
	/// <summary>
	/// Event ids passed to Debugging.TRACE_EVENT.
	/// </summary>
	public static class Tracing
	{
		public const int SourceIdentifier = 16;

		public enum CommonLibraryEvents { methodException = 2, methodEntry = 16 }
	}
}
