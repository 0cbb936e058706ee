/*
 * Keeps targets whose edge distance from a supplied position falls between MinimumRange and
 * MaximumRange, or drops them when Exclude is set. A bound of zero or less is not checked. With no
 * position the predicate is false for every target, so normal mode removes them all and Exclude
 * mode keeps them all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FenbeTia
{
    public class TargetFilterInRangeFromPosition : TargetFilter
    {
        public float MinimumRange;     // 최소 사거리
        public float MaximumRange;     // 최대 사거리

        public TargetFilterInRangeFromPosition()
            : base()
        {
        }

        private bool PredicateInRange(NUnitObject target, Vector3? position = null)
        {
            if (!position.HasValue)
                return false;

            // This is full 3D distance, so height differences count; a target 6 away with radius 1
            // gives 5, and overlaps clamp to 0.
            float distance = Math.Max(Vector3.Distance(position.Value, target.Position) - target.Radius, 0f);
            // Non-positive bounds are skipped, so MinimumRange 2 with MaximumRange 0 keeps
            // anything at least 2 away.
            return (MinimumRange <= 0f || distance >= MinimumRange) && (MaximumRange <= 0f || distance <= MaximumRange);
        }

        protected override void FilterInternal_op(NUnitObject actor, List<NUnitObject> targets, Vector3? position = null)
        {
            int count = targets.Count;
            for (int i = count - 1; i >= 0; i--)
            {
                NUnitObject t = targets[i];
                if (Exclude)
                {
                    if (PredicateInRange(t, position))
                        targets.RemoveAt(i);
                }
                else
                {
                    if (!PredicateInRange(t, position))
                        targets.RemoveAt(i);
                }
            }
        }

        protected override IEnumerable<NUnitObject> FilterInternal(NUnitObject actor, IEnumerable<NUnitObject> targets, Vector3? position = null)
        {
            return targets.Where(target =>
                Exclude ? !(PredicateInRange(target, position)) : (PredicateInRange(target, position)));
        }
    }
}
