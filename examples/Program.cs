using System;

namespace Examples
{
	/// <summary>
	/// examples network PORT | mediacenter FILE... | host PLUGIN.dll [SEARCH...]
	/// </summary>
	public class Program
	{
		public static void Main(string[] args)
		{
			// With no arguments the empty string falls through to the usage line.
			switch (args.Length > 0 ? args[0] : "")
			{
				case "network":
					Network.Run(args);
					break;
				case "mediacenter":
					MediaCenter.Run(args);
					break;
				case "host":
					Host.Run(args);
					break;
				default:
					Console.WriteLine("usage: examples network PORT | mediacenter FILE... | host PLUGIN.dll [SEARCH...]");
					break;
			}
		}
	}
}
