/*
 * Controls playback (start, pause, stop, skip) and exposes a settable playing flag.
 */
namespace com.Jallalia.MediaBridge
{
	public interface DVDTransport
	{
		void Play();
		void Play(DVD dvd);
		void Pause();
		void Stop();
		void SkipForward();
		void SkipBackward();
	
		bool IsPlaying { get; set; }
	}
}
