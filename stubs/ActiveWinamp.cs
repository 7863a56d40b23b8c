// Stand-in for ActiveWinamp, the COM library through which WinAmp is driven: only the members the
// bridge's WinAmp plugin calls. A new ApplicationClass is a running player whose media library is
// read by StubLibrary.
using System;
using System.Collections;
using System.Text.RegularExpressions;

namespace ActiveWinamp
{
	public interface IApplication
	{
		Playlist Playlist { get; }
		MediaLibrary MediaLibrary { get; }
		/// <summary>0 to 255.</summary>
		int Volume { get; set; }
		/// <summary>-127 to 127.</summary>
		int Panning { get; set; }
		/// <summary>Milliseconds into the current track.</summary>
		int Position { get; set; }
		/// <summary>1 playing, 3 paused, 0 stopped.</summary>
		int PlayState { get; }
		bool Repeat { get; set; }
		bool Shuffle { get; set; }
		void Play();
		void Pause();
		void StopPlayback();
		void Skip();
		void Previous();
		MediaItem LoadItem(ref string path);
	}

	public interface Application : IApplication
	{
	}

	public class ApplicationClass : Application
	{
		private Playlist playlist = new Playlist();
		private MediaLibrary library;
		private int volume = 255;
		private int panning;
		private int position;
		private int playState;
		private bool repeat;
		private bool shuffle;

		public ApplicationClass()
		{
			library = new MediaLibrary(this);
		}

		public Playlist Playlist
		{
			get { return playlist; }
		}

		public MediaLibrary MediaLibrary
		{
			get { return library; }
		}

		public int Volume
		{
			get { return volume; }
			set { volume = value; }
		}

		public int Panning
		{
			get { return panning; }
			set { panning = value; }
		}

		public int Position
		{
			get { return position; }
			set { position = value; }
		}

		public int PlayState
		{
			get { return playState; }
		}

		public bool Repeat
		{
			get { return repeat; }
			set { repeat = value; }
		}

		public bool Shuffle
		{
			get { return shuffle; }
			set { shuffle = value; }
		}

		public void Play()
		{
			if (playlist.Count > 0)
				playState = 1;
		}

		public void Pause()
		{
			if (playState != 0)
				playState = 4 - playState;
		}

		public void StopPlayback()
		{
			playState = 0;
			position = 0;
		}

		public void Skip()
		{
			if (playlist.Position < playlist.Count)
				playlist.Position++;
			position = 0;
		}

		public void Previous()
		{
			if (playlist.Position > 1)
				playlist.Position--;
			position = 0;
		}

		public MediaItem LoadItem(ref string path)
		{
			return library.Add(StubLibrary.ForFile(path), false);
		}
	}

	public interface IPlaylist
	{
		/// <summary>1-based; 1 on an empty list.</summary>
		int Position { get; set; }
		int Count { get; }
		/// <summary>1-based.</summary>
		MediaItem this[int index] { get; }
		void Clear();
		void DeleteIndex(int index);
	}

	public class Playlist : IPlaylist
	{
		private ArrayList items = new ArrayList();
		private int position = 1;

		public int Position
		{
			get { return position; }
			set { position = value; }
		}

		public int Count
		{
			get { return items.Count; }
		}

		public MediaItem this[int index]
		{
			get { return (MediaItem)items[index - 1]; }
		}

		public void Clear()
		{
			items.Clear();
			position = 1;
		}

		public void DeleteIndex(int index)
		{
			items.RemoveAt(index - 1);
			if (index < position)
				position--;
		}

		/// <summary>0-based; the current track stays current.</summary>
		internal void Insert(int index, MediaItem item)
		{
			items.Insert(index, item);
			if (items.Count > 1 && index < position)
				position++;
		}
	}

