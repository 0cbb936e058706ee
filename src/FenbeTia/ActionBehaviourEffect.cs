using System.Collections;
using System.Collections.Generic;

using FenbeTia;

using UnityEngine;

namespace FenbeTia
{
    public class ActionBehaviourEffect : ActionBehaviour
    {
        /// <summary>
        /// Yields nothing and completes on the first MoveNext.
        /// </summary>
        protected override IEnumerator ProcessExecuteInternal(BehaviourDescription behaviourDesc, SkillSystem.Argument arg, IList<System.Tuple<IEnumerator, ActionBehaviour>> executingBehaviours = null)
        {
            yield break;
        }
    }
}
