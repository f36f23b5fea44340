namespace CommonLibrary.IO
{
	/// <summary>
	/// Interface for a listener port (server side of a socket) that accepts a client and surfaces
	/// the data it sends.
	/// </summary>
	public interface IInterfaceSocketListener : IInterfaceSocket, IListenerPort
	{
	}
}
