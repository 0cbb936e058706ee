/*
 * Heals each target. The amount is built from a level-based base value plus a status value, taken
 * either as a share of the target's max HP or as a flat amount, then scaled by the power rate and
 * a spell-card bonus.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace FenbeTia
{
    public class ActionBehaviourRecoverHeal : ActionBehaviour
    {
        protected override IEnumerator ProcessExecuteInternal(BehaviourDescription behaviourDesc, SkillSystem.Argument arg, IList<System.Tuple<IEnumerator, ActionBehaviour>> executingBehaviours = null)
        {
            if (arg.Targets == null || !arg.Targets.Any())
                yield break;

            var recoverDesc = (BehaviourDescRecover) behaviourDesc;

            var actorLv = arg.Actor != null ? arg.Actor.UnitLevel : 1;
            var recoverSum = 0f;
            // A status value captured at buff time is used together with the buff multiplier;
            // otherwise the actor's current status is computed from the description's factors.
            if (arg.StatusDataOnBuffActionTime.HasValue)
            {
                var statusValue = arg.StatusDataOnBuffActionTime.Value;
                recoverSum = (recoverDesc.GetBaseValue(actorLv) + statusValue) * arg.BuffActionMultiplier;
            }
            else
            {
                var statusValue = arg.Actor.CalculateStatusDataWithStatusFactors(0, recoverDesc.StatusFactors);
                recoverSum = recoverDesc.GetBaseValue(actorLv) + statusValue;
            }

            // A sum of zero or less heals no one.
            if(recoverSum > 0)
            {
                // The bonus applies only to spell-card actions whose actor has a positive
                // IncreaseSpellAbility.
                var spellCardExtraPower = (arg.Actor != null && arg.Actor.IncreaseSpellAbility > 0 && arg.SkillActionType == SkillActionType.SpellCard) ? arg.Actor.IncreaseSpellAbility : 0;
                if (recoverDesc.HealType == HealType.Percent){
                    foreach (var target in arg.Targets){
                        if(target == null)
                            continue;
                        
                        // Example: max HP 1000 and a sum of 0.1 give 100; a power rate of 1.2 and
                        // a bonus of 0.5 then give 180, truncated to int.
                        var baseHp = target.GetStatusValue(StatusType.MaxHp) * recoverSum;
                        var amount = (int)(baseHp * arg.PowerRate * (1f + spellCardExtraPower));
                        target.UpdateHp(amount, arg);
                    }
                }else{
                    // In flat mode, one amount is computed once and given to every target.
                    var amount = (int)(recoverSum * arg.PowerRate * (1f + spellCardExtraPower));

                    foreach (var target in arg.Targets){
                        if(target == null)
                            continue;
                        
                        target.UpdateHp(amount, arg);
                    }
                }
            }
        }
    }
}
