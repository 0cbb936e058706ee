/*
 * Picks the candidate nearest the supplied position whose distance lies within the minimum and
 * maximum range, then keeps only it, or removes it when Exclude is set. No position gives an empty
 * list or null. The _op version passes squared bounds to TargetingHelper, while the LINQ version
 * checks plain distances itself.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FenbeTia
{
    public class TargetFilterClosestInRangeFromPosition : TargetFilter
    {
        public float MinimumRange;
        public float MaximumRange;

        protected override void FilterInternal_op(NUnitObject actor, List<NUnitObject> targets, Vector3? position = null)
        {
            if (position == null)
            {
                targets.Clear();
                return;
            }
            NUnitObject target = TargetingHelper.GetClosestTargetToPositionInRange_op(targets, position.Value,
                MinimumRange * MinimumRange, MaximumRange * MaximumRange);
            if (Exclude)
            {
                for (int i = targets.Count - 1; i >= 0; --i)
                {
                    NUnitObject t = targets[i];
                    if (t == target)
                    {
                        targets.RemoveAt(i);
                    }
                }
            }
            else
            {
                targets.Clear();
                if(target != null) 
                    targets.Add(target);
            }
        }

        protected override IEnumerable<NUnitObject> FilterInternal(NUnitObject actor, IEnumerable<NUnitObject> targets, Vector3? position = null)
        {
            if (position == null) return null;
            
            List<NUnitObject> list = targets.ToList();
            NUnitObject target = null;
            float closetDistance = float.MaxValue;
            foreach (NUnitObject t in targets.ToList())
            {
                float distance = UnityUtility.GetDistance(t.Position, position.Value);
                // Example with MinimumRange 2 and MaximumRange 10, and units at distances 1, 4 and
                // 12: 1 is too close, 12 too far, so the unit at 4 is chosen.
                if (distance >= closetDistance) continue;
                // A range of 0 or less turns that bound off in this version.
                if (MinimumRange > 0 && distance < MinimumRange) continue;
                if (MaximumRange > 0 && distance > MaximumRange) continue;
                target = t;
                closetDistance = distance;
            }
            
            if (Exclude)
            {
                return list.Where(t => t != target);
            }
            // If no unit is in range, the result is null without Exclude, and every candidate with
            // Exclude.
            return (target != null) ? new[] {target} : null;
        }
    }
}
