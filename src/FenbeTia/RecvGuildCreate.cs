/*
 * Builds the "guild_create" request from a guild name and picture number, and reads back the guild
 * ID from the reply, which defaults to 0.
 */
using UnityEngine;

namespace FenbeTia
{
	[System.Serializable]
	public class SendGuildCreate : SendMessage
	{
		public const string				ACTION		= "guild_create";
		
		[SerializeField] private string		name = string.Empty;
		[SerializeField] private int		picture;

		public SendGuildCreate(string argID, string argName, int argPicture) : base(ACTION, argID)
		{
			name = argName;
			picture = argPicture;
		}
	}

	[System.Serializable]
	public class RecvGuildCreate : RecvMessage
	{
		[SerializeField] private int guildId = 0;

		public RecvGuildCreate() { }
		public int guildID { get { return guildId; } }
	}
}
