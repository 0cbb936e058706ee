/*
 * Shows one guild's detail popup. It has a header with name, emblem, level progress and notice,
 * plus tabs for members, skills, ranking and season ranking. Open takes a guild ID, or a negative
 * value for the player's own guild, sends the info request and shows a loading state. The info
 * response for that ID fills the header and lists the members. Ranking tabs request data when the
 * tab or the top/my choice changes. Viewing another guild from one's own sets a flag so that Close
 * returns to the own guild.
 */
using UnityEngine;
using UnityEngine.UI;
using ObvaTro;
using ObvaTro.EncryptType;
using System.Linq;
using Syleto.Obnenor;

namespace FenbeTia
{
	public class UIGuildMember : UIPopupGlobal<UIGuildMember, int>
	{
		/// <summary>
		/// The values index m_objModes and arrive as ints through OnClickMode, so their order must
		/// match the panel array.
		/// </summary>
		public enum MODE
		{
			MEMBER = 0,
			SKILL,
			RANKING,
			SEASON_RANKING,
		}

		[SerializeField] private GameObject m_objLoading;
		[SerializeField] private GameObject m_objLoaded;

		[SerializeField] private Text m_txtGuildName;
		[SerializeField] private UIGuildIcon m_uiGuildIcon;

		[SerializeField] private Text m_txtGuildLevel;
		[SerializeField] private Text m_txtGuildExp;
		[SerializeField] private Text m_txtGuildExpRate;
		[SerializeField] private Slider m_sliderGuildExp;

		[SerializeField] private Text m_txtGuildNotice;
		[SerializeField] private InputField m_inputNotice;
		[SerializeField] private GameObject m_objMaster;

		/// <summary>
		/// One panel per MODE value, activated by index.
		/// </summary>
		[SerializeField] private GameObject[] m_objModes;

		/// <summary>
		/// A single container shared by member rows and rank rows; every mode change clears it.
		/// </summary>
		[SerializeField] private ChildMaker m_itemMaker;
		[SerializeField] private UIGuildMemberItem m_prefabMemberItem;
		[SerializeField] private UIGuildListItem m_prefabRankItem;
		[SerializeField] private Text[] m_txtMemberTab;
		[SerializeField] private GameObject m_objRanking;
		[SerializeField] private GameObject m_objRankLoading;
		[SerializeField] private GameObject m_objTopRank;
		[SerializeField] private GameObject m_objMyRank;

		[SerializeField] private GameObject[] m_objMyGuild;
		[SerializeField] private GameObject[] m_objOtherGuild;

		[SerializeField] private GameObject m_objJoinButton;

		/// <summary>
		/// Guild ID of the pending or shown info. Responses and failures for other IDs are ignored,
		/// and Close resets it to 0.
		/// </summary>
		private int m_iReqGuildID = 0;
		/// <summary>
		/// Set when moving from the own guild to another guild, so that Close reopens the own
		/// guild.
		/// </summary>
		private bool m_bBackMyGuild = false;

		/// <summary>
		/// Notice text from the last change request; the change response writes it into the notice
		/// label.
		/// </summary>
		private string m_szReqChangeNotice = string.Empty;

		private RecvGuildInfo m_guildInfo;

		private MODE m_eMode;
		/// <summary>
		/// Whether the ranking tabs show the top list, which requests ranks 1 to 100, instead of
		/// the default rank request.
		/// </summary>
		private bool m_bTopRanking;

