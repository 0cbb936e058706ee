/*
 * Builds "guild_change_info" requests and reads their reply. The base request holds the action and
 * ID. Three subclasses each add one value through the base constructor, so all three share the
 * same action string: a password, a notice or a skill string. The reply carries all three values
 * as read-only strings that start empty.
 */
using UnityEngine;

namespace FenbeTia
{
	[System.Serializable]
	public class SendGuildChangeInfo : SendMessage
	{
		public const string				ACTION		= "guild_change_info";
		
		[SerializeField] private string		targetId = string.Empty;

		public SendGuildChangeInfo(string argID) : base(ACTION, argID)
		{
		}
	}

	/// <summary>
	/// Adds only a password to the shared change request, with the value set from the constructor
	/// argument.
	/// </summary>
	[System.Serializable]
	public class SendGuildChangeInfoPW : SendGuildChangeInfo
	{
		[SerializeField] private string		password = string.Empty;

		public SendGuildChangeInfoPW(string argID, string argPassword) : base(argID)
		{
			password = argPassword;
		}
	}

	[System.Serializable]
	public class SendGuildChangeInfoNotice : SendGuildChangeInfo
	{
		[SerializeField] private string		notice = string.Empty;

		public SendGuildChangeInfoNotice(string argID, string argNotice) : base(argID)
		{
			notice = argNotice;
		}
	}

	[System.Serializable]
	public class SendGuildChangeInfoSkill : SendGuildChangeInfo
	{
		[SerializeField] private string		skill = string.Empty;

		public SendGuildChangeInfoSkill(string argID, string argSkill) : base(argID)
		{
			skill = argSkill;
		}
	}

	/// <summary>
	/// Holds all three guild settings together, whichever one the request changed; each is empty
	/// unless filled in.
	/// </summary>
	[System.Serializable]
	public class RecvGuildChangeInfo : RecvMessage
	{
		[SerializeField] private string		password = string.Empty;
		[SerializeField] private string		notice = string.Empty;
		[SerializeField] private string		skill = string.Empty;
		
		public RecvGuildChangeInfo() 
		{
		}

		public string guildPassword { get { return password; } }
		public string guildNotice { get { return notice; } }
		public string guildSkill { get { return skill; } }
	}
}
