using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using ActiveWinamp;
using com.Jallalia.MediaBridge.Plugin;
using com.Jallalia.MediaBridge.Interfaces;

namespace com.Jallalia.MediaBridge.Plugin.WinAmp
{
	public class Plugin : CachingPlugin
	{
		private ActiveWinamp.Application winamp;
		private Playlist cur_playlist;
		private int stored_volume;
		private int rating;
		private MBItem cur_item;
		private ActiveWinamp.MediaItem media;
		private IntPtr hwndToClose;

		public Plugin()
		{
		}

		public MBItem CurrentItem
		{
			get
			{
				
				// The playlist is re-read on every call so position and count reflect the player's
				// current state.
				cur_playlist = (winamp as IApplication).Playlist;

				int current = (cur_playlist as IPlaylist).Position;

				if(current <= (cur_playlist as IPlaylist).Count)
				{
					media = (cur_playlist as IPlaylist)[current];

					// if it is the same song return the same MBItem
					if( cur_item != null && Convert.ToString((media as IMediaItem).DbIndex).Equals(cur_item.UniqueKey) )
					{
						return cur_item;
					}
					else
					{
						cur_item = new MediaItem(this, media);
						// The rating is cached here, and Rating returns it until the track changes
						// or Rating is set.
						rating = (media as IMediaItem).Rating;
						return cur_item;
					}
				}
				else
				{
					// Leaving no current item also clears media and rating so Rating does not
					// report a stale track.
					if(cur_item != null)
					{
						cur_item = null;
					}
					media = null;
					rating = 0;

					return null;
				}
			}
		}

		public int Rating
		{
			get
			{
				return rating;
			}
			set
			{
				rating = value;
				if(media != null)
					(media as IMediaItem).Rating = (byte)value;
			}
		}

		public bool Mute
		{
			get
			{
				return (winamp as IApplication).Volume == 0;
			}
			set
			{
				if(value)
				{
					// The volume is saved before zeroing, unless already muted, so unmuting can
					// restore it; unmuting without a prior mute restores the initial value 0.
					if(!this.Mute)
						stored_volume = (winamp as IApplication).Volume;
					(winamp as IApplication).Volume = 0;
				}
				else
				{
					(winamp as IApplication).Volume = (byte)stored_volume;
				}
			}
		}

		protected override MBItem[] GetItemsToCache()
		{
			Array items = (Array)((winamp as IApplication).MediaLibrary as IMediaLibrary).RunQueryArray("");

			MBItem[] retitems = new MBItem[items.Length];

			for (int i = 0; i < items.Length; i++)
			{
				// RunQueryArray returns a 1-based COM array, so element i of the result is read
				// from index i + 1.
				retitems[i] = new MediaItem(this, (ActiveWinamp.MediaItem)items.GetValue(i + 1));
			}

			return retitems;
		}

		public override bool Initialize(Form form)
		{
			media = null;
			cur_item = null;
			cur_playlist = null;
			// Polls every 250 ms until the player's main window exists, with no timeout.
			// hwndToClose is set only when the window was absent at first, so Uninitialize closes
			// only a player whose start this method waited for.
			IntPtr w = NativeWindows.FindWindow("Winamp v1.x", null);
			winamp = new ApplicationClass();

			if (w == IntPtr.Zero)
			{
				while (w == IntPtr.Zero)
				{
					System.Threading.Thread.Sleep(250);
					w = NativeWindows.FindWindow("Winamp v1.x", null);
				}

				hwndToClose = w; 
				
				// Show command 7 is applied only to a window found by polling.
				if(Plugin.ShouldHidePlayer)
					NativeWindows.ShowWindowAsync(w
						,7
						);

			}
			return base.Initialize(form);
		}

		public override void Uninitialize()
		{
		   	if(hwndToClose!=IntPtr.Zero)
				NativeWindows.PostMessage(
					hwndToClose
					,0x10 //WM_CLOSE
					,(UIntPtr)0
					,(IntPtr)0
					);
			winamp = null;
		}

		public override MBInstance CreateInstance()
		{
			return new PluginInstance(this, winamp);
		}

		public override string Name
		{
			get
			{
				return "WinAmp";
			}
		}
	}

	internal class MediaItem : MBItem
	{
		ActiveWinamp.MediaItem media;
		Plugin plugin;

