using CommonLibrary.Devices;

namespace CommonLibrary.Simulators
{
	/// <summary>
	/// Interface for the server side of a network control device: it listens on a socket and
	/// answers the clients that connect.
	/// </summary>
	public interface INetworkControlListenerInterfaceDevice : INetworkSocketDevice
	{
	}
}
