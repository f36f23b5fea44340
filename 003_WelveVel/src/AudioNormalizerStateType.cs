namespace WelveVel
{
	/// <summary>
	/// What the main window is doing; shown in its status bar with '_' as a space.
	/// </summary>
	public enum AudioNormalizerStateType
	{
		Stopped = 0,
		Recording,
		Normalizing,
		Playing_Microphone,
		Playing_Normalized,
		Paused_Microphone,
		Paused_Normalized
	}
}
