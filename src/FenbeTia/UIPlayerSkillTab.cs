/*
 * Skill tab that is locked when its tab value is above the highest tab open at the player's level.
 * A locked tab ignores clicks and shows its lock object, which follows player level changes
 * through an observer. Start labels the tab, shows the level that unlocks it, and hides the tab
 * when it has no skills.
 */
using Cysharp.Text;

using UnityEngine;
using UnityEngine.UI;

using ObvaTro;
using ObvaTro.ObservableType;

namespace FenbeTia {
    public class UIPlayerSkillTab : UIButtonTab<UIPlayerSkillTab, int> {
        #region SERIALIZE_FIELD
        [SerializeField] Text m_txtTabName;
        [SerializeField] GameObject m_objLock;
        [SerializeField] Text m_txtOpenCondition;
        #endregion

        #region UI_EVENT
        public override void OnClick() {
            int userOpenTab = (int)NCastleSettings.data.GetUserSkillOpenTab((int)NUserManager.playerLevel);

            // If the open tab is 2, tab 3 returns here and the base tab selection never runs.
            if (m_tabValue > userOpenTab) {
                return;
            }

            base.OnClick();
        }
        #endregion

        #region CALLBACK
        public void OnPlayerLevel(ObEncInt argPlayerLevel) {
            int playerLevel = (int)argPlayerLevel;

            bool isLocked = m_tabValue > NCastleSettings.data.GetUserSkillOpenTab(playerLevel);

            m_objLock.SafeSetActive(isLocked);
        }
        #endregion

        #region UNITY_CALLBACK
        protected override void OnDestroy() {
            base.OnDestroy();

            NUserManager.playerLevel.DelObserver(OnPlayerLevel);
        }

        protected override void Start() {
            base.Start();

            if (m_txtTabName != null) {
                m_txtTabName.text = m_tabValue.ToString();
            }

            if (m_txtOpenCondition != null) {
                m_txtOpenCondition.SetLevelText(NCastleSettings.data.GetUserSkillOpenLevel(m_tabValue));
            }

            var tabSkills = NUserSkill.GetTabSkills(m_tabValue);
            // Returning before the observer is added means a hidden, empty tab never tracks player
            // level. OnDestroy still removes the handler.
            if (tabSkills == null || tabSkills.Count <= 0) {
                gameObject.SetActive(false);
                return;
            }

            NUserManager.playerLevel.AddObserver(OnPlayerLevel, true);
        }
        #endregion
    }
}
