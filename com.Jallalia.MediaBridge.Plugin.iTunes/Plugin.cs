using System.Windows.Forms;
using com.Jallalia.MediaBridge.Plugin;
using com.Jallalia.MediaBridge.Interfaces;
using iTunesLib;

namespace com.Jallalia.MediaBridge.Plugin.iTunes
{
	public class Plugin : CachingPlugin
	{
		private iTunesApp itunes;

		public override bool Initialize(Form form)
		{
			// A new iTunes COM object is created on each Initialize, and instances created later
			// share it.
			itunes = new iTunesAppClass();
			return base.Initialize(form);
		}

		public override void Uninitialize()
		{
			itunes = null;
		}

		protected override MBItem[] GetItemsToCache()
		{
			// The cache is built from every track in the library playlist, with no instance
			// attached.
			return new PluginPlaylist(null, itunes.LibraryPlaylist).Items;
		}

		public override MBInstance CreateInstance()
		{
			return new PluginInstance(itunes);
		}

		public override string Name
		{
			get
			{
				return "iTunes";
			}
		}
	}
}
