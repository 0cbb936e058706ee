/*
 * Builds "guild_join" requests for a guild ID and reads the joined guild's ID back from the reply,
 * which defaults to 0.
 */
using UnityEngine;
using FenbeTia;

namespace FenbeTia
{
	[System.Serializable]
	public class SendGuildJoin : SendMessage
	{
		public const string				ACTION		= "guild_join";

		[SerializeField] private int		guildId;

		public SendGuildJoin(string argID, int argGuildId) : base(ACTION, argID)
		{
			guildId = argGuildId;
		}
	}

	/// <summary>
	/// Keeps the same action and guild ID as its base and adds a password string.
	/// </summary>
	[System.Serializable]
	public class SendGuildJoinPassword : SendGuildJoin
	{
		[SerializeField] private string		password = string.Empty;

		public SendGuildJoinPassword(string argID, int argGuildId, string argPassword) : base(argID, argGuildId)
		{
			password = argPassword;
		}
	}

	[System.Serializable]
	public class RecvGuildJoin : RecvMessage
	{
		[SerializeField] private int guildId = 0;

		public RecvGuildJoin() { }
		public int guildID { get { return guildId; } }
	}
}
