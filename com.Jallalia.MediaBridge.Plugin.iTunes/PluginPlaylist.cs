using System;
using com.Jallalia.MediaBridge.Plugin;
using System.Collections;
using iTunesLib;

namespace com.Jallalia.MediaBridge.Plugin.iTunes
{
	/// <summary>
	///		Playlist
	/// </summary>
	public class PluginPlaylist :  MBPlaylist
	{
		private IITPlaylist	playlist;
		private PluginInstance parent;
		private MBItem[] items;
		
		public PluginPlaylist(PluginInstance parent, ArrayList al)
		{
			this.parent=parent;
			// The array is typed ITMediaItem, so CopyTo throws unless every list element is one.
			items = new ITMediaItem[al.Count];
			al.CopyTo(items);
		}

		public PluginPlaylist(PluginInstance parent, IITPlaylist playlist)
		{
			this.playlist=playlist;
			this.parent=parent;
		}

		public MBItem[] Items
		{
			get
			{
				// Tracks are read once, on first access, and cached; an ArrayList-built playlist
				// never queries a playlist.
				if(items==null && playlist!=null)
				{
					IITTrackCollection tc = playlist.Tracks;
					int cnt = tc.Count;
					items = new ITMediaItem[cnt];
					// get_ItemByPlayOrder is 1-based, so index i reads track i+1.
					for(int i =0;i<cnt;i++)
						items[i] = new ITMediaItem(tc.get_ItemByPlayOrder(i+1));
				}
				return items;
			}
		}

		public MBItem this[int index]
		{
			get { return Items[index]; }
		}

		public bool Play(PlayMode mode)
		{
			return Play(mode,-1);
		}

		/// <summary>
		/// iTunes has no play queue, so the tracks go to the user playlist "Queue"; it can only
		/// append, so AddFirst and AddAfterCurrent append too. Restart empties and plays it.
		/// </summary>
		public bool Play(PlayMode mode, int number)
		{
			UserPlaylist queue = (UserPlaylist)parent.GetUserPlaylist("Queue",true);
			if(mode==PlayMode.Restart)
			{
				parent.Stop();
				queue.Remove(new PluginPlaylist(parent,queue.Playlist).Items);
			}

			MBItem[] tracks = Items;
			if(number!=-1)
				tracks = new MBItem[] { tracks[number] };
			queue.Add(tracks,PlaylistAddPosition.End);

			if(mode==PlayMode.Restart)
				queue.Playlist.PlayFirstTrack();
			return true;
		}
	}
}
