/*
 * Defines the "guild_info" request and the guild details that come back. The plain request sends
 * only the action and ID. The target variant adds an integer guild ID under the same action. The
 * reply exposes the guild's ID, name, master, notice, mark, wave, ranks and member list through
 * read-only properties. Each member arrives as a GuildMember entry.
 */
using UnityEngine;
using FenbeTia;

namespace FenbeTia
{
	[System.Serializable]
	public class SendGuildInfo : SendMessage
	{
		public const string				ACTION		= "guild_info";
		
		public SendGuildInfo(string argID) : base(ACTION, argID)
		{
		}
	}

	[System.Serializable]
	public class SendGuildInfoTarget : SendGuildInfo
	{
		[SerializeField] private int		targetId;

		public SendGuildInfoTarget(string argID, int argTargetID) : base(argID)
		{
			targetId = argTargetID;
		}
	}

	/// <summary>
	/// One member row in the reply, with ID, nickname, picture number and wave, each readable but
	/// not settable from outside.
	/// </summary>
	[System.Serializable]
	public class GuildMember
	{
		[SerializeField] private string		id		= string.Empty;
		[SerializeField] private string		nickname= string.Empty;
		[SerializeField] private int		picture	= 0;
		[SerializeField] private int		wave	= 0;

		public string userID		{ get { return id; } }
		public string userNick		{ get { return nickname; } }
		public int userImage		{ get { return picture; } }
		public int userWave			{ get { return wave; } }
	}

	/// <summary>
	/// Has no fields, so it carries no data of its own.
	/// </summary>
	[System.Serializable]
	public class GuildSkill
	{
		public GuildSkill()
		{
		}
	}

	[System.Serializable]
	public class RecvGuildInfo : RecvMessage
	{
		[SerializeField] private int		guildId		= 0;
		[SerializeField] private string		name		= string.Empty;
		[SerializeField] private string		masterId	= string.Empty;
		[SerializeField] private string		notice		= string.Empty;
		[SerializeField] private int		picture		= 0;
		[SerializeField] private int		wave		= 0;
		[SerializeField] private int		rank		= 0;
		[SerializeField] private int		seasonRank	= 0;
		[SerializeField] private int		seasonWave	= 0;
		/// <summary>
		/// Has no initializer, so it stays null until a reply fills it.
		/// </summary>
		[SerializeField] private GuildMember[] members;
		[SerializeField] private string		password	= string.Empty;
		[SerializeField] private string		skill		= string.Empty;

		public RecvGuildInfo() 
		{
		}

		public int guildID				{ get { return guildId; } }
		public string guildName			{ get { return name; } }
		public string masterUserID		{ get { return masterId; } }
		public string guildNotice		{ get { return notice; } }
		public int guildMark			{ get { return picture; } }
		public int guildWave			{ get { return wave; } }
		public int guildRank			{ get { return rank; } }
		public int guildSeasonRank		{ get { return seasonRank; } }
		public int guildSeasonWave		{ get { return seasonWave; } }
		/// <summary>
		/// Returns the stored array itself, not a copy, so changes made by a caller show up in this
		/// message.
		/// </summary>
		public GuildMember[] guildMembers { get { return members; } }
	}
}
