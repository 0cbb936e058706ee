/*
 * Sends "guild_promote" with the user ID of the member to promote, and reads that target user ID
 * back from the reply.
 */
using UnityEngine;

namespace FenbeTia
{
	[System.Serializable]
	public class SendGuildPromote : SendMessage
	{
		public const string				ACTION		= "guild_promote";

		[SerializeField] private string		targetId = string.Empty;

		public SendGuildPromote(string argID, string argTargetUserID) : base(ACTION, argID)
		{
			targetId = argTargetUserID;
		}
	}

	[System.Serializable]
	public class RecvGuildPromote : RecvMessage
	{
		[SerializeField] private string		targetId = string.Empty;

		public RecvGuildPromote() { }
		public string targetUserID { get { return targetId; } }
	}
}
