/*
 * Tab button for one entry in a unit's skill view. Its tab value is the skill's Id, or
 * ARTIFACT_SKILL for the artifact tab, and its icon loads from the active-skill or passive-skill
 * icon category.
 */
using UnityEngine;
using UnityEngine.UI;
using ObvaTro;

namespace FenbeTia
{
    public class UIUnitDetailSkillTab : UIButtonTab<UIUnitDetailSkillTab, string>
    {
        [SerializeField] private Image m_imgIcon = null;

        /// <summary>
        /// Tab value that marks the artifact tab, as opposed to tabs keyed by skill ID.
        /// </summary>
        public const string ARTIFACT_SKILL = "ARTIFACT";

        public void Initialize(UnitSkill argSkillData)
        {
            // Null data leaves the earlier tab value and icon untouched.
            if (argSkillData == null)
                return;

            m_tabValue = argSkillData.Id;

            if (m_imgIcon != null)
                m_imgIcon.sprite = NResourceManager.LoadSprite(ResourceCategoryType.IconActiveSkill, argSkillData.SkillIcon);
        }

        public void Initialize(NArtifact argArtifactData)
        {
            if (argArtifactData == null)
                return;

            m_tabValue = ARTIFACT_SKILL;

            if (m_imgIcon != null)
                m_imgIcon.sprite = NResourceManager.LoadSprite(ResourceCategoryType.IconPassiveSkill, argArtifactData.icon);
        }
    }
}
