/*
 * Mirrors TargetFilterClosest but picks the candidate farthest from the actor's position, ignoring
 * any position argument. Without Exclude only that unit remains, and with Exclude it is removed
 * and the rest kept. An empty list leaves no target, so the _op result is empty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FenbeTia
{
    public class TargetFilterFarthest : TargetFilter
    {
        protected override void FilterInternal_op(NUnitObject actor, List<NUnitObject> targets, Vector3? position = null)
        {
            NUnitObject target = TargetingHelper.GetFarthestTargetToPosition_op(targets, actor.Position);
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
            // Materialised so the sequence is read once for the search and again for the Exclude
            // result.
            List<NUnitObject> list = targets.ToList();
            NUnitObject target = TargetingHelper.GetFarthestTargetToPosition(list, actor.Position);
            if (Exclude)
            {
                return list.Where(t => t != target);
            }
            // Null when there are no candidates, which makes later filters in the chain return
            // null as well.
            return (target != null) ? new[] {target} : null;
        }
    }
}