		public MediaItem(Plugin plugin, ActiveWinamp.MediaItem media)
		{
			this.plugin = plugin;
			this.media = media;
		}

		public MBItemType Type
		{
			get
			{
				return MBItemType.File;
			}
		}

		public bool IsFile
		{
			get
			{
				return true;
			}
		}

		public string this[string param]
		{
			get
			{
				switch (param)
				{
					case "TrackLength":
						long len = this.Duration;
						// Duration is in seconds, shown as minutes:seconds; e.g. 245 gives
						// "04:05".
						return String.Format("{0:00}:{1:00}", len / 60, len % 60 );
					case "Album":
						return this.Album;
					// The automatic album artist key falls back to the track artist.
					case "Album Artist (auto)":
					case "Artist":
						return this.Artist;
					case "Track":
						return this.Name;
					case "Genre":
						return (this.media as IMediaItem).Genre;
					case "Filename":
						return this.Filename;
					case "Track #":
						return Convert.ToString((this.media as IMediaItem).Track);
				}

				// Unknown keys give an empty string, never null.
				return "";
			}
		}

		public string UniqueKey
		{
			get
			{
				return Convert.ToString((this.media as IMediaItem).DbIndex);
			}
		}

		public int Rating
		{
			get
			{
				return (this.media as IMediaItem).Rating;
			}
			set
			{
				(this.media as IMediaItem).Rating = (byte)value;
			}
		}

		public string Artist
		{
			get
			{
				return (this.media as IMediaItem).Artist;
			}
		}

		public string Album
		{
			get
			{
				return (this.media as IMediaItem).Album;
			}
		}

		public long Duration
		{
			get
			{
				return (this.media as IMediaItem).Length;
			}
		}

		public string Name
		{
			get
			{
				return (this.media as IMediaItem).Title;
			}
		}

		public string Filename
		{
			get
			{
				return (this.media as IMediaItem).Filename;
			}
		}

		public string GetAlbumCover(ImageSize size)
		{
			return AlbumCover;
		}

		public string AlbumCover
		{
			get
			{
				string file = (this.media as IMediaItem).Filename;

				int last_path = file.LastIndexOf('\\');

				if(last_path >= 0)
				{
					// Cover art is only a Folder.jpg in the same directory as the track; null when
					// the path has no backslash or the file is missing.
					file = file.Substring(0, last_path) + @"\" + "Folder.jpg";

					if(File.Exists(file))
					{
						return file;
					}
				}
				
				return null;
			}
		}
	}


	public class PluginPlaylist : MBPlaylist
	{
		PluginInstance instance;
		ActiveWinamp.MediaItem[] mediaItems;

		public PluginPlaylist(PluginInstance instance, ActiveWinamp.MediaItem[] mediaItems)
		{
			this.instance = instance;
			this.mediaItems = mediaItems;
		}

		public MBItem[] Items
		{
			get
			{
				MBItem[] retitems = new MediaItem[mediaItems.Length];

				for (int i = 0; i < retitems.Length; i++)
				{
					retitems[i] = new MediaItem(instance.Plugin, mediaItems[i]);
				}

				return retitems;
			}
		}

		public MBItem this[int index]
		{
			get
			{
				return new MediaItem(instance.Plugin, mediaItems[index]);
			}
		}

		public bool Play(PlayMode mode)
		{
			// -1 means the whole list; any other number picks one item by 0-based index.
			return Play(mode, -1);
		}

		public bool Play(PlayMode mode, int number)
		{
			// clear the old playlist first
			if (mode == PlayMode.Restart)
			{
				(instance.WinAmp as IApplication).StopPlayback();
				(instance.WinAmpPlaylist as IPlaylist).Clear();
			}

			if (mode == PlayMode.Restart || mode == PlayMode.Play)
			{
				if (number == -1)
				{
					foreach (ActiveWinamp.MediaItem item in mediaItems)
						(item as IMediaItem).Enqueue();
				}
				else
				{
					(mediaItems[number] as IMediaItem).Enqueue();
				}
			}
			else
			{
				int index = 0;
				// PlaylistPosition is 0-based, so + 1 inserts right after the current track;
				// AddFirst and other modes insert from index 0, keeping the list's order.
				if (mode == PlayMode.AddAfterCurrent)
					index = instance.PlaylistPosition + 1;

				if (number == -1)
				{
					foreach (ActiveWinamp.MediaItem item in mediaItems)
						(item as IMediaItem).Insert(index++);
				}
				else
				{
					(mediaItems[number] as IMediaItem).Insert(index);
				}
			}
			if (mode == PlayMode.Restart)
			{
				(instance.WinAmp as IApplication).Play();
			}
			return true;
		}

	}

