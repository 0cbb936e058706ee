/*
 * One node of the class tree. Initialize places the node horizontally at the class's classIconPosX
 * and stretches a connector toward its predecessor class. It also shows the icon and name, an
 * active or inactive look from IsActiveUnitClass, and an arrow when the reference class reports
 * this node through IsParentClass. After that, the node keeps itself current by listening to unit
 * purchases, class changes and the shared selected unit ID, and a click opens the detail view for
 * its class.
 */
using UnityEngine;
using UnityEngine.UI;
using ObvaTro;

namespace FenbeTia
{
    public class UIUnitDetailClassItem : MonoBehaviour
    {
        /// <summary>
        /// Serves as the connector's height and as extra length added to its width.
        /// </summary>
        private const float ARROW_THICK = 10.0f;

        [SerializeField] private GameObject m_objSelected = null;
        [SerializeField] private GameObject m_objActive = null;
        [SerializeField] private GameObject m_objInactive = null;
        [SerializeField] private UIUnitIcon m_uiIcon = null;
        [SerializeField] private GameObject m_objArrow = null;
        [SerializeField] private RectTransform m_tfArrow = null;
        [SerializeField] private Text m_txtName = null;

        /// <summary>
        /// Used for clicks, the selection highlight and event matching; a null-data Initialize
        /// leaves the previous value in place.
        /// </summary>
        private int m_iUnitID = 0;

        public void Initialize(int argUnitID, Unit argUnitUserGroup)
        {
            Initialize(Unit.GetTableData(argUnitID), argUnitUserGroup);
        }

        public void Initialize(Unit argUnitData, Unit argUnitUserGroup)
        {
            // Unknown IDs, including the 0 fallback, hide the node.
            if (argUnitData == null)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);

            transform.localPosition = transform.localPosition.NewSetX(argUnitData.classIconPosX);

            if (m_tfArrow != null)
            {
                float thick = 0.0f;
                var prevData = Unit.GetTableData(argUnitData.preUnitID);
                if (prevData != null)
                {
                    // The connector width is the X gap to the predecessor, and the connector is
                    // centred halfway along it. Example: predecessor at 300, this node at 100, so
                    // the width is 200, the arrow's local X is 100, and the final width is 210
                    // after adding ARROW_THICK.
                    thick = prevData.classIconPosX - argUnitData.classIconPosX;
                    m_tfArrow.localPosition = m_tfArrow.localPosition.NewSetX(thick * 0.5f);
                    thick += ARROW_THICK;
                }
                    
                m_tfArrow.sizeDelta = new Vector2(thick, ARROW_THICK);
                // A class with no predecessor keeps a width of 0, so the connector is hidden.
                m_tfArrow.SafeSetActive(thick != 0.0f);
            }

            m_iUnitID = argUnitData.Id;

            if (m_uiIcon != null)
                m_uiIcon.SetUnit(argUnitData.resourceID, argUnitData.classLevel);

            if (m_txtName != null)
                m_txtName.SetLocalizedText(argUnitData.Name);

            UpdateActive(argUnitData, argUnitUserGroup);

            // Sets the highlight from the current selection at once, instead of waiting for the
            // next change.
            OnSelectedUnit(UIUnitDetail.currentUnitID.value);
        }

        private void UpdateActive(Unit argUnitData, Unit argUnitUserGroup)
        {
            // The bool returned by IsActiveUnitClass switches between the active and inactive
            // visuals.
            var userUnit = NHeroManager.IsActiveUnitClass(argUnitData);
            m_objActive.SafeSetActive(userUnit);
            m_objInactive.SafeSetActive(!userUnit);

            var bShowArrow = false;
            // The arrow appears only when the reference class reports this node through
            // IsParentClass; a null reference hides it.
            if (argUnitUserGroup != null && argUnitUserGroup.IsParentClass(argUnitData.Id))
                bShowArrow = true;

            m_objArrow.SafeSetActive(bShowArrow);
        }


        public void OnClickItem()
        {
            UIUnitDetail.OpenUnitDetail(m_iUnitID);
        }

        private void OnSelectedUnit(int argUnitID)
        {
            m_objSelected.SafeSetActive(argUnitID == m_iUnitID);
        }

        private void OnUnitClassChanged(UserUnit argUserUnit, int argPrevID)
        {
            if (argUserUnit == null)
                return;

            if (argUserUnit.unitID == m_iUnitID)
            {
                // When the class changes to this node, the node serves as its own reference for
                // the arrow check.
                var data = Unit.GetTableData(m_iUnitID);
                UpdateActive(data, data);
            }
            else
            {
                // Other nodes refresh only when the previous class reported them through
                // IsParentClass, and they use the new class as the reference; unrelated nodes are
                // left alone.
                var prevData = Unit.GetTableData(argPrevID);
                if (prevData != null && prevData.IsParentClass(m_iUnitID))
                {
                    var data = Unit.GetTableData(m_iUnitID);
                    UpdateActive(data, Unit.GetTableData(argUserUnit.unitID));
                }
            }
        }

        private void OnBuyUnit(UserUnit argUserUnit)
        {
            if (argUserUnit == null)
                return;

            // Buying this exact class refreshes the node, with itself as the reference.
            if (argUserUnit.unitID == m_iUnitID)
            {
                var data = Unit.GetTableData(m_iUnitID);
                UpdateActive(data, data);
            }
        }

        private void OnDestroy()
        {
            NHeroManager.onBuyUnit.Delete(OnBuyUnit);
            UserUnit.onClassChange.Delete(OnUnitClassChanged);
            UIUnitDetail.currentUnitID.DelObserver(OnSelectedUnit);
        }

        private void Start()
        {
            // Subscriptions are made here and removed in OnDestroy.
            NHeroManager.onBuyUnit.Add(OnBuyUnit);
            UserUnit.onClassChange.Add(OnUnitClassChanged);
            UIUnitDetail.currentUnitID.AddObserver(OnSelectedUnit, false);
        }
    }
}
