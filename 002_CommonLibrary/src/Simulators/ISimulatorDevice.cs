using CommonLibrary.Devices;

namespace CommonLibrary.Simulators
{
	/// <summary>
	/// Interface for a simulated device: the device side of a control protocol, answering the
	/// messages it receives through a listener port.
	/// </summary>
	public interface ISimulatorDevice : IControlInterfaceDevice
	{
	}
}
