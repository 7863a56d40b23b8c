/*
 * Wraps an iTunes user playlist for the plugin: the name passes straight through, Add appends each
 * track to the playlist, and Remove deletes the playlist's tracks whose database id matches any
 * given item.
 */
using com.Jallalia.MediaBridge.Plugin;
using iTunesLib;

namespace com.Jallalia.MediaBridge.Plugin.iTunes
{
	public class UserPlaylist :MBUserPlaylist
	{
		IITUserPlaylist playlist;

		public UserPlaylist(IITUserPlaylist playlist)
		{
			this.playlist=playlist;
		}

		public IITUserPlaylist Playlist
		{
			get
			{
				return playlist;
			}
		}

		public void Remove(MBItem[] items)
		{
			// Tracks are matched by database id, walking back so deletions keep the places ahead.
			IITTrackCollection tc = playlist.Tracks;
			// Play order indexes run from 1 to Count.
			for(int i=tc.Count;i>0;i--)
			{
				IITTrack track = tc.get_ItemByPlayOrder(i);
				foreach(ITMediaItem it in items)
				{
					if(it.ITunesTrack.TrackDatabaseID==track.TrackDatabaseID)
					{
						track.Delete();
						break;
					}
				}
			}
		}


		#region MBUserPlaylist Members

		public string Name
		{
			get
			{
				return playlist.Name;
			}
			set
			{
				playlist.Name=value;
			}
		}

		public void Add(MBItem[] items, PlaylistAddPosition position)
		{
			foreach(ITMediaItem it in items)
			{
				// AddTrack takes its argument by ref as an object, so the track is held in a local
				// first.
				object track = it.ITunesTrack;
				playlist.AddTrack(ref track);
			}
		}

		#endregion
	}
}
