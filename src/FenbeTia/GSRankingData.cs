/*
 * Defines the JSON messages exchanged with a ranking server. Each request derives from
 * SendMessage, whose constructor fixes the action name and the sender id, and GetMessage turns the
 * whole object into JSON through JsonUtility, subclass fields included. Each reply derives from
 * RecvMessage and is read only through getters, so its private field names must be the exact keys
 * the server sends, such as wave_diff or seasonRank. Ranking and SeasonRanking are list entries
 * that both implement IRanking, so either kind can be handled through the same interface.
 */
using System;
using UnityEngine;

namespace FenbeTia
{
	#region GSCommon
	[Serializable]
	public class SendMessage
	{
		/// <summary>
		/// Protected and marked for serialization, so subclasses can read it and JsonUtility writes
		/// it under the key "action".
		/// </summary>
		[SerializeField]
		protected string action = string.Empty;
		[SerializeField]
		protected string id = string.Empty;

		/// <summary>
		/// Subclasses pass their ACTION constant here, so every request carries its action name and
		/// the sender's id.
		/// </summary>
		public SendMessage( string argAction, string argID )
		{
			action = argAction;
			id = argID;
		}

		public string actionName
		{
			get { return action; }
		}

		/// <summary>
		/// JsonUtility serializes the runtime type, so a SendAuth, for example, produces the
		/// action, id and password keys in one object.
		/// </summary>
		public string GetMessage()
		{
			return JsonUtility.ToJson( this );
		}
	}

	/// <summary>
	/// Base for every reply type; outside code reads its fields only through the getters below.
	/// </summary>
	[Serializable]
	public class RecvMessage
	{
		[SerializeField]
		protected string action = string.Empty;
		[SerializeField]
		protected string result = string.Empty;
		[SerializeField]
		protected string reason = string.Empty;

		public string actionName { get { return action; } }
		/// <summary>
		/// Exact, case-sensitive match: a result of "True", "1" or an empty string all count as
		/// failure.
		/// </summary>
		public bool isSuccess
		{
			get { return result == "true"; }
		}
		public string errorMsg
		{
			get { return reason; }
		}
	}

	/// <summary>
	/// Entry of the total ranking list; its private field names are the keys expected inside each
	/// element of the rankings array.
	/// </summary>
	[Serializable]
	public class Ranking : IRanking
	{
		[SerializeField]
		private int		wave;
		[SerializeField]
		private int		ranking;
		[SerializeField]
		private int		picture;
		[SerializeField]
		private string	id = string.Empty;
		[SerializeField]
		private string	nickname = string.Empty;

		public string userID { get { return id; } }
		public string userNick { get { return nickname; } }
		public int userWave { get { return wave; } }
		public int userRanking { get { return ranking; } }
		public int userImage { get { return picture; } }
	}

	[Serializable]
	public class SeasonRanking : IRanking
	{
		[SerializeField]
		private int waveDiff;
		[SerializeField]
		private int		ranking;
		[SerializeField]
		private int		picture;
		[SerializeField]
		private string	id = string.Empty;
		[SerializeField]
		private string nickname = string.Empty;

		public string userID { get { return id; } }
		public string userNick { get { return nickname; } }
		/// <summary>
		/// Season entries expose waveDiff through userWave, so IRanking callers get the season
		/// value where Ranking gives its wave.
		/// </summary>
		public int userWave { get { return waveDiff; } }
		public int userRanking { get { return ranking; } }
		public int userImage { get { return picture; } }
	}
	#endregion


	#region Regist
	[Serializable]
	public class SendRegist : SendMessage
	{
		#region Override Var
		/// <summary>
		/// Sent as the action field; every request type below repeats this pattern of a public
		/// ACTION constant passed to the base constructor.
		/// </summary>
		public const string ACTION = "regist";
		#endregion

		[SerializeField]
		private int picture;
		[SerializeField]
		private string password = string.Empty;
		[SerializeField]
		private string nickname = string.Empty;

		/// <summary>
		/// Password, nickname and picture are written beside action and id when GetMessage
		/// serializes this object.
		/// </summary>
		public SendRegist( string argID, string argPassword, string argNickname, int argPicture ) : base( ACTION, argID )

		{
			password = argPassword;
			nickname = argNickname;
			picture = argPicture;
		}
	}

	[Serializable]
	public class RecvRegist : RecvMessage
	{

	}

