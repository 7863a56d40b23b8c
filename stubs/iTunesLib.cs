// Stand-in for iTunesLib, the COM library through which iTunes is driven: only the members the
// bridge's iTunes plugin calls. A new iTunesAppClass is a running iTunes whose library is read by
// StubLibrary; each playlist holds tracks of its own.
using System;
using System.Collections;

namespace iTunesLib
{
	public enum ITPlayerState
	{
		ITPlayerStateStopped,
		ITPlayerStatePlaying
	}

	public enum ITPlaylistRepeatMode
	{
		ITPlaylistRepeatModeOff,
		ITPlaylistRepeatModeAll
	}

	public enum ITPlaylistSearchField
	{
		ITPlaylistSearchFieldAll
	}

	public interface IITTrack
	{
		int TrackDatabaseID { get; }
		string Name { get; }
		string Artist { get; }
		string Album { get; }
		string Genre { get; }
		int TrackNumber { get; }
		/// <summary>Seconds.</summary>
		int Duration { get; }
		int Rating { get; set; }
		/// <summary>1-based place in its playlist.</summary>
		int PlayOrderIndex { get; }
		void Play();
		void Delete();
	}

	public interface IITFileOrCDTrack : IITTrack
	{
		string Location { get; }
	}

	public interface IITTrackCollection
	{
		int Count { get; }
		/// <summary>1-based.</summary>
		IITTrack get_ItemByPlayOrder(int index);
	}

	public interface IITOperationStatus
	{
		IITTrackCollection Tracks { get; }
	}

	public interface IITPlaylist
	{
		string Name { get; set; }
		IITTrackCollection Tracks { get; }
		bool Shuffle { get; set; }
		ITPlaylistRepeatMode SongRepeat { get; set; }
		void PlayFirstTrack();
		/// <summary>Null when nothing matches.</summary>
		IITTrackCollection Search(string text, ITPlaylistSearchField field);
	}

	public interface IITUserPlaylist : IITPlaylist
	{
		IITTrack AddTrack(ref object track);
	}

	public interface IITLibraryPlaylist : IITPlaylist
	{
		IITOperationStatus AddFile(string path);
	}

	public interface IITPlaylistCollection
	{
		int Count { get; }
		/// <summary>1-based.</summary>
		IITPlaylist this[int index] { get; }
		IITPlaylist get_ItemByName(string name);
	}

	public interface IITSource
	{
		IITPlaylistCollection Playlists { get; }
	}

	public interface iTunesApp
	{
		IITLibraryPlaylist LibraryPlaylist { get; }
		IITSource LibrarySource { get; }
		IITPlaylist CreatePlaylist(string name);
		IITTrack CurrentTrack { get; }
		IITPlaylist CurrentPlaylist { get; }
		ITPlayerState PlayerState { get; }
		/// <summary>Seconds.</summary>
		int PlayerPosition { get; set; }
		/// <summary>0 to 100.</summary>
		int SoundVolume { get; set; }
		bool Mute { get; set; }
		void Play();
		void Pause();
		void PlayPause();
		void Stop();
		void NextTrack();
		void PreviousTrack();
	}

	public class iTunesAppClass : iTunesApp, IITSource, IITPlaylistCollection
	{
		private ArrayList playlists = new ArrayList();
		private LibraryPlaylist library;
		internal Track current;
		internal ITPlayerState state;
		private int position;
		private int volume = 50;
		private bool mute;

		public iTunesAppClass()
		{
			library = new LibraryPlaylist(this);
			playlists.Add(library);
			foreach (string[] row in StubLibrary.Read())
				library.AddFile(row);
		}

		public IITLibraryPlaylist LibraryPlaylist
		{
			get { return library; }
		}

		public IITSource LibrarySource
		{
			get { return this; }
		}

		public IITPlaylistCollection Playlists
		{
			get { return this; }
		}

		public int Count
		{
			get { return playlists.Count; }
		}

		public IITPlaylist this[int index]
		{
			get { return (IITPlaylist)playlists[index - 1]; }
		}

		public IITPlaylist get_ItemByName(string name)
		{
			foreach (IITPlaylist playlist in playlists)
			{
				if (playlist.Name == name)
					return playlist;
			}
			return null;
		}

		public IITPlaylist CreatePlaylist(string name)
		{
			Playlist playlist = new UserPlaylist(this);
			playlist.Name = name;
			playlists.Add(playlist);
			return playlist;
		}

		public IITTrack CurrentTrack
		{
			get { return current; }
		}

		public IITPlaylist CurrentPlaylist
		{
			get { return current == null ? null : current.Owner; }
		}

		public ITPlayerState PlayerState
		{
			get { return state; }
		}

		public int PlayerPosition
		{
			get { return position; }
			set { position = value; }
		}

		public int SoundVolume
		{
			get { return volume; }
			set { volume = value; }
		}

		public bool Mute
		{
			get { return mute; }
			set { mute = value; }
		}

		public void Play()
		{
			if (current != null)
				state = ITPlayerState.ITPlayerStatePlaying;
		}

