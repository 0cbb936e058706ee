/*
 * Popup that shows one unit group's class tree, with the class-change and class-reset buttons for
 * the unit selected in the detail view. Open rebuilds the tree only when the group ID changes. It
 * fills the base item and two depth rows from the tree dictionary, keyed by depth 0, 1 and 2, then
 * sets the buttons for UIUnitDetail.currentUnitID. Observers on that shared ID and on
 * UserUnit.onClassChange keep the buttons current, and selecting a unit without class data hides
 * the popup. Close reopens the detail view on the owned class if the selection has moved to
 * another class.
 */
using UnityEngine;
using UnityEngine.UI;
using ObvaTro;

namespace FenbeTia
{
    public class UIUnitDetailClass : UIPopupBase
    {
        /// <summary>
        /// When this event has subscribers, they take over the class-reset request in
        /// OnClickClassInit; when it has none, the request goes straight to NHeroManager.
        /// </summary>
        public static EventEx.Type<int> onReqClassInit = new EventEx.Type<int>();

        /// <summary>
        /// Group whose tree is currently built; it starts at 0 and changes only when Initialize
        /// succeeds, and Open skips the rebuild while it matches the requested group.
        /// </summary>
        private int m_iGroupID = 0;
        [SerializeField] private UIUnitDetailClassItem m_uiBase = null;
        [SerializeField] private UIUnitDetailClassItem[] m_uiDepth_1 = null;
        [SerializeField] private UIUnitDetailClassItem[] m_uiDepth_2 = null;
        [SerializeField] private Button m_btnClassChange = null;
        [SerializeField] private UICurrencyAmount m_uiClassChangePrice = null;
        [SerializeField] private Button m_btnClassInit = null;

        private bool Initialize(int argGroupID)
        {
            var groupUnit = NHeroManager.GetUserUnitGroup(argGroupID);
            // A group the user does not own passes null as the owned class, so no item shows its
            // parent-class arrow.
            return Initialize(Unit.GetClassTree(argGroupID), (groupUnit != null) ? Unit.GetTableData(groupUnit.unitID) : null);
        }

        private bool Initialize(System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<int>> argClassTree, Unit argUserUnitGroup)
        {
            // A tree with fewer than two depth levels fails, and Open then returns without opening
            // and keeps the previous group ID.
            if (argClassTree == null || argClassTree.Count < 2)
                return false;

            System.Collections.Generic.List<int> unitIds = null;
            argClassTree.TryGetValue(0, out unitIds);
            // Depth 0 holds the base class, and only its first ID is used.
            SetClassItem(m_uiBase, unitIds.SafeGetAt(0, 0), argUserUnitGroup);

            argClassTree.TryGetValue(1, out unitIds);
            // Slot i of a row gets the i-th ID at that depth, with 0 passed as the fallback ID; an
            // item whose ID has no table data hides itself.
            SetClassItems(m_uiDepth_1, unitIds, argUserUnitGroup);

            argClassTree.TryGetValue(2, out unitIds);
            SetClassItems(m_uiDepth_2, unitIds, argUserUnitGroup);

            return true;
        }

        private void SetClassItem(UIUnitDetailClassItem argItemUI, int argUnitID, Unit argUserUnitGroup)
        {
            if (argItemUI == null)
                return;

            argItemUI.Initialize(argUnitID, argUserUnitGroup);
        }

        private void SetClassItems(UIUnitDetailClassItem[] argItemUIs, System.Collections.Generic.List<int> argUnitIDs, Unit argUserUnitGroup)
        {
            if (argItemUIs == null)
                return;

            for (int i = 0, count = argItemUIs.Length; i < count; ++i)
            {
                if (argItemUIs[i] == null)
                    continue;

                argItemUIs[i].Initialize(argUnitIDs.SafeGetAt(i, 0), argUserUnitGroup);
            }
        }

        public void Open(int argGroupID)
        {
            // A failed build returns before Open(), so the popup stays closed.
            if (m_iGroupID != argGroupID)
            {
                if (Initialize(argGroupID) == true)
                    m_iGroupID = argGroupID;
                else
                    return;
            }

            // Buttons are refreshed on every open, because the owned or selected class may have
            // changed while the popup was closed.
            UpdateClassActions(UIUnitDetail.currentUnitID.value);
            Open();
        }

