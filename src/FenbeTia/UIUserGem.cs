/*
 * Shows the player's medal or gem amount and opens the matching shop tab on click, with m_bIsMedal
 * choosing which. Start sets the currency icon and subscribes to the matching user value, and
 * OnDestroy removes that same subscription. The flag therefore has to keep its value between the
 * two calls.
 */
using ObvaTro;
using ObvaTro.ObservableType;
using UnityEngine;

namespace FenbeTia
{
    public class UIUserGem : MonoBehaviour
    {
        [SerializeField]
        UICurrencyAmount m_uiAmount;

        [SerializeField]
        private bool m_bIsMedal = true;

        public void OnClick()
        {
            if (m_bIsMedal)
            {
                UIShop.RequestOpen(SHOP_TAB.MEDAL);
            }
            else
            {
                UIShop.RequestOpen(SHOP_TAB.GEM);
            }
        }

        /// <summary>
        /// Receives medal or gem updates, whichever source Start subscribed to.
        /// </summary>
        private void OnUserGem(ObEncInt argGem)
        {
            if(m_uiAmount != null)
                m_uiAmount.SetAmount(argGem.Value);
        }

        private void OnDestroy()
        {
            if (m_bIsMedal)
            {
                NUserManager.userMedal.DelObserver(OnUserGem);
            }
            else
            {
                NUserManager.userGem.DelObserver(OnUserGem);
            }
        }

        private void Start()
        {
            if(m_uiAmount != null)
            {
                if (m_bIsMedal)
                {
                    m_uiAmount.SetIcon(CURRENCY.MEDAL);
                }
                else
                {
                    m_uiAmount.SetIcon(CURRENCY.GEM);
                }
            }

            if (m_bIsMedal)
            {
                NUserManager.userMedal.AddObserver(OnUserGem);
            }
            else
            {
                NUserManager.userGem.AddObserver(OnUserGem);
            }
        }
    }

}
