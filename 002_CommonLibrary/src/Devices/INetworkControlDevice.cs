namespace CommonLibrary.Devices
{
	/// <summary>
	/// Interface for a control device reached over a network socket.
	/// </summary>
	public interface INetworkControlDevice : IControlDevice, INetworkSocketDevice
	{
	}
}
