/*
 * A tutorial step that opens when the hero in m_slotInfo can use its active skill. It binds the
 * real skill button to that hero and shows dummy buttons for the rest of the deck. Otherwise it
 * closes.
 */
using ObvaTro;

using UnityEngine;
using UnityEngine.Events;


namespace FenbeTia {
    /// <summary>
    /// 액티브 스킬 쓰기 튜토리얼
    /// </summary>
    public class UITutorialStepUseSkill : UITutorialStep {
        
        /// <summary>
        /// 대상 슬롯 정보
        /// </summary>
        [SerializeField]
        private SlotInfo m_slotInfo;

        /// <summary>
        /// 실제 스킬 버튼
        /// </summary>
        [SerializeField]
        private UISkillButton m_uiSkillButton;

        /// <summary>
        /// 나머지 스킬 버튼 숨기고 찍어내기용 버튼
        /// </summary>
        [SerializeField]
        private GameObject[] m_objDummyButtons;

        /// <summary>
        /// 액티브 버튼 누를 수 있는 타이밍인지 확인
        /// </summary>
        public override bool isOpenCondition {
            get {
                if (base.isOpenCondition == false)
                {
                    return false;
                }
                else
                {
                    // A missing unit object keeps the step closed.
                    var pUnitObj = NHeroManager.GetUnitObject(m_slotInfo);

                    if (pUnitObj == null)
                    {
                        return false;
                    }
                    else
                    {
                        return pUnitObj.IsActiveSkillAvailable();
                    }
                }
            }
        }

        protected override void ApplyConditions()
        {
            // The condition is evaluated once and decides between Open and Close.
            var open = isOpenCondition;
            if(open)
            {
                // The real button is bound to the same unit object that the condition checked.
                if (m_uiSkillButton != null)
                    m_uiSkillButton.InitActiveSkill(NHeroManager.GetUnitObject(m_slotInfo));

                if (m_objDummyButtons != null)
                {
                    // Without a deck, the dummy buttons keep their current state.
                    var userDeck = NHeroManager.GetUserDeck(m_slotInfo.deckType, false);
                    if (userDeck != null)
                    {
                        // There is one dummy per other deck member: with 4 members, dummies 0 to 2
                        // show and any further ones hide.
                        var pummyNum = userDeck.memberCount - 1;

                        for (int i = 0, len = m_objDummyButtons.Length; i < len; ++i)
                            m_objDummyButtons[i].SafeSetActive(i < pummyNum);
                    }
                }

                Open();
            }
            else
            {
                Close();
            }
        }

        protected override void OnAction() {
        }

    }
}
