/*
 * Answers questions about a SkillDescription by scanning its ActionDescription behaviour list, and
 * looks up its table row by name. Each behaviour query returns false, null or 0 when the action or
 * its array is missing. SkillDescriptionHelper calls CheckSpawnSpell and
 * GetSpawnUnitIdOfSpawnSpell to fill IsSpawnSpell and SpawnUnitIdOfSpawnSpell.
 */
namespace FenbeTia
{
    using System.Linq;

    /// <summary>
    /// SkillDescription에 대한 Extension Methods
    /// </summary>
    public static class NSkillDescriptionExtensions
    {
        /// <summary>
        /// A null description yields null without touching the table; otherwise the lookup key is
        /// the description's Name.
        /// </summary>
        public static UnitSkill GetSkillData(this SkillDescription skillDesc) {
            if (skillDesc == null) {
                return null;
            }

            return UnitSkill.GetTableData(skillDesc.Name);
        }

        /// <summary>
        /// A skill counts as valid only when both targeting specs, the trigger and the action are
        /// all present.
        /// </summary>
        public static bool IsValidSkill(this SkillDescription skillDesc)
        {
            return skillDesc != null &&
                   skillDesc.TargetingSpecForSkillEffect != null &&
                   skillDesc.TargetingSpecForTrigger != null &&
                   skillDesc.SkillTrigger != null &&
                   skillDesc.ActionDescription != null;
        }

        /// <summary>
        /// The description itself must be non-null, since it is dereferenced before any check; null
        /// behaviour entries just fail the type test.
        /// </summary>
        public static bool CheckSpawnSpell(this SkillDescription skillDesc)
        {
            if (skillDesc.ActionDescription == null)
            {
                return false;
            }

            var descriptions = skillDesc.ActionDescription.BehaviourDescriptions;
            if (descriptions == null)
            {
                return false;
            }

            return descriptions.Any(b => b is BehaviourDescSpawnUnits);
        }

        public static BehaviourDescMove GetMovingBehaviourDesc(this SkillDescription skillDesc)
        {
            if (skillDesc.ActionDescription == null)
            {
                return null;
            }
            var descriptions = skillDesc.ActionDescription.BehaviourDescriptions;
            if (descriptions == null)
            {
                return null;
            }

            // Only the first move behaviour is returned when the list holds several.
            var behaviourDesc = descriptions.FirstOrDefault(b => b is BehaviourDescMove);
            if (behaviourDesc != null)
            {
                return behaviourDesc as BehaviourDescMove;
            }
            return null;
        }

        /// <summary>
        /// Returns the UnitId of the first spawn behaviour, so 0 means either no spawn behaviour or
        /// a missing action.
        /// </summary>
        public static int GetSpawnUnitIdOfSpawnSpell(this SkillDescription skillDesc)
        {
            if (skillDesc.ActionDescription == null)
            {
                return 0;
            }

            var descriptions = skillDesc.ActionDescription.BehaviourDescriptions;
            if (descriptions == null)
            {
                return 0;
            }

            var spawnDesc = descriptions.Where(b => b is BehaviourDescSpawnUnits).OfType<BehaviourDescSpawnUnits>().FirstOrDefault();
            if (spawnDesc == null)
            {
                return 0;
            }

            return spawnDesc.UnitId;
        }

    }

}
