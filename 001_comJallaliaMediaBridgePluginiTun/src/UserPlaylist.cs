using MediaBridge.Plugin;
using iTunesLib;

namespace com.Jallalia.MediaBridge.Plugin.iTunes
{
	public class UserPlaylist :IMBUserPlaylist
	{
		IITUserPlaylist playlist;

		public UserPlaylist(IITUserPlaylist playlist)
		{
			this.playlist=playlist;
		}

		public void Remove(IMBItem[] items)
		{}


		#region IMBUserPlaylist Members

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

		public void Add(IMBItem[] items, PlaylistAddPosition postion)
		{
			// The foreach cast throws for any item that is not an ITMediaItem.
			foreach(ITMediaItem it in items)
			{
				// AddTrack takes its argument by ref as object, so the track goes through a local.
				object b = it.ITunesTrack;
				playlist.AddTrack(ref b);
			}
		}

		#endregion
	}
}
