/*
 * One row of the damage meter: rank, unit icon and localised name from the unit table, total
 * damage rounded up with comma grouping, and contribution as both percentage text and slider
 * value. Clicking opens the unit detail popup for the stored unit ID.
 */
using ObvaTro;
using UnityEngine;
using UnityEngine.UI;

namespace FenbeTia
{
    public class UIDamageMeterItem : MonoBehaviour
    {
        [SerializeField]
        Text m_txtRank = null;

        [SerializeField]
        UIUnitIcon m_uiIcon = null;

        [SerializeField]
        Text m_txtName = null;

        [SerializeField]
        Text m_txtDamageAmount = null;

        [SerializeField]
        Text m_txtDamageRate = null;

        [SerializeField]
        Slider m_sliderDamageRate = null;

        int m_iUnitID = 0;

        public void Initialize(UnitDamageMeter argMeter, int argRank)
        {
            if (argMeter == null)
            {
                return;
            }

            m_iUnitID = argMeter.unitID;

            if (m_txtRank != null)
            {
                m_txtRank.text = argRank.ToString();
            }

            string szName = string.Empty;
            // Without a table row, the raw unit ID serves as the icon resource and the name stays
            // empty.
            int iResourceID = argMeter.unitID;
            Unit unitData = Unit.GetTableData(argMeter.unitID);
            if (unitData != null)
            {
                szName = unitData.Name;
                iResourceID = unitData.resourceID;
            }

            if (m_uiIcon != null)
            {
                m_uiIcon.SetIcon(iResourceID);
            }

            if (m_txtName != null)
            {
                m_txtName.SetLocalizedText(szName);
            }

            if (m_txtDamageAmount != null)
            {
                // Rounded up, so 1234.2 shows as 1,235.
                m_txtDamageAmount.text = Mathf.CeilToInt(argMeter.damageTotal).ToStringWithComma();
            }

            if (m_txtDamageRate != null)
            {
                // Contribution is a fraction. The "0.#%" format multiplies by 100, so 0.256
                // becomes "25.6%" and 0.5 becomes "50%".
                m_txtDamageRate.text = argMeter.contribution.ToString("0.#%");
            }

            if (m_sliderDamageRate != null)
            {
                m_sliderDamageRate.value = argMeter.contribution;
            }
        }

        public void OnClick()
        {
            UIUnitDetail.RequestOpen(m_iUnitID, null);
        }
    }
}
