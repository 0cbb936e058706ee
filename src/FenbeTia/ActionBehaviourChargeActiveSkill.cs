/*
 * Advances the active-skill cool time of each target other than the actor. The amount comes from
 * the description, based on the actor's level, and is applied either as a percentage or as a flat
 * reduction.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;


namespace FenbeTia
{
    public class ActionBehaviourChargeActiveSkill : ActionBehaviour
    {
        protected override IEnumerator ProcessExecuteInternal(BehaviourDescription behaviourDesc, SkillSystem.Argument arg, IList<System.Tuple<IEnumerator, ActionBehaviour>> executingBehaviours = null)
        {
            if (arg.Targets == null || !arg.Targets.Any())
                yield break;

            // With no actor, level 1 is used to compute the charge amount.
            var actorLevel = arg.Actor != null ? arg.Actor.UnitLevel : 1;
            var charge = (BehaviourDescChargeActiveSkill) behaviourDesc;

            foreach (var target in arg.Targets)
            {
                // The caster never charges its own skill.
                if (arg.Actor == target)
                    continue;

                if (target.ActiveSkillDesc == null)
                    continue;
                
                // isPercent routes the amount to UpdateActiveCoolTimeProgress with its flag set;
                // otherwise the same amount goes to ReduceCoolTimeProgress.
                if (charge.isPercent)
                    target.UpdateActiveCoolTimeProgress(target.ActiveSkillDesc.Name, charge.GetChargeAmount(actorLevel), true);
                else
                    target.ReduceCoolTimeProgress(target.ActiveSkillDesc.Name, charge.GetChargeAmount(actorLevel));
            }
        }
    }
}
