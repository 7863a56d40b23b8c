using System;
using System.Collections;
using System.Threading;
using Microsoft.MediaCenter.AddIn;
using Microsoft.Win32;
using com.Jallalia.MediaBridge.Plugin.WXPMCE;

namespace Examples
{
	/// <summary>
	/// Media Center's part: the stand-in host loads and launches the add-in. Then the bridge's
	/// part: it finds the endpoint in the registry and plays the given files through it.
	/// </summary>
	public class MediaCenter
	{
		public static void Run(string[] args)
		{
			AddInHost host = new AddInHost();
			NRMBMCHandler addin = new NRMBMCHandler();
			((IAddInModule)addin).Initialize(new Hashtable(), new Hashtable());
			Thread launch = new Thread(delegate() { ((IAddInEntryPoint)addin).Launch(host); });
			launch.IsBackground = true;
			launch.Start();
			while (host.HostControl.DialogText == null)
				Thread.Sleep(100);

			RegistryKey key = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Jallalia\\NetRemoteServer\\NRMBMCChannel");
			string url = "tcp://localhost:" + key.GetValue("Port") + "/" + ((string)key.GetValue("URI")).TrimStart('/');
			AbstractHandler handler = (AbstractHandler)Activator.GetObject(typeof(AbstractHandler), url);
			string[] files = new string[args.Length - 1];
			Array.Copy(args, 1, files, 0, files.Length);
			Console.WriteLine("endpoint {0} played {1} file(s)", url, handler.PlayMediaList(1, files, false));

			Console.WriteLine("host dialog: {0}", host.HostControl.DialogText);
			foreach (string file in host.HostControl.Media)
				Console.WriteLine("host playing: {0}", file);
			Console.WriteLine("host volume: {0}", handler.Volume);
			// The remoting channel's threads would keep the process alive.
			Environment.Exit(0);
		}
	}
}
