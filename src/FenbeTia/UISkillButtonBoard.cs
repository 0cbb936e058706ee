/*
 * Lays out skill buttons for the selected hero deck and runs automatic skill casting while auto
 * play is on. When a hero deck is deployed or the scene becomes ready, it reuses each surviving
 * hero's existing button and creates buttons for new heroes through the maker. It then destroys
 * the remaining buttons and rebuilds its list from the maker's children. Comparing the button
 * count with the number of cells per grid row selects single-line or multi-line placement, and
 * multi-line placement enables a control that flips the grid's start corner. Update tries buttons
 * in list order at timed intervals, and any listed button's skill execution delays the next
 * attempt.
 */
using System.Collections.Generic;
using ObvaTro;
using UnityEngine;
using UnityEngine.UI;

namespace FenbeTia
{
    public class UISkillButtonBoard : MonoBehaviour
    {
        [SerializeField] private UISkillButtonMaker     m_makerButtons;                
        [SerializeField] private GridLayoutGroup        m_gridButtons;
        [SerializeField] private Button                 m_btnSwapButton;
        [SerializeField] private Text                   m_txtSlotNo;
        [SerializeField] private Vector2                m_posSlotMulti = Vector2.zero;
        [SerializeField] private Vector2                m_posSlotSingle = Vector2.zero;

        // Field
        private List<UISkillButton> m_lstSkillButtons = new List<UISkillButton>();
        /// <summary>
        /// Number of buttons that fit on one grid row, computed in Start. It stays 0 if the grid or
        /// its cell width is missing.
        /// </summary>
        private int m_iSingleLineCount;
        private RectTransform       m_tfBoard;                 // 슬롯 1열의 앵커 설정을 위해서

        [SerializeField] private float              m_fAutoSkillDelay = 1f;
        [SerializeField] private float              m_fAutoSkillCheckInterval = 0.5f;
        /// <summary>
        /// Time.time before which no auto cast is attempted. A value of 0 lets the next check run
        /// at once.
        /// </summary>
        private float m_fNextAutoSkill;

        // Methods -------------------
        private UISkillButton PopSkillButton(NUnitObject argUnitObj)
        {
            if (argUnitObj == null)
                return null;

            for (int i=0, iMax=m_lstSkillButtons.Count; i<iMax; ++i)
            {
                UISkillButton target = m_lstSkillButtons[i];
                if (target == null)
                    continue;

                if (target.IsUnitSkillButton(argUnitObj))
                {
                    // The matched button leaves the list, so DestroySkillButtons won't destroy it
                    // later.
                    m_lstSkillButtons.RemoveAt(i);
                    return target;
                }
            }

            return null;
        }

        private void DestroySkillButtons()
        {
            for (int i=0, iMax=m_lstSkillButtons.Count; i<iMax; ++i)
            {
                if (m_lstSkillButtons[i] == null)
                    continue;

                Destroy(m_lstSkillButtons[i].gameObject);
            }
            m_lstSkillButtons.Clear();
        }

        private bool IsSlotSwapped()
        {
            if (m_gridButtons == null)
                return false;

            // The lower-right start corner is what marks the swapped layout.
            return (m_gridButtons.startCorner == GridLayoutGroup.Corner.LowerRight);
        }

        private void SetSlotSwap(bool argIsSwap)
        {
            // The label is "1" for the default upper-left fill and "2" for the swapped lower-right
            // one.
            string text = "1";
            GridLayoutGroup.Corner startCorner = GridLayoutGroup.Corner.UpperLeft;
            if (argIsSwap)
            {
                text = "2";
                startCorner = GridLayoutGroup.Corner.LowerRight;
            }

            if (m_gridButtons != null)
                m_gridButtons.startCorner = startCorner;

            if (m_txtSlotNo != null)
                m_txtSlotNo.text = text;
        }

        // 스킬 배치는 활성화된 hero덱을 기준으로 함
        private void OnDeckDeployed(UserDeck argDeck)
        {
            // Only the selected deck is shown.
            if (argDeck == null || !argDeck.IsSelectedDeck())
                return;

            OnDeckDeployed(argDeck.type, argDeck.members);
        }

