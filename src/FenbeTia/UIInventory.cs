/*
 * Global popup listing the player's equipment items that are not equipped on any unit, filtered by
 * the EQUIP_GRADE tab, plus a storage counter and a next-grade merge preview. ListItem rebuilds
 * all rows from NItemManager. Buy, sell and equip-change events then add or destroy single rows in
 * place. m_lstNewItems holds unique IDs of items bought while this popup and the existing
 * item-manage popup were closed. ListItem plays the add effect for each listed one, removes it,
 * and broadcasts the rest through onNewItem.
 */
using System.Collections.Generic;
using ObvaTro;
using ObvaTro.ObservableType;

namespace FenbeTia
{
	public class UIInventory : UIPopupGlobal<UIInventory>
	{
		/// <summary>
		/// Carries the pending new-item IDs whenever they change: after a buy while closed, and
		/// after each relist.
		/// </summary>
		public static EventEx.Type<List<string>> onNewItem;

		[UnityEngine.SerializeField]
		private UIInventoryItemMaker m_uiItemMaker = null;
		[UnityEngine.SerializeField]
		private UIScrollSetter m_scrollSetter = null;
		[UnityEngine.SerializeField]
		private UnityEngine.UI.Text m_txtSpace = null;
		[UnityEngine.SerializeField]
		private Michsky.UI.Frost.SwitchManager m_togItemDesc = null;
		[UnityEngine.SerializeField]
		private UnityEngine.UI.GridLayoutGroup m_gridItems = null;

		[UnityEngine.SerializeField]
		private UnityEngine.UI.Image m_imgMergeGradeFrameResult = null;
		[UnityEngine.SerializeField]
		private UnityEngine.UI.Image m_imgMergeGradeIconResult = null;

		/// <summary>
		/// Persisted toggle; its subscription drives OnShowItemDesc, which resizes the grid cells.
		/// </summary>
		private PrefsBool m_bShowItemDesc = new PrefsBool("PREFS_INVEN_SHOW_ITEM_DESC", false);
		[UnityEngine.SerializeField]
		private float m_fWidthItemDescOn = 380f;
		[UnityEngine.SerializeField]
		private float m_fWidthItemDescOff = 90f;

		/// <summary>
		/// Grade currently listed; OnSelectedGrade compares against it so the same grade is not
		/// rebuilt.
		/// </summary>
		private EQUIP_GRADE m_curGrade = 0;
		private List<string> m_lstNewItems = new List<string>();

		private void ListItem(EQUIP_GRADE argGrade)
		{
			m_curGrade = argGrade;
			SetMergeInfo(m_curGrade);

			if (m_uiItemMaker == null)
				return;

			m_uiItemMaker.ClearChildren();

			UnityEngine.RectTransform lastRt = null;

			foreach (var userEquip in NItemManager.userEquipItems.Values)
			{
				if (userEquip == null)
					continue;

				var equipData = EquipItemData.GetTableData(userEquip.equipID);
				if (equipData == null)
					continue;

				// NONE lists every grade.
				if (argGrade != EQUIP_GRADE.NONE && argGrade != equipData.grade)
					continue;

				// Items equipped on a unit are left out of the list.
				if (NItemManager.GetEquipUnit(userEquip.uniqueID) != null)
					continue;

				var spawned = m_uiItemMaker.CreateChild();
				if (spawned == null)
					continue;

				spawned.Initialize(userEquip, OnClickItem);

				// Remove both detects and consumes a pending ID, so the effect plays once; lastRt
				// ends at the last new row in iteration order, which the scroll then targets.
				if (m_lstNewItems.Remove(userEquip.uniqueID))
				{
					spawned.PlayAddEffect();
					lastRt = spawned.transform as UnityEngine.RectTransform;
				}
			}

			if (m_scrollSetter != null && lastRt != null)
			{
				m_scrollSetter.SetScrollPosition(lastRt);
			}

			// The IDs left are new items not listed now, because of another grade or because they
			// are equipped.
			onNewItem.Call(m_lstNewItems);
		}

