namespace CommonControls.ToolStrips
{
	/// <summary>
	/// Tool strip sizes; each value is the strip height in pixels.
	/// </summary>
	public enum ToolStripSizeType
	{
		small = 28,
		Small = small,
		medium = 50,
		large = 75,
		extra_large = 100
	}
}
