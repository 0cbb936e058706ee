/*
 * Sends "guild_kick" with the user ID of the member to remove, and reads that target user ID back
 * from the reply.
 */
using UnityEngine;

namespace FenbeTia
{
	[System.Serializable]
	public class SendGuildKick : SendMessage
	{
		public const string				ACTION		= "guild_kick";

		[SerializeField] private string		targetId = string.Empty;

		public SendGuildKick(string argID, string argTargetUserID) : base(ACTION, argID)
		{
			targetId = argTargetUserID;
		}
	}

	[System.Serializable]
	public class RecvGuildKick : RecvMessage
	{
		[SerializeField] private string		targetId = string.Empty;

		public RecvGuildKick() { }
		public string targetUserID { get { return targetId; } }
	}
}
