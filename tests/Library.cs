using System;
using System.IO;
using com.Jallalia.MediaBridge.Plugin;
using Xunit;

// The plugins share static state (CachingPlugin.Current) and one remoting channel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>
	/// The stand-in players' library, stubs/library.tsv.
	/// </summary>
	public class Library
	{
		public const string Dawn = "music\\Rock\\Alpha\\First Light\\01 Dawn.mp3";
		public const string Gale = "music\\Rock\\Beta\\Second Wind\\02 Gale.mp3";

		public static void Use()
		{
			Environment.SetEnvironmentVariable("STUB_LIBRARY", Path.Combine(Path.GetDirectoryName(typeof(Library).Assembly.Location), "library.tsv"));
		}

		public static string Names(MBItem[] items)
		{
			string[] names = new string[items.Length];
			for (int i = 0; i < items.Length; i++)
				names[i] = items[i].Name;
			return String.Join(",", names);
		}
	}
}