	public class PluginInstance : CachingPluginInstance
	{
		ActiveWinamp.Application winamp;
		Playlist cur_playlist;
		MediaLibrary library;

		Plugin plugin;
		public Plugin Plugin
		{
			get
			{
				return this.plugin;
			}
		}

		public ActiveWinamp.Application WinAmp
		{
			get
			{
				return this.winamp;
			}
		}

		public override bool Mute
		{
			get
			{
				return this.plugin.Mute;
			}
			set
			{
				this.plugin.Mute = value;
			}
		}


		public Playlist WinAmpPlaylist
		{
			get
			{
				return cur_playlist;
			}
		}

		public override string[] GetPlaylists()
		{
			return new string[0];
		}

		public override MBPlaylist GetPlaylist(String name)
		{
			return null;
		}

		public ActiveWinamp.MediaItem[] ConvertArray(Array array)
		{
			ActiveWinamp.MediaItem[] retitems = new ActiveWinamp.MediaItem[array.Length];

			int i = 0;
			// The COM array is 1-based, so indices run from Length down to 1; the result is the
			// library's order reversed, e.g. elements 1,2,3 come back as 3,2,1.
			for (int index = array.Length; index > 0; index--)
			{
				retitems[i++] = (ActiveWinamp.MediaItem)array.GetValue(index);
			}

			return retitems;
		}

		public override MBPlaylist GetTracksForAlbum(string album)
		{
			return new PluginPlaylist(this, ConvertArray((Array)(library as IMediaLibrary).RunQueryArray("Album = \"" + album + "\"")));
		}

		public override MBPlaylist GetTracksForArtistAlbum(string artist, string album)
		{
			string query = "";
			
			if (artist != null && artist.Length > 0)
				query = "Artist = \"" + artist + "\"";
			
			if (album != null && album.Length > 0)
			{
				if (query.Length > 0)
					query += " and ";
				query += "Album = \"" + album + "\"";
			}

			Array items = (Array)(library as IMediaLibrary).RunQueryArray(query);

			ArrayList match = new ArrayList();

			foreach (ActiveWinamp.MediaItem i in items)
			{
				string matchArtist = (i as IMediaItem).Artist;
				if (matchArtist == null)
					matchArtist = "";

				string matchAlbum = (i as IMediaItem).Album;
				if (matchAlbum == null)
					matchAlbum = "";

				// The query narrows the library, but this exact, case-sensitive comparison decides
				// the match; a null or empty artist or album never equals a field normalised to
				// "", so passing either yields an empty playlist.
				if (matchArtist.Equals(artist) && matchAlbum.Equals(album))
					match.Add(i);
			}

			ActiveWinamp.MediaItem[] newitems = new ActiveWinamp.MediaItem[match.Count];

			int index = 0;
			// Matches are copied in reverse order, the same ordering ConvertArray gives for album
			// queries.
			for (int i = match.Count - 1; i >= 0; i--)
			{
				newitems[index++] = (ActiveWinamp.MediaItem)match[i];
			}

			return new PluginPlaylist(this, newitems);
		}

		public override MBPlaylist GetTracksForGenreAlbum(string genre, string album)
		{
			string query = "";

			if (genre != null && genre.Length > 0)
				query = "Genre = \"" + genre + "\"";

			if (album != null && album.Length > 0)
			{
				if (query.Length > 0)
					query += " and ";
				query += "Album = \"" + album + "\"";
			}

			Array items = (Array)(library as IMediaLibrary).RunQueryArray(query);

			ArrayList match = new ArrayList();

			foreach (ActiveWinamp.MediaItem i in items)
			{
				string matchGenre = (i as IMediaItem).Genre;
				if (matchGenre == null)
					matchGenre = "";

				string matchAlbum = (i as IMediaItem).Album;
				if (matchAlbum == null)
					matchAlbum = "";

				// Same exact comparison as the artist/album lookup; a null or empty genre or album
				// gives an empty result.
				if (matchGenre.Equals(genre) && matchAlbum.Equals(album))
					match.Add(i);
			}

			ActiveWinamp.MediaItem[] newitems = new ActiveWinamp.MediaItem[match.Count];
			
			int index = 0;
			for (int i = match.Count-1; i >= 0; i--)
			{
				newitems[index++] = (ActiveWinamp.MediaItem)match[i];
			}
			
			return new PluginPlaylist(this, newitems);
		}

