/*
 * Mirrors the "guild_rank" messages for the "guild_season_rank" action. The reply reuses the same
 * GuildRanking rows, range fields and wave and rank values.
 */
using UnityEngine;

namespace FenbeTia
{
	[System.Serializable]
	public class SendGuildSeasonRank : SendMessage
	{
		public const string				ACTION		= "guild_season_rank";

		public SendGuildSeasonRank(string argID) : base(ACTION, argID)
		{
		}
	}

	[System.Serializable]
	public class SendGuildSeasonRankRange : SendGuildSeasonRank
	{
		[SerializeField] private int		begin;
		[SerializeField] private int		end;

		public SendGuildSeasonRankRange(string argID, int argBegin, int argEnd) : base(argID)
		{
			begin = argBegin;
			end = argEnd;
		}
	}

	[System.Serializable]
	public class RecvGuildSeasonRank : RecvMessage
	{
		[SerializeField] private int		wave;
		[SerializeField] private int		rank;
		[SerializeField] private GuildRanking[]		rankings;
		[SerializeField] private int		begin;
		[SerializeField] private int		end;
		
		public RecvGuildSeasonRank() 
		{
		}

		public int guildWave { get { return wave; } }
		public int guildRank { get { return rank; } }
		public GuildRanking[] rankingList { get { return rankings; } }
		public int rankingBegin { get { return begin; } }
		public int rankingEnd { get { return end; } }
		/// <summary>
		/// True only when wave and rank are both 0; for example wave 3 with rank 0 gives false.
		/// </summary>
		public bool isTopRanking { get { return (wave == 0 && rank == 0) ? true : false; } }
	}
}
