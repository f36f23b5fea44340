namespace CommonControls.UserControls.DeviceManagers
{
	/// <summary>
	/// A control that shows the devices of a device manager (its DeviceManager property).
	/// </summary>
	public interface IDeviceManagerUserControl
	{
	}
}
