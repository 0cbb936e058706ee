/*
 * Shows the player's gold in an amount label and an animated slider, and opens the gold shop tab
 * on click. Start seeds the slider and subscribes to gold changes, and OnDestroy unsubscribes.
 */
using System;
using ObvaTro;
using ObvaTro.ObservableType;
using UnityEngine;

namespace FenbeTia
{
    public class UIUserGold : MonoBehaviour
    {
        [SerializeField]
        private UICurrencyAmount m_uiAmount;
        
        [SerializeField]
        private UITextSliderMoney m_uiSlider;

        public void OnClick()
        {
            UIShop.RequestOpen(SHOP_TAB.GOLD);
        }
        
        private void OnUserGold(ObEncDouble argGold)
        {
            // Fractions are dropped, so 1234.9 shows as 1234.
            double iGold = Math.Floor(argGold.Value);

            if(m_uiAmount != null)
                m_uiAmount.SetAmount(iGold);

            // Later changes reach the slider through SetDelayValue, while Start sets the initial
            // value with SetValue.
            if(m_uiSlider != null)
                m_uiSlider.SetDelayValue(iGold);
        }
        
        private void OnDestroy()
        {
            NUserManager.userGold.DelObserver(OnUserGold);
        }

        private void Start()
        {
            if(m_uiAmount != null)
                m_uiAmount.SetIcon(CURRENCY.GOLD);

            if(m_uiSlider != null)
                m_uiSlider.SetValue(NUserManager.userGold);

            NUserManager.userGold.AddObserver(OnUserGold);
        }
    }

}
