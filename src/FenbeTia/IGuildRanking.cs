/*
 * Read-only interface giving a guild's ID, name, wave, ranking and mark.
 */
namespace FenbeTia
{
	public interface IGuildRanking
	{
		int guildID { get; }
		string guildName { get; }
		int guildWave { get; }
		int guildRanking { get; }
		int guildMark { get; }
	}
}
