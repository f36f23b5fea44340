namespace CommonControls.Forms
{
	/// <summary>
	/// Event ids passed to Debugging.TRACE_EVENT by FormBase.
	/// </summary>
	public static class TraceMessages
	{
		public const int Error = 2;
		public const int ExceptionCaught = 2;
		public const int Monitor = 8;
		public const int Enter = 16;
	}
}