		public override MBPlaylist GetTracksForGenreArtistAlbum(string genre, string artist, string album)
		{
			string query = "";
			
			if (genre != null && genre.Length > 0)
				query = "Genre = \"" + genre + "\"";
			
			if (artist != null && artist.Length > 0)
			{
				if (query.Length > 0)
					query += " and ";
				query += "Artist = \"" + artist + "\"";
			}

			if (album != null && album.Length > 0)
			{
				if (query.Length > 0)
					query += " and ";
				query += "Album = \"" + album + "\"";
			}

			Array items = (Array)(library as IMediaLibrary).RunQueryArray(query);

			ArrayList match = new ArrayList();

			foreach (ActiveWinamp.MediaItem i in items)
			{
				string matchGenre = (i as IMediaItem).Genre;
				if (matchGenre == null)
					matchGenre = "";

				string matchAlbum = (i as IMediaItem).Album;
				if (matchAlbum == null)
					matchAlbum = "";

				string matchArtist = (i as IMediaItem).Artist;
				if (matchArtist == null)
					matchArtist = "";

				// All three fields must match exactly; any null or empty argument gives an empty
				// result.
				if (matchGenre.Equals(genre) && matchArtist.Equals(artist) && matchAlbum.Equals(album))
					match.Add(i);
			}

			ActiveWinamp.MediaItem[] newitems = new ActiveWinamp.MediaItem[match.Count];

			int index = 0;
			for (int i = match.Count - 1; i >= 0; i--)
			{
				newitems[index++] = (ActiveWinamp.MediaItem)match[i];
			}

			return new PluginPlaylist(this, newitems);
		}

		public PluginInstance(Plugin plugin, ActiveWinamp.Application winamp)
		{
			this.plugin = plugin;
			this.winamp = winamp;
			cur_playlist = (this.winamp as IApplication).Playlist;
			library = (winamp as IApplication).MediaLibrary;
		}

		public override MBItem[] SearchLibrary(String query)
		{
			// A leading '?' passes the rest through as a raw library query; otherwise the text is
			// searched in album, title, genre and artist. An empty string throws on query[0].
			if (query[0] != '?')
				query = String.Format("album has \"{0}\" or title has \"{0}\" or genre has \"{0}\" or artist has \"{0}\"", query);
			else
				query = query.Substring(1);

			Array items = (Array)(library as IMediaLibrary).RunQueryArray(query);

			MBItem[] retitems = new MBItem[items.Length];

			for (int i = 0; i < items.Length; i++)
			{
				retitems[i] = new MediaItem(plugin, (ActiveWinamp.MediaItem)items.GetValue(i + 1));
			}

			return retitems;
		}

		public override bool RemovePlaylistFile(int which)
		{
			int index = (cur_playlist as IPlaylist).Position;

			//if which is the current song stop it and resume after removal
			bool play = false;
			// which is 0-based and Position is 1-based, so the current track matches when Position
			// equals which + 1.
			if (index == which + 1 && PlayState)
			{
				play = true;
				this.Stop();
			}

			(cur_playlist as IPlaylist).DeleteIndex(which + 1);
			if (play)
			{
				(cur_playlist as IPlaylist).Position = index;
				this.Play();

			}

			return true;
		}

