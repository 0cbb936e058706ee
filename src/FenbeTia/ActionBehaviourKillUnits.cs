/*
 * Kills each target that is still alive. The argument's actor and spell card are credited, and the
 * description's experience-drop and death-motion-skip flags are passed along.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace FenbeTia
{
    public class ActionBehaviourKillUnits : ActionBehaviour
    {
        protected override IEnumerator ProcessExecuteInternal(BehaviourDescription behaviourDesc, SkillSystem.Argument arg, IList<System.Tuple<IEnumerator, ActionBehaviour>> executingBehaviours = null)
        {
            if (arg.Targets == null || !arg.Targets.Any())
                yield break;

            BehaviourDescKillUnits desc = (BehaviourDescKillUnits) behaviourDesc;
            // The flags are read once before the loop and are the same for every target.
            bool isDropExp = desc.IsDropExp;
            bool isDeathMotionSkip = desc.IsDeathMotionSkip;

            foreach (var target in arg.Targets)
            {
                if(target == null)
                    continue;
                
                // Units that are already dead or despawned are skipped rather than passed to
                // OnDead again.
                if(target.IsDeadOrDespawned == false)
                    target.OnDead(arg.Actor, arg.SpellCardId, isDropExp, isDeathMotionSkip);
            }
        }
    }
}
