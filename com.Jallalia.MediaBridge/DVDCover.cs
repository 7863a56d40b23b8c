namespace com.Jallalia.MediaBridge
{
	/// <summary>
	/// Which size and which side of a DVD cover is meant.
	/// </summary>
	public enum DVDCoverSize
	{
		Small,
		Medium,
		Large
	}

	public enum DVDCoverStyle
	{
		Front,
		Back
	}
}
