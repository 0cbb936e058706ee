/*
 * Shows the castle level, its level-up price, whether that price is affordable, and a tip naming
 * the nearest castle level that adds a hero, tower or captain slot. Gold and castle-level
 * observables drive the view. A level change sets the level text and price, reruns the gold check
 * against the new price, and then rebuilds the tip. The upgrade button accepts taps and also,
 * through the added UIButtonPressing, a held press that repeats the level-up request.
 */
using ObvaTro;
using ObvaTro.ObservableType;
using UnityEngine;
using UnityEngine.UI;

namespace FenbeTia
{
    public class UICastleStatus : MonoBehaviour
    {
        [SerializeField] private Text m_txtLevel = null;
        [SerializeField] private UICurrencyAmount m_uiPrice = null;
        [SerializeField] private Button m_btnUpgrade = null;
        [SerializeField] private GameObject m_objUpgradable = null;
        [SerializeField] private GameObject m_objTip = null;
        [SerializeField] private Text m_txtTip = null;

        /// <summary>
        /// Returns true when argSource is positive and not greater than any positive entry in
        /// argOthers; zero or negative entries are ignored. For example, source 8 with others 10
        /// and 0 gives true, and source 10 with others 8 gives false. Equal values give true, so
        /// the slot checked earlier wins a tie.
        /// </summary>
        private bool IsLowLevel(int argSource, params int[] argOthers )
        {
            if (argSource <= 0)
            {
                return false;
            }
            // Only an explicit null reaches here; calling with no extra arguments yields an empty
            // array, which also ends as true.
            if (argOthers == null)
            {
                return true;
            }
            for (int i = 0, imax = argOthers.Length; i < imax; ++i)
            {
                if (argOthers[i] <= 0)
                {
                    continue ;
                }
                if (argSource > argOthers[i])
                {
                    return false;
                }
            }
            return true;
        }

        private void SetTip(int argLevel)
        {
            int iNextHeroLevel = NCastleSettings.data.GetNextHeroSlotLevel(argLevel);
            int iNextTowerLevel = NCastleSettings.data.GetNextTowerSlotLevel(argLevel);
            int iNextCaptainLevel = NCastleSettings.data.GetNextCaptainSlotLevel(argLevel);

            string szLevelText = string.Empty;
            string szSlotText = string.Empty;
            bool bShow = false;

            // Checked in hero, tower, captain order, and each branch wins only if its level is not
            // beaten by a later one, so the tip names the smallest positive upcoming level.
            if (IsLowLevel(iNextHeroLevel, iNextTowerLevel, iNextCaptainLevel))
            {
                szLevelText = iNextHeroLevel.ToString();
                szSlotText = "레벨 {0}에 영웅 슬롯 추가";
                bShow = true;
            }
            else if (IsLowLevel(iNextTowerLevel, iNextCaptainLevel))
            {
                szLevelText = iNextTowerLevel.ToString();
                szSlotText = "레벨 {0}에 타워 슬롯 추가";
                bShow = true;
            }
            else if (IsLowLevel(iNextCaptainLevel))
            {
                szLevelText = iNextCaptainLevel.ToString();
                szSlotText = "레벨 {0}에 지휘관 슬롯 추가";
                bShow = true;
            }

            // When no slot level is positive all three branches fail, the tip object is hidden and
            // empty strings are passed to the text.
            m_objTip.SafeSetActive(bShow);
            if (m_txtTip != null)
            {
                m_txtTip.SetLocalizedTextFormat(szLevelText, szSlotText);
            }

        }
        public void OnClickUpgradeCastle()
        {
            NUserManager.ReqLevelUpCastle();
        }
        private void OnCastleLevel(ObEncInt argLevel)
        {
            int iLevel = argLevel;
            m_txtLevel.SetLevelText(iLevel);

            if (m_uiPrice != null)
            {
                var castleUnit = NUserManager.castleData;
                var price = castleUnit != null ? castleUnit.GetLevelUpPrice(iLevel) : CurrencyAmount.empty;
                m_uiPrice.SetAmount(price);
            }
            OnUserGold(NUserManager.userGold);
            SetTip(iLevel);
        }

        private void OnUserGold(ObEncDouble argGold)
        {
            var castleUnit = NUserManager.castleData;
            var price = castleUnit != null ? castleUnit.GetLevelUpPrice(NUserManager.castleLevel) : CurrencyAmount.empty;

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
            NUserManager.castleLevel.DelObserver(OnCastleLevel);
        }

        private void Start()
        {
            NUserManager.userGold.AddObserver(OnUserGold, true);
            NUserManager.castleLevel.AddObserver(OnCastleLevel, true);
            if (m_btnUpgrade != null)
            {
                var keepPressing = m_btnUpgrade.gameObject.AddComponent<UIButtonPressing>();
                keepPressing.SetKeepPressingAction(NUserManager.ReqLevelUpCastle);
            }
        }
        #endregion
    }
}
