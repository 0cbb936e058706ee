/*
 * Requests the "guild_list" action and reads back an array of GuildListItem entries. Each entry
 * gives a guild's ID, name, mark, wave and member count. The name variant sends a name string
 * under the same action.
 */
using UnityEngine;

namespace FenbeTia
{
	[System.Serializable]
	public class GuildListItem
	{
		[SerializeField] private int		guildId		= 0;
		[SerializeField] private string		name		= string.Empty;
		[SerializeField] private int		picture		= 0;
		[SerializeField] private int		wave		= 0;
		[SerializeField] private int		count		= 0;

		public int guildID			{ get { return guildId; } }
		public string guildName		{ get { return name; } }
		public int guildMark		{ get { return picture; } }
		public int guildWave		{ get { return wave; } }
		public int memberCount		{ get { return count; } }
	}
	
	[System.Serializable]
	public class SendGuildList : SendMessage
	{
		public const string				ACTION		= "guild_list";
				
		public SendGuildList(string argID) : base (ACTION, argID)
		{
		}
	}

	/// <summary>
	/// Passes the ID to the base constructor and adds only the name to search by.
	/// </summary>
	[System.Serializable]
	public class SendGuildListName : SendGuildList
	{
		[SerializeField] private string name = string.Empty;

		// constructor
		public SendGuildListName(string argID, string argName) : base(argID)
		{
			name = argName;
		}
	}
	
	[System.Serializable]
	public class RecvGuildList : RecvMessage
	{
		[SerializeField] private GuildListItem[] guildList;

		public RecvGuildList() { }
		/// <summary>
		/// Returns the array as stored; it is null if the reply never set it.
		/// </summary>
		public GuildListItem[] guilds { get { return guildList; } }
	}
}
