/*
 * Describes one library disc through read-only metadata, cover images chosen by style and size,
 * and a playback call.
 */
using System.Drawing;

namespace com.Jallalia.MediaBridge
{
	public interface DVD
	{
		string Key {get;}
		string Title {get;}
		string Genre {get;}
		string Director {get;}
		string Year {get;}
		string Rating { get; }
		long Duration {get;}
		string Cast {get;}
		string Synopsis {get;}

		Image GetImage(DVDCoverStyle style, DVDCoverSize size);

		void Play();
	}
}