		void Initialize(RecvGuildInfo argGuildInfo)
		{
			if (argGuildInfo == null)
				return;

			m_objLoaded.SafeSetActive(true);
			m_objLoading.SafeSetActive(false);

			m_guildInfo = argGuildInfo;
			bool isMyGuild = (argGuildInfo.guildID == NetworkManager.guildID);
			bool isMaster = (argGuildInfo.masterUserID == NetworkManager.cloudID);
			int level = 0;
			int exp = 0;
			float expAmount = 0f;
			var guildLevel = GuildLevelData.GetLevel(argGuildInfo.guildWave);
			if (guildLevel != null)
			{
				level = guildLevel.level;
				// Progress within the current level. For example, wave 150 with startExp 100 and
				// needExp 200 gives exp 50 and a rate of 0.25, shown as "25%".
				exp = argGuildInfo.guildWave - (int)guildLevel.startExp;
				// A needExp of 0 leaves the rate at 0 instead of dividing by zero.
				if (guildLevel.needExp > 0)
				{
					expAmount = (float)exp / (float)guildLevel.needExp;
				}
			}

			if (m_txtGuildName != null)
			{
				m_txtGuildName.text = argGuildInfo.guildName;
			}
			if (m_uiGuildIcon != null)
			{
				m_uiGuildIcon.SetIcon(argGuildInfo.guildMark);
			}

			if (m_txtGuildLevel != null)
			{
				m_txtGuildLevel.text = level.ToString();
			}
			if (m_txtGuildExp != null)
			{
				m_txtGuildExp.text = exp.ToString();
			}
			if (m_txtGuildExpRate != null)
			{
				m_txtGuildExpRate.text = string.Format("{0:0.##%}", expAmount);
			}
			if (m_sliderGuildExp != null)
			{
				m_sliderGuildExp.value = expAmount;
			}

			if (m_inputNotice != null)
			{
				m_inputNotice.text = string.Empty;
			}
			if (m_txtGuildNotice != null)
			{
				m_txtGuildNotice.text = argGuildInfo.guildNotice;
			}

			if (m_txtMemberTab != null)
			{
				int memberCount = 0;
				if (argGuildInfo.guildMembers != null)
				{
					memberCount = argGuildInfo.guildMembers.Length;
				}
				// Builds a format string that keeps a literal {0} ahead of the count; 3 members
				// give "{0}(3/20)".
				string tabExt = "{0}" + string.Format("({0}/{1})", memberCount, 20);
				for (int i = 0, imax = m_txtMemberTab.Length; i < imax; ++i)
				{
					if (m_txtMemberTab[i] == null)
						continue;

					m_txtMemberTab[i].SetLocalizedTextFormat("멤버", tabExt);
				}
			}

			m_objMaster.SafeSetActive(isMaster);
			// The notice editor starts hidden until OnClickEditNotice shows it.
			m_inputNotice.SafeSetActive(false);

			m_objMyGuild.SetActiveAll(isMyGuild);
			m_objOtherGuild.SetActiveAll(!isMyGuild);

			// The Join button shows only for another guild, and only when the player is in no
			// guild.
			m_objJoinButton.SafeSetActive(isMyGuild == false && NetworkManager.isGuildMember == false);

			if (isMyGuild == true)
			{
				// An attendance request goes out each time the player's own guild info is shown.
				NetworkManager.ReqGuildAttend();
			}

			// Every info load returns to the member tab.
			SetMode(MODE.MEMBER);
		}

		void SetMode(MODE argMode, bool argTopRanking = false)
		{
			var prevMode = m_eMode;
			m_eMode = argMode;
			int mode = (int)m_eMode;

			if (m_objModes != null)
			{
				for (int i = 0, imax = m_objModes.Length; i < imax; ++i)
				{
					m_objModes[i].SafeSetActive(i == mode);
				}
			}

			if (m_itemMaker != null)
			{
				m_itemMaker.ClearChildren();
			}

			var isRanking = false;
			switch (argMode)
			{
				case MODE.MEMBER:
					ListMember();
					break;

				case MODE.SKILL:
					break;

				case MODE.RANKING:
					{
						isRanking = true;
						// A new request is sent only when the tab or the top/my choice changes.
						// The click handlers return early when neither changes, so a cleared list
						// is always refilled by a response.
						var reqRank = (argMode != prevMode) || (m_bTopRanking != argTopRanking);
						m_bTopRanking = argTopRanking;
						if (reqRank == true)
						{
							if (m_bTopRanking == true)
							{
								// The top view asks for ranks 1 to 100.
								NetworkManager.ReqGuildRank(1, 100);
							}
							else
							{
								NetworkManager.ReqGuildRank();
							}
						}
					}
					break;

				case MODE.SEASON_RANKING:
					{
						isRanking = true;
						var reqRank = (argMode != prevMode) || (m_bTopRanking != argTopRanking);
						m_bTopRanking = argTopRanking;
						if (reqRank == true)
						{
							if (m_bTopRanking == true)
							{
								NetworkManager.ReqGuildSeasonRank(1, 100);
							}
							else
							{
								NetworkManager.ReqGuildSeasonRank();
							}
						}
					}
					break;
			}

			m_objRanking.SafeSetActive(isRanking);
			// The loading indicator stays on until a rank response or ListRank turns it off.
			m_objRankLoading.SafeSetActive(isRanking);
			// The top/my toggles follow argTopRanking in every mode, and it is false outside the
			// rank buttons.
			m_objTopRank.SafeSetActive(argTopRanking);
			m_objMyRank.SafeSetActive(!argTopRanking);
		}

