/*
 * Keeps targets that stand inside the spawnable polygon NMapManager holds for the actor's team
 * side and IsRightPositionPlayer flag, or drops them when Exclude is set. The test uses the
 * target's ground x and z and ignores the position argument. One predicate serves both the
 * in-place list path and the lazy LINQ path.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FenbeTia
{
    public class TargetFilterInOccupiedArea : TargetFilter
    {
        public TargetFilterInOccupiedArea()
            : base()
        {
        }

        private bool PredicateInRange(NUnitObject actor, NUnitObject target, Vector3? position = null)
        {
            // The region is chosen from the actor's side, not the target's, so allies and enemies
            // are tested against the same area.
            return NMapManager.SafeIsInSpawnablePolygon(new Vector2(target.Position.x, target.Position.z), actor.TeamSide, actor.IsRightPositionPlayer);
        }

        protected override void FilterInternal_op(NUnitObject actor, List<NUnitObject> targets, Vector3? position = null)
        {
            int count = targets.Count;
            // Reverse iteration keeps the remaining indices valid while RemoveAt shrinks the list.
            for (int i = count - 1; i >= 0; i--)
            {
                NUnitObject t = targets[i];
                if (Exclude)
                {
                    if (PredicateInRange(actor, t, position))
                        targets.RemoveAt(i);
                }
                else
                {
                    if (!PredicateInRange(actor, t, position))
                        targets.RemoveAt(i);
                }
            }
        }

        protected override IEnumerable<NUnitObject> FilterInternal(NUnitObject actor, IEnumerable<NUnitObject> targets, Vector3? position = null)
        {
            return targets.Where(target =>
                Exclude ? !(PredicateInRange(actor, target, position)) : (PredicateInRange(actor, target, position)));
        }
    }
}
