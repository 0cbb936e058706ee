/*
 * With Exclude set, removes the actor from the targets. Otherwise it replaces the targets with the
 * actor alone. The actor is returned even when it was not among the candidates, such as in an
 * enemy-only query, provided the list passed in is not empty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FenbeTia
{
    public class TargetFilterActor : TargetFilter
    {
        
        protected override IEnumerable<NUnitObject> FilterInternal(NUnitObject actor, IEnumerable<NUnitObject> targets, Vector3? position = null)
        {
            if (Exclude)
            {
                return targets.Where(t => t != actor);
            }
            return new []{actor};
        }

        protected override void FilterInternal_op(NUnitObject actor, List<NUnitObject> targets, Vector3? position = null)
        {
            if (Exclude)
            {
                for (int i = targets.Count - 1; i >= 0; --i)
                {
                    NUnitObject target = targets[i];
                    if (target == actor)
                    {
                        targets.RemoveAt(i);
                    }
                }
            }
            else
            {
                targets.Clear();
                targets.Add(actor);
            }
        }
    }
}
