/*
 * Popup listing per-unit damage meters ranked by contribution and filtered by a shared tab value
 * (all, heroes or towers), plus the gold and experience earned. Opening forces the tab to ALL. If
 * the tab already is ALL, Initialize is called directly; otherwise the change reaches Initialize
 * through the OnSelectedTab observer. Closing resets the tab to NONE, so the next open rebuilds
 * the list instead of hitting the same-tab early return, which only restores the scroll position.
 */
using ObvaTro;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace FenbeTia
{
    public class UIDamageMeter : UIPopupGlobal<UIDamageMeter>
    {
        /// <summary>
        /// NONE selects no meters; it marks the list as needing a rebuild.
        /// </summary>
        public enum TAB
        {
            NONE,
            ALL,
            HERO,
            TOWER,
        }

        [SerializeField]
        UIDamageMeterItemMaker m_itemMaker = null;

        [SerializeField]
        UICurrencyAmount m_uiEarnGold = null;

        [SerializeField]
        UICurrencyAmount m_uiEarnExp = null;

        TAB m_eCurrentTab;

        void Initialize(TAB argTab)
        {
            // When the tab is unchanged, the list is not rebuilt and only the scroll position is
            // restored.
            if (m_eCurrentTab == argTab)
            {
                if (m_itemMaker != null)
                {
                    m_itemMaker.RestorePosition();
                }

                return;
            }

            m_eCurrentTab = argTab;

            // For NONE this stays null, so ListMeters just clears the rows.
            IEnumerable<UnitDamageMeter> unitDamageMeters = null;

            if (m_eCurrentTab == TAB.ALL)
            {
                unitDamageMeters = NDamageMeter.meters.Values;
            }
            else if (m_eCurrentTab == TAB.HERO)
            {
                // Units with no table row fail both the Hero and Tower filters but still appear
                // under ALL.
                unitDamageMeters = NDamageMeter.meters.Values.Where(x => IsUnitObjectType(x.unitID, UnitObjectType.Hero));
            }
            else if (m_eCurrentTab == TAB.TOWER)
            {
                unitDamageMeters = NDamageMeter.meters.Values.Where(x => IsUnitObjectType(x.unitID, UnitObjectType.Tower));
            }

            ListMeters(unitDamageMeters);

            if (m_uiEarnGold != null)
            {
                m_uiEarnGold.SetAmount(CURRENCY.GOLD, NDamageMeter.earnGold);
            }
            if (m_uiEarnExp != null)
            {
                m_uiEarnExp.SetAmount(CURRENCY.PLAYER_EXP, NDamageMeter.earnExp);
            }
        }

        bool IsUnitObjectType(int argUnitID, UnitObjectType argUnitType)
        {
            Unit unitData = Unit.GetTableData(argUnitID);
            if (unitData == null)
            {
                return false;
            }

            return unitData.UnitObjectType == argUnitType;
        }

        void ListMeters(IEnumerable<UnitDamageMeter> argMeters)
        {
            if (m_itemMaker == null)
            {
                return;
            }

            m_itemMaker.ClearChildren();

            if (argMeters == null)
            {
                return;
            }

            // Highest contribution comes first, and ranks count up from 1 in that order:
            // contributions 0.5, 0.3 and 0.2 get ranks 1, 2 and 3. A row that fails to create does
            // not use up a rank.
            var orderedMeters = argMeters.OrderByDescending(m => { return m.contribution; });
            int iRank = 1;
            foreach (var meter in orderedMeters)
            {
                if (meter == null)
                {
                    continue;
                }

                UIDamageMeterItem item = m_itemMaker.CreateChild();
                if (item == null)
                {
                    continue;
                }

                item.Initialize(meter, iRank++);
            }

            m_itemMaker.RestorePosition();
        }

        public override void Open(EventEx.On onClose = null)
        {
            // Setting a different value lets the observer do the rebuild; calling Initialize here
            // as well would be redundant.
            if (UIDamageMeterTab.selectedTab.value != TAB.ALL)
            {
                UIDamageMeterTab.selectedTab.value = TAB.ALL;
            }
            else
            {
                Initialize(UIDamageMeterTab.selectedTab.value);
            }

            base.Open(onClose);
        }

        public override void Close()
        {
            Initialize(TAB.NONE);

            base.Close();
        }

        void OnSelectedTab(TAB argTab)
        {
            Initialize(argTab);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            UIDamageMeterTab.selectedTab.DelObserver(OnSelectedTab);
        }

        // Use this for initialization
        void Start()
        {
            if (m_itemMaker != null)
            {
                // The scroll position is saved once at startup so that later RestorePosition calls
                // return to it.
                m_itemMaker.BackupPosition();
            }

            UIDamageMeterTab.selectedTab.AddObserver(OnSelectedTab, true);

            CloseSilently();
        }
    }
}
