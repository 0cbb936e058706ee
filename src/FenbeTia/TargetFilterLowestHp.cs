/*
 * Reduces the candidates to the single target that TargetingHelper reports as having the lowest
 * HP; Exclude, actor and position are not used.
 */
using System.Collections.Generic;

namespace FenbeTia
{
    public class TargetFilterLowestHp : TargetFilter
    {
        public TargetFilterLowestHp()
            : base()
        {
        }

        protected override void FilterInternal_op(NUnitObject actor, List<NUnitObject> targets, UnityEngine.Vector3? position = null)
        {
            var target = TargetingHelper.GetLowestHpTarget_op(targets);

            // The list is cleared before the pick is re-added, so it ends with one entry, or none
            // when the helper returns null.
            targets.Clear();
            if (target != null)
                targets.Add(target);
        }

        protected override IEnumerable<NUnitObject> FilterInternal(NUnitObject actor, IEnumerable<NUnitObject> targets, UnityEngine.Vector3? position = null)
        {
            if (targets == null)
                return null;

            var target = TargetingHelper.GetLowestHpTarget(targets);

            // When nothing is found this path returns null instead of an empty sequence, so
            // callers must handle null.
            return target != null ? new NUnitObject[1] { target } : null;
        }
    }
}
