/*
 * Popup for changing the player's nickname and profile image. Initialization, run on open and on
 * cancel, resets the text and icon from NetworkManager's current values and lists one icon per
 * owned unit. Clicking an icon only changes the selected image number. OK validates the typed
 * nickname and sends the nickname and image number in one request. The popup closes when an
 * info-changed response arrives.
 */
#region System
using ObvaTro;
#endregion // System
#region Unity
using UnityEngine;
using UnityEngine.UI;
#endregion // Unity


namespace FenbeTia
{
	public class UIUserChangeInfo : UIPopupGlobal<UIUserChangeInfo>
	{
		#region Events
		public static EventEx.Type onWrongNickName;
		#endregion // Events

		#region Variables
		[SerializeField]
		private Text m_txtNickname = null;
		[SerializeField]
		private Image m_imgProfile = null;
		[SerializeField]
		private InputField m_inputID = null;
		[SerializeField]
		private UIUnitIconMaker m_itemMaker = null;

		/// <summary>
		/// The image number that will be sent; icon clicks change it without any request.
		/// </summary>
		private int m_iImageNo = 0;
		private string m_szNickname = string.Empty;
		#endregion // Variables

		#region Methods
		public void	Initialize()
		{
			m_szNickname = NetworkManager.userNickname;
			if (m_txtNickname != null) m_txtNickname.text = m_szNickname;
			if (m_inputID != null) m_inputID.text = string.Empty;

			SetIcon(NetworkManager.userImage);
			ListIcons();
		}
		private void SetIcon(int argIconID)
		{
			m_iImageNo = argIconID;

			if (m_imgProfile == null)
				return;

			// A sprite that fails to load leaves the previous picture in place, but the number is
			// still updated.
			Sprite spriteRes = NResourceManager.LoadSprite(ResourceCategoryType.IconUnit, argIconID.ToString());
			if (spriteRes != null)
			{
				m_imgProfile.sprite = spriteRes;
			}
		}
		private void ListIcons()
		{
			if (m_itemMaker == null) return;
			m_itemMaker.ClearChildren();

			foreach (UserUnit userUnit in NHeroManager.userUnits.Values)
			{
				if (userUnit == null) continue;
				UIUnitIcon iconMaker = m_itemMaker.CreateChild();
				if (iconMaker != null)
				{
					int iIconID = userUnit.unitID;
					// The icon id is the unit's resourceID when table data exists; otherwise it
					// falls back to the unit id.
					Unit unitData = Unit.GetTableData(iIconID);
					if (unitData != null)
						iIconID = unitData.resourceID;
					iconMaker.SetIcon(iIconID);
					iconMaker.SetClickCallback(OnClickIcon);
				}
			}
		}
		private void SendChangeInfo()
		{
			NetworkManager.ReqInfoChange(m_szNickname, m_iImageNo);
		}
		#endregion //Methods

		#region Callbacks
		public override void Open(EventEx.On onClose = null)
		{
			Initialize();
			base.Open(onClose);
		}
		private void OnInputNickname(string argNickname)
		{
			// Rejects empty input, a single space and banned words. Other blank input, such as two
			// spaces, passes this check.
			if (string.IsNullOrEmpty(argNickname) || argNickname == " " || StringLocalizer.IsContainBannedWord(argNickname))
			{
				onWrongNickName.Call();
				return;
			}

			m_szNickname = argNickname;
			SendChangeInfo();
		}
		public void OnClickOk()
		{
			string szNickname = string.Empty;
			if (m_inputID != null) szNickname = m_inputID.text;
			OnInputNickname(szNickname);
		}
		private void OnClickIcon(int argIconID)
		{
			SetIcon(argIconID);
		}
		public void OnClickCancel()
		{
			Initialize();
		}
		private void OnRecvUserInfo(RecvChangeInfo argUserInfoChange)
		{
			if (argUserInfoChange == null) return;
			Close();
		}
		#endregion // Callbacks

		#region Unity
		protected override void OnDestroy()
		{
			base.OnDestroy();
			NetworkManager.onUserInfoChanged.Delete(OnRecvUserInfo);
		}
		private void Start()
		{
			NetworkManager.onUserInfoChanged.Add(OnRecvUserInfo);
			// Pressing Enter in the input runs the same validation and send as OK.
			m_inputID.AddListnerOnEnter(OnInputNickname, true);
			CloseSilently();
		}
		#endregion // Unity
	}
}
