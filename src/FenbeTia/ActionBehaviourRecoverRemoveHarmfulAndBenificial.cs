/*
 * A skill action behaviour whose coroutine ends at once when the argument's target list is null or
 * empty, and otherwise finishes without acting on the targets.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;


namespace FenbeTia
{
    public class ActionBehaviourRecoverRemoveHarmfulAndBenificial : ActionBehaviour
    {
        protected override IEnumerator ProcessExecuteInternal(BehaviourDescription behaviourDesc, SkillSystem.Argument arg, IList<System.Tuple<IEnumerator, ActionBehaviour>> executingBehaviours = null)
        {
            if (arg.Targets == null || !arg.Targets.Any())
                yield break;
        }
    }
}
