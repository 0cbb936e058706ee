/*
 * Shows the archer's level and level-up price, and enables the upgrade button only while the
 * player can afford that price. Start subscribes to the shared gold and archer-level observables,
 * and OnDestroy removes both handlers so the component stops receiving updates once it is gone. A
 * level change refreshes the price and then reruns the gold check, because affordability depends
 * on the new price. Tapping or holding the button sends the same level-up request.
 */
using ObvaTro;
using ObvaTro.ObservableType;
using UnityEngine;
using UnityEngine.UI;

namespace FenbeTia
{
    public class UIArcherStatus : MonoBehaviour
    {
        [SerializeField] private Text m_txtLevel = null;
        [SerializeField] private UICurrencyAmount m_uiPrice = null;
        [SerializeField] private Button m_btnUpgrade = null;
        [SerializeField] private GameObject m_objUpgradable = null;

        public void OnClickUpgradeArcher()
        {
            NUserManager.ReqLevelUpArcher();
        }

        private void OnArcherLevel(ObEncInt argLevel)
        {
            int iLevel = argLevel;
            if (m_txtLevel != null)
            {
                m_txtLevel.SetLevelText(iLevel);
            }

            if (m_uiPrice != null)
            {
                var archerUnit = NUserManager.archerData;
                var price = archerUnit != null ? archerUnit.GetLevelUpPrice(iLevel) : CurrencyAmount.empty;
                m_uiPrice.SetAmount(price);
            }
            OnUserGold(NUserManager.userGold);
        }

        private void OnUserGold(ObEncDouble argGold)
        {
            var archerUnit = NUserManager.archerData;
            // The gold argument is not used; the price is recomputed from the current archer level
            // and checked through HasEnoughMoney, and a null archerData yields
            // CurrencyAmount.empty.
            var price = archerUnit != null ? archerUnit.GetLevelUpPrice(NUserManager.archerLevel) : CurrencyAmount.empty;

            bool bEnough = NUserManager.HasEnoughMoney(price, false);
            if (m_btnUpgrade != null)
            {
                m_btnUpgrade.interactable = bEnough;
            }
            m_objUpgradable.SafeSetActive(bEnough);
        }

        #region Msgs
        private void OnDestroy()
        {
            NUserManager.userGold.DelObserver(OnUserGold);
            NUserManager.archerLevel.DelObserver(OnArcherLevel);
        }

        private void Start()
        {
            NUserManager.userGold.AddObserver(OnUserGold, true);
            NUserManager.archerLevel.AddObserver(OnArcherLevel, true);
            if (m_btnUpgrade != null)
            {
                var keepPressing = m_btnUpgrade.gameObject.AddComponent<UIButtonPressing>();
                keepPressing.SetKeepPressingAction(NUserManager.ReqLevelUpArcher);
            }
        }
        #endregion
    }
}
