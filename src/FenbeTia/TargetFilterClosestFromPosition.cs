/*
 * Like TargetFilterClosest, but measured from the supplied position. With no position the result
 * is empty, or null in the LINQ version, even when Exclude is set. Because TargetDescription
 * passes null for Vector3.zero, a query at the origin ends up empty here.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FenbeTia
{
    public class TargetFilterClosestFromPosition : TargetFilter
    {
        protected override void FilterInternal_op(NUnitObject actor, List<NUnitObject> targets, Vector3? position = null)
        {
            if (position == null)
            {
                targets.Clear();
                return;
            }
            NUnitObject target = TargetingHelper.GetClosestTargetToPosition_op(targets, position.Value);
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
            
            // Materialised so the same units are used for the search and for the Exclude result.
            List<NUnitObject> list = targets.ToList();
            NUnitObject target = TargetingHelper.GetClosestTargetToPosition(list, position.Value);
            if (Exclude)
            {
                return list.Where(t => t != target);
            }
            // Null when no candidate exists, which ends the rest of the filter chain with null.
            return (target != null) ? new[] {target} : null;
        }
    }
}
