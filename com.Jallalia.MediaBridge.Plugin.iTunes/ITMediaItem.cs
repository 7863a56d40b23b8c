using System;
using System.IO;
using com.Jallalia.MediaBridge.Plugin;
using iTunesLib;

namespace com.Jallalia.MediaBridge.Plugin.iTunes
{
	/// <summary>
	/// Wraps one iTunes track, and every property reads the track live.
	/// </summary>
	public class ITMediaItem : MBItem
	{
		private IITTrack track;

		public ITMediaItem(IITTrack track)
		{
			this.track = track;
		}

		public IITTrack ITunesTrack
		{
			get
			{
				return track;
			}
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
						// Duration is in seconds, shown as minutes:seconds; 245 gives "04:05".
						return String.Format("{0:00}:{1:00}", Duration / 60, Duration % 60);
					case "Album":
						return Album;
					case "Album Artist (auto)":
					case "Artist":
						return Artist;
					case "Track":
						return Name;
					case "Genre":
						return track.Genre;
					case "Filename":
						return Filename;
					case "Track #":
						return Convert.ToString(track.TrackNumber);
				}
				return "";
			}
		}

		public string UniqueKey
		{
			get
			{
				return Convert.ToString(track.TrackDatabaseID);
			}
		}

		public int Rating
		{
			get
			{
				return track.Rating;
			}
			set
			{
				track.Rating = value;
			}
		}

		public string Artist
		{
			get
			{
				return track.Artist;
			}
		}

		public string Album
		{
			get
			{
				return track.Album;
			}
		}

		public long Duration
		{
			get
			{
				return track.Duration;
			}
		}

		public string Name
		{
			get
			{
				return track.Name;
			}
		}

		public string Filename
		{
			get
			{
				// The cast throws for a track that is not a file or CD track. AlbumCover and the
				// "Filename" key depend on it.
				return ((IITFileOrCDTrack)track).Location;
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
				int last_path = Filename.LastIndexOf('\\');
				if (last_path >= 0 && File.Exists(Filename.Substring(0, last_path) + @"\Folder.jpg"))
					return Filename.Substring(0, last_path) + @"\Folder.jpg";
				return null;
			}
		}
	}
}
