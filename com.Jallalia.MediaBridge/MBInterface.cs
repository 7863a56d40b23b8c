/*
 * Declares the contracts between the host application and a media player plugin.
 * MediaBridgeResources hands the host its icons, button images and strings. In the plugin
 * namespace, MBBridge produces MBInstance objects; an instance owns zones, and each zone exposes a
 * mixer, playback controls and its current playlist, with tracks and folders passed around as
 * MBItem values. The small interfaces at the end each carry one optional capability that an
 * implementation can add beside the core ones.
 */
using System;
using System.Windows.Forms;
using com.Jallalia.MediaBridge;
using System.Drawing;

namespace com.Jallalia.MediaBridge
{
    /// <summary>
    /// Every member is a read-only getter, so a caller can read these resources but never replace
    /// them through this interface.
    /// </summary>
    public interface MediaBridgeResources
    {
        string ServerType { get; }
        System.Drawing.Icon ApplicationIcon { get; }
        System.Drawing.Icon NoClientsIcon { get; }
        System.Drawing.Icon ClientsIcon { get; }
        System.Drawing.Icon WorkingIcon { get; }
        System.Drawing.Image HeaderBitmap { get; }
        string ApplicationName { get; }

        System.Drawing.Image ControlButtonImage { get; }

        System.Drawing.Image ExitButtonImage { get; }

        System.Drawing.Image HelpButtonImage { get; }

        System.Drawing.Image SettingsButtonImage { get; }

        string HelpURL { get; }

        string RegistrationRoot { get; }

    }
}

namespace com.Jallalia.MediaBridge.Plugin
{
    public interface MBInstance
    {
        /// <summary>
        /// Close is the only teardown member an instance declares.
        /// </summary>
        void Close();
        int ZoneCount { get; }
        MBZone CurrentZone { get; set; }
		void NextZone();
		void PreviousZone();
        MBZone GetZone(int zone);
        /// <summary>
        /// Both SetZone overloads report through their bool result whether the zone was found and
        /// selected, one by index and one by name.
        /// </summary>
        bool SetZone(int zone);
		bool SetZone(string zone);
		/// <summary>
		/// The item array and three ints are passed by reference, so one call can replace the
		/// caller's array and update its start and count variables in place.
		/// </summary>
		void FillGAC(ref MBItem[] items, string path, bool groupByAlbum, ref int start, ref int gac_count, ref int count);
        MBItem[] GetLibrary(string path);
        MBItem GetLibraryItem(string path);
        MBItem[] SearchLibrary(string query);

        MBUserPlaylist[] GetUserPlaylists();
        /// <summary>
        /// The create flag goes with the name and lets one call fetch or make the playlist.
        /// </summary>
        MBUserPlaylist GetUserPlaylist(string name,bool create);
    }

    public interface MBBridge
    {
        string Name { get; }
        bool UseCache { get; }
        string GetPath(RootPath path);
        MBInstance CreateInstance();
        void RefreshCache();

        /// <summary>
        /// Initialize gets the host's form and returns whether set-up worked; Uninitialize is its
        /// counterpart.
        /// </summary>
        bool Initialize(Form parent);

        void Uninitialize();
    }

    public interface MBZone
    {
        string Name { get; }
        MBMixer Mixer { get;}
        MBPlayback Playback { get; }
        bool PlayFile(string path, PlayMode mode, int param);
        bool PlayLibrary(string path, int which, PlayMode mode);
        MBItem CurrentItem { get; }
        MBItem GetCurrentPlaylistItem(int number);
        int PlaylistPosition { get; set; }
        int CurrentPlaylistLength { get; }
        MBItem[] CurrentPlaylist { get; }
    }

    public interface MBPlaylist
    {
        MBItem[] Items { get; }
        MBItem this[int index] { get; }
        bool Play(PlayMode mode);
        bool Play(PlayMode mode, int number);
    }

    public interface MBUserPlaylist
    {
        void Add(MBItem[] items, PlaylistAddPosition position);
        void Remove(MBItem[] items);
        string Name { get; set; }
    }

    public interface MBMixer
    {
        bool EQOn { get; set; }
        bool Mute { get; set; }
        int Volume { get; set; }
        int EQBandCount { get; }
        int GetEQBand(int band);
        void SetEQBand(int band, int val);
        int Balance { get; set; }

    }

    public interface MBPlayback
    {
        void Stop();
        void Play();
        void Pause();
        void NextTrack();
        void PreviousTrack();
        long TrackPosition { get; set; }
        bool PlayState { get; set; }
        bool ContinuousState { get; set; }
        bool ShuffleState { get; set; }
    }

    public interface MBItem
    {
        MBItemType Type { get; }
        string Name { get; }
        string Album { get; }
        string Artist { get; }
        /// <summary>
        /// The string indexer reads item fields by parameter name beyond the named properties.
        /// </summary>
        string this[string param] { get; }
        long Duration { get; }
        int Rating { get; set; }
        /// <summary>
        /// The cover is returned as a string for the requested ImageSize rather than as an image
        /// object.
        /// </summary>
        string GetAlbumCover(ImageSize size);
        string AlbumCover { get; }

        bool IsFile { get; }
        string UniqueKey { get;  }
        string Filename { get; }
    }

    public interface CustomHandler
    {
        void CallCustomCommand(CustomCommand command);

        CustomVariable[] CustomIdle();
    }

    public interface FunctionPlayFileList
    {
        void PlayFiles(string[] path);
    }

    public interface FunctionClearPlayingNow
    {
        void ClearQueue();
    }

    public interface FunctionCreatePlayListFromQueue
    {
        void CreatePlaylistFromQueue(string name);
    }

    public interface FunctionReorderPlayingNow
    {
        /// <summary>
        /// Moves one entry of the playing-now list from one position to another.
        /// </summary>
        void ReorderPlayingNow(int from,int to);
    }

}
