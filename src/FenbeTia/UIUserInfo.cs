/*
 * Popup showing a player's profile, rank, waves and guild, with guild actions that depend on who
 * is viewing. Open checks sign-in, network and blacklist, shows a loading object, applies any
 * guild info passed in, and requests the user's info. The contents are filled only when the
 * user-info response reaches Initialize. Initialize requests guild info when the cached one is
 * missing or belongs to another guild, and only a guild matching m_iGuildID is accepted. Exit,
 * kick and promote responses close the popup when they concern the displayed user.
 */
#region System
using System;
using ObvaTro;
using Syleto.Obnenor;
#endregion //System
#region Unity
using UnityEngine;
using UnityEngine.UI;
#endregion // Unity

namespace FenbeTia
{
	public class UIUserInfo : UIPopupGlobal<UIUserInfo, UIUserInfo.OpenInfo>
	{
		/// <summary>
		/// Carries the target user id together with optional, already-known guild info through the
		/// base open call.
		/// </summary>
		public struct OpenInfo
		{
			private string m_szReqUserID;
			private RecvGuildInfo m_recvGuildInfo;

			public OpenInfo(string argReqUserID, RecvGuildInfo argRecvGuildInfo)
			{
				m_szReqUserID = argReqUserID;
				m_recvGuildInfo = argRecvGuildInfo;
			}

			public string reqUserID { get { return m_szReqUserID; } }
			public RecvGuildInfo recvGuildInfo { get { return m_recvGuildInfo; } }
		}

		#region Variables
		[SerializeField]		
		private GameObject m_objUserInfo = null;
		
		[SerializeField]		
		private GameObject m_objLoading = null;

		[SerializeField]		
		private Text m_txtNickname = null;
		[SerializeField]		
		private Text m_txtRank = null;
		[SerializeField]		
		private Text m_txtWave = null;
		[SerializeField]		
		private Text m_txtSeasonRank = null;
		[SerializeField]		
		private Text m_txtSeasonWave = null;
		[SerializeField]		
		private Image m_imgProfile = null;
		[SerializeField]		
		private UITextResize m_txtModified = null;

		[SerializeField]
		private GameObject m_objChangeInfo = null;
		
		[SerializeField]
		private GameObject m_objGuildInfo = null;
		[SerializeField]
		private UIGuildIcon m_uiGuildIcon = null;
		[SerializeField]
		private Text m_txtGuildName = null;
		[SerializeField]
		private Text m_txtGuildWaveDiff = null;
		[SerializeField]
		private GameObject m_objGuildExit = null;
		[SerializeField]
		private GameObject m_objGuildKick = null;
		[SerializeField]
		private GameObject m_objGuildPromote = null;

		private int m_iGuildID = 0;
		/// <summary>
		/// Cached guild shown in the popup; it is compared with m_iGuildID to avoid repeating the
		/// guild request.
		/// </summary>
		private RecvGuildInfo m_guildInfo = null;
		private string m_szTargetUserID = string.Empty;
		#endregion // Variables

