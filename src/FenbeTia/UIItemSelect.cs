/*
 * Lets the player pick one unequipped owned item whose equipment type passes an ItemSelectData
 * filter, then passes its unique ID to the caller's callback and closes. Open stores the filter
 * and lists all grades. Later grade-tab changes relist through OnSelectedGrade with the same
 * filter. A persisted preference sets the grid cell width and the description toggle.
 */
using System;
using ObvaTro;
using Michsky.UI.Frost;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FenbeTia
{

    /// <summary>
    /// A serializable pair of allowed equipment types and the callback that receives the chosen
    /// unique ID, handed to Open.
    /// </summary>
    [Serializable]
    public struct ItemSelectData
    {
        [SerializeField]
        private List<EQUIP_TYPE> m_lstEquipTypes;
        [SerializeField]
        private EventEx.On<string> m_onSelected;

        public ItemSelectData(List<EQUIP_TYPE> argEquipTypes, EventEx.On<string> argOnSelected)
        {
            m_lstEquipTypes = argEquipTypes;
            m_onSelected = argOnSelected;
        }

        public List<EQUIP_TYPE> deckTypes { get { return m_lstEquipTypes; } }
        public EventEx.On<string> onSelected { get { return m_onSelected; } }

        /// <summary>
        /// A null table entry is never selectable, and a null type list accepts every type.
        /// Otherwise the item's type must be in the list; for example, with one type listed, an
        /// item of any other type returns false.
        /// </summary>
        public bool IsSelectableItem(EquipItemData argItemData)
        {
            if (argItemData == null)
            {
                return false;
            }
            if (m_lstEquipTypes != null)
            {
                if (!m_lstEquipTypes.Contains(argItemData.type))
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// 아이템 선택 UI
    /// </summary>
    public class UIItemSelect : UIPopupGlobal<UIItemSelect, ItemSelectData>
    {
        //---------------------------------------------------------------------------------------------
        // 보유 아이템
        //---------------------------------------------------------------------------------------------
        /// <summary>
        /// 아이템 생성 관리자
        /// </summary>
        [SerializeField]
        private UIInventoryItemMaker m_uiItemMaker = null;
        /// <summary>
        /// 아이템 상세 보기 토글
        /// </summary>
        [SerializeField]
        private SwitchManager m_togItemDesc = null;
        /// <summary>
        /// 그리드 레이아웃
        /// </summary>
        [SerializeField]
        private GridLayoutGroup m_gridItems = null;
        /// <summary>
        /// 현재 선택된 등급
        /// </summary>
        private EQUIP_GRADE m_curGrade = EQUIP_GRADE.NONE;
        //---------------------------------------------------------------------------------------------
        // 설정
        //---------------------------------------------------------------------------------------------
        /// <summary>
        /// 아이템 상세 보기
        /// </summary>
        private PrefsBool m_bShowItemDesc = new PrefsBool("PREFS_ITEMSELECT_SHOW_ITEM_DESC", false);
        /// <summary>
        /// 아이템 상세 보기 On일 때 폭
        /// </summary>
        [SerializeField]
        private float m_fWidthItemDescOn = 380f;
        /// <summary>
        /// 아이템 상세 보기 Off일 때 폭
        /// </summary>
        [SerializeField]
        private float m_fWidthItemDescOff = 90f;

        /// <summary>
        /// The default has no type filter and no callback, so every type passes until the first
        /// Open stores real data.
        /// </summary>
        private ItemSelectData m_selectData = new ItemSelectData(null, null);
        /// <summary>
        /// 나열하기
        /// </summary>
        /// <param name="argGrade"></param>
        private void ListItem(EQUIP_GRADE argGrade)
        {
            // EQUIP_GRADE.NONE lists items of all grades, while any other grade keeps only that
            // grade. Items that are equipped or rejected by m_selectData are skipped.
            m_curGrade = argGrade;
            if (m_uiItemMaker == null)
            {
                return;
            }
            m_uiItemMaker.ClearChildren();
            foreach (UserEquipItem userEquipItemData in NItemManager.userEquipItems.Values)
            {
                if (userEquipItemData == null)
                {
                    continue;
                }
                EquipItemData equipItemData = EquipItemData.GetTableData(userEquipItemData.equipID);
                if (equipItemData == null)
                {
                    continue;
                }
                if (argGrade != EQUIP_GRADE.NONE)
                {
                    if (argGrade != equipItemData.grade)
                    {
                        continue;
                    }
                }
                if (!m_selectData.IsSelectableItem(equipItemData))
                {
                    continue;
                }
                if (NItemManager.GetEquipUnit(userEquipItemData.uniqueID) != null) continue;
                UIInventoryItem uiItem = m_uiItemMaker.CreateChild();
                if (uiItem == null)
                {
                    continue;
                }
                uiItem.Initialize(userEquipItemData, OnClickItem);
            }
        }
        /// <summary>
        /// 오픈
        /// </summary>
        /// <param name="onClose"></param>
        public override UIItemSelect Open(ItemSelectData argInfo, EventEx.On onClose = null)
        {
            if (!NItemManager.IsItemAvailable(true))
            {
                return null;
            }
            if (m_uiItemMaker != null)
            {
                m_uiItemMaker.RestorePosition();
            }
            // The filter must be stored before ListItem, which reads it. When items are
            // unavailable, Open returns null above without opening.
            m_selectData = argInfo;
            // Listing with NONE also sets m_curGrade to NONE, so selecting any real grade tab
            // afterwards relists.
            ListItem(EQUIP_GRADE.NONE);
            return base.Open(argInfo, onClose);
        }
        /// <summary>
        /// 클로즈
        /// </summary>
        public override void Close()
        {
            base.Close();
            if (m_uiItemMaker != null)
            {
                m_uiItemMaker.ClearChildren();
            }
        }
        /// <summary>
        /// 아이템 클릭
        /// </summary>
        /// <param name="argEquipUniqueID"></param>
        public void OnClickItem(string argEquipUniqueID)
        {
            // The callback runs before ReqClose. With a null callback, the popup just closes.
            if (m_selectData.onSelected != null)
            {
                m_selectData.onSelected(argEquipUniqueID);
            }
            ReqClose();
        }
        /// <summary>
        /// 아이템 상세 보기 클릭
        /// </summary>
        /// <param name="argShow">보기</param>
        public void OnClickShowItemDesc(bool argShow)
        {
            // Only stores the preference; its subscriber OnShowItemDesc applies the width and the
            // toggle.
            m_bShowItemDesc.Value = argShow;
        }
        private void OnSelectedGrade(EQUIP_GRADE argGrade)
        {
            if (!isOpend)
            {
                return;
            }
            if (m_curGrade == argGrade)
            {
                return;
            }
            ListItem(argGrade);
        }

        private void OnShowItemDesc(bool argShowItemDesc)
        {
            if (m_gridItems != null)
            {
                // Only the width changes: 380 with descriptions and 90 without, by default. The
                // cell height is kept.
                m_gridItems.cellSize = new Vector2(argShowItemDesc ? m_fWidthItemDescOn : m_fWidthItemDescOff, m_gridItems.cellSize.y);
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

            UIButtonTab<UIInventoryTab, EQUIP_GRADE>.selectedTab.DelObserver(OnSelectedGrade);
            
        }

        private void Start()
        {
            if (m_uiItemMaker != null)
            {
                m_uiItemMaker.BackupPosition();
            }
            m_bShowItemDesc.Subscribe(OnShowItemDesc, true);
            // Closing here means OnSelectedGrade finds isOpend false and ignores tab changes until
            // Open.
            this.CloseSilently();
            UIButtonTab<UIInventoryTab, EQUIP_GRADE>.selectedTab.AddObserver(OnSelectedGrade, false);
        }
    }
}
