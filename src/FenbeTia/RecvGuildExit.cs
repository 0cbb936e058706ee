/*
 * Pairs a "guild_exit" request, carrying only the action and ID, with a reply that adds no fields.
 */
using UnityEngine;

namespace FenbeTia
{
	[System.Serializable]
	public class SendGuildExit : SendMessage
	{
		public const string				ACTION		= "guild_exit";

		public SendGuildExit(string argID) : base(ACTION, argID)
		{

		}
	}

	[System.Serializable]
	public class RecvGuildExit : RecvMessage
	{
		public RecvGuildExit() { }
	}
}
