/*
 * Shows the player's unequipped items of the selected grade tab in an owned grid and lets the
 * player move them into a second grid of merge materials, up to the material count set for that
 * grade. Clicking an owned tile calls AddMaterial, which removes that tile and adds the unique ID
 * to m_lstMaterials and to a material tile. Clicking a material tile reverses this through
 * DelMaterial. ListItem rebuilds the owned grid and empties the materials whenever the listed
 * grade changes, and UpdateMergeGrade then reads the required count and price, which
 * UpdateMaterialCount shows as text and slider. Handlers registered in Start keep the owned grid
 * in step with new items, sales and unit equipment changes, and OnDestroy removes them again.
 */
using ObvaTro;
using Michsky.UI.Frost;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace FenbeTia
{
    /// <summary>
    /// 아이템 관리 UI
    /// </summary>
    public class UIItemManage : UIPopupGlobal<UIItemManage>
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
        /// 스크롤 위치 설정자
        /// </summary>
        [SerializeField]
        private UIScrollSetter m_scrollSetter = null;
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
        /// 재료 아이템 등급 이미지
        /// </summary>
        [SerializeField]
        private Image m_imgMergeGradeFrameMaterials = null;

        /// <summary>
        /// 결과 템의 등급 테두리
        /// </summary>
        [SerializeField]
        private Image m_imgMergeGradeFrameResult = null;
        /// <summary>
        /// 결과 템의 등급 아이콘
        /// </summary>
        [SerializeField]
        private Image m_imgMergeGradeIconResult = null;
        /// <summary>
        /// 현재 선택된 등급
        /// </summary>
        private EQUIP_GRADE m_curGrade = EQUIP_GRADE.NONE;
        /// <summary>
        /// 더 이상 재굴 추가를 못함!! 사운드라도 출력
        /// </summary>
        public static EventEx.Type onCantAddMergeMaterialAnyMore;
        //---------------------------------------------------------------------------------------------
        // 조합 재료 선택 화면
        //---------------------------------------------------------------------------------------------
        /// <summary>
        /// 선택한 재료 아이템 생성 관리자
        /// </summary>
        [SerializeField]
        private UIInventoryItemMaker m_uiItemMaterialMaker = null;
        /// <summary>
        /// 선택한 재료 아이템 스크롤 위치 설정자
        /// </summary>
        [SerializeField]
        private UIScrollSetter m_scrollSetterMaterial = null;
        /// <summary>
        /// 재료 개수 슬라이더
        /// </summary>
        [SerializeField]
        private Slider m_sliderMaterialCount = null;
        /// <summary>
        /// 재료 개수 텍스트
        /// </summary>
        [SerializeField]
        private Text m_txtMaterialCounts = null;
        /// <summary>
        /// 결과 템 예상 비용
        /// </summary>
        [SerializeField]
        private UICurrencyAmount m_uiPriceMerge = null;
        //---------------------------------------------------------------------------------------------
        // 설정
        //---------------------------------------------------------------------------------------------
        /// <summary>
        /// 아이템 상세 보기
        /// </summary>
        private PrefsBool m_bShowItemDesc = new PrefsBool("PREFS_INVEN_SHOW_ITEM_DESC_MERGE", false);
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
        //---------------------------------------------------------------------------------------------
        // 변수
        //---------------------------------------------------------------------------------------------
        /// <summary>
        /// 재료들
        /// </summary>
        private List<string> m_lstMaterials = new List<string>();
        /// <summary>
        /// 현재 몇개 추가했는지임!
        /// </summary>
        private int m_iNeedMaterialCounts = 0;
        /// <summary>
        /// 나열하기
        /// </summary>
        /// <param name="argGrade"></param>
        private void ListItem(EQUIP_GRADE argGrade)
        {
            // Materials picked for the previous grade are dropped first, because one merge takes
            // materials of a single grade. They need no return to the owned grid, since the grid
            // is rebuilt below from all owned items anyway.
            ClearMaterials();
            m_curGrade = argGrade;
            // Runs before the null check, so the grade frames update even when no item maker is
            // assigned.
            SetMergeInfo(argGrade);
            if (m_uiItemMaker == null)
            {
                return;
            }
            m_uiItemMaker.ClearChildren();
            RectTransform rtrsScroll = null;
            // Keeps only owned items that have a table entry, have exactly argGrade and are not
            // worn by any unit, so equipped items are never offered as materials.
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
                if (argGrade != equipItemData.grade)
                {
                    continue;
                }
                if (NItemManager.GetEquipUnit(userEquipItemData.uniqueID) != null) continue;
                UIInventoryItem uiItem = m_uiItemMaker.CreateChild();
                if (uiItem == null)
                {
                    continue;
                }
                uiItem.Initialize(userEquipItemData, OnClickInvenItem);
            }
            if (m_scrollSetter != null && rtrsScroll != null)
            {
                m_scrollSetter.SetScrollPosition(rtrsScroll);
            }
            // Must run after the material list is cleared. It reads the count and price from the
            // tab's selected grade, not from argGrade, and refreshes the display, which now shows
            // 0 chosen.
            UpdateMergeGrade();
        }
        /// <summary>
        /// 아이템 추가하기
        /// </summary>
        /// <param name="argEquipUniqueID"></param>
        private void AddItem(string argEquipUniqueID)
        {
            // Puts one owned item back into the owned grid when a material is removed or a unit
            // takes an item off. Items whose grade differs from the selected tab are ignored, so
            // the grid keeps showing a single grade.
            if (m_uiItemMaker == null)
            {
                return;
            }
            UserEquipItem userEquipItem = NItemManager.GetUserEquipItem(argEquipUniqueID);
            if (userEquipItem == null)
            {
                return;
            }
            EquipItemData equipItemData = EquipItemData.GetTableData(userEquipItem.equipID);
            if (equipItemData == null)
            {
                return;
            }
            EQUIP_GRADE grade = UIButtonTab<UIInventoryTab, EQUIP_GRADE>.selectedTab.value;
            if (grade == equipItemData.grade)
            {
                UIInventoryItem uiItem = m_uiItemMaker.CreateChild();
                if (uiItem != null)
                {
                    uiItem.Initialize(userEquipItem, OnClickInvenItem);
                }  
            }
        }
        /// <summary>
        /// 아이템 제거하기
        /// </summary>
        /// <param name="argEquipUniqueID"></param>
        private void DelItem(string argEquipUniqueID)
        {
            // Destroys the first owned tile with this unique ID, and ignores null or empty IDs.
            // Unity's Destroy takes effect at the end of the frame, so childCount still counts
            // that tile until then.
            if (m_uiItemMaker == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(argEquipUniqueID))
            {
                return;
            }
            for (int i = 0, maxCnt = m_uiItemMaker.childCount; i < maxCnt; ++i)
            {
                UIInventoryItem uiItem = m_uiItemMaker.GetChild(i);
                if (uiItem == null)
                {
                    continue;
                }
                if (uiItem.uniqueID == argEquipUniqueID)
                {
                    Destroy(uiItem.gameObject);
                    break;
                }
            }
        }
        /// <summary>
        /// 오픈
        /// </summary>
        /// <param name="onClose"></param>
        public override void Open(EventEx.On onClose = null)
        {
            // When NItemManager reports items as unavailable, the popup stays closed and no list
            // is built.
            if (!NItemManager.IsItemAvailable(true))
            {
                return;
            }
            if (m_uiItemMaker != null)
            {
                // Restores the position that BackupPosition saved in Start, before the grid is
                // refilled.
                m_uiItemMaker.RestorePosition();
            }
            // base.Open has to come before listing, because OnSelectedGrade ignores grade changes
            // while isOpend is false.
            base.Open(onClose);
            // With no grade selected, the tab is switched to COMMON rather than listed here. That
            // change reaches OnSelectedGrade, registered in Start, which calls ListItem. Any other
            // grade is listed directly, because the tab keeps its value across closes and
            // m_curGrade may already equal it, which would make OnSelectedGrade return early.
            if (UIButtonTab<UIInventoryTab, EQUIP_GRADE>.selectedTab.value == EQUIP_GRADE.NONE)
            {
                //  장비 없음이니 일반으로 변경
                UIButtonTab<UIInventoryTab, EQUIP_GRADE>.selectedTab.value = EQUIP_GRADE.COMMON;
            }
            else
            {
                ListItem(UIButtonTab<UIInventoryTab, EQUIP_GRADE>.selectedTab.value);
            }

        }
        /// <summary>
        /// 클로즈
        /// </summary>
        public override void Close()
        {
            // Closing discards the owned tiles, and the next Open rebuilds them.
            base.Close();
            if (m_uiItemMaker != null)
            {
                m_uiItemMaker.ClearChildren();
            }
        }
        /// <summary>
        /// 아이템 클릭함
        /// </summary>
        /// <param name="argEquipUniqueID"></param>
        public void OnClickInvenItem(string argEquipUniqueID)
        {
            // A click on an owned tile always tries to add it as a material; AddMaterial enforces
            // the count limit and the grade.
            AddMaterial(argEquipUniqueID);
        }
        /// <summary>
        /// Colours the material frame with argGrade, and the result frame and icon with
        /// argGrade.GetNextGrade(), so the result area shows the grade one step up.
        /// </summary>
        private void SetMergeInfo(EQUIP_GRADE argGrade)
        {
            if (m_imgMergeGradeFrameMaterials != null)
            {
                m_imgMergeGradeFrameMaterials.color = NSpriteSettings.GetGradeBorderColor(argGrade);
            }
            EQUIP_GRADE nextGrade = argGrade.GetNextGrade();
            if (m_imgMergeGradeFrameResult != null)
            {
                m_imgMergeGradeFrameResult.color = NSpriteSettings.GetGradeBorderColor(nextGrade);
            }
            if (m_imgMergeGradeIconResult != null)
            {
                m_imgMergeGradeIconResult.sprite = NSpriteSettings.GetGradeChestIcon(nextGrade);
            }
        }
        /// <summary>
        /// 새로 생긴 아이템에 대해서 그 위치에 이펙트 재생하기
        /// </summary>
        /// <param name="argNewItemUniqueID"></param>
        public void PlayNewEffect(string argNewItemUniqueID)
        {
            // Finds the owned tile with the given unique ID, plays its add effect and scrolls to
            // it. If no tile matches, nothing happens.
            UIInventoryItem uiNewItem = null;
            if (m_uiItemMaker != null)
            {
                for (int i = 0, maxCnt = m_uiItemMaker.childCount; i < maxCnt; ++i)
                {
                    UIInventoryItem uiItem = m_uiItemMaker.GetChild(i);
                    if (uiItem == null)
                    {
                        continue;
                    }
                    if (uiItem.uniqueID == argNewItemUniqueID)
                    {
                        uiNewItem = uiItem;
                        break;
                    }
                }
            }
            if (uiNewItem != null)
            {
                uiNewItem.PlayAddEffect();
                if (m_scrollSetter != null)
                {
                    m_scrollSetter.SetScrollPosition(uiNewItem.transform as RectTransform);
                }
            }
        }
        /// <summary>
        /// 아이템 상세 보기 클릭
        /// </summary>
        /// <param name="argShow">보기</param>
        public void OnClickShowItemDesc(bool argShow)
        {
            if (m_gridItems != null)
            {
                // Only the cell width changes: 380 with descriptions and 90 without, by default.
                // The height stays as configured.
                m_gridItems.cellSize = new Vector2(argShow ? m_fWidthItemDescOn : m_fWidthItemDescOff, m_gridItems.cellSize.y);
            }
            // Saves the choice in the persisted preference. OnShowItemDesc, which is subscribed to
            // it, only updates the toggle.
            m_bShowItemDesc.Value = argShow;
        }
        /// <summary>
        /// 재굴
        /// </summary>
        public void OnClickMergeItem()
        {
            // Sends the selected tab grade together with m_lstMaterials itself as the merge
            // request.
            NItemManager.ReqItemMerge(UIButtonTab<UIInventoryTab, EQUIP_GRADE>.selectedTab.value, m_lstMaterials);
        }

        /// <summary>
        /// After a successful user initialization while open, the list is rebuilt the same way Open
        /// builds it. While closed, nothing is done, because Open builds the list anyway.
        /// </summary>
        private void OnUserInitialized(bool argSuccess)
        {
            if (argSuccess && isOpend)
            {
                if (UIButtonTab<UIInventoryTab, EQUIP_GRADE>.selectedTab.value == EQUIP_GRADE.NONE)
                {
                    UIButtonTab<UIInventoryTab, EQUIP_GRADE>.selectedTab.value = EQUIP_GRADE.COMMON;
                }
                else
                {
                    ListItem(UIButtonTab<UIInventoryTab, EQUIP_GRADE>.selectedTab.value);
                }
            }
        }

        /// <summary>
        /// Relists only when open and when the grade differs from the one last listed, so repeated
        /// notices for the same grade keep the chosen materials.
        /// </summary>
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

        /// <summary>
        /// Handles a newly owned item. If its table grade differs from a selected, non-NONE tab,
        /// the tab switches to that grade. Otherwise, including when no table data is found, the
        /// chosen materials go back to the owned grid and the material list is emptied. Then the
        /// item's tile is found, or created if absent, and gets the add effect and a scroll.
        /// </summary>
        private void OnUserEquipItemBuy(UserEquipItem argUserEquip)
        {
            if (argUserEquip == null) { return; }
            if (!isOpend) { return; }
            EQUIP_GRADE equipGrade = UIButtonTab<UIInventoryTab, EQUIP_GRADE>.selectedTab.value;
            if (equipGrade != EQUIP_GRADE.NONE)
            {
                EquipItemData itemData = EquipItemData.GetTableData(argUserEquip.equipID);
                if (itemData != null && itemData.grade != equipGrade)
                {
                    UIButtonTab<UIInventoryTab, EQUIP_GRADE>.selectedTab.value = itemData.grade;
                }
                else
                {
                    // Each material is returned through AddItem before ClearMaterials destroys the
                    // material tiles, so no chosen item drops out of view.
                    foreach (string materialID in m_lstMaterials)
                    {
                        AddItem(materialID);
                    }
                    ClearMaterials();
                }
            }
            // Searching first means that an existing tile for this unique ID, for example one made
            // by a relist, is reused rather than duplicated.
            UIInventoryItem uiItem = null;
            if (m_uiItemMaker != null)
            {
                for (int i = 0, maxCnt = m_uiItemMaker.childCount; i < maxCnt; ++i)
                {
                    UIInventoryItem uiChild = m_uiItemMaker.GetChild(i);
                    if (uiChild == null)
                    {
                        continue;
                    }
                    if (uiChild.uniqueID == argUserEquip.uniqueID)
                    {
                        uiItem = uiChild;
                        break;
                    }
                }
                if (uiItem == null)
                {
                    uiItem = m_uiItemMaker.CreateChild();
                    if (uiItem != null)
                    {
                        uiItem.Initialize(argUserEquip, OnClickInvenItem);
                    }
                }
            }
            if (uiItem != null)
            {
                uiItem.PlayAddEffect();
                if (m_scrollSetter != null)
                {
                    m_scrollSetter.SetScrollPosition(uiItem.transform as RectTransform);
                }
            }
        }
        /// <summary>
        /// Removes the sold item's tile from the owned grid.
        /// </summary>
        private void OnUserEquipItemSell(string argEquipUniqueID)
        {
            DelItem(argEquipUniqueID);
        }
        /// <summary>
        /// 유닛 장비 변경
        /// </summary>
        /// <param name="argUserUnit"></param>
        /// <param name="argIndex"></param>
        /// <param name="argPrevUniqueID"></param>
        private void OnUnitEquipChanged(UserUnit argUserUnit, int argIndex, string argPrevUniqueID)
        {
            // The item taken off the unit comes back to the owned grid if it has the selected
            // grade. The item now in slot argIndex is removed from it, because ListItem excludes
            // equipped items.
            AddItem(argPrevUniqueID);
            if (argUserUnit != null)
            {
                string equipUniqueID = argUserUnit.GetEquipItem(argIndex);
                DelItem(equipUniqueID);
            }
        }
        private void OnShowItemDesc(bool argShowItemDesc)
        {
            if (m_togItemDesc != null)
            {
                m_togItemDesc.SetToggle(argShowItemDesc);
            }
        }

        /// <summary>
        /// Each removal here mirrors a registration in Start, so the two lists have to be kept in
        /// step.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_bShowItemDesc.Unsubscribe(OnShowItemDesc);
            
            UIButtonTab<UIInventoryTab, EQUIP_GRADE>.selectedTab.DelObserver(OnSelectedGrade);
            NItemManager.onEquipItemBuy.Delete(OnUserEquipItemBuy);
            NItemManager.onEquipItemSell.Delete(OnUserEquipItemSell);
            UserUnit.onEquipChange.Delete(OnUnitEquipChanged);
            NUserManager.isInitialized.DelObserver(OnUserInitialized);
        }

        /// <summary>
        /// BackupPosition stores the item maker's starting position, which Open restores each time.
        /// </summary>
        private void Start()
        {
            if (m_uiItemMaker != null)
            {
                m_uiItemMaker.BackupPosition();
            }
            m_bShowItemDesc.Subscribe(OnShowItemDesc, true);

            UIButtonTab<UIInventoryTab, EQUIP_GRADE>.selectedTab.AddObserver(OnSelectedGrade, false);
            NItemManager.onEquipItemBuy.Add(OnUserEquipItemBuy);
            NItemManager.onEquipItemSell.Add(OnUserEquipItemSell);
            UserUnit.onEquipChange.Add(OnUnitEquipChanged);
            // The popup is closed before the isInitialized observer is added, so any call to
            // OnUserInitialized at this point finds isOpend false and lists nothing.
            this.CloseSilently();
            NUserManager.isInitialized.AddObserver(OnUserInitialized, true);
        }
        /// <summary>
        /// 재료 초기화
        /// </summary>
        private void ClearMaterials()
        {
            // Empties the material IDs and their tiles. The count text and slider are not
            // refreshed here; ListItem refreshes them afterwards through UpdateMergeGrade.
            m_lstMaterials.Clear();
            if (m_uiItemMaterialMaker != null)
            {
                m_uiItemMaterialMaker.ClearChildren();
            }
        }
        /// <summary>
        /// 재료 추가
        /// </summary>
        /// <param name="argEquipUniqueID"></param>
        private void AddMaterial(string argEquipUniqueID)
        {
            // The limit is checked before the ID is validated. m_iNeedMaterialCounts is 0 until
            // UpdateMergeGrade runs, so nothing can be added before the first listing. Example:
            // with a required count of 3, the fourth click finds 3 >= 3, fires
            // onCantAddMergeMaterialAnyMore and adds nothing.
            if (m_lstMaterials.Count >= m_iNeedMaterialCounts)
            {
                onCantAddMergeMaterialAnyMore.Call();
                return;
            }
            UserEquipItem userEquipItem = NItemManager.GetUserEquipItem(argEquipUniqueID);
            if (userEquipItem == null)
            {
                return;
            }
            EquipItemData equipItemData = EquipItemData.GetTableData(userEquipItem.equipID);
            if (equipItemData == null)
            {
                return;
            }
            EQUIP_GRADE grade = UIButtonTab<UIInventoryTab, EQUIP_GRADE>.selectedTab.value;
            // Only items of the selected tab's grade are accepted as materials.
            if (grade != equipItemData.grade)
            {
                return;
            }
            // Removing the owned tile first keeps each item in just one of the two grids. The new
            // material tile calls OnClickMaterialItem, so clicking it sends the item back.
            DelItem(argEquipUniqueID);
            m_lstMaterials.Add(argEquipUniqueID);
            if (m_uiItemMaterialMaker != null)
            {
                UIInventoryItem uiItem = m_uiItemMaterialMaker.CreateChild();
                if (uiItem != null)
                {
                    uiItem.Initialize(userEquipItem, OnClickMaterialItem);
                    if (m_scrollSetterMaterial != null)
                    {
                        m_scrollSetterMaterial.SetScrollPosition(uiItem.transform as RectTransform);
                    }
                }
            }
            UpdateMaterialCount();
        }
        /// <summary>
        /// 재료 제거
        /// </summary>
        /// <param name="argEquipUniqueID"></param>
        private void DelMaterial(string argEquipUniqueID)
        {
            // Reverses AddMaterial: the ID leaves m_lstMaterials, its material tile is destroyed,
            // and AddItem recreates the tile in the owned grid. Null or empty IDs are ignored.
            if (string.IsNullOrEmpty(argEquipUniqueID))
            {
                return;
            }
            // List.Remove drops only the first matching entry and does nothing if the ID is
            // absent. The steps below still run either way.
            m_lstMaterials.Remove(argEquipUniqueID);
            if (m_uiItemMaterialMaker != null)
            {
                for (int i = 0, maxCnt = m_uiItemMaterialMaker.childCount; i < maxCnt; ++i)
                {
                    UIInventoryItem uiItem = m_uiItemMaterialMaker.GetChild(i);
                    if (uiItem == null)
                    {
                        continue;
                    }
                    if (uiItem.uniqueID == argEquipUniqueID)
                    {
                        Destroy(uiItem.gameObject);
                        break;
                    }
                }
            }
            AddItem(argEquipUniqueID);
            UpdateMaterialCount();
        }
        /// <summary>
        /// 재료 클릭
        /// </summary>
        /// <param name="argEquipUniqueID"></param>
        public void OnClickMaterialItem(string argEquipUniqueID)
        {
            DelMaterial(argEquipUniqueID);
        }

        private void UpdateMergeGrade()
        {
            // Reads the merge rules for the selected tab grade: materialCount becomes the limit
            // AddMaterial enforces, and price is shown as the merge cost.
            EQUIP_GRADE grade= UIButtonTab<UIInventoryTab, EQUIP_GRADE>.selectedTab.value;
            ItemMergePriceData itemMergePriceData = NRewardSettings.data.GetItemMergePrice(grade);
            m_iNeedMaterialCounts = itemMergePriceData.materialCount;
            if (m_uiPriceMerge != null)
            {
                m_uiPriceMerge.SetAmount(itemMergePriceData.price);
            }
            UpdateMaterialCount();
        }

        private void UpdateMaterialCount()
        {
            // Shows chosen over required. Example: 2 chosen with 3 required gives "2/3" and a
            // slider with maxValue 3 and value 2.
            int materialCount = 0;
            if (m_lstMaterials != null)
            {
                materialCount = m_lstMaterials.Count;
            }
            if (m_txtMaterialCounts != null)
            {
                m_txtMaterialCounts.text = string.Format("{0}/{1}", materialCount, m_iNeedMaterialCounts);
            }
            if (m_sliderMaterialCount != null)
            {
                // maxValue is set before value because a Unity Slider clamps its value to the
                // current range.
                m_sliderMaterialCount.maxValue = m_iNeedMaterialCounts;
                m_sliderMaterialCount.value = materialCount;
            }
        }
    }
}
