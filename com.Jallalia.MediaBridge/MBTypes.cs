namespace com.Jallalia.MediaBridge.Plugin
{
    /// <summary>
    /// In the iTunes plugin, Restart stops playback, empties the queue and plays from its first
    /// track; the other modes only add tracks.
    /// </summary>
    public enum PlayMode
    {
        Restart,
        Play,
        AddFirst,
        AddAfterCurrent
    }

    public enum PlaylistAddPosition
    {
        Start,
        End
    }

    public enum MBItemType
    {
        File,
        Folder
    }

    public enum ImageSize
    {
        Small,
        Medium,
        Large
    }

    public enum RootPath
    {
        Music,
        Video,
        Pictures
    }

    public class CustomCommand
    {
    }

    public class CustomVariable
    {
    }
}
