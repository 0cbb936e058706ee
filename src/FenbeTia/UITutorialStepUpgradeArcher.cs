/*
 * A tutorial step that prompts the player to upgrade the archer while they can pay the next
 * level-up price, and that flags itself for destruction once the archer reaches m_iMaxArcherLevel.
 */
using UnityEngine;

namespace FenbeTia {
    /// <summary>
    /// 수호대 업그레이드 튜토리얼
    /// </summary>
    public class UITutorialStepUpgradeArcher : UITutorialStep {

        [SerializeField]
        private int m_iMaxArcherLevel = 3;

        /// <summary>
        /// 수호대 강화 여부
        /// </summary>
        public override bool isOpenCondition {
            get {
                int a_iLevel = NUserManager.archerLevel;
                // The level cap is checked before the base condition, so the step is flagged even
                // when it would not open. With a cap of 3, level 3 flags it, and level 2 goes on
                // to the gold check.
                if(m_iMaxArcherLevel <= a_iLevel) {
                    m_ePostProcess = POST_PROCESS.DESTROY;
                    return false;
                }
                if(base.isOpenCondition == false) {
                    return false;
                }

                if(HasEnoughGold(a_iLevel) == false) {
                    return false;
                }                

                return true;
            }
        }

        protected override void OnAction () {
            NUserManager.ReqLevelUpArcher();
            // After the level-up request, the level is checked again and the step is flagged once
            // it meets the cap.
            if(m_iMaxArcherLevel <= NUserManager.archerLevel) {
                m_ePostProcess = POST_PROCESS.DESTROY;
            }
        }

        bool HasEnoughGold(int argArcherLevel) {
            Unit a_unit = NUserManager.archerData;
            if(a_unit == null) {
                return false;
            }
            CurrencyAmount a_amount = a_unit.GetLevelUpPrice(argArcherLevel);
            return NUserManager.HasEnoughMoney(a_amount);
        }
    }
}
