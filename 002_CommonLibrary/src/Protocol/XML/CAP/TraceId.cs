namespace CommonLibrary.Protocol.XML.CAP
{
	/// <summary>
	/// Event ids passed to Debugging.TRACE_EVENT by the CAP classes.
	/// </summary>
	public enum TraceId { Error = 2, Warning = 4, CAP = 16, NationalWeatherService = 32 }
}
