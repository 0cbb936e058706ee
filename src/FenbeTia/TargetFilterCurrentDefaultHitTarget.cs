/*
 * Keeps only the actor's current default hit target, or every unit but it with Exclude; when that
 * target is null, nothing matches.
 */
using UnityEngine;

namespace FenbeTia
{
    public class TargetFilterCurrentDefaultHitTarget : TargetFilter
    {
        protected override bool Predicate(NUnitObject actor, NUnitObject target)
        {
            return actor.CurrentDefaultHitTarget != null && target != null && target == actor.CurrentDefaultHitTarget;
        }
    }
}
