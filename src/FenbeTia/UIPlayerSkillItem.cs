/*
 * Shows one skill's icon, its level and a highlight for whether it is the selected skill. A single
 * static selected-ID value is shared by every item, so selecting one skill updates the highlight
 * on each item that observes it. Initialize stores the skill ID, loads the icon, sets the level
 * text and syncs the highlight. Start subscribes to selection changes, level-ups and skill resets,
 * and OnDestroy removes the same handlers.
 */
using Cysharp.Text;

using UnityEngine;
using UnityEngine.UI;

using ObvaTro;
using static ObvaTro.EventEx;

namespace FenbeTia {
    public class UIPlayerSkillItem : MonoBehaviour {
        #region LOCAL_VARIABLE
        /// <summary>
        /// Static, so every item shares it; it holds the selected skill ID, and each item's
        /// observer compares that ID with its own.
        /// </summary>
        static Value<int> selectedItem = new Value<int>();
        #endregion

        #region SERIALIZE_FILED
        [SerializeField] Image m_imgIcon;
        [SerializeField] Text m_txtLevel;
        [SerializeField] bool m_bUseLevelFormat;
        [SerializeField] GameObject m_objLevel;

        [SerializeField] GameObject m_objSelected;
        #endregion

        #region LOCAL_VARIABLE
        /// <summary>
        /// Set by Initialize and then used both to filter broadcast skill events and as the ID
        /// passed on click.
        /// </summary>
        int m_iUserSkillID;
        #endregion

        #region LOCAL_METHOD
        /// <summary>
        /// When the user has no record for this skill, the level falls back to 0, and SetLevel then
        /// hides the level object.
        /// </summary>
        public void Initialize(NUserSkill argSkillData) {
            if (argSkillData == null) {
                return;
            }

            int userSkillLevel = 0;
            var userSkill = NSkillManager.GetUserSkill(argSkillData.Id, false);
            if (userSkill != null) {
                userSkillLevel = userSkill.level;
            }

            Initialize(argSkillData, userSkillLevel);
        }

        public void Initialize(NUserSkill argSkillData, int argLevel) {
            if (argSkillData == null) {
                return;
            }

            m_iUserSkillID = argSkillData.Id;

            if (m_imgIcon != null) {
                m_imgIcon.sprite = NResourceManager.LoadSprite(ResourceCategoryType.IconPassiveSkill, argSkillData.icon);
            }

            SetLevel(argLevel);

            // Applies the current selection at once, so an item built after a skill was chosen
            // shows its highlight without waiting for the value to change.
            OnSelectedSkillItem(selectedItem.value);
        }

        void SetLevel(int argLevel) {
            if (m_txtLevel != null) {
                if (m_bUseLevelFormat) {
                    m_txtLevel.SetLevelText(argLevel);
                } else {
                    m_txtLevel.text = argLevel.ToString();
                }
            }

            // The level object shows only for levels above zero; level 0 hides it and level 3
            // shows it.
            m_objLevel.SafeSetActive(argLevel > 0);
        }

        /// <summary>
        /// Changing the shared value refreshes every observing item's highlight before the detail
        /// popup is requested for the same ID.
        /// </summary>
        public static void SelectSkill(int argSkillID) {
            selectedItem.value = argSkillID;
            UIPlayerSkillDetail.RequestOpen(argSkillID);
        }
        #endregion

        #region UI_EVENT
        public void OnClick() {
            SelectSkill(m_iUserSkillID);
        }
        #endregion

        #region CALLBACK
        void OnUserSkillLevelUp(UserSkill argUserSkill) {
            // Level-up is raised for any skill, so events for other skill IDs are ignored.
            if (argUserSkill == null || argUserSkill.skillID != m_iUserSkillID) {
                return;
            }

            SetLevel(argUserSkill.level);
        }

        void OnUserSkillReset() {
            // A reset re-reads the level from the manager; if the record is missing, the shown
            // level is left as it was.
            var userSkill = NSkillManager.GetUserSkill(m_iUserSkillID, false);
            if (userSkill == null) {
                return;
            }

            SetLevel(userSkill.level);
        }

        void OnSelectedSkillItem(int argSkillID) {
            m_objSelected.SafeSetActive(m_iUserSkillID == argSkillID);
        }
        #endregion

        #region UNITY_CALLBACK
        void OnDestroy() {
            selectedItem.DelObserver(OnSelectedSkillItem);
            UserSkill.onLevelUp.Delete(OnUserSkillLevelUp);
            NSkillManager.onUserSkillReset.Delete(OnUserSkillReset);
        }

        void Start() {
            selectedItem.AddObserver(OnSelectedSkillItem, true);
            UserSkill.onLevelUp.Add(OnUserSkillLevelUp);
            NSkillManager.onUserSkillReset.Add(OnUserSkillReset);
        }
        #endregion
    }
}
