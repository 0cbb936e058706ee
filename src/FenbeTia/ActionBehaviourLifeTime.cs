/*
 * Holds the skill action for the described duration, scaled by the argument's attack-speed
 * multiplier.
 */
using System.Collections;
using System.Collections.Generic;

namespace FenbeTia
{
    public class ActionBehaviourLifeTime : ActionBehaviour
    {
        protected override IEnumerator ProcessExecuteInternal(BehaviourDescription behaviourDesc, SkillSystem.Argument arg, IList<System.Tuple<IEnumerator, ActionBehaviour>> executingBehaviours = null)
        {
            BehaviourDescLifeTime desc = (BehaviourDescLifeTime) behaviourDesc;

            float durationSec = desc.DurationSeconds;
            // A zero or negative duration ends the coroutine at once. Otherwise, 2 seconds with a
            // multiplier of 0.5 waits 1 second.
            if (durationSec > 0f)
            {
                durationSec *= arg.AttackSpeedMultiplier;
                yield return NGameController.ProcessWaitSeconds(durationSec);
            }
        }
    }
}