	#endregion

	#region Auth
	[Serializable]
	public class SendAuth : SendMessage
	{
		#region Override Var
		public const string ACTION = "auth";
		#endregion

		[SerializeField]
		private string password = string.Empty;

		public SendAuth( string argID, string argPassword ) : base( ACTION, argID )
		{
			password = argPassword;
		}

	}

	/// <summary>
	/// Carries the caller's profile with both total and season standings; the key wave_diff
	/// surfaces as userSeasonWave and seasonRank as userSeasonRank.
	/// </summary>
	[Serializable]
	public class RecvAuth : RecvMessage
	{
		[SerializeField]
		private int picture;
		[SerializeField]
		private int guildId;
		[SerializeField]
		private string nickname = string.Empty;
		[SerializeField]
		private string modified = string.Empty;
		[SerializeField]
		private int wave;
		[SerializeField]
		private int rank;
		[SerializeField]
		private int seasonRank;
		[SerializeField]
		private int wave_diff;

		public string userNick { get { return nickname; } }
		public int userImage { get { return picture; } }
		public int guildID { get { return guildId; } }
		/// <summary>
		/// DateTime.TryParse reads modified with the current culture; an empty or unparseable
		/// string yields DateTime.MinValue instead of throwing, so callers can test for MinValue.
		/// </summary>
		public DateTime lastAction
		{
			get
			{
				DateTime dt;
				if (DateTime.TryParse( modified, out dt ))
					return dt;
				else
					return DateTime.MinValue;
			}
		}

		public int userWave { get { return wave; } }
		public int userRank { get { return rank; } }
		public int userSeasonWave { get { return wave_diff; } }
		public int userSeasonRank { get { return seasonRank; } }
	}

	#endregion

	#region Info
	[Serializable]
	public class SendInfo : SendMessage
	{
		#region Override Var
		public const string ACTION = "info";
		#endregion

		[SerializeField]
		private string		targetId = string.Empty;

		/// <summary>
		/// targetId is sent as its own key next to the sender's id.
		/// </summary>
		public SendInfo( string argID, string argTargetID ) : base( ACTION, argID )
		{
			targetId = argTargetID;
		}
	}

	[Serializable]
	public class RecvInfo : RecvMessage
	{
		[SerializeField]
		private int picture;
		[SerializeField]
		private int guildId;
		[SerializeField]
		private string targetId = string.Empty;
		[SerializeField]
		private string nickname = string.Empty;
		[SerializeField]
		private string modified = string.Empty;
		[SerializeField]
		private int wave;
		[SerializeField]
		private int rank;
		[SerializeField]
		private int seasonRank;
		[SerializeField]
		private int wave_diff;

		/// <summary>
		/// targetId comes back in the reply, so it can be compared with the id that was requested.
		/// </summary>
		public string targetUserID { get { return targetId; } }
		public string userNick { get { return nickname; } }
		public int userImage { get { return picture; } }
		public int guildID { get { return guildId; } }
		public DateTime lastAction
		{
			get
			{
				DateTime dt;
				if (DateTime.TryParse( modified, out dt ))
					return dt;
				else
					return DateTime.MinValue;
			}
		}
		public int userWave { get { return wave; } }
		public int userRank { get { return rank; } }
		public int userSeasonWave { get { return wave_diff; } }
		public int userSeasonRank { get { return seasonRank; } }
	}

	#endregion

	#region ChangeInfo
	[Serializable]
	public class SendChangeInfo : SendMessage
	{
		#region Override Var
		public const string ACTION = "change_info";
		#endregion

		[SerializeField]
		private int picture;
		[SerializeField]
		private string nickname = string.Empty;

		/// <summary>
		/// Unlike the other requests, this one also exposes the nickname and picture it will send
		/// through getters.
		/// </summary>
		public SendChangeInfo( string argID, string argNickname, int argPicture ) : base( ACTION, argID )

		{
			nickname = argNickname;
			picture = argPicture;
		}

		public string userNick { get { return nickname; } }
		public int userImage { get { return picture; } }
	}

	[Serializable]
	public class RecvChangeInfo : RecvMessage
	{
	}
	#endregion

	#region Wave
	[Serializable]
	public class SendWave : SendMessage
	{
		#region Override Var
		public const string ACTION = "wave";
		#endregion