		public static UIUserInfo RequestOpen(string argReqUserInfo, RecvGuildInfo argGuildInfo = null)
		{
			return RequestOpen(new OpenInfo(argReqUserInfo, argGuildInfo), null);
		}
		public void	Initialize(RecvInfo argUserInfo)
		{
			if (argUserInfo == null) return;
			m_szTargetUserID = argUserInfo.targetUserID;
			m_iGuildID = argUserInfo.guildID;

			SetUserInfo(argUserInfo.userNick, argUserInfo.userImage);
			if (m_txtRank != null)
			{
				// A rank of 0 or below is shown as "-".
				m_txtRank.text = argUserInfo.userRank > 0 ? argUserInfo.userRank.ToString() : "-";
			}
			if (m_txtWave != null)
			{
				m_txtWave.SetStageText(argUserInfo.userWave);
			}
			if (m_txtSeasonRank != null)
			{
				m_txtSeasonRank.text = argUserInfo.userSeasonRank > 0 ? argUserInfo.userSeasonRank.ToString() : "-";
			}
			if (m_txtSeasonWave != null)
			{
				m_txtSeasonWave.SetStageText(argUserInfo.userSeasonWave);
			}

			if (m_txtModified != null)
			{
				// Converts time since the user's last action to seconds; for example, 90 seconds
				// ago passes 90 to the formatter.
				TimeSpan tsDiffer = TimeManager.LocalNow - argUserInfo.lastAction;
				m_txtModified.SetText(FloatExtensions.RemainSecondsToText((float)tsDiffer.TotalSeconds));
			}

			// Profile change is offered only when the viewed id is the local player's.
			m_objChangeInfo.SafeSetActive(m_szTargetUserID == NetworkManager.cloudID);

			if(m_guildInfo == null || m_guildInfo.guildID != m_iGuildID)
			{
				NetworkManager.ReqGuildInfo(m_iGuildID);
			}
			// The content appears and loading hides only after the data above is written.
			m_objUserInfo.SafeSetActive(true);
			m_objLoading.SafeSetActive(false);
		}
		private void SetUserInfo(string szNick, int argImage)
		{
			if (m_txtNickname != null)
			{
				m_txtNickname.text = szNick;
			}
			if (m_imgProfile != null)
			{
				Sprite spriteRes = NResourceManager.LoadSprite(ResourceCategoryType.IconUnit, argImage.ToString());
				if (spriteRes != null)
				{
					m_imgProfile.sprite = spriteRes;
				}
			}
		}
		private void SetRankInfo(int argRank, int argWave, string argNickname)
		{
			if (m_txtRank != null)
			{
				m_txtRank.text = argRank.ToString();
			}
			if (m_txtWave != null)
			{
				m_txtWave.SetStageText(argWave);
			}
		}

		/// <summary>
		/// Null guild info hides the guild section and leaves the action buttons as they were.
		/// Buttons appear only for members of the viewer's own guild. The viewer always sees exit
		/// on their own profile, whether master or not. A master viewing another member sees kick
		/// and promote.
		/// </summary>
		private void SetGuildInfo(RecvGuildInfo argGuildInfo, string szUserID)
		{
			m_guildInfo = argGuildInfo;

			bool bUseGuild = argGuildInfo != null;
			m_objGuildInfo.SafeSetActive(bUseGuild);
			if (bUseGuild == false) return;

			if(m_uiGuildIcon != null)
			{
				m_uiGuildIcon.SetIcon(argGuildInfo.guildMark);
			}
			if(m_txtGuildName != null)
			{
				m_txtGuildName.text = argGuildInfo.guildName;
			}
			m_txtGuildWaveDiff.SetStageText(argGuildInfo.guildSeasonWave);

			bool bShowExit = false;
			bool bShowKick = false;
			bool bShowPromote = false;			

			if(argGuildInfo.guildID == NetworkManager.guildID)
			{
				bool bIamMaster = argGuildInfo.masterUserID == NetworkManager.cloudID;

				if(szUserID == NetworkManager.cloudID)
				{
					if(bIamMaster)
					{
						bShowExit = true;
					}
					else
					{
						bShowExit = true;
					}
				}
				else
				{
					if(bIamMaster)
					{
						bShowKick = true;
						bShowPromote = true;
					}
				}
			}

			m_objGuildExit.SafeSetActive(bShowExit);
			m_objGuildKick.SafeSetActive(bShowKick);
			m_objGuildPromote.SafeSetActive(bShowPromote);
		}

