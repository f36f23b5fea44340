namespace CommonLibrary.IO
{
	/// <summary>
	/// Event ids passed to Debugging.TRACE_EVENT by the serial port classes.
	/// </summary>
	public enum Traces { IO_EXCEPTIONS = 2, IO_ERRORS = 4, IO_EVENTS = 16, IO_DUMP = 32 }
}
