using System;
using System.Collections;
using com.Jallalia.MediaBridge.Plugin;

namespace com.Jallalia.MediaBridge.Interfaces
{
    /// <summary>
    /// One player seen as a single zone without an equalizer; the library is browsed from the
    /// plugin's cache as Genre\Artist\Album, or Genre\Album when grouped by album.
    /// </summary>
    public abstract class CachingPluginInstance : MBInstance, MBZone, MBMixer, MBPlayback
    {
        /// <summary>
        /// Bound once at construction; a later refresh of another plugin does not rebind it. If no
        /// plugin has refreshed yet this is null, and Name and Cache then throw.
        /// </summary>
        private CachingPlugin plugin = CachingPlugin.Current;

        #region Player Members
        public abstract bool Mute { get; set; }
        public abstract int Volume { get; set; }
        public abstract int Balance { get; set; }
        public abstract string[] GetPlaylists();
        public abstract MBPlaylist GetPlaylist(string name);
        public abstract MBPlaylist GetTracksForAlbum(string album);
        public abstract MBPlaylist GetTracksForArtistAlbum(string artist, string album);
        public abstract MBPlaylist GetTracksForGenreAlbum(string genre, string album);
        public abstract MBPlaylist GetTracksForGenreArtistAlbum(string genre, string artist, string album);
        public abstract MBItem[] SearchLibrary(string query);
        public abstract bool RemovePlaylistFile(int which);
        public abstract bool PlayFile(string path, PlayMode mode, int param);
        public abstract MBItem GetCurrentPlaylistItem(int number);
        public abstract int PlaylistPosition { get; set; }
        public abstract int CurrentPlaylistLength { get; }
        public abstract MBItem[] CurrentPlaylist { get; }
        public abstract MBItem CurrentItem { get; }
        public abstract long TrackPosition { get; set; }
        public abstract bool PlayState { get; set; }
        public abstract bool ContinuousState { get; set; }
        public abstract bool ShuffleState { get; set; }
        public abstract void Play();
        public abstract void Pause();
        public abstract void Stop();
        public abstract void NextTrack();
        public abstract void PreviousTrack();
        #endregion

        #region MBInstance Members
        /// <summary>
        /// There is one zone: this instance is zone 0, and the zone-switching members do nothing.
        /// </summary>
        public int ZoneCount
        {
            get
            {
                return 1;
            }
        }

        public MBZone CurrentZone
        {
            get
            {
                return this;
            }
            // CurrentZone cannot change, so assignments are ignored.
            set
            {
            }
        }

        public void NextZone()
        {
        }

        public void PreviousZone()
        {
        }

        public MBZone GetZone(int zone)
        {
            if (zone == 0)
                return this;
            return null;
        }

        public bool SetZone(int zone)
        {
            return zone == 0;
        }

        public bool SetZone(string zone)
        {
            // Matches the plugin's Name exactly, including case.
            return zone == Name;
        }

        public virtual void Close()
        {
        }

        public virtual MBUserPlaylist[] GetUserPlaylists()
        {
            return new MBUserPlaylist[0];
        }

        public virtual MBUserPlaylist GetUserPlaylist(string name, bool create)
        {
            return null;
        }

        /// <summary>
        /// Copies the listing of path from index start into items from index count until either one
        /// runs out. gac_count counts the folders copied, and all three counters carry over to the
        /// next call.
        /// </summary>
        public void FillGAC(ref MBItem[] items, string path, bool groupByAlbum, ref int start, ref int gac_count, ref int count)
        {
            ArrayList list = List(path, groupByAlbum);
            if (items == null)
                items = new MBItem[Math.Max(list.Count - start, 0)];

            while (start < list.Count && count < items.Length)
            {
                items[count] = (MBItem)list[start];
                if (items[count].Type == MBItemType.Folder)
                    gac_count++;
                start++;
                count++;
            }
        }

        public MBItem[] GetLibrary(string path)
        {
            // Always the ungrouped Genre\Artist\Album layout.
            return (MBItem[])List(path, false).ToArray(typeof(MBItem));
        }

        public MBItem GetLibraryItem(string path)
        {
            // A linear scan comparing Filename exactly; returns null when nothing matches.
            foreach (MBItem item in Cache)
            {
                if (path.Equals(item.Filename))
                    return item;
            }
            return null;
        }

