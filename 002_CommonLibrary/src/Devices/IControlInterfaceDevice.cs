namespace CommonLibrary.Devices
{
	/// <summary>
	/// Interface for a control device driven through a command/response control port.
	/// </summary>
	public interface IControlInterfaceDevice : IControlDevice
	{
	}
}
