/*
 * One row of the unit select list: it shows the owned unit through a hero list item and reports
 * that unit's ID to the callback when clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using ObvaTro;

namespace FenbeTia
{
	public class UIUnitSelectItem : MonoBehaviour
	{
        [SerializeField] private UIHeroListItem m_uiHeroItem = null;

        private int m_iUnitID = 0;
        private EventEx.On<int> m_onSelectUnit = null;

        public void Initialize(UserUnit argUnit, EventEx.On<int> argCallback)
        {
            // Reset first, so that when a row is reused with a null unit, clicks do nothing and no
            // stale ID is reported.
            m_iUnitID = 0;
            m_onSelectUnit = null;

            if (argUnit != null)
            {
                m_iUnitID = argUnit.unitID;
                m_onSelectUnit = argCallback;
            }

            if (m_uiHeroItem != null)
                m_uiHeroItem.Initialize(argUnit);
        }

        public void OnClick()
        {
            if (m_onSelectUnit != null)
                m_onSelectUnit.Invoke(m_iUnitID);
        }
	}
}
