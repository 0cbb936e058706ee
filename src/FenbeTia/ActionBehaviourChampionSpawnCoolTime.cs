/*
 * A skill action behaviour whose coroutine returns no values. It ends at once on a null
 * description and otherwise finishes without touching the argument.
 */
using System.Collections;
using System.Collections.Generic;

namespace FenbeTia
{
    public class ActionBehaviourChampionSpawnCoolTime : ActionBehaviour
    {
        protected override IEnumerator ProcessExecuteInternal(BehaviourDescription behaviourDesc, SkillSystem.Argument arg, IList<System.Tuple<IEnumerator, ActionBehaviour>> executingBehaviours = null)
        {
            if (behaviourDesc == null)
                yield break;
        }
     }
}
