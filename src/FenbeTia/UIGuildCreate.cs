/*
 * Runs the guild-creation popup. It shows the create price, lets the player pick an emblem number
 * and type a name, and sends both in a create request. Every open resets the name, selects emblem
 * 0 and rebuilds the emblem grid. The request goes out from the OK button or the Enter key. A
 * create response closes the popup and opens the member view for the player's own guild.
 */
using UnityEngine;
using UnityEngine.UI;
using ObvaTro;
using ObvaTro.EncryptType;
using Syleto.Obnenor;

namespace FenbeTia
{
	public class UIGuildCreate : UIPopupGlobal<UIGuildCreate>
	{
		/// <summary>
		/// Emblems are numbered 0 to 33, and UIGuildIcon maps each number to a sprite.
		/// </summary>
		private const int GUILD_ICON_COUNT = 34;
		[SerializeField] private UIGuildIcon m_uiGuildIcon;
		[SerializeField] private InputField m_inputName;

		private string m_szGuildName = string.Empty;

		/// <summary>
		/// Emblem number sent with the create request; it is set only through SetIcon.
		/// </summary>
		private int m_iGuildMark = 0;

		[SerializeField] private UIGuildIcon m_prefabIcon;
		[SerializeField] private ChildMaker m_iconMaker;

        [SerializeField] private UICurrencyAmount m_uiCreatePrice;

		public void Initialize()
		{
			m_szGuildName = string.Empty;
			if (m_inputName != null)
			{
				m_inputName.text = string.Empty;
			}
			SetIcon(0);
			ListIcons();
		}

		void SetIcon(int argIconID)
		{
			m_iGuildMark = argIconID;
			if (m_uiGuildIcon != null)
			{
				m_uiGuildIcon.SetIcon(argIconID);
			}
		}

		void ListIcons()
		{
			if (m_iconMaker == null || m_prefabIcon == null)
				return;

			// The old cells are cleared first, so repeated opens do not stack duplicate emblems.
			m_iconMaker.ClearChildren();
			for (int i = 0; i < GUILD_ICON_COUNT; ++i)
			{
				var icon = m_iconMaker.CreateChild<UIGuildIcon>(m_prefabIcon);
				if (icon != null)
				{
					icon.SetIcon(i);
					icon.SetClickCallback(OnClickIcon);
				}
			}
		}

		void SendCreateGuild()
		{
			NetworkManager.ReqGuildCreate(m_szGuildName, m_iGuildMark);
		}

		public override void Open(EventEx.On onClose = null)
		{
			Initialize();
			base.Open(onClose);
		}

		/// <summary>
		/// Both the OK button and the Enter listener lead here, and the name is sent as typed.
		/// </summary>
		void OnInputName(string argNickname)
		{
			m_szGuildName = argNickname;
			SendCreateGuild();
		}

		public void OnClickOk()
		{
			string input = string.Empty;
			if (m_inputName != null)
			{
				input = m_inputName.text;
			}
			OnInputName(input);
		}

		void OnClickIcon(int argIconID)
		{
			SetIcon(argIconID);
		}

		public void OnClickCancel()
		{
			// This only resets the form; the popup stays open.
			Initialize();
		}

		void OnGuildCreate(RecvGuildCreate argGuildCreate)
		{
			Close();
			// Passing -1 makes UIGuildMember load the player's own guild.
			UIGuildMember.RequestOpen(-1);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			NetworkManager.onGuildCreate.Delete(OnGuildCreate);
		}

		void Start()
		{
			NetworkManager.onGuildCreate.Add(OnGuildCreate);

			if(m_uiCreatePrice != null)
			{
				m_uiCreatePrice.SetAmount(NRewardSettings.data.priceGuildCreate);
			}

			if (m_inputName != null)
			{
				InputFieldEx.AddListnerOnEnter(m_inputName, OnInputName);
			}

			// Handlers are registered once here and removed in OnDestroy; the popup then starts
			// hidden.
			CloseSilently();
		}
	}
}
