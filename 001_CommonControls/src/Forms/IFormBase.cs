namespace CommonControls.Forms
{
	/// <summary>
	/// A window that can pass a native enable state on to its own child windows.
	/// </summary>
	public interface IFormBase
	{
		void SetNativeEnabled(bool enabled);
	}
}
