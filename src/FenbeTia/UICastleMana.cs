/*
 * Displays the castle's current and maximum mana on a slider and as a rounded-up number, using the
 * serialized fields named for HP. Each observable delivers only one of the two values, so both are
 * cached in fields and ApplyMana redraws from the pair.
 */
using ObvaTro;
using ObvaTro.ObservableType;
using UnityEngine;
using UnityEngine.UI;

namespace FenbeTia
{
    public class UICastleMana : MonoBehaviour
    {
        [SerializeField] private Slider m_sliderHp = null;
        [SerializeField] private Text m_txtHp = null;

        /// <summary>
        /// Both start at zero, so until the first manaMax update arrives the slider's maximum is
        /// zero.
        /// </summary>
        private float m_fManaMax = 0f;
        private float m_fManaCurrent = 0f;
        #region Mana
        private void ApplyMana()
        {
            if (m_sliderHp != null)
            {
                m_sliderHp.maxValue = m_fManaMax;
                m_sliderHp.value = m_fManaCurrent;
            }

            if (m_txtHp != null)
            {
                m_txtHp.text = Mathf.CeilToInt(m_fManaCurrent).ToString();
            }
        }

        private void OnCastleManaMax(ObEncFloat argMana)
        {
            m_fManaMax = argMana;
            ApplyMana();
        }

        private void OnCastleManaCurrent(ObEncFloat argMana)
        {
            m_fManaCurrent = argMana;
            ApplyMana();
        }


        #endregion

        #region Msgs
        private void OnDestroy()
        {
            NUserManager.manaMax.DelObserver(OnCastleManaMax);
            NUserManager.manaCurrent.DelObserver(OnCastleManaCurrent);
        }

        private void Start()
        {
            NUserManager.manaMax.AddObserver(OnCastleManaMax, true);
            NUserManager.manaCurrent.AddObserver(OnCastleManaCurrent, true);
        }
        #endregion
    }
}
