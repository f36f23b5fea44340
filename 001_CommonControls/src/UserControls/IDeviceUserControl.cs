using CommonLibrary.Devices;

namespace CommonControls.UserControls
{
	/// <summary>
	/// A control or tool strip item that shows one device; a device tool strip hands its device on
	/// to every item that implements this.
	/// </summary>
	public interface IDeviceUserControl
	{
		ICommunicationsDevice Device { get; set; }
	}
}
