/*
 * Shows one dungeon's stage list and lets the player build that dungeon's unit deck; the dungeon
 * id is passed to Open. Open checks server time and stage progress, then loads the list data.
 * Initialize then builds the stage rows, and a starting deck tab is pushed into the shared
 * UIBattleUnitDeployTab value. The tab handler rebuilds the available-unit list and then pulls the
 * deployed deck from NDungeonManager. Deck changes, whether from that pull or from
 * NDungeonManager.onDeckChanged, go through OnDungeonDeckChanged into the three UnitDeployInfo
 * panels and out to every unit cell via UIDungeonReadyUnitItem.onDeckChanged. Start must run
 * first: it backs up scroll positions, subscribes and hides the popup.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using ObvaTro;

namespace FenbeTia
{
    public class UIDungeonReady : UIPopupGlobal<UIDungeonReady, int>
    {
        [SerializeField]
        private UIDungeonReadyItemMaker m_uiItemMaker;
        [SerializeField]
        private UIScrollSetter m_scrollSetter;
        [SerializeField]
        private Text m_txtDungeonName;

        /// <summary>
        /// Only Initialize sets this, and only after the item maker check passes and the data is
        /// non-null. Until then every deck handler below returns at once.
        /// </summary>
        private NDungeonListData m_dungeonListData;

        [SerializeField]
        private UIDungeonReadyUnitItemMaker m_uiUnitItemMaker;
        [SerializeField]
        private UnitDeployInfo m_deckHeroes;
        [SerializeField]
        private UnitDeployInfo m_deckTowers;
        [SerializeField]
        private UnitDeployInfo m_deckCaptains;

        /// <summary>
        /// Old rows are cleared even when argListData is null. If m_uiItemMaker is missing, the
        /// method returns before the list data is stored, so the deck handlers stay inert.
        /// </summary>
        private void Initialize(NDungeonListData argListData)
        {
            //이전 UI 리스트 비워주고
            if (m_uiItemMaker == null)
            {
                return;
            }
            // Returns the scroll content to the position saved in Start before the rows are
            // rebuilt.
            m_uiItemMaker.RestorePosition();
            m_uiItemMaker.ClearChildren();

            if (argListData == null)
            {
                return;
            }

            m_dungeonListData = argListData;

            if (m_txtDungeonName != null)
            {
                m_txtDungeonName.SetLocalizedText(argListData.dungeonName);
            }

            //UI 리스트 만들기
            var arrDungeonStageData = NDungeonStageData.GetGroupList(argListData.Id);
            if (arrDungeonStageData == null)
            {
                return;
            }

            RectTransform targetTransform = null;

            // targetTransform is overwritten by every unlocked row, so it ends on the last
            // unlocked row in list order. For example, with rows 0–2 unlocked and 3–4 locked, the
            // view scrolls to row 2.
            for (int i = 0, imax = arrDungeonStageData.Count; i < imax; ++i) //dungeon daily 
            {
                var dungeonStageData = arrDungeonStageData[i];
                if (dungeonStageData == null)
                {
                    continue;
                }

                var item = m_uiItemMaker.CreateChild();
                if (item == null)
                {
                    continue;
                }
                // The index comes from the full list, so a skipped null entry leaves a gap in the
                // 1-based stage numbering shown by the row.
                item.Initialize(dungeonStageData, i);

                if (!item.isLocked)
                {
                    targetTransform = item.transform as RectTransform;
                }
            }

            // If every row is locked or no row was created, the scroll position stays where
            // RestorePosition left it.
            if (m_scrollSetter != null && targetTransform != null)
            {
                m_scrollSetter.SetScrollPosition(targetTransform);
            }
        }

        public override UIDungeonReady Open(int argInfo, EventEx.On onClose = null)
        {
            //서버 점검 혹은 유효시간이 지났으면 알려주고 리턴
            if (TimeManager.isExpiredServerTime)
            {
                TimeManager.onExpiredServerTime.Call();
                return null;
            }

            // Fails while the player's progress is below the configured dungeon open stage. In
            // that case the popup is not opened and null is returned.
            if (NUserManager.IsEnoughStageProgress(NCastleSettings.data.dungeonOpenStage, true, "요일던전 이용 불가") == false)
            {
                return null;
            }

            //스테이지 리스트 데이터 값 체크
            NDungeonListData listData = NDungeonListData.GetTableData(argInfo);
            if (listData == null)
            {
                return null;
            }
            
            // Must run before the tab is set below, because OnSelectBattleUnitTab needs
            // m_dungeonListData.
            Initialize(listData);

            // Picks the first deck type the dungeon accepts. For example, hero count 0 and tower
            // count 2 selects TOWER. CAPTAIN is the fallback without its own count check.
            DECK_TYPE selType = DECK_TYPE.HERO;
            if (listData.GetUnitCount(selType) < 1)
            {
                selType = DECK_TYPE.TOWER;
                if (listData.GetUnitCount(selType) < 1)
                {
                    selType = DECK_TYPE.CAPTAIN;
                }
            }

            // Assigning the shared tab reaches OnSelectBattleUnitTab through the observer added in
            // Start. When the tab already holds the chosen type, the handler is called directly
            // instead.
            if (UIBattleUnitDeployTab.selectedTab.value != selType)
            {
                UIBattleUnitDeployTab.selectedTab.value = selType; //초기값
            }
            else
            {
                OnSelectBattleUnitTab(selType);
            }

            // The base popup is opened only after the stage rows and unit list are built.
            return base.Open(argInfo, onClose);
        }

        /// <summary>
        /// Child rows of both lists are destroyed after closing, so the next Open rebuilds them
        /// from scratch.
        /// </summary>
        public override void Close()
        {
            base.Close();

            if(m_uiItemMaker != null)
            {
                m_uiItemMaker.ClearChildren();
            }

            if (m_uiUnitItemMaker != null)
            {
                m_uiUnitItemMaker.ClearChildren();
            }
        }

        public override void CloseSilently()
        {
            base.CloseSilently();

            if (m_uiItemMaker != null)
            {
                m_uiItemMaker.ClearChildren();
            }

            if (m_uiUnitItemMaker != null)
            {
                m_uiUnitItemMaker.ClearChildren();
            }
        }

        /// <summary>
        /// Rebuilds the unit cells first, then applies the deployed deck, so the newly created
        /// cells get their equipped state from the broadcast.
        /// </summary>
        private void OnSelectBattleUnitTab(DECK_TYPE argDeckType)
        {
            if (m_dungeonListData == null)
            {
                return;
            }

            ListItem(m_dungeonListData.GetAvailableUnits(argDeckType));

            var deployedUnits = NDungeonManager.GetDeployedUnits(m_dungeonListData.Id);
            OnDungeonDeckChanged(deployedUnits);
        }
        /// <summary>
        /// Every panel is refreshed, but only the unit ids of the current tab's deck type are
        /// broadcast to the cells. A null deck broadcasts null, which the cells ignore.
        /// </summary>
        private void OnDungeonDeckChanged(DungeonDeck argDeck)
        {
            ApplyDeck(argDeck);

            List<int> deckUnits = null;
            if (argDeck != null)
            {
                deckUnits = argDeck.GetDeckUnits(UIBattleUnitDeployTab.selectedTab.value);
            }

            UIDungeonReadyUnitItem.onDeckChanged.Call(deckUnits);
        }
        /// <summary>
        /// Any stage start hides this popup without the close callback path.
        /// </summary>
        private void OnStartStage(IStageData argStageData, int argLevel)
        {
            CloseSilently();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            UIBattleUnitDeployTab.selectedTab.DelObserver(OnSelectBattleUnitTab);

            NDungeonManager.onDeckChanged.Delete(OnDungeonDeckChanged);
            NGameController.onStartStage.Delete(OnStartStage);
        }

        /// <summary>
        /// Positions must be backed up here before any RestorePosition call in Initialize or
        /// ListItem can use them.
        /// </summary>
        private void Start()
        {
            if (m_uiItemMaker != null)
            {
                m_uiItemMaker.BackupPosition();
            }
            if (m_uiUnitItemMaker != null)
            {
                m_uiUnitItemMaker.BackupPosition();
            }

            //초기에 CloseSilently되려면 처리 늦게
            UIBattleUnitDeployTab.selectedTab.AddObserver(OnSelectBattleUnitTab, true);

            NDungeonManager.onDeckChanged.Add(OnDungeonDeckChanged);
            NGameController.onStartStage.Add(OnStartStage);

            // The popup starts hidden. It is shown only through Open.
            CloseSilently();
        }

        /// <summary>
        /// Creates one cell per id that resolves in the Unit table. Cells whose isLocked is true
        /// are then moved to the end, keeping their relative order. For example, A(locked), B,
        /// C(locked) becomes B, A, C.
        /// </summary>
        private void ListItem(int[] argAvailableUnits)
        {
            if (m_uiUnitItemMaker == null)
            {
                return;
            }

            // Clearing and restoring happen even for a null id array, leaving an empty list at the
            // saved scroll position.
            m_uiUnitItemMaker.ClearChildren();
            m_uiUnitItemMaker.RestorePosition();

            if(argAvailableUnits == null)
            {
                return;
            }
            
            List<UIDungeonReadyUnitItem> equipped = new List<UIDungeonReadyUnitItem>();

            for (int i = 0, imax = argAvailableUnits.Length; i < imax; ++i)
            {
                var unitData = Unit.GetTableData(argAvailableUnits[i]);
                if (unitData == null)
                {
                    continue;
                }

                var item = m_uiUnitItemMaker.CreateChild();
                if (item == null)
                {
                    continue;
                }
                item.Initialize(unitData, OnClickUnitItem);

                if (item.isLocked)
                {
                    equipped.Add(item);
                }
            }

            for (int i = 0, imax = equipped.Count; i < imax; ++i)
            {
                if (equipped[i] == null)
                {
                    continue;
                }

                equipped[i].transform.SetAsLastSibling();
            }
        }

        /// <summary>
        /// argEquipped is the cell's last broadcast state. An equipped unit is undeployed and any
        /// other unit is deployed. The visible result arrives later through the deck-changed event.
        /// </summary>
        private void OnClickUnitItem(int argUnitID, bool argEquipped)
        {
            if (m_dungeonListData == null)
            {
                return;
            }

            if (argEquipped)
            { 
                NDungeonManager.ReqUndeployUnit(m_dungeonListData.Id, argUnitID);
            }
            else
            { 
                NDungeonManager.ReqDeployUnit(m_dungeonListData.Id, argUnitID);
            }
        }

        /// <summary>
        /// Each panel gets that type's deck units and the dungeon's allowed count. A null deck
        /// shows empty panels reading 0 out of the maximum.
        /// </summary>
        private void ApplyDeck(DungeonDeck argDeck)
        {
            if (m_dungeonListData == null)
            {
                return;
            }

            if(argDeck != null)
            {
                m_deckHeroes.SetUnits(argDeck.GetDeckUnits(DECK_TYPE.HERO), m_dungeonListData.GetUnitCount(DECK_TYPE.HERO));
                m_deckTowers.SetUnits(argDeck.GetDeckUnits(DECK_TYPE.TOWER), m_dungeonListData.GetUnitCount(DECK_TYPE.TOWER));
                m_deckCaptains.SetUnits(argDeck.GetDeckUnits(DECK_TYPE.CAPTAIN), m_dungeonListData.GetUnitCount(DECK_TYPE.CAPTAIN));
            }
            else
            {
                m_deckHeroes.SetUnits(null, m_dungeonListData.GetUnitCount(DECK_TYPE.HERO));
                m_deckTowers.SetUnits(null, m_dungeonListData.GetUnitCount(DECK_TYPE.TOWER));
                m_deckCaptains.SetUnits(null, m_dungeonListData.GetUnitCount(DECK_TYPE.CAPTAIN));
            }
        }
    }

    /// <summary>
    /// A serializable struct edited inline in the inspector. It pairs an icon list with a count
    /// label for one deck type.
    /// </summary>
    [System.Serializable]
    public struct UnitDeployInfo
    {
        [SerializeField]
        private UIUnitIconMaker m_itemMaker;
        [SerializeField]
        private Text m_txtUnitCount;

        /// <summary>
        /// equippedCount counts only ids that resolve to a user unit group and get an icon. If
        /// m_itemMaker is missing, it stays 0.
        /// </summary>
        public void SetUnits(List<int> argUnits, int argMaxCount)
        {
            int equippedCount = 0;
            if(m_itemMaker != null)
            {
                m_itemMaker.ClearChildren();

                if(argUnits != null)
                {
                    for (int i = 0, imax = argUnits.Count; i < imax; ++i)
                    {
                        var unit = NHeroManager.GetUserUnitGroup(argUnits[i]);
                        if (unit == null)
                        {
                            continue;
                        }
                        var item = m_itemMaker.CreateChild();
                        if (item == null)
                        {
                            continue;
                        }
                        item.SetUnit(unit);
                        ++equippedCount;
                    }
                }
            }

            if (m_txtUnitCount != null)
            {
                // Under-filled decks show the count in red rich text. For example, 1 of 3 gives
                // "(<color=#ff0000>1</color>/3)", while 3 of 3 gives "(3/3)".
                if(equippedCount < argMaxCount)
                {
                    m_txtUnitCount.text = $"(<color=#ff0000>{equippedCount}</color>/{argMaxCount})";
                }
                else
                {
                    m_txtUnitCount.text = $"({equippedCount}/{argMaxCount})";
                }
            }
        }
    }
}
