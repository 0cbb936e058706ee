/*
 * Guild search popup. Opening clears the search box and requests the full list. Typing a name and
 * pressing Search or Enter requests a filtered list, and each response rebuilds the rows. A join
 * response closes the popup and opens the member view of the player's own guild.
 */
using UnityEngine;
using UnityEngine.UI;
using ObvaTro;

namespace FenbeTia
{
	public class UIGuildList : UIPopupGlobal<UIGuildList>
	{
		[SerializeField] private UIGuildListItemMaker m_itemMaker;
		[SerializeField] private InputField m_inputName;

		public void ListGuilds(GuildListItem[] argGuilds)
		{
			if (m_itemMaker == null)
				return;

			// Rows are cleared before the null check, so a null result leaves an empty list. Null
			// entries are skipped.
			m_itemMaker.ClearChildren();
			if (argGuilds == null)
				return;

			for (int i = 0, imax = argGuilds.Length; i < imax; ++i)
			{
				if (argGuilds[i] == null)
					continue;

				var item = m_itemMaker.CreateChild();
				if (item != null)
				{
					item.Initialize(argGuilds[i]);
				}
			}
		}

		public override void Open(EventEx.On onClose = null)
		{
			if (m_inputName != null)
			{
				m_inputName.text = string.Empty;
			}

			base.Open(onClose);
			OnClickRefresh();
		}

		public void OnClickRefresh()
		{
			if (m_inputName != null)
			{
				m_inputName.text = string.Empty;
			}

			// An empty name requests the unfiltered list.
			NetworkManager.ReqGuildList(string.Empty);
		}

		void OnInputName(string argNickname)
		{
			NetworkManager.ReqGuildList(argNickname);
		}

		public void OnClickSearch()
		{
			string input = string.Empty;
			if (m_inputName != null)
			{
				input = m_inputName.text;
			}
			OnInputName(input);
		}

		void OnGuildList(RecvGuildList argGuildList)
		{
			// Responses that arrive while the popup is closed are dropped; the next Open refreshes
			// anyway.
			if (isOpend == false)
				return;

			ListGuilds(argGuildList.guilds);
		}

		void OnGuildJoin(RecvGuildJoin argGuildJoin)
		{
			Close();
			UIGuildMember.RequestOpen(-1);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			NetworkManager.onGuildList.Delete(OnGuildList);
			NetworkManager.onGuildJoin.Delete(OnGuildJoin);
		}

		void Start()
		{
			if (m_inputName != null)
			{
				InputFieldEx.AddListnerOnEnter(m_inputName, OnInputName);
			}

			NetworkManager.onGuildList.Add(OnGuildList);
			NetworkManager.onGuildJoin.Add(OnGuildJoin);

			CloseSilently();
		}
	}
}
