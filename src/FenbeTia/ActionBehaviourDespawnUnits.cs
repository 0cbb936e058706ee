/*
 * Despawns every non-null target, passing along a mana share taken from the description.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace FenbeTia
{
    public class ActionBehaviourDespawnUnits : ActionBehaviour
    {
        protected override IEnumerator ProcessExecuteInternal(BehaviourDescription behaviourDesc, SkillSystem.Argument arg, IList<System.Tuple<IEnumerator, ActionBehaviour>> executingBehaviours = null)
        {
            if (arg.Targets == null || !arg.Targets.Any())
                yield break;

            var desc = (BehaviourDescDespawnUnits) behaviourDesc;
            // GainedManaPercent is clamped to the range 0..1, so 1.5 becomes 1 and -0.2 becomes 0.
            // The value is therefore a fraction, not a count out of 100.
            var gainedMana = Mathf.Max(0f, Mathf.Min(desc.GainedManaPercent, 1f));

            foreach (var target in arg.Targets)
            {
                if (target == null)
                    continue;

                target.OnDespawn(true, gainedMana);
            }
        }
    }
}
