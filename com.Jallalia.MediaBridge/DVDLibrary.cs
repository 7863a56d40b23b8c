/*
 * Exposes a disc collection, lookup of one disc by key, and array-returning filters and keyword
 * search.
 */
namespace com.Jallalia.MediaBridge
{
	public interface DVDLibrary
	{
		DVD[] Collection {get;}

		DVD GetByKey(string key);
		DVD[] GetByYear(string year);
		DVD[] GetByGenre(string genre);
		DVD[] GetByRating(string rating);
		DVD[] Search(string keyword);
	}
}
