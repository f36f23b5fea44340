using Xunit;

namespace Tests.Ports
{
	/// <summary>
	/// The port and device tests run one at a time, after the parallel tests: they start peers,
	/// socat and timers whose load would upset the timing tests running beside them.
	/// </summary>
	[CollectionDefinition(Name, DisableParallelization = true)]
	public class PortsCollection
	{
		public const string Name = "Ports and devices";
	}
}
