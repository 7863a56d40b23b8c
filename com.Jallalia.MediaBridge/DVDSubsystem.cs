/*
 * Groups the playback transport and the disc library behind one entry point.
 */
namespace com.Jallalia.MediaBridge
{
	public interface DVDSubsystem
	{
		DVDTransport Transport {get;}
		DVDLibrary Library {get;}
	}
}
