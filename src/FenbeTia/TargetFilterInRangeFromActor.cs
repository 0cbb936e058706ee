/*
 * Keeps targets whose edge distance from the actor falls between MinimumRange and MaximumRange, or
 * drops them when Exclude is set. A bound of zero or less is not checked. The centre distance
 * comes from UnityUtility.GetPredictedDistance, and the same predicate drives both the in-place
 * path and the lazy path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FenbeTia
{
    public class TargetFilterInRangeFromActor : TargetFilter
    {
        public float MinimumRange;     // 최소 사거리
        public float MaximumRange;     // 최대 사거리

        public TargetFilterInRangeFromActor()
            : base()
        {
        }

        private bool PredicateInRange(NUnitObject actor, NUnitObject target)
        {
            // Subtracting the radius measures to the target's edge, and clamping keeps overlapping
            // units at 0; a centre distance of 5 with radius 1.5 gives 3.5.
            float distance = Math.Max(UnityUtility.GetPredictedDistance(actor, target) - target.Radius, 0f);
            // A non-positive bound turns that side off: MinimumRange 0 with MaximumRange 4 accepts
            // 0 to 4, and with both at 0 every target passes.
            bool isInRange = (MinimumRange <= 0f || distance >= MinimumRange) && (MaximumRange <= 0f || distance <= MaximumRange);
            return isInRange;
        }

        protected override void FilterInternal_op(NUnitObject actor, List<NUnitObject> targets, Vector3? position = null)
        {
            int count = targets.Count;
            for (int i = count - 1; i >= 0; i--)
            {
                NUnitObject t = targets[i];
                if (Exclude)
                {
                    if (PredicateInRange(actor, t))
                        targets.RemoveAt(i);
                }
                else
                {
                    if (!PredicateInRange(actor, t))
                        targets.RemoveAt(i);
                }
            }
        }

        protected override IEnumerable<NUnitObject> FilterInternal(NUnitObject actor, IEnumerable<NUnitObject> targets, Vector3? position = null)
        {
            return targets.Where(target =>
                Exclude ? !(PredicateInRange(actor, target)) : (PredicateInRange(actor, target)));
        }
    }
}
