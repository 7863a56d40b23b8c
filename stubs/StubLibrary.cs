// Part of the stand-ins for the media players: reads the library they serve from the tab-separated
// file named by STUB_LIBRARY (Filename, Title, Artist, Album, Genre, Track, Length in seconds).
using System;
using System.Collections;
using System.IO;

internal class StubLibrary
{
	public static readonly string[] Fields = { "filename", "title", "artist", "album", "genre", "track", "length" };

	public static string[][] Read()
	{
		ArrayList rows = new ArrayList();
		string file = Environment.GetEnvironmentVariable("STUB_LIBRARY");
		if (file != null)
		{
			foreach (string line in File.ReadAllLines(file))
			{
				if (line.Length > 0)
					rows.Add(line.Split('\t'));
			}
		}
		return (string[][])rows.ToArray(typeof(string[]));
	}

	/// <summary>
	/// A new row for a file outside the library, titled by its name.
	/// </summary>
	public static string[] ForFile(string path)
	{
		string name = path.Substring(path.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
		return new string[] { path, Path.GetFileNameWithoutExtension(name), "", "", "", "0", "0" };
	}
}
