/*
 * Generic mailbox popup that lists mails as items of type T. Open restores the maker's backed-up
 * position and asks FirebaseMailBox to refresh. The list then arrives through
 * FirebaseCloudMailBox.onUserMailList, subscribed in Start and removed in OnDestroy, and ListMails
 * rebuilds the items from it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using ObvaTro;

namespace ObvaTro
{
	public class UIMailBox<T> : UIPopupGlobal<UIMailBox<T>> where T : UIMailBoxItem {
		
		[SerializeField] private GameObject	m_objItemRoot	= null;
		[SerializeField] private UIMailBoxItem	m_prefabItem	= null;
		[SerializeField] private ChildMaker	m_mailItemMaker	= null;

		/// <summary>
		/// A null list or a missing maker leaves the current items untouched. Otherwise all
		/// children are cleared and rebuilt, null mails are skipped, and the position is backed up
		/// afterwards.
		/// </summary>
		protected virtual void ListMails(IEnumerable<IMailData> newMails)
		{
			if (newMails == null)
			{
				return;
			}

			if (m_mailItemMaker == null)
			{
				return;
			}

			m_mailItemMaker.ClearChildren();
			foreach (var newMail in newMails)
			{
				if (newMail == null)
				{
					continue;
				}

				var item = m_mailItemMaker.CreateChild<T>();
				if (item != null)
				{
					item.Initialize(newMail);
				}
			}
			m_mailItemMaker.BackupPosition();
		}

		public override void Open(EventEx.On onClose = null)
		{
			base.Open(onClose);

			m_mailItemMaker.RestorePosition();

			FirebaseMailBox.RefreshMailBox();
		}

		protected virtual void OnUserMailList(List<FirebaseMailData> newMails)
		{
			ListMails(newMails.Cast<IMailData>());
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			FirebaseCloudMailBox.onUserMailList.Delete(OnUserMailList);
		}

		protected override void Awake()
		{
			base.Awake();

			if (m_mailItemMaker == null)
			{
				// Without a serialized maker, one is built from the root and the prefab, so the
				// prefab must be assigned, because its gameObject is read here.
				m_mailItemMaker = ChildMaker.CreateChildMaker(m_objItemRoot, m_prefabItem.gameObject);
			}
		}

		protected virtual void Start()
		{
			FirebaseCloudMailBox.onUserMailList.Add(OnUserMailList);			
		}
	}
}
