/*
 * Global popup that lists owned units, filtered by deck type and equip type. Each Open rebuilds
 * the list before the base Open runs. Clicking a row passes its unit ID to the caller's
 * UnitSelectAction and then closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using ObvaTro;

namespace FenbeTia
{
    public class UIUnitSelect : UIPopupGlobal<UIUnitSelect, UnitSelectData> 
    {
        [SerializeField] private UIUnitSelectItemMaker m_uiItemMaker = null;

        private UnitSelectAction m_onSelectUnit = null;

        /// <summary>
        /// RestorePosition pairs with BackupPosition in Start, and old rows are cleared before one
        /// row is added per owned unit that passes the filters. A null filter list disables that
        /// filter.
        /// </summary>
        private void Initialize(System.Collections.Generic.List<DECK_TYPE> argDeckTypes, System.Collections.Generic.List<EQUIP_TYPE> argEquipTypes)
        {
            if (m_uiItemMaker == null)
                return;

            m_uiItemMaker.RestorePosition();
            m_uiItemMaker.ClearChildren();

            foreach (var unit in NHeroManager.userUnits.Values)
            {
                if (unit == null)
                    continue;

                Unit unitData = Unit.GetTableData(unit.unitID);
                if (unitData == null)
                    continue;

                if (argDeckTypes != null && argDeckTypes.Contains(unitData.GetUnitDeckType()) == false)
                    continue;

                // A unit passes the equip filter if either of its two equip slots, 0 or 1, is in
                // the list; for example, the list {A} keeps a unit with types (B, A).
                if (argEquipTypes != null && 
                    (argEquipTypes.Contains(unitData.GetEquipType(0)) == false &&
                    argEquipTypes.Contains(unitData.GetEquipType(1)) == false))
                    continue;

                UIUnitSelectItem uiItem = m_uiItemMaker.CreateChild();
                if (uiItem == null)
                    continue;

                uiItem.Initialize(unit, OnClickItem);
            }
        }

        public void OnClickItem(int argSelectUnitID)
        {
            // The callback is optional, but the popup closes either way.
            if (m_onSelectUnit != null)
                m_onSelectUnit.Invoke(argSelectUnitID);

            ReqClose();
        }

        public override UIUnitSelect Open(UnitSelectData argInfo, EventEx.On onClose = null)
        {
            Initialize(argInfo.deckTypes, argInfo.equipTypes);

            // Rows call OnClickItem, which reads this field only at click time, so it can be set
            // after Initialize.
            m_onSelectUnit = argInfo.onSelected;
            return base.Open(argInfo, onClose);
        }

        private void Start()
        {
            if (m_uiItemMaker != null)
                m_uiItemMaker.BackupPosition();
            CloseSilently();
        }
    }
}
