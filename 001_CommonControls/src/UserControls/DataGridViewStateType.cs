namespace CommonControls.UserControls
{
	/// <summary>
	/// What a device grid shows: no device (Undefined), a device that is not connected, or a
	/// connected one.
	/// </summary>
	public enum DataGridViewStateType
	{
		Undefined,
		Not_Connected,
		Connected
	}
}