        /// <summary>
        /// The entries one level below path: folders until the album level, then its tracks.
        /// </summary>
        private ArrayList List(string path, bool groupByAlbum)
        {
            // An empty path is the root; "Rock\Queen" splits into two parts.
            string[] parts = path.Length == 0 ? new string[0] : path.Split('\\');
            string[] fields = groupByAlbum ? new string[] { "Genre", "Album" } : new string[] { "Genre", "Artist", "Album" };
            ArrayList list = new ArrayList();

            // At the album level the album's tracks are listed instead of folders.
            if (parts.Length == fields.Length)
            {
                list.AddRange(PlaylistFor(parts).Items);
            }
            else if (parts.Length < fields.Length)
            {
                // One folder per distinct value, in first-seen cache order. A path deeper than the
                // layout yields an empty list.
                ArrayList names = new ArrayList();
                foreach (MBItem item in Cache)
                {
                    int level = 0;
                    // level counts how many leading path parts this item matches.
                    while (level < parts.Length && item[fields[level]] == parts[level])
                        level++;

                    // level never exceeds parts.Length, which is below fields.Length here, so this
                    // index stays in range.
                    string name = item[fields[level]];
                    // Only items that match every part add a folder. Its key is the path plus the
                    // new name, e.g. "Rock" and "Queen" give "Rock\Queen".
                    if (level == parts.Length && !names.Contains(name))
                    {
                        names.Add(name);
                        list.Add(new FolderItem(name, path.Length == 0 ? name : path + "\\" + name));
                    }
                }
            }
            return list;
        }

        private MBPlaylist PlaylistFor(string[] parts)
        {
            // Two parts can only come from the album-grouped layout, and three from
            // Genre\Artist\Album.
            if (parts.Length == 2)
                return GetTracksForGenreAlbum(parts[0], parts[1]);
            return GetTracksForGenreArtistAlbum(parts[0], parts[1], parts[2]);
        }
        #endregion

        #region MBZone Members
        public string Name
        {
            get
            {
                return plugin.Name;
            }
        }

        public MBMixer Mixer
        {
            get
            {
                return this;
            }
        }

        public MBPlayback Playback
        {
            get
            {
                return this;
            }
        }

        public bool PlayLibrary(string path, int which, PlayMode mode)
        {
            // Only album-level paths play; a genre or artist folder returns false. which selects
            // one track, or -1 for the whole album.
            string[] parts = path.Split('\\');
            if (parts.Length < 2 || parts.Length > 3)
                return false;
            return PlaylistFor(parts).Play(mode, which);
        }
        #endregion

        #region MBMixer Members
        /// <summary>
        /// There is no equalizer: EQ is always off with zero bands, and writes are ignored.
        /// </summary>
        public bool EQOn
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        public int EQBandCount
        {
            get
            {
                return 0;
            }
        }

        public int GetEQBand(int band)
        {
            return 0;
        }

        public void SetEQBand(int band, int val)
        {
        }
        #endregion

        /// <summary>
        /// Read through the plugin on every access, so a RefreshCache shows up at once.
        /// </summary>
        protected MBItem[] Cache
        {
            get
            {
                return plugin.Cache;
            }
        }
    }

    /// <summary>
    /// A folder entry in the browse tree. UniqueKey is its full backslash path, and every track
    /// field is empty, null or zero.
    /// </summary>
    internal class FolderItem : MBItem
    {
        private string name;
        private string key;

        public FolderItem(string name, string key)
        {
            this.name = name;
            this.key = key;
        }

        public MBItemType Type
        {
            get
            {
                return MBItemType.Folder;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
        }

        public string UniqueKey
        {
            get
            {
                return key;
            }
        }

        public bool IsFile
        {
            get
            {
                return false;
            }
        }

        public string this[string param]
        {
            get
            {
                // Every field reads as an empty string, not null.
                return "";
            }
        }

        public string Album
        {
            get
            {
                return null;
            }
        }

        public string Artist
        {
            get
            {
                return null;
            }
        }

        public string Filename
        {
            get
            {
                return null;
            }
        }

        public string AlbumCover
        {
            get
            {
                return null;
            }
        }

        public string GetAlbumCover(ImageSize size)
        {
            return null;
        }

        public long Duration
        {
            get
            {
                return 0;
            }
        }

        public int Rating
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }
    }
}
