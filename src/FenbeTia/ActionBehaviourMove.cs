/*
 * Moves the acting unit. The entry coroutine does not wait for the move: it starts
 * ProcessExecuteMove as a separate coroutine and, when given a list, records it there with a null
 * behaviour so the caller can track it. The move coroutine waits the optional delay, picks a
 * destination, tells the actor, and then waits out the move duration.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace FenbeTia
{
    public class ActionBehaviourMove : ActionBehaviour
    {
        protected override IEnumerator ProcessExecuteInternal(BehaviourDescription behaviourDesc, SkillSystem.Argument arg, IList<System.Tuple<IEnumerator, ActionBehaviour>> executingBehaviours = null)
        {
            var desc = (BehaviourDescMove) behaviourDesc;
            var actor = arg.Actor;

            if (actor.MoveSystem == null)
                yield break;
                
            IEnumerator proc = ProcessExecuteMove(desc, arg);
            if (proc != null)
            {
                if (executingBehaviours != null)
                {
                    var tuple = new System.Tuple<IEnumerator, ActionBehaviour>(proc, null);
                    executingBehaviours.Add(tuple);
                }
                
                SceneBase.ReqStartCoroutine(proc);
            }
        }



        private IEnumerator ProcessExecuteMove(BehaviourDescMove desc, SkillSystem.Argument arg)
        {
            var actor = arg.Actor;

            // A zero direction is replaced by the actor's team forward, which also changes the
            // shared argument.
            if (arg.Direction == Vector3.zero)
            {
                arg.Direction = actor.TeamForward;
            }

            // Captured before the delay, so undoing returns the actor to where it stood when the
            // behaviour started.
            var prevPosition = actor.Position;

            if (desc.MoveDelaySeconds > 0f)
                yield return NGameController.ProcessWaitSeconds(desc.MoveDelaySeconds);

            var destination = desc.IsUndoPosition ? prevPosition : desc.GetPosition(arg);

            actor.OnMoveActionExecuted(destination, desc.DurationSeconds);
            yield return NGameController.ProcessWaitSeconds(desc.DurationSeconds);
        }
    }
}
