/*
 * Defines the "guild_rank" request and its reply. The plain request sends only the action and ID.
 * The range variant adds begin and end bounds under the same action. The reply holds wave, rank,
 * begin and end values and an array of GuildRanking rows. Each row exposes a guild's ID, name,
 * wave, ranking and mark.
 */
using UnityEngine;

namespace FenbeTia
{
	[System.Serializable]
	public class GuildRanking : IGuildRanking
	{
		[SerializeField] private int		guildId		= 0;
		[SerializeField] private string		name		= string.Empty;
		[SerializeField] private int		wave		= 0;
		[SerializeField] private int		ranking		= 0;
		[SerializeField] private int		picture		= 0;

		public int guildID			{ get { return guildId; } }
		public string guildName		{ get { return name; } }
		public int guildWave		{ get { return wave; } }
		public int guildRanking		{ get { return ranking; } }
		public int guildMark		{ get { return picture; } }
	}

	[System.Serializable]
	public class SendGuildRank : SendMessage
	{
		public const string				ACTION		= "guild_rank";

		public SendGuildRank(string argID) : base(ACTION, argID)
		{
		}
	}

	/// <summary>
	/// Passes begin and end to the server as given; the constructor does not check their order.
	/// </summary>
	[System.Serializable]
	public class SendGuildRankRange : SendGuildRank
	{
		[SerializeField] private int		begin;
		[SerializeField] private int		end;

		public SendGuildRankRange(string argID, int argBegin, int argEnd) : base(argID)
		{
			begin = argBegin;
			end = argEnd;
		}
	}

	[System.Serializable]
	public class RecvGuildRank : RecvMessage
	{
		[SerializeField] private int		wave;
		[SerializeField] private int		rank;
		[SerializeField] private GuildRanking[]		rankings;
		[SerializeField] private int		begin;
		[SerializeField] private int		end;
		
		public RecvGuildRank() 
		{
		}

		public int guildWave { get { return wave; } }
		public int guildRank { get { return rank; } }
		public GuildRanking[] rankingList { get { return rankings; } }
		public int rankingBegin { get { return begin; } }
		public int rankingEnd { get { return end; } }
		/// <summary>
		/// True only when wave and rank are both 0; for example wave 0 with rank 5 gives false.
		/// </summary>
		public bool isTopRanking { get { return (wave == 0 && rank == 0) ? true : false; } }
	}
}