		public override bool PlayFile(string path, PlayMode mode, int param)
		{
			ActiveWinamp.MediaItem item = (library as IMediaLibrary).GetItem(path);

			//if the file is not currently in winamp's library add it
			if (item == null)
				item = winamp.LoadItem(ref path);

			// Play appends at Count; AddAfterCurrent passes the raw 1-based position.
			int index = 0;
			if (mode == PlayMode.Restart)
			{
				winamp.StopPlayback();
				(cur_playlist as IPlaylist).Clear();
			}
			else if (mode == PlayMode.Play)
				index = (cur_playlist as IPlaylist).Count;
			else if (mode == PlayMode.AddFirst)
				index = 0;
			else if (mode == PlayMode.AddAfterCurrent)
				index = (cur_playlist as IPlaylist).Position;

			(item as IMediaItem).Insert(index);

			if (mode == PlayMode.Restart)
			{
				winamp.Play();
			}
			return true;
		}

		public override MBItem GetCurrentPlaylistItem(int number)
		{
			if (number < (cur_playlist as IPlaylist).Count)
			{
				// number is 0-based, so valid values are 0 to Count - 1 and the player index is
				// number + 1.
				return new MediaItem(plugin, (cur_playlist as IPlaylist)[number + 1]);
			}
			return null;
		}

		public override int PlaylistPosition
		{
			get
			{
				// The player's playlist position is 1-based while callers use 0-based positions;
				// the setter adds the 1 back and starts playback at the new position.
				return (cur_playlist as IPlaylist).Position - 1;
			}
			set
			{
				(cur_playlist as IPlaylist).Position = value + 1;
				winamp.Play();
			}
		}

		public override int CurrentPlaylistLength
		{
			get
			{
				// Returns 0 instead of propagating when the playlist cannot be read.
				try
				{
					return (cur_playlist as IPlaylist).Count;
				}
				catch (Exception)
				{
					return 0;
				}
			}
		}

		public override MBItem[] CurrentPlaylist
		{
			get
			{
				MBItem[] retitems = new MediaItem[(cur_playlist as IPlaylist).Count];

				for (int i = 0; i < (cur_playlist as IPlaylist).Count; i++)
				{
					retitems[i] = new MediaItem(plugin, (cur_playlist as IPlaylist)[i + 1]);
				}

				return retitems;
			}
		}

		public override MBItem CurrentItem
		{
			get
			{
				return plugin.CurrentItem;
			}
		}

		public override long TrackPosition
		{
			get
			{
				
				MBItem item = Plugin.CurrentItem;
				if (item == null)
					return 0;

				// The player position is in milliseconds, reported in seconds; e.g. 93500 gives
				// 93.
				return winamp.Position / 1000;
			}
			set
			{
				MBItem item = this.Plugin.CurrentItem;
				if (item != null)
				{
					// Seeking is skipped while no current item exists.
					winamp.Position = (int)(value * 1000);
				}
			}
		}

		public override void Pause()
		{
			winamp.Pause();
		}

		public override bool PlayState
		{
			get
			{
				// PlayState 1 is treated as playing; the setter only pauses or plays when the
				// requested state differs.
				return this.winamp.PlayState == 1;
			}
			set
			{
				if (this.winamp.PlayState == 1 && !value)
				{
					winamp.Pause();
				}
				else if (this.winamp.PlayState != 1 && value)
				{
					winamp.Play();
				}
			}
		}

		public override void PreviousTrack()
		{
			winamp.Previous();
		}
		public override void Play()
		{
			winamp.Play();
		}

		public override void NextTrack()
		{
			winamp.Skip();
		}

		public override bool ContinuousState
		{
			get
			{
				return winamp.Repeat;
			}
			set
			{
				winamp.Repeat = value;
			}
		}

		public override void Stop()
		{
			winamp.StopPlayback();
		}

		public override bool ShuffleState
		{
			get
			{
				return winamp.Shuffle;
			}
			set
			{
				winamp.Shuffle = value;
			}
		}

		public override int Volume
		{
			get
			{
				// The player volume spans 0 to 255 and callers use 0 to 100; integer division
				// truncates, e.g. 255 gives 100 and 100 gives 39.
				return winamp.Volume * 100 / 255;
			}
			set
			{
				// 100 maps to 255 and 50 to 127; values above 100 overflow the byte cast.
				winamp.Volume = ((byte)(value * 255 / 100));
			}
		}

		public override int Balance
		{
			get
			{
				// Panning spans -127 to 127 and maps to -100 to 100; e.g. 64 gives 50 and 50 gives
				// 63.
				return winamp.Panning * 100 / 127;
			}
			set
			{
				winamp.Panning = value * 127 / 100;
			}
		}
	}
}
