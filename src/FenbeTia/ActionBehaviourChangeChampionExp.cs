/*
 * A skill action behaviour for champion experience. Its coroutine ends at once when the argument's
 * target list is null or empty.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace FenbeTia
{
    public class ActionBehaviourChangeChampionExp : ActionBehaviour
    {
        protected override IEnumerator ProcessExecuteInternal(BehaviourDescription behaviourDesc, SkillSystem.Argument arg, IList<System.Tuple<IEnumerator, ActionBehaviour>> executingBehaviours = null)
        {
            if (arg.Targets == null || !arg.Targets.Any())
                yield break;
        }
    }
}
