using System;
using System.Windows.Forms;
using com.Jallalia.MediaBridge.Plugin;

namespace com.Jallalia.MediaBridge.Interfaces
{
    /// <summary>
    /// A bridge that reads the player's whole library once; the instances it creates browse that
    /// cache through Current, the plugin whose cache was refreshed last.
    /// </summary>
    public abstract class CachingPlugin : MBBridge
    {
        private static bool shouldHidePlayer;
        /// <summary>
        /// This is static, so the plugin that refreshed last is the one every new
        /// CachingPluginInstance binds to.
        /// </summary>
        private static CachingPlugin current;
        /// <summary>
        /// The cache starts empty rather than null, so browsing before the first refresh lists
        /// nothing instead of throwing.
        /// </summary>
        private MBItem[] cache = new MBItem[0];

        public abstract string Name { get; }
        public abstract MBInstance CreateInstance();
        protected abstract MBItem[] GetItemsToCache();

        public static bool ShouldHidePlayer
        {
            get
            {
                return shouldHidePlayer;
            }
            set
            {
                shouldHidePlayer = value;
            }
        }

        public static CachingPlugin Current
        {
            get
            {
                return current;
            }
        }

        public MBItem[] Cache
        {
            get
            {
                return cache;
            }
        }

        public bool UseCache
        {
            get
            {
                return true;
            }
        }

        public string GetPath(RootPath path)
        {
            switch (path)
            {
                case RootPath.Music:
                    return Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
                case RootPath.Video:
                    return Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
            }
            // Pictures, and any value not handled above, resolves to My Pictures.
            return Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
        }

        public void RefreshCache()
        {
            // The array is replaced as a whole; instances read it through the plugin each time, so
            // they see the new cache on their next access.
            cache = GetItemsToCache();
            current = this;
        }

        public virtual bool Initialize(Form parent)
        {
            // Loads the cache and makes this plugin Current before the host creates any instance.
            RefreshCache();
            return true;
        }

        public virtual void Uninitialize()
        {
        }
    }
}