        /// <summary>
        /// Compares the owned class of the group with the selected class. Reset is offered when the
        /// owned class has a predecessor (preUnitID &gt; 0). Change is enabled only when the
        /// selected class's preUnitID is the owned class. Example: owned A, selected B with
        /// preUnitID A enables change. The change button is shown unless the owned class's
        /// IsParentClass(argUnitID) is true.
        /// </summary>
        private void UpdateClassActions(int argUnitID)
        {
            var selectedUnit = Unit.GetTableData(argUnitID);
            // A selection from another group leaves the buttons as they were.
            if (selectedUnit == null || selectedUnit.groupID != m_iGroupID)
                return;

            bool isParent = false;
            bool canClassChange = false;
            bool canClassInit = false;
            Unit groupUnit = null;
            var userUnitGroup = NHeroManager.GetUserUnitGroup(m_iGroupID);
            if (userUnitGroup != null)
            {
                // Reuses the row already fetched when the selection is the owned class.
                if (userUnitGroup.unitID == argUnitID)
                    groupUnit = selectedUnit;
                else
                    groupUnit = Unit.GetTableData(userUnitGroup.unitID);
            }
            if (groupUnit != null)
            {
                if (groupUnit.preUnitID > 0)
                    canClassInit = true;

                if (groupUnit.Id == selectedUnit.preUnitID)
                    canClassChange = true;

                isParent = !groupUnit.IsParentClass(argUnitID);
            }

            if (m_btnClassChange != null)
            {
                m_btnClassChange.interactable = canClassChange;
                m_btnClassChange.gameObject.SetActive(isParent);
            }

            if (m_btnClassInit != null)
                m_btnClassInit.gameObject.SetActive(canClassInit);

            // The price shown is the selected class's classPrice, even when the change button is
            // disabled.
            if (m_uiClassChangePrice != null)
                m_uiClassChangePrice.SetAmount(selectedUnit.classPrice);
        }

        public override void Close()
        {
            base.Close();

            // If the detail view was left on a class the user does not hold, it is sent back to
            // the owned unit.
            var userUnitGroup = NHeroManager.GetUserUnitGroup(m_iGroupID);
            if (userUnitGroup != null && userUnitGroup.unitID != UIUnitDetail.currentUnitID.value)
                UIUnitDetail.RequestOpen(userUnitGroup.unitID);
        }

        public void OnClickClassChange()
        {
            var userUnitGroup = NHeroManager.GetUserUnitGroup(m_iGroupID);
            if (userUnitGroup == null)
                return;

            // Sends the owned unit ID and the target class ID. The buttons are refreshed by
            // OnUnitClassChanged when UserUnit.onClassChange fires.
            NHeroManager.ReqClassChangeUserUnit(userUnitGroup.unitID, UIUnitDetail.currentUnitID.value);
        }

        public void OnClickClassInit()
        {
            if (onReqClassInit.isEmpty)
                NHeroManager.ReqClassInitUserUnit(m_iGroupID);
            else
                onReqClassInit.Call(m_iGroupID);
        }

        private void OnSelectedUnit(int argUnitID)
        {
            var selectedUnit = Unit.GetTableData(argUnitID);
            // Selecting a unit with no table data or no class tree hides the popup instead of
            // refreshing the buttons.
            if (selectedUnit == null || selectedUnit.isExistClass == false)
            {
                CloseSilently();
                return;
            }

            UpdateClassActions(argUnitID);
        }

        private void OnUnitClassChanged(UserUnit argUserUnit, int argPrevID)
        {
            UpdateClassActions(UIUnitDetail.currentUnitID.value);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            UserUnit.onClassChange.Delete(OnUnitClassChanged);
            UIUnitDetail.currentUnitID.DelObserver(OnSelectedUnit);
        }

        private void Start()
        {
            // Subscriptions are made here and removed in OnDestroy; the popup starts hidden until
            // Open is called.
            UserUnit.onClassChange.Add(OnUnitClassChanged);

            UIUnitDetail.currentUnitID.AddObserver(OnSelectedUnit, false);

            CloseSilently();
        }
    }
}
