using System;
using System.Collections;
using com.Jallalia.MediaBridge.Plugin;
using com.Jallalia.MediaBridge.Interfaces;
using iTunesLib;

namespace com.Jallalia.MediaBridge.Plugin.iTunes
{
	public class PluginInstance : CachingPluginInstance
	{
		private iTunesApp itunes;

		public PluginInstance(iTunesApp itunes)
		{
			this.itunes = itunes;
		}

		/// <summary>
		/// The playlist that plays now, else the library.
		/// </summary>
		private IITPlaylist Playing
		{
			get
			{
				return itunes.CurrentPlaylist ?? itunes.LibraryPlaylist;
			}
		}

		#region Library

		public override MBItem[] SearchLibrary(string query)
		{
			// Search returns null when nothing matches. The collection is 1-based by play order.
			IITTrackCollection tc = itunes.LibraryPlaylist.Search(query, ITPlaylistSearchField.ITPlaylistSearchFieldAll);
			if (tc == null)
				return new MBItem[0];

			MBItem[] items = new MBItem[tc.Count];
			for (int i = 0; i < items.Length; i++)
				items[i] = new ITMediaItem(tc.get_ItemByPlayOrder(i + 1));
			return items;
		}

		public override MBPlaylist GetTracksForAlbum(string album)
		{
			return Filter(new string[] { "Album" }, new string[] { album });
		}

		public override MBPlaylist GetTracksForArtistAlbum(string artist, string album)
		{
			return Filter(new string[] { "Artist", "Album" }, new string[] { artist, album });
		}

		public override MBPlaylist GetTracksForGenreAlbum(string genre, string album)
		{
			return Filter(new string[] { "Genre", "Album" }, new string[] { genre, album });
		}

		public override MBPlaylist GetTracksForGenreArtistAlbum(string genre, string artist, string album)
		{
			return Filter(new string[] { "Genre", "Artist", "Album" }, new string[] { genre, artist, album });
		}

		/// <summary>
		/// Exact, case-sensitive matches; a missing field is "", so a null value never matches.
		/// </summary>
		private MBPlaylist Filter(string[] fields, string[] values)
		{
			ArrayList match = new ArrayList();
			// The filter runs against the cache, not against iTunes. The field names must be
			// indexer keys, because an unknown key reads as "".
			foreach (MBItem item in Cache)
			{
				int i = 0;
				// The loop stops at the first mismatch, and only a full run over all fields adds
				// the item. An empty field list matches every cached item.
				while (i < fields.Length && String.Equals(item[fields[i]] ?? "", values[i]))
					i++;
				if (i == fields.Length)
					match.Add(item);
			}
			return new PluginPlaylist(this, match);
		}

		public override string[] GetPlaylists()
		{
			MBUserPlaylist[] lists = GetUserPlaylists();
			string[] names = new string[lists.Length];
			for (int i = 0; i < lists.Length; i++)
				names[i] = lists[i].Name;
			return names;
		}

		public override MBPlaylist GetPlaylist(string name)
		{
			UserPlaylist list = (UserPlaylist)GetUserPlaylist(name, false);
			if (list == null)
				return null;
			return new PluginPlaylist(this, list.Playlist);
		}

		public override MBUserPlaylist[] GetUserPlaylists()
		{
			IITPlaylistCollection all = itunes.LibrarySource.Playlists;
			ArrayList lists = new ArrayList();
			// The collection is 1-based. Only user playlists are kept, so the library playlist and
			// other built-in lists are skipped.
			for (int i = 1; i <= all.Count; i++)
			{
				if (all[i] is IITUserPlaylist)
					lists.Add(new UserPlaylist((IITUserPlaylist)all[i]));
			}
			return (MBUserPlaylist[])lists.ToArray(typeof(MBUserPlaylist));
		}

		public override MBUserPlaylist GetUserPlaylist(string name, bool create)
		{
			// A playlist that exists under this name but is not a user playlist becomes null here.
			// With create set, a new playlist of the same name is then made.
			IITUserPlaylist list = itunes.LibrarySource.Playlists.get_ItemByName(name) as IITUserPlaylist;
			if (list == null && create)
				list = (IITUserPlaylist)itunes.CreatePlaylist(name);
			if (list == null)
				return null;
			return new UserPlaylist(list);
		}

