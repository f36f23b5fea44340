namespace CommonControls.UserControls.DeviceNavigators
{
	/// <summary>
	/// A control on which the user picks one device of a device manager.
	/// </summary>
	public interface IDeviceNavigator
	{
	}
}