		public void Pause()
		{
			state = ITPlayerState.ITPlayerStateStopped;
		}

		public void PlayPause()
		{
			if (state == ITPlayerState.ITPlayerStatePlaying)
				Pause();
			else
				Play();
		}

		public void Stop()
		{
			Pause();
			position = 0;
		}

		public void NextTrack()
		{
			Step(1);
		}

		public void PreviousTrack()
		{
			Step(-1);
		}

		private void Step(int by)
		{
			if (current == null)
				return;
			int index = current.PlayOrderIndex + by;
			if (index >= 1 && index <= current.Owner.Tracks.Count)
				current.Owner.Tracks.get_ItemByPlayOrder(index).Play();
		}
	}

	internal class Tracks : IITTrackCollection, IITOperationStatus
	{
		private ArrayList list;

		public Tracks(ArrayList list)
		{
			this.list = list;
		}

		public int Count
		{
			get { return list.Count; }
		}

		public IITTrack get_ItemByPlayOrder(int index)
		{
			return (IITTrack)list[index - 1];
		}

		IITTrackCollection IITOperationStatus.Tracks
		{
			get { return this; }
		}
	}

	internal class Playlist : IITPlaylist
	{
		internal iTunesAppClass app;
		internal ArrayList tracks = new ArrayList();
		private string name;
		private bool shuffle;
		private ITPlaylistRepeatMode repeat;

		public Playlist(iTunesAppClass app)
		{
			this.app = app;
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public IITTrackCollection Tracks
		{
			get { return new Tracks(tracks); }
		}

		public bool Shuffle
		{
			get { return shuffle; }
			set { shuffle = value; }
		}

		public ITPlaylistRepeatMode SongRepeat
		{
			get { return repeat; }
			set { repeat = value; }
		}

		public void PlayFirstTrack()
		{
			if (tracks.Count > 0)
				((Track)tracks[0]).Play();
		}

		public IITTrackCollection Search(string text, ITPlaylistSearchField field)
		{
			ArrayList found = new ArrayList();
			foreach (Track track in tracks)
			{
				for (int i = 1; i <= 4; i++)
				{
					if (track.Row[i].ToLower().IndexOf(text.ToLower()) >= 0)
					{
						found.Add(track);
						break;
					}
				}
			}
			return found.Count == 0 ? null : new Tracks(found);
		}
	}

	internal class UserPlaylist : Playlist, IITUserPlaylist
	{
		public UserPlaylist(iTunesAppClass app) : base(app)
		{
		}

		public IITTrack AddTrack(ref object track)
		{
			Track copy = new Track(this, (Track)track);
			tracks.Add(copy);
			return copy;
		}
	}

	internal class LibraryPlaylist : Playlist, IITLibraryPlaylist
	{
		public LibraryPlaylist(iTunesAppClass app) : base(app)
		{
			Name = "Library";
		}

		public IITOperationStatus AddFile(string path)
		{
			ArrayList added = new ArrayList();
			foreach (Track track in tracks)
			{
				if (track.Location == path)
					added.Add(track);
			}
			if (added.Count == 0)
				added.Add(AddFile(StubLibrary.ForFile(path)));
			return new Tracks(added);
		}

		internal Track AddFile(string[] row)
		{
			Track track = new Track(this, row, tracks.Count + 1);
			tracks.Add(track);
			return track;
		}
	}

	internal class Track : IITFileOrCDTrack
	{
		internal Playlist Owner;
		internal string[] Row;
		private int id;
		private int rating;

		public Track(Playlist owner, string[] row, int id)
		{
			Owner = owner;
			Row = row;
			this.id = id;
		}

		public Track(Playlist owner, Track track) : this(owner, track.Row, track.id)
		{
			rating = track.rating;
		}

		public int TrackDatabaseID
		{
			get { return id; }
		}

		public string Location
		{
			get { return Row[0]; }
		}

		public string Name
		{
			get { return Row[1]; }
		}

		public string Artist
		{
			get { return Row[2]; }
		}

		public string Album
		{
			get { return Row[3]; }
		}

		public string Genre
		{
			get { return Row[4]; }
		}

		public int TrackNumber
		{
			get { return int.Parse(Row[5]); }
		}

		public int Duration
		{
			get { return int.Parse(Row[6]); }
		}

		public int Rating
		{
			get { return rating; }
			set { rating = value; }
		}

		public int PlayOrderIndex
		{
			get { return Owner.tracks.IndexOf(this) + 1; }
		}

		public void Play()
		{
			Owner.app.current = this;
			Owner.app.state = ITPlayerState.ITPlayerStatePlaying;
			Owner.app.PlayerPosition = 0;
		}

		/// <summary>
		/// Deleting from the library here leaves the track's copies in user playlists, where iTunes
		/// removes it from every playlist.
		/// </summary>
		public void Delete()
		{
			if (Owner.app.current == this)
			{
				Owner.app.current = null;
				Owner.app.Stop();
			}
			Owner.tracks.Remove(this);
		}
	}
}