		#region CallBacks
		public override UIUserInfo Open(OpenInfo argInfo, EventEx.On onClose = null)
		{
			if (ObnenorSDKManager.CheckSignedIn(true) == false)
			{
				return null;
			}
			if (NetworkStatus.CheckNetworkConnection(true) == false)
			{
				return null;
			}
			if (FirebaseConfig.IsBlackList(ObnenorSDKManager.PlayerID, true) == true)
			{
				return null;
			}

			// Hides the previous user's content and profile-change button while this request is
			// pending.
			m_objChangeInfo.SafeSetActive(false);
			m_objUserInfo.SafeSetActive(false);
			m_objLoading.SafeSetActive(true);

			// Guild info from the caller is shown at once; null hides the guild section until a
			// response arrives.
			SetGuildInfo(argInfo.recvGuildInfo, argInfo.reqUserID);
			NetworkManager.ReqUserInfo(argInfo.reqUserID);

			// Returns null when any of the checks above fails, otherwise the base open result.
			return base.Open(argInfo, onClose);
		}
		public void OnClickProfileChange()
		{
			UIUserChangeInfo.RequestOpen();
		}
		public void OnClickExit()
		{
			UIDialogYesNo.AskGuildExit(m_guildInfo);
		}
		public void OnClickKick()
		{
			UIDialogYesNo.AskGuildKick(m_szTargetUserID);
		}
		public void OnClickPromote()
		{
			UIDialogYesNo.AskGuildPromote(m_szTargetUserID);
		}
		private void OnRecvUserInfo(RecvInfo argUserInfo)
		{
			if (argUserInfo == null) return;
			Initialize(argUserInfo);
			Open();
		}
		private void OnRecvUserInfo(RecvChangeInfo argUserInfoChange)
		{
			// Refreshes the name and picture only when the popup shows the local player's own
			// profile.
			if (argUserInfoChange == null || m_szTargetUserID != NetworkManager.cloudID) return;
			SetUserInfo(NetworkManager.userNickname, NetworkManager.userImage);
		}
		private void OnRecvGuildInfo(RecvGuildInfo argGuildInfo)
		{
			// Ignores guild responses for any guild other than the displayed user's.
			if (argGuildInfo == null || argGuildInfo.guildID != m_iGuildID) return;

			SetGuildInfo(argGuildInfo, m_szTargetUserID);
		}
		private void OnGuildExit(RecvGuildExit argGuildExit)
		{			
			// Exit closes the popup only when it is showing the local player.
			if (m_szTargetUserID != NetworkManager.cloudID) return;
			Close();
		}
		private void OnGuildKick(RecvGuildKick argGuildKick)
		{
			// Kick and promote close the popup only when the response targets the displayed user.
			if (m_szTargetUserID != argGuildKick.targetUserID) return;
			Close();
		}
		private void OnGuildPromote(RecvGuildPromote argGuildPromote)
		{
			if (m_szTargetUserID != argGuildPromote.targetUserID) return;
			Close();
		}
		#endregion // CallBacks		

		#region Unity
		protected override void OnDestroy()
		{
			base.OnDestroy();
			NetworkManager.onUserInfo.Delete(OnRecvUserInfo);
			NetworkManager.onUserInfoChanged.Delete(OnRecvUserInfo);
			NetworkManager.onGuildInfo.Delete(OnRecvGuildInfo);
			NetworkManager.onGuildExit.Delete(OnGuildExit);
			NetworkManager.onGuildKick.Delete(OnGuildKick);
			NetworkManager.onGuildPromote.Delete(OnGuildPromote);

		}
		private void Start()
		{
			NetworkManager.onUserInfo.Add(OnRecvUserInfo);
			NetworkManager.onUserInfoChanged.Add(OnRecvUserInfo);
			NetworkManager.onGuildInfo.Add(OnRecvGuildInfo);
			NetworkManager.onGuildExit.Add(OnGuildExit);
			NetworkManager.onGuildKick.Add(OnGuildKick);
			NetworkManager.onGuildPromote.Add(OnGuildPromote);
			// Starts hidden after the handlers are attached, so the popup can react to responses
			// once opened.
			CloseSilently();
		}
		#endregion // Unity
	}
}
