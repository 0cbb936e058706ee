/*
 * Mirrors the castle's hit points into a slider, a rounded-up number and a low-HP indicator,
 * driven by NUnitCastle.onCastleHpChanged, which Start subscribes to and OnDestroy unsubscribes
 * from.
 */
using UnityEngine;
using UnityEngine.UI;
using ObvaTro;

namespace FenbeTia
{
    public class UICastleHp : MonoBehaviour
    {
        [SerializeField] private Slider m_sliderHp = null;
        [SerializeField] private Text m_txtHp = null;
        [SerializeField] private GameObject m_objLowHp = null;

        #region Hp

        private void OnCastleHpChanged(NUnitCastle argUnitCastle, float argDiffHp)
        {
            if (argUnitCastle == null)
            {
                return;
            }
            float maxHp = argUnitCastle.GetStatusValue(StatusType.MaxHp);
            float hp = argUnitCastle.Hp;

            if (m_sliderHp != null)
            {
                m_sliderHp.maxValue = maxHp;
                m_sliderHp.value = hp;
            }

            if (m_txtHp != null)
            {
                // Rounded up, so a castle with 0.2 HP left still reads 1 rather than 0.
                m_txtHp.text = Mathf.CeilToInt(hp).ToString();
            }

            if (m_objLowHp != null)
            {
                bool bLowHp = false;
                // With a max of zero or less the ratio is skipped and the warning stays hidden;
                // otherwise 390 of 1000 HP gives 0.39 and shows it, while 400 of 1000 does not.
                if (maxHp > 0f)
                {
                    bLowHp = (hp / maxHp) < 0.4f;
                }
                m_objLowHp.SetActive(bLowHp);
            }
        }
        #endregion

        #region Msgs
        private void OnDestroy()
        {
            NUnitCastle.onCastleHpChanged.Delete(OnCastleHpChanged);
        }

        private void Start()
        {
            NUnitCastle.onCastleHpChanged.Add(OnCastleHpChanged);
        }
        #endregion
    }
}
