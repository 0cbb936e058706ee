/*
 * Returns targets to base. Each non-null target has its position synced and, when the description
 * asks, all of its crowd controls removed. Then one coroutine is started that launches the
 * description's follow-up behaviours with the same argument.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace FenbeTia
{
    public class ActionBehaviourReturnToBase : ActionBehaviour
    {
        protected override IEnumerator ProcessExecuteInternal(BehaviourDescription behaviourDesc, SkillSystem.Argument arg, IList<System.Tuple<IEnumerator, ActionBehaviour>> executingBehaviours = null)
        {
            if (arg.Targets == null || !arg.Targets.Any())
                yield break;

            var returnToBaseDesc = (BehaviourDescReturnToBase) behaviourDesc;
            
            foreach (var target in arg.Targets)
            {
                if (target == null) continue;

                target.SyncUpdatePosition();

                if (returnToBaseDesc.RemoveAllCrowdControls)
                    target.RemoveAllCrowdControls();
            }

            // The follow-up behaviours start once, with the argument that holds all the targets.
            var process = ProcessBehavioursOnReturnToBase(returnToBaseDesc.BehaviourDescsOnReturnToBase, arg, executingBehaviours);
            if (process != null)
            {
                // The follow-up coroutine is registered with a null behaviour so the caller can
                // track it.
                if (executingBehaviours != null)
                {
                    var tuple = new System.Tuple<IEnumerator, ActionBehaviour>(process, null);
                    executingBehaviours.Add(tuple);
                }

                SceneBase.ReqStartCoroutine(process);
            }
        }
        
        
        
        private IEnumerator ProcessBehavioursOnReturnToBase(IList<BehaviourDescription> behaviourDesc, SkillSystem.Argument arg, IList<System.Tuple<IEnumerator, ActionBehaviour>> executingBehaviours = null)
        {
            // A null follow-up list starts nothing.
            if (behaviourDesc == null) yield break;

            // Each follow-up is started at once, without yielding, so they run side by side and
            // this coroutine finishes in a single step.
            for (int i = 0; i < behaviourDesc.Count; ++i)
            {
                // Null is passed as the child's executing list, so only the child's own coroutine
                // is recorded here, not anything it starts.
                var proc = behaviourDesc[i].GetActionBehaviour().ProcessExecute(behaviourDesc[i], arg, null);
                if (proc != null && executingBehaviours != null)
                {
                    var tuple = new System.Tuple<IEnumerator, ActionBehaviour>(proc, null);
                    executingBehaviours.Add(tuple);
                }

                SceneBase.ReqStartCoroutine(proc);
            }
        }
    }
}
