/*
 * A popup listing every unit of one deck type for a selected slot and scrolling to a focused unit.
 * Open records whether the popup was closed and resolves the slot's current member, then calls
 * Initialize. Initialize rebuilds the list only when the deck type changes; otherwise it finds the
 * focus among the existing items. OnUserDeckChanged moves members of the selected deck to the top.
 * GetNextUnit and GetPrevUnit step through the item order with wrap-around. Class-change events
 * rebuild the list for the matching deck type.
 */
using UnityEngine;
using UnityEngine.UI;

using ObvaTro;

namespace FenbeTia
{
    public class UIHeroList : UIPopupGlobal<UIHeroList, SlotInfo>
    {
        [SerializeField]
        private Text m_txtTitle;
        [SerializeField]
        private UIHeroListItemMaker m_uiItemMaker;
        [SerializeField]
        private UIScrollSetter m_scrollSetter;

        /// <summary>
        /// Starts as NONE so the first Initialize always builds the list. It then caches the shown
        /// type so a reopen with the same type reuses the items.
        /// </summary>
        private DECK_TYPE m_eDeckType = DECK_TYPE.NONE;

        public void Initialize(DECK_TYPE argDeckType, int argFocusUnit, bool argResetPosition = false)
        {
            UIHeroListItem focusItem = null;
            
            if (m_eDeckType != argDeckType)
            {
                m_eDeckType = argDeckType;
                
                if(m_txtTitle != null)
                {
                    m_txtTitle.SetLocalizedText(m_eDeckType.GetName());
                }
                
                focusItem = ListItem(argFocusUnit);
                
                OnUserDeckChanged(NHeroManager.GetUserDeck(argDeckType, false));
                
                // A rebuilt list always re-scrolls. With no focus item, OnClickItem(null) restores
                // the saved position.
                argResetPosition = true;
            }
            else if(m_uiItemMaker != null)
            {
                for (int i = 0, imax = m_uiItemMaker.childCount; i < imax; ++i)
                {
                    var item = m_uiItemMaker.GetChild(i);
                    if(item != null && item.unitID == argFocusUnit)
                    {
                        focusItem = item;

                        break;
                    }
                }
            }

            // For an unchanged type whose focus unit is not listed, and with no reset requested,
            // the scroll is left as it was.
            if (argResetPosition || focusItem != null)
            {
                OnClickItem(focusItem);
            }
        }

        /// <summary>
        /// Walks the whole Unit table in its enumeration order and keeps the current deck type. A
        /// row is made for a unit the user has as a user unit. A unit with no user unit is skipped
        /// if the user has a group for it or if its preUnitID is above 0. Returns the row matching
        /// argFocusUnit, or null.
        /// </summary>
        private UIHeroListItem ListItem(int argFocusUnit)
        {
            if (m_uiItemMaker == null)
            {
                return null;
            }
            
            m_uiItemMaker.ClearChildren();
            UIHeroListItem focusItem = null;

            foreach (var each in Unit.Table.Values)
            {
                if(each == null)
                {
                    continue;
                }

                if(each.GetUnitDeckType() != m_eDeckType)
                {
                    continue;
                }

                var etcUnit = NHeroManager.GetUserUnit(each.Id);
                if (etcUnit == null)
                {
                    etcUnit = NHeroManager.GetUserUnitGroup(each.Id);
                    if (etcUnit != null)
                    {
                        continue;
                    }

                    if (each.preUnitID > 0)
                    {
                        continue;
                    }
                }

                var item = m_uiItemMaker.CreateChild();
                if (item == null)
                {
                    continue;
                }

                // Owned units are shown from user data, and the rest from table data.
                if (etcUnit != null)
                {
                    item.Initialize(etcUnit);
                } 
                else
                {
                    item.Initialize(each);
                }

                item.SetClickCallback(OnClickItem);

                if (argFocusUnit == each.Id)
                {
                    focusItem = item;
                }
            }

            return focusItem;
        }

        public override UIHeroList Open(SlotInfo argInfo, EventEx.On onClose = null)
        {
            // Read before base.Open, so it is true only when the popup was closed.
            bool resetPosition = isOpend == false;

            int deckUnit = NHeroManager.GetUserDeckMemberID(argInfo);
            
            var openedUI = base.Open(argInfo, onClose);
            
            Initialize(argInfo.deckType, deckUnit, resetPosition);

            return openedUI;
        }

        public override void Close()
        {
            base.Close();

            UIUnitSlotItem.ClearSelectedSlot();
        }

        public void OnClickItem(UIHeroListItem argClicked)
        {
            if (argClicked == null)
            {
                if (m_uiItemMaker != null)
                {
                    m_uiItemMaker.RestorePosition();
                }

                return;
            }

            // Scrolls so the clicked row is in view.
            m_scrollSetter.SetScrollPosition(argClicked.transform as RectTransform);
        }

