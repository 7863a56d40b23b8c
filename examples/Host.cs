using System;
using System.Reflection;
using System.Windows.Forms;
using com.Jallalia.MediaBridge.Plugin;

namespace Examples
{
	/// <summary>
	/// The bridge host's part: loads a plugin assembly, starts its bridge, lists the genres and
	/// searches the library.
	/// </summary>
	public class Host
	{
		public static void Run(string[] args)
		{
			MBBridge bridge = null;
			foreach (Type type in Assembly.LoadFrom(args[1]).GetTypes())
			{
				if (typeof(MBBridge).IsAssignableFrom(type) && !type.IsAbstract)
					bridge = (MBBridge)Activator.CreateInstance(type);
			}

			bridge.Initialize(new Form());
			MBInstance instance = bridge.CreateInstance();
			Console.WriteLine("{0} genres:", bridge.Name);
			foreach (MBItem genre in instance.GetLibrary(""))
				Console.WriteLine("  {0}", genre.Name);

			for (int i = 2; i < args.Length; i++)
			{
				Console.WriteLine("search \"{0}\":", args[i]);
				foreach (MBItem item in instance.SearchLibrary(args[i]))
					Console.WriteLine("  {0} - {1} ({2}, {3})", item.Artist, item.Name, item.Album, item["TrackLength"]);
			}
			instance.Close();
			bridge.Uninitialize();
		}
	}
}