		void ListMember()
		{
			if (m_itemMaker == null)
				return;

			m_itemMaker.ClearChildren();
			if (m_guildInfo == null || m_guildInfo.guildMembers == null)
				return;

			if (m_prefabMemberItem == null)
				return;

			for (int i = 0, imax = m_guildInfo.guildMembers.Length; i < imax; ++i)
			{
				var member = m_guildInfo.guildMembers[i];
				if (member == null)
					continue;

				var item = m_itemMaker.CreateChild<UIGuildMemberItem>(m_prefabMemberItem);
				if (item != null)
				{
					item.Initialize(member, m_guildInfo);
				}
			}
		}

		void ListRank(GuildRanking[] argRankings)
		{
			m_objRankLoading.SafeSetActive(false);

			if (m_itemMaker == null)
				return;

			m_itemMaker.ClearChildren();

			if (argRankings == null)
				return;

			if (m_prefabRankItem == null)
				return;

			// Rows are built in ascending guildRanking order, whatever order the response uses.
			foreach(var ranking in argRankings.OrderBy(x => x.guildRanking))
			{
				if (ranking == null)
					continue;

				var item = m_itemMaker.CreateChild<UIGuildListItem>(m_prefabRankItem);
				if (item != null)
				{
					item.Initialize(ranking);
				}
			}
		}

		public override UIGuildMember Open(int argInfo, EventEx.On onClose = null)
		{
			if (!ObnenorSDKManager.CheckSignedIn())
				return null;

			if (!NetworkStatus.CheckNetworkConnection(true))
				return null;

			if (FirebaseConfig.IsBlackList(ObnenorSDKManager.PlayerID, true))
				return null;

			bool result = false;
			// A negative ID means the own guild, which is always requested.
			if (argInfo < 0)
			{
				m_iReqGuildID = NetworkManager.guildID;
				NetworkManager.ReqGuildInfo();
				result = true;
			}
			else if (m_iReqGuildID != argInfo)
			{
				// Leaving the own guild for another one marks the way back for Close. The same
				// non-negative ID as the current one sends no request.
				if (m_iReqGuildID == NetworkManager.guildID)
				{
					m_bBackMyGuild = true;
				}
				m_iReqGuildID = argInfo;
				result = NetworkManager.ReqGuildInfo(argInfo);
			}

			// The loading state and list clearing apply only when a request went out; reopening
			// the same guild keeps what is shown.
			if (result == true)
			{
				m_objLoaded.SafeSetActive(false);
				m_objLoading.SafeSetActive(true);
				if (m_itemMaker != null)
				{
					m_itemMaker.ClearChildren();
				}
			}

			return base.Open(argInfo, onClose);
		}

		public override void Close()
		{
			base.Close();
			// Clearing the ID lets the next Open of the same guild request it again.
			m_iReqGuildID = 0;

			if (m_bBackMyGuild == true)
			{
				// The flag is cleared before Open(-1) so that the following Close does not loop
				// back; the negative branch never sets it.
				m_bBackMyGuild = false;
				Open(-1);
			}
		}

		public void OnClickMode(int argMode)
		{
			// The button passes the MODE value as an int. The same mode is ignored, so the list is
			// not cleared without a new request.
			var mode = (MODE) argMode;
			if (m_eMode == mode)
				return;
			SetMode(mode);
		}

		public void OnClickMyRank()
		{
			if (m_bTopRanking == false)
				return;
			// Re-entering the same mode with argTopRanking false switches back to the default view
			// and sends a new request.
			SetMode(m_eMode);
		}

		public void OnClickTopRank()
		{
			if (m_bTopRanking == true)
				return;
			SetMode(m_eMode, true);
		}

