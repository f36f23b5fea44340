namespace CommonLibrary.Devices
{
	/// <summary>
	/// Interface for a control interface device whose control port is a network socket.
	/// </summary>
	public interface INetworkControlInterfaceDevice : IControlInterfaceDevice, INetworkControlDevice
	{
	}
}