	public interface IMediaItem
	{
		int DbIndex { get; }
		string Filename { get; }
		string Title { get; }
		string Artist { get; }
		string Album { get; }
		string Genre { get; }
		int Track { get; }
		/// <summary>Seconds.</summary>
		int Length { get; }
		/// <summary>0 to 5.</summary>
		byte Rating { get; set; }
		void Enqueue();
		/// <summary>0-based place in the playlist.</summary>
		void Insert(int index);
	}

	public class MediaItem : IMediaItem
	{
		private ApplicationClass player;
		private string[] row;
		private int dbIndex;
		private byte rating;

		internal MediaItem(ApplicationClass player, string[] row, int dbIndex)
		{
			this.player = player;
			this.row = row;
			this.dbIndex = dbIndex;
		}

		public int DbIndex
		{
			get { return dbIndex; }
		}

		public string Filename
		{
			get { return row[0]; }
		}

		public string Title
		{
			get { return row[1]; }
		}

		public string Artist
		{
			get { return row[2]; }
		}

		public string Album
		{
			get { return row[3]; }
		}

		public string Genre
		{
			get { return row[4]; }
		}

		public int Track
		{
			get { return int.Parse(row[5]); }
		}

		public int Length
		{
			get { return int.Parse(row[6]); }
		}

		public byte Rating
		{
			get { return rating; }
			set { rating = value; }
		}

		public void Enqueue()
		{
			Insert(player.Playlist.Count);
		}

		public void Insert(int index)
		{
			player.Playlist.Insert(index, this);
		}

		internal string Field(string name)
		{
			return row[Array.IndexOf(StubLibrary.Fields, name.ToLower())];
		}
	}

	public interface IMediaLibrary
	{
		/// <summary>A 1-based array of the items that match, in library order.</summary>
		object RunQueryArray(string query);
		MediaItem GetItem(string path);
	}

	public class MediaLibrary : IMediaLibrary
	{
		private static Regex term = new Regex("\\G\\s*(\\w+)\\s*(=|has)\\s*\"([^\"]*)\"\\s*(and|or|$)", RegexOptions.IgnoreCase);
		private ApplicationClass player;
		private ArrayList items = new ArrayList();
		private int loaded;

		internal MediaLibrary(ApplicationClass player)
		{
			this.player = player;
			foreach (string[] row in StubLibrary.Read())
				Add(row, true);
		}

		/// <summary>
		/// Loaded items get their own DbIndex but stay out of the library.
		/// </summary>
		internal MediaItem Add(string[] row, bool keep)
		{
			MediaItem item = new MediaItem(player, row, ++loaded);
			if (keep)
				items.Add(item);
			return item;
		}

		public object RunQueryArray(string query)
		{
			ArrayList found = new ArrayList();
			foreach (MediaItem item in items)
			{
				if (Matches(item, query))
					found.Add(item);
			}

			Array result = Array.CreateInstance(typeof(MediaItem), new int[] { found.Count }, new int[] { 1 });
			for (int i = 0; i < found.Count; i++)
				result.SetValue(found[i], i + 1);
			return result;
		}

		public MediaItem GetItem(string path)
		{
			foreach (MediaItem item in items)
			{
				if (item.Filename == path)
					return item;
			}
			return null;
		}

		/// <summary>
		/// Terms are field = "value" or field has "value", case-insensitive; "and" binds before
		/// "or"; an empty query matches everything.
		/// </summary>
		private static bool Matches(MediaItem item, string query)
		{
			if (query.Trim().Length == 0)
				return true;

			bool any = false;
			bool all = true;
			int at = 0;
			while (at < query.Length)
			{
				Match m = term.Match(query, at);
				if (!m.Success)
					throw new ArgumentException("Bad query: " + query);

				string field = item.Field(m.Groups[1].Value).ToLower();
				string value = m.Groups[3].Value.ToLower();
				all = all && (m.Groups[2].Value == "=" ? field == value : field.IndexOf(value) >= 0);
				if (m.Groups[4].Value.ToLower() != "and")
				{
					any = any || all;
					all = true;
				}
				at = m.Index + m.Length;
			}
			return any;
		}
	}
}
