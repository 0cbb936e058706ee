/*
 * Read-only interface giving a user's ID and nickname plus wave, ranking and image numbers.
 */
namespace FenbeTia
{
	public interface IRanking
	{
		string userID { get; }
		string userNick { get; }
		int userWave { get; }
		int userRanking { get; }
		int userImage { get; }
	}
}