		#endregion

		#region Playing now

		public override bool PlayFile(string path, PlayMode mode, int param)
		{
			ArrayList al = new ArrayList();
			// The file is added to the library on every call, and the first track of the result is
			// played with the given mode.
			al.Add(new ITMediaItem(itunes.LibraryPlaylist.AddFile(path).Tracks.get_ItemByPlayOrder(1)));
			return new PluginPlaylist(this, al).Play(mode);
		}

		public override MBItem CurrentItem
		{
			get
			{
				IITTrack track = itunes.CurrentTrack;
				if (track == null)
					return null;
				return new ITMediaItem(track);
			}
		}

		public override MBItem[] CurrentPlaylist
		{
			get
			{
				return new PluginPlaylist(this, Playing).Items;
			}
		}

		public override int CurrentPlaylistLength
		{
			get
			{
				return Playing.Tracks.Count;
			}
		}

		public override MBItem GetCurrentPlaylistItem(int number)
		{
			// number is 0-based, while play order is 1-based.
			if (number < CurrentPlaylistLength)
				return new ITMediaItem(Playing.Tracks.get_ItemByPlayOrder(number + 1));
			return null;
		}

		public override int PlaylistPosition
		{
			get
			{
				IITTrack track = itunes.CurrentTrack;
				if (track == null)
					return -1;
				// -1 means nothing is playing; PlayOrderIndex is 1-based.
				return track.PlayOrderIndex - 1;
			}
			set
			{
				Playing.Tracks.get_ItemByPlayOrder(value + 1).Play();
			}
		}

		public override bool RemovePlaylistFile(int which)
		{
			// When Playing falls back to the library, this deletes the track from the library
			// itself.
			Playing.Tracks.get_ItemByPlayOrder(which + 1).Delete();
			return true;
		}

		#endregion

		#region Playback

		public override void Play()
		{
			itunes.Play();
		}

		public override void Pause()
		{
			itunes.Pause();
		}

		public override void Stop()
		{
			itunes.Stop();
		}

		public override void NextTrack()
		{
			itunes.NextTrack();
		}

		public override void PreviousTrack()
		{
			itunes.PreviousTrack();
		}

		public override long TrackPosition
		{
			get
			{
				return itunes.PlayerPosition;
			}
			set
			{
				itunes.PlayerPosition = (int)value;
			}
		}

		public override bool PlayState
		{
			get
			{
				return itunes.PlayerState == ITPlayerState.ITPlayerStatePlaying;
			}
			set
			{
				// PlayPause toggles, so it is called only when the state has to change.
				if (value != PlayState)
					itunes.PlayPause();
			}
		}

		public override bool ContinuousState
		{
			get
			{
				return Playing.SongRepeat != ITPlaylistRepeatMode.ITPlaylistRepeatModeOff;
			}
			set
			{
				// Setting true selects repeat all, while the getter counts any repeat mode as on.
				Playing.SongRepeat = value ? ITPlaylistRepeatMode.ITPlaylistRepeatModeAll : ITPlaylistRepeatMode.ITPlaylistRepeatModeOff;
			}
		}

		public override bool ShuffleState
		{
			get
			{
				return Playing.Shuffle;
			}
			set
			{
				Playing.Shuffle = value;
			}
		}

		#endregion

		#region Mixer

		public override int Volume
		{
			get
			{
				// SoundVolume is already 0 to 100, so no scaling is applied.
				return itunes.SoundVolume;
			}
			set
			{
				itunes.SoundVolume = value;
			}
		}

		public override bool Mute
		{
			get
			{
				return itunes.Mute;
			}
			set
			{
				itunes.Mute = value;
			}
		}

		/// <summary>
		/// iTunes has no balance.
		/// </summary>
		public override int Balance
		{
			get
			{
				return 0;
			}
			set
			{
			}
		}

		#endregion
	}
}
