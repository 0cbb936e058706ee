/*
 * A tutorial step that prompts the player to upgrade the castle while its level is below
 * m_iMaxCastleLevel and they can pay the next level-up price.
 */
using UnityEngine;

namespace FenbeTia {
	public class UITutorialStepUpgradeCastle : UITutorialStep {

        [Header("성 업그레이드 설정")]
        [SerializeField]
        private int m_iMaxCastleLevel = 3;

		/// <summary>
		/// 성 강화 여부
		/// </summary>
		public override bool isOpenCondition {
			get {
                int a_iLevel = NUserManager.castleLevel;
                // Reaching the cap flags the step for destruction before any other check.
                if(m_iMaxCastleLevel <= a_iLevel) {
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

		/// <summary>
		/// This action sets no destroy flag. The next evaluation of isOpenCondition sets it once
		/// the cap is reached.
		/// </summary>
		protected override void OnAction() {
			NUserManager.ReqLevelUpCastle();
		}

        bool HasEnoughGold(int argCastleLevel) {
            Unit a_unit = NUserManager.castleData;
            if(a_unit == null) {
                return false;
            }
            CurrencyAmount a_amount = a_unit.GetLevelUpPrice(argCastleLevel);
            return NUserManager.HasEnoughMoney(a_amount);
        }
	}
}
