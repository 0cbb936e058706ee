/*
 * Deals the described damage to each non-null target in the argument, and does nothing when the
 * target list is null or empty.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace FenbeTia
{
    public class ActionBehaviourDamage : ActionBehaviour
    {
        protected override IEnumerator ProcessExecuteInternal(BehaviourDescription behaviourDesc, SkillSystem.Argument arg, IList<System.Tuple<IEnumerator, ActionBehaviour>> executingBehaviours = null)
        {
            if (arg.Targets == null || !arg.Targets.Any())
                yield break;

            var damage = (BehaviourDescDamage) behaviourDesc;

            foreach (var target in arg.Targets)
            {
                if(target == null)
                    continue;

                // The hit point passed is the target's own position, not the caster's or the
                // argument's.
                target.OnDamage(damage, target.Position, arg);
            }
        }
    }
}