		public override void Open(EventEx.On onClose = null)
		{
			// When items are unavailable the popup stays closed and no rows are built.
			if (NItemManager.IsItemAvailable(true) == false)
				return;

			if (m_uiItemMaker != null)
			{
				// Restores the position stored by BackupPosition in Start.
				m_uiItemMaker.RestorePosition();
			}

			ListItem(UIInventoryTab.selectedTab.value);
			UpdateItemSpace();

			base.Open(onClose);
		}

		public override void Close()
		{
			// Rows are cleared on close, so each Open rebuilds from current data.
			base.Close();

			if (m_uiItemMaker != null)
			{
				m_uiItemMaker.ClearChildren();
			}
		}

		private void UpdateItemSpace()
		{
			if (m_txtSpace != null)
			{
				m_txtSpace.text = string.Format("({0}/{1})", NItemManager.equipItemCountInStorage, NItemManager.maxEquipItemCount);
			}
		}

		private void SetMergeInfo(EQUIP_GRADE argGrade)
		{
			// When GetNextGrade yields NONE, the preview shows UNCOMMON.
			EQUIP_GRADE nextGrade = argGrade.GetNextGrade();
			if (nextGrade == EQUIP_GRADE.NONE)
				nextGrade = EQUIP_GRADE.UNCOMMON;

			if (m_imgMergeGradeFrameResult != null)
			{
				m_imgMergeGradeFrameResult.color = NSpriteSettings.GetGradeBorderColor(nextGrade);
			}

			if(m_imgMergeGradeIconResult != null)
			{
				m_imgMergeGradeIconResult.sprite = NSpriteSettings.GetGradeChestIcon(nextGrade);
			}
		}

		public void OnClickItem(string argEquipUniqueID)
		{
			UIItemDetail.RequestOpen(argEquipUniqueID);
		}

		public void OnClickShowItemDesc(bool argShow)
		{
			m_bShowItemDesc.Value = argShow;
		}

		public void OnClickMergeItem()
		{
			// The inventory closes only when the merge popup actually opens.
			if (UIItemManage.RequestOpen() == true)
			{
				this.ReqClose();
			}
		}
#region EventFunction
		private void OnUserInitialized(bool argSuccess)
		{
			if (argSuccess)
			{
				if (this.isOpend)
				{
					ListItem(UIInventoryTab.selectedTab.value);
				}

				UpdateItemSpace();
			}
		}

		private void OnSelectedGrade(EQUIP_GRADE argGrade)
		{
			if (this.isOpend == false)
				return;

			if (m_curGrade == argGrade)
				return;

			ListItem(argGrade);
		}

		private void OnUserEquipItemBuy(UserEquipItem argUserEquip)
		{
			if (argUserEquip == null)
				return;

			bool bLineTransform = true;

			// A bought item of another grade switches the tab to its grade; OnSelectedGrade then
			// relists if open, so the row is searched for rather than created.
			EQUIP_GRADE selGrade = UIInventoryTab.selectedTab.value;
			if (selGrade != EQUIP_GRADE.NONE)
			{
				var equipData = EquipItemData.GetTableData(argUserEquip.equipID);
				if (equipData == null || equipData.grade != selGrade)
				{
					if (equipData != null)
						UIInventoryTab.selectedTab.value = equipData.grade;
					bLineTransform = false;
				}
			}

			// With both popups closed, the ID is queued for the next ListItem and broadcast
			// instead of touching rows.
			if (this.isOpend == false && UIItemManage.instance != null && UIItemManage.instance.isOpend == false)
			{
				m_lstNewItems.Add(argUserEquip.uniqueID);
				onNewItem.Call(m_lstNewItems);
				return;
			}
			else
			{
				UIInventoryItem addedItem = null;

				if (m_uiItemMaker != null)
				{
					if (bLineTransform)
					{
						addedItem = m_uiItemMaker.CreateChild();
						if (addedItem != null)
						{
							addedItem.Initialize(argUserEquip, OnClickItem);
						}
					}
					else
					{
						int nCount = m_uiItemMaker.childCount;
						for (int i = 0; i < nCount; ++i)
						{
							var spawned = m_uiItemMaker.GetChild(i);
							if (spawned != null && spawned.uniqueID == argUserEquip.uniqueID)
							{
								addedItem = spawned;
								break;
							}
						}
					}
				}

				if (addedItem != null)
				{
					addedItem.PlayAddEffect();

					if (m_scrollSetter != null)
					{
						m_scrollSetter.SetScrollPosition(addedItem.transform as UnityEngine.RectTransform);
					}
				}
			}

			UpdateItemSpace();
		}