		void OnInputNotice(string argNotice)
		{
			if (string.IsNullOrEmpty(argNotice))
			{
				// Empty input is replaced by a single space before sending.
				argNotice = " ";
			}
			m_inputNotice.SafeSetActive(false);
			// Nothing is sent when the text equals the notice already shown.
			if (argNotice != m_txtGuildNotice.text)
			{
				m_szReqChangeNotice = argNotice;
				NetworkManager.ReqGuildChangeInfoNotice(argNotice);
			}
		}

		public void OnClickEditNotice()
		{
			if(m_inputNotice != null && m_txtGuildNotice != null)
			{
				m_inputNotice.text = m_txtGuildNotice.text;
			}
			m_inputNotice.SafeSetActive(true);
		}

		public void OnClickChangeNotice()
		{
			string input = string.Empty;
			if (m_inputNotice != null)
			{
				input = m_inputNotice.text;
			}
			OnInputNotice(input);
		}

		public void OnClickJoin()
		{
			if (m_guildInfo != null)
			{
				NetworkManager.ReqGuildJoin(m_guildInfo.guildID, string.Empty);
			}
		}

		void OnGuildInfo(RecvGuildInfo argGuildInfo)
		{
			// Only the pending guild's info is used, and only while the popup is open.
			if (argGuildInfo == null || argGuildInfo.guildID != m_iReqGuildID)
				return;
			if (isOpend == false)
				return;
			Initialize(argGuildInfo);
		}

		void OnGuildInfoFailed(ERROR_GUILD_INFO argErrorCode, int argGuildID)
		{
			if (argGuildID != m_iReqGuildID)
				return;
			if (isOpend == true)
			{
				// A failed load for the pending guild closes the popup.
				ReqClose();
			}
		}

		void OnGuildExit(RecvGuildExit argGuildExit)
		{
			Close();
		}

		void OnGuildRank(RecvGuildRank argGuildRank)
		{
			if (argGuildRank == null)
				return;
			if (isOpend == false)
				return;
			// The indicator is cleared even when the response is for a tab or top/my view no
			// longer shown. Such responses are then dropped.
			m_objRankLoading.SafeSetActive(false);
			if (m_eMode != MODE.RANKING || m_bTopRanking != argGuildRank.isTopRanking)
				return;
			ListRank(argGuildRank.rankingList);
		}

		void OnGuildSeasonRank(RecvGuildSeasonRank argGuildRank)
		{
			if (argGuildRank == null)
				return;
			if (isOpend == false)
				return;
			m_objRankLoading.SafeSetActive(false);
			if (m_eMode != MODE.SEASON_RANKING || m_bTopRanking != argGuildRank.isTopRanking)
				return;
			ListRank(argGuildRank.rankingList);
		}

		void OnGuildChangeInfo(RecvGuildChangeInfo argChangeInfo)
		{
			if (argChangeInfo == null)
				return;
			if (isOpend == false)
				return;

			if(m_txtGuildNotice != null)
			{
				// The response's contents are not read for the text; the last requested notice is
				// shown.
				m_txtGuildNotice.text = m_szReqChangeNotice;
			}
			m_szReqChangeNotice = string.Empty;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			NetworkManager.onGuildInfo.Delete(OnGuildInfo);
			NetworkManager.onGuildInfoFailed.Delete(OnGuildInfoFailed);
			NetworkManager.onGuildExit.Delete(OnGuildExit);
			NetworkManager.onGuildRank.Delete(OnGuildRank);
			NetworkManager.onGuildSeasonRank.Delete(OnGuildSeasonRank);
			NetworkManager.onGuildChangeInfo.Delete(OnGuildChangeInfo);
		}

		void Start()
		{
			NetworkManager.onGuildInfo.Add(OnGuildInfo);
			NetworkManager.onGuildInfoFailed.Add(OnGuildInfoFailed);
			NetworkManager.onGuildExit.Add(OnGuildExit);
			NetworkManager.onGuildRank.Add(OnGuildRank);
			NetworkManager.onGuildSeasonRank.Add(OnGuildSeasonRank);
			NetworkManager.onGuildChangeInfo.Add(OnGuildChangeInfo);
			if(m_inputNotice != null)
			{
				InputFieldEx.AddListnerOnEnter(m_inputNotice, OnInputNotice);
			}
			// Handlers stay registered from Start until OnDestroy, and the popup then starts
			// hidden.
			CloseSilently();
		}
	}
}