		[SerializeField]
		private int wave;	// 최고 웨이브

		/// <summary>
		/// argWave becomes the "wave" key, which the inline comment marks as the highest wave.
		/// </summary>
		public SendWave( string argID, int argWave ) : base( ACTION, argID )
		{
			wave = argWave;
		}
	}

	/// <summary>
	/// The key wave_diff that RecvAuth surfaces as userSeasonWave is exposed here as
	/// userSeasonWaveDiff.
	/// </summary>
	[Serializable]
	public class RecvWave : RecvMessage
	{
		[SerializeField]
		private int wave;
		[SerializeField]
		private int rank;
		[SerializeField]
		private int wave_diff;
		[SerializeField]
		private int seasonRank;

		public int userWave { get { return wave; } }
		public int userRank { get { return rank; } }
		public int userSeasonWaveDiff { get { return wave_diff; } }
		public int userSeasonRank { get { return seasonRank; } }
	}
	#endregion

	#region Rank
	[Serializable]
	public class SendRank : SendMessage
	{
		#region Override Var
		public const string ACTION = "rank";
		#endregion

		public SendRank( string argID ) : base( ACTION, argID ) { }
	}

	/// <summary>
	/// Keeps the "rank" action from SendRank and adds begin and end keys; a plain SendRank sends
	/// neither.
	/// </summary>
	[Serializable]
	public class SendRankRange : SendRank
	{
		[SerializeField]
		private int begin;
		[SerializeField]
		private int end;

		public SendRankRange( string argID, int argBegin, int argEnd ) : base( argID )
		{
			begin = argBegin;
			end = argEnd;
		}
	}

	/// <summary>
	/// begin and end are returned with the rankings array, alongside the caller's own wave and
	/// rank.
	/// </summary>
	[Serializable]
	public class RecvRank : RecvMessage
	{
		[SerializeField]
		private int wave;
		[SerializeField]
		private int rank;
		[SerializeField]
		private Ranking[] rankings;
		[SerializeField]
		private int begin;
		[SerializeField]
		private int end;

		public int userWave { get { return wave; } }
		public int userRank { get { return rank; } }
		public Ranking[] rankingList { get { return rankings; } }
		public int rankingBegin { get { return begin; } }
		public int rankingEnd { get { return end; } }

		/// <summary>
		/// True only when both the caller's wave and rank are 0: wave 0 with rank 0 gives true,
		/// wave 12 with rank 0 gives false.
		/// </summary>
		public bool isTopRanking
		{
			get { return wave == 0 && rank == 0; }
		}
	}
	#endregion
	
	#region SeasonRank
	[Serializable]
	public class SendSeasonRank : SendMessage
	{
		#region Override Var
		public const string ACTION = "season_rank";
		#endregion

		public SendSeasonRank(string argID) : base(ACTION, argID) { }
	}

	/// <summary>
	/// Mirrors SendRankRange for the "season_rank" action by adding begin and end to the season
	/// request.
	/// </summary>
	[Serializable]
	public class SendSeasonRankRange : SendSeasonRank
	{
		[SerializeField]
		private int begin;
		[SerializeField]
		private int end;

		public SendSeasonRankRange(string argID, int argBegin, int argEnd) : base(argID)
		{
			begin = argBegin;
			end = argEnd;
		}
	}

	/// <summary>
	/// The season reply uses the key waveDiff, not wave_diff as in RecvAuth, RecvInfo and RecvWave;
	/// each field name must match the key that its reply carries.
	/// </summary>
	[Serializable]
	public class RecvSeasonRank : RecvMessage
	{
		[SerializeField]
		private int waveDiff;
		[SerializeField]
		private int rank;
		[SerializeField]
		private SeasonRanking[] rankings;
		[SerializeField]
		private int begin;
		[SerializeField]
		private int end;

		public int userWaveDiff { get { return waveDiff; } }
		public int userRank { get { return rank; } }
		public SeasonRanking[] rankingList { get { return rankings; } }
		public int rankingBegin { get { return begin; } }
		public int rankingEnd { get { return end; } }

		/// <summary>
		/// Same test as RecvRank.isTopRanking but on waveDiff, so waveDiff 0 with rank 0 reports
		/// true.
		/// </summary>
		public bool isTopRanking
		{
			get { return waveDiff == 0 && rank == 0; }
		}
	}
	#endregion
}