        /// <summary>
        /// 다음 유닛id 
        /// </summary>
        public int GetNextUnit(int argUnitID)
        {
            if(m_uiItemMaker == null)
            {
                return 0;
            }
            var childCnt = m_uiItemMaker.childCount;
            if (childCnt <= 0)
            {
                return 0;
            }
            if(childCnt == 1)
            {
                return argUnitID;
            }
            int nextID = 0;
            for (int i = childCnt - 1; i >= 0; --i)
            {
                var item = m_uiItemMaker.GetChild(i);
                if(item == null)
                {
                    continue;
                }

                if(item.unitID == argUnitID)
                {
                    break;
                }

                nextID = item.unitID;
            }

            if (nextID == 0)
            {
                var firstChild = m_uiItemMaker.GetChild(0);
                if(firstChild != null)
                {
                    nextID = firstChild.unitID;
                }
            }
            return nextID;
        }

        /// <summary>
        /// Mirror of GetNextUnit, scanning forward. For ids [A,B,C], B gives A, and A wraps to the
        /// last child, C. One item returns the argument, and no items return 0.
        /// </summary>
        public int GetPrevUnit(int argUnitID)
        {
            if (m_uiItemMaker == null)
            {
                return 0;
            }
            int childCnt = m_uiItemMaker.childCount;
            if(childCnt <= 0)
            {
                return 0;
            }
            if(childCnt == 1)
            {
                return argUnitID;
            }
            int prevID = 0;
            for(int i = 0; i < childCnt; ++i)
            {
                var item = m_uiItemMaker.GetChild(i);
                if(item == null)
                {
                    continue;
                }

                if(item.unitID == argUnitID)
                {
                    break;
                }

                prevID = item.unitID;
            }
            if(prevID == 0)
            {
                var lastChild = m_uiItemMaker.GetChild(childCnt - 1);
                if(lastChild != null)
                {
                    prevID = lastChild.unitID;
                }
            }

            return prevID;
        }

        /// <summary>
        /// Ignores units of other deck types. The list is rebuilt focusing the changed unit, then
        /// the deck order is reapplied and the view scrolls to it. If the unit has no row, the
        /// scroll position is restored instead.
        /// </summary>
        private void OnUnitClassChanged(UserUnit argUserUnit, int argPrevID)
        {
            if(argUserUnit == null)
            {
                return;
            }

            Unit unitData = Unit.GetTableData(argUserUnit.unitID);
            if(unitData == null)
            {
                return;
            }

            if(unitData.GetUnitDeckType() != m_eDeckType)
            {
                return;
            }

            var selected = ListItem(argUserUnit.unitID);
            OnUserDeckChanged(NHeroManager.GetUserDeck(unitData.GetUnitDeckType(), false));

            OnClickItem(selected);
        }

        /// <summary>
        /// Acts only on the currently selected deck. Members are visited from last to first, and
        /// each one's row is moved to the top, so the top rows follow deck order. For example,
        /// members [5,0,9] move 9 first and then 5, giving 5, 9, then the rest. Empty slots (0) are
        /// skipped.
        /// </summary>
        private void OnUserDeckChanged(UserDeck argUserDeck)
        {
            if(argUserDeck == null || argUserDeck.ID != (int)NHeroManager.selectedDeckNo)
            {
                return;
            }

            UIHeroListItem[] collectItems = null;
            if (m_uiItemMaker != null)
            {
                collectItems = m_uiItemMaker.GetComponentsInChildren<UIHeroListItem>();
            }

            if(collectItems != null)
            {
                // 최초 접속 시에도 설정해줘야함
                for (int i = argUserDeck.members.Length - 1; i >= 0; --i)
                {
                    int memberId = argUserDeck.members[i];
                    if(memberId > 0)
                    {
                        for(int j = 0, jmax = collectItems.Length; j < jmax; ++j)
                        {
                            if(collectItems[j] == null)
                            {
                                continue;
                            }

                            if(collectItems[j].unitID == memberId)
                            {
                                collectItems[j].transform.SetAsFirstSibling();
                            }
                        }
                    }
                }
            }
        }

        protected override void OnDestroy()
        {
            UserUnit.onClassChange.Delete(OnUnitClassChanged);
            UserDeck.onChanged.Delete(OnUserDeckChanged);

            base.OnDestroy();
        }

        /// <summary>
        /// The position is backed up before any RestorePosition. The subscriptions persist while
        /// closed, and CloseSilently leaves the popup hidden until Open.
        /// </summary>
        private void Start()
        {
            if (m_uiItemMaker != null)
            {
                m_uiItemMaker.BackupPosition();
            }

            UserUnit.onClassChange.Add(OnUnitClassChanged);
            UserDeck.onChanged.Add(OnUserDeckChanged);

            CloseSilently();
        }
    }
}
