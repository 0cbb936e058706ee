/*
 * Turns the acting unit toward the direction stored in a BehaviourDescChangeActorDirection, and
 * does nothing when the argument has no actor.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FenbeTia
{
    public class ActionBehaviourChangeActorDirection : ActionBehaviour
    {
        protected override IEnumerator ProcessExecuteInternal(BehaviourDescription behaviourDesc, SkillSystem.Argument arg, IList<System.Tuple<IEnumerator, ActionBehaviour>> executingBehaviours = null)
        {
            if (arg.Actor == null)
                yield break;

            var desc = (BehaviourDescChangeActorDirection) behaviourDesc;
            // Nothing is yielded, so the turn takes effect in the same step the behaviour starts.
            arg.Actor.LookAtDirection(desc.Direction);
        }
    }
}
