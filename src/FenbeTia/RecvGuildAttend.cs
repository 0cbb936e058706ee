/*
 * Defines the "guild_attend" request, which carries only the base action and ID, and its reply,
 * which exposes the guild ID, wave and last attendance number as read-only properties over
 * serialized private fields.
 */
using UnityEngine;

namespace FenbeTia
{
	[System.Serializable]
	public class SendGuildAttend : SendMessage
	{
		public const string				ACTION		= "guild_attend";

		public SendGuildAttend(string argID) : base(ACTION, argID)
		{

		}
	}

	[System.Serializable]
	public class RecvGuildAttend : RecvMessage
	{
		[SerializeField] private int guildId = 0;
		[SerializeField] private int wave = 0;
		[SerializeField] private int lastAttendNum = 0;

		public RecvGuildAttend() { }
		public int guildID { get { return guildId; } }
		public int guildWave { get { return wave; } }
		public int lastAttendNo { get { return lastAttendNum; } }
	}
}