		private void OnUserEquipItemSell(string argEquipUniqueID)
		{
			// Destroys the first row showing the sold item; other rows stay.
			int nCount = m_uiItemMaker.childCount;
			for (int i = 0; i < nCount; ++i)
			{
				var spawned = m_uiItemMaker.GetChild(i);
				if (spawned != null && spawned.uniqueID == argEquipUniqueID)
				{
					UnityEngine.Object.Destroy(spawned.gameObject);
					break;
				}
			}

			UpdateItemSpace();
		}

		private void OnUnitEquipChanged(UserUnit argUserUnit, int argIndex, string argPrevUniqueID)
		{
			if (m_uiItemMaker == null)
				return;

			// The previously equipped item gets a row again if it matches the selected grade; the
			// newly equipped one, read from the unit's slot, has its row destroyed.
			var userEquip = NItemManager.GetUserEquipItem(argPrevUniqueID);
			if (userEquip != null)
			{
				var equipData = EquipItemData.GetTableData(userEquip.equipID);
				if (equipData != null)
				{
					var selGrade = UIInventoryTab.selectedTab.value;
					if (selGrade == EQUIP_GRADE.NONE || selGrade == equipData.grade)
					{
						var child = m_uiItemMaker.CreateChild();
						if (child != null)
						{
							child.Initialize(userEquip, OnClickItem);
						}
					}
				}
			}

			if (argUserUnit != null)
			{
				var equipUniqueID = argUserUnit.GetEquipItem(argIndex);
				if (string.IsNullOrEmpty(equipUniqueID) == false)
				{
					int nCount = m_uiItemMaker.childCount;
					for (int i = 0; i < nCount; ++i)
					{
						var child = m_uiItemMaker.GetChild(i);
						if (child != null && child.uniqueID == equipUniqueID)
						{
							UnityEngine.Object.Destroy(child.gameObject);
							break;
						}
					}
				}
			}

			UpdateItemSpace();
		}

		private void OnMaxEquipItemCount(ObvaTro.ObservableType.ObEncInt argCount)
		{
			UpdateItemSpace();
		}

		private void OnShowItemDesc(bool argShowItemDesc)
		{
			if (m_gridItems != null)
			{
				// Only the width changes; the height is kept from the current cell size.
				m_gridItems.cellSize = 
					new UnityEngine.Vector2(argShowItemDesc ? m_fWidthItemDescOn : m_fWidthItemDescOff, m_gridItems.cellSize.y);
			}

			if (m_togItemDesc != null)
			{
				m_togItemDesc.SetToggle(argShowItemDesc);
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			m_bShowItemDesc.Unsubscribe(OnShowItemDesc);
			UIInventoryTab.selectedTab.DelObserver(OnSelectedGrade);
			NItemManager.onEquipItemBuy.Delete(OnUserEquipItemBuy);
			NItemManager.onEquipItemSell.Delete(OnUserEquipItemSell);
			NItemManager.maxEquipItemCount.DelObserver(OnMaxEquipItemCount);
			UserUnit.onEquipChange.Delete(OnUnitEquipChanged);
			NUserManager.isInitialized.DelObserver(OnUserInitialized);
		}
#endregion
		private void Start()
		{
			if (m_uiItemMaker != null)
			{
				// Stores the list's starting position, which Open restores before each relist.
				m_uiItemMaker.BackupPosition();
			}

			m_bShowItemDesc.Subscribe(OnShowItemDesc, true);
			UIInventoryTab.selectedTab.AddObserver(OnSelectedGrade);
			NItemManager.onEquipItemBuy.Add(OnUserEquipItemBuy);
			NItemManager.onEquipItemSell.Add(OnUserEquipItemSell);
			NItemManager.maxEquipItemCount.AddObserver(OnMaxEquipItemCount);
			UserUnit.onEquipChange.Add(OnUnitEquipChanged);

			CloseSilently();
			NUserManager.isInitialized.AddObserver(OnUserInitialized, true);
		}
	}
}