        private void OnDeckDeployed(DECK_TYPE argDeckType, int[] argMembers)
        {
            if (argDeckType != DECK_TYPE.HERO)
                return;

            if (m_makerButtons == null)
                return;

            // All buttons are detached first, and the loop reattaches the ones still needed.
            // Leftovers are then no longer children and aren't picked up when the list is rebuilt.
            m_makerButtons.transform.DetachChildren();
            if (argMembers != null)
            {
                for (int i=0, iMax=argMembers.Length; i<iMax; ++i)
                {
                    // The slot label comes from the deck position i, so skipped heroes leave gaps.
                    // For example, if member 0 has no active skill, member 1 still shows "2".
                    NUnitHero unitHero = NHeroManager.GetHeroObject(argMembers[i]);
                    if (unitHero == null || unitHero.ActiveSkillDesc == null)
                        continue;

                    UISkillButton usb = PopSkillButton(unitHero);
                    if (usb != null)
                    {
                        // SetParent makes the button the last child, so the children end up in
                        // deck order.
                        usb.transform.SetParent(m_makerButtons.transform);
                        usb.SetSlotIndex(i);
                    }
                    else
                    {
                        usb = m_makerButtons.CreateChild();
                        if (usb == null)
                            continue;

                        // Only new buttons are initialised, while reused ones keep their binding
                        // and cooldown state.
                        usb.InitActiveSkill(unitHero);
                        usb.SetSlotIndex(i);
                    }
                }
            }

            // Whatever is still in the list belongs to heroes that are no longer in the deck.
            DestroySkillButtons();

            // 스킬 setting
            m_makerButtons.transform.GetComponentsInChildren(m_lstSkillButtons);
            // For example, a grid 500 wide with 90-wide cells and spacing 10 fits 5 per row, so 6
            // buttons switch to multi-line mode.
            SetSlotMode(m_makerButtons.childCount > m_iSingleLineCount);
        }

        private void SetSlotMode(bool argMultiLine)
        {
            if (m_tfBoard != null)            
                m_tfBoard.anchoredPosition = (argMultiLine) ? m_posSlotMulti : m_posSlotSingle;

            // The swap button appears only when the buttons wrap onto more than one row.
            m_btnSwapButton.SafeSetActive(argMultiLine);
        }

        // Event------------------
        public void OnClickSwapSlot()
        {
            SetSlotSwap(!IsSlotSwapped());
        }

        private void OnSceneReady()
        {
            OnDeckDeployed(NHeroManager.GetUserDeck(DECK_TYPE.HERO));
        }

        private void OnStartStage(IStageData argStageData, int argStageNo)
        {
            // A new stage resets the timer so auto casting can start on its first frame.
            m_fNextAutoSkill = 0f;
        }

        private void OnSkillExecuted(NUnitObject argUnit, SkillDescription argSkillDesc)
        {
            foreach (var target in m_lstSkillButtons)
            {
                if (target == null)
                    continue;

                if (!target.IsUnitSkillButton(argUnit.Id, argSkillDesc))
                    continue;

                // Any executed skill of a listed button delays the next auto attempt by
                // m_fAutoSkillDelay, which defaults to 1 s.
                m_fNextAutoSkill = Time.time + m_fAutoSkillDelay;
                return;
            }
        }

        private void OnDestroy()
        {
            NHeroManager.onDeckDeployed.Delete(OnDeckDeployed);
            NUnitObject.onSkillExecuted.Delete(OnSkillExecuted);
            NGameController.onStartStage.Delete(OnStartStage);
            PlayScene.onSceneReady.Delete(OnSceneReady);
        }

        private void Start()
        {
            m_tfBoard = GetComponent<RectTransform>();
            if (m_gridButtons != null)
            {
                RectTransform rvRect = m_gridButtons.GetComponent<RectTransform>();
                if (rvRect != null)
                {
                    if (m_gridButtons.cellSize.x > 0f)
                    {
                        // Each column takes one cell width plus its spacing, and flooring means a
                        // partial column isn't counted.
                        m_iSingleLineCount = Mathf.FloorToInt(rvRect.rect.width / (m_gridButtons.cellSize.x + m_gridButtons.spacing.x));
                    }
                }
            }

            if (m_btnSwapButton != null)
            {
                m_btnSwapButton.onClick.AddListener(OnClickSwapSlot);
            }

            NHeroManager.onDeckDeployed.Add(OnDeckDeployed);
            NUnitObject.onSkillExecuted.Add(OnSkillExecuted);
            NGameController.onStartStage.Add(OnStartStage);
            PlayScene.onSceneReady.Add(OnSceneReady);

            // The scene may already be ready before this subscription, so in that case the layout
            // is built immediately.
            if (PlayScene.sceneState == SceneState.SceneReady)
                OnSceneReady();
        }

        private void Update()
        {
            UpdateAutoSkill();
        }

        private void UpdateAutoSkill()
        {
            if (NGameController.IsOutOfBattle)
                return ;

            if (!NUserManager.isAutoPlay)
                return ;

            if (m_fNextAutoSkill > Time.time)
                return;

            // Buttons are tried in list order and the loop stops at the first cast, so each check
            // fires at most one skill.
            foreach (var target in m_lstSkillButtons)
            {
                if (target == null)
                    continue;

                if (!target.TryAutoSkill())
                    continue;

                break;
            }

            // After every pass, whether or not a skill fired, the next check waits
            // m_fAutoSkillCheckInterval (0.5 s by default).
            m_fNextAutoSkill = Time.time + m_fAutoSkillCheckInterval;
        }
    }
}
