namespace CommonControls.UserControls.Map
{
	/// <summary>
	/// Event ids passed to Debugging.TRACE_EVENT by the map classes.
	/// </summary>
	public enum WellKnownTraceEvents { MethodCalled = 16 }
}
