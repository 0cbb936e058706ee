/*
 * Keeps targets level with or ahead of the actor on the x axis, judged by the sign of the actor's
 * TeamForward.x, and drops those behind; Exclude inverts this. Only x is compared, so z does not
 * matter. Predicate is the shared test for the in-place path and the lazy path defined here.
 */
using System.Collections.Generic;
using System.Linq;

namespace FenbeTia
{
    public class TargetFilterOnlyTeamForward : TargetFilter
    {
        public TargetFilterOnlyTeamForward()
            : base()
        {

        }

        protected override bool Predicate(NUnitObject actor, NUnitObject target)
        {
            //팀별 전진 방향에 따라서 팀별로 팀 뒤쪽은 제외하고 나머지만
            if (actor.TeamForward.x > 0)
            {
                // Facing positive x: with the actor at x 5, a target at x 7 gives 2 and is kept,
                // and a target at the same x is also kept.
                if (target.Position.x - actor.Position.x >= 0.0f)
                {
                    return true;
                }

                //나머지는 타겟에서 제외
                return false;
            }
            else
            {
                // A TeamForward.x of zero also lands here and is treated as facing negative x;
                // with the actor at x 5, a target at x 3 gives -2 and is kept.
                if (target.Position.x - actor.Position.x <= 0.0f)
                {
                    return true;
                }

                //나머지는 타겟에서 제외
                return false;
            }
        }

        protected override void FilterInternal_op(NUnitObject actor, List<NUnitObject> targets, UnityEngine.Vector3? position = null)
        {
            int count = targets.Count;
            // Going from the end lets RemoveAt drop entries without skipping the next one.
            for (int i = count - 1; i >= 0; i--)
            {
                NUnitObject t = targets[i];
                if (Exclude)
                {
                    if (Predicate(actor, t))
                        targets.RemoveAt(i);
                }
                else
                {
                    if (!Predicate(actor, t))
                        targets.RemoveAt(i);
                }
            }
        }

        protected override IEnumerable<NUnitObject> FilterInternal(NUnitObject actor, IEnumerable<NUnitObject> targets, UnityEngine.Vector3? position = null)
        {
            return targets.Where(target =>
                Exclude ? !(Predicate(actor, target)) : (Predicate(actor, target)));
        }
    }
}
