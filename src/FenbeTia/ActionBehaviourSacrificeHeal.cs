/*
 * Heal skill that trades the caster's own HP for healing on each target. It checks the caster's HP
 * ratio, deducts a share of max HP, then heals every non-null target by a converted amount of that
 * cost plus a share of the target's own max HP.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FenbeTia;
using static FenbeTia.SkillSystem;

namespace FenbeTia
{
    //回血技能
    public class ActionBehaviourSacrificeHeal : ActionBehaviour
    {
        protected override IEnumerator ProcessExecuteInternal(
            BehaviourDescription behaviourDesc,
            Argument arg,
            IList<Tuple<IEnumerator, ActionBehaviour>> executingBehaviours = null)
        {
            if (arg.Targets == null || !arg.Targets.Any())
                yield break;

            var castDesc = (BehaviourDescSacrificeHeal)behaviourDesc;
            float maxHp = arg.Actor.GetStatusValue(StatusType.MaxHp);
            float hpPercent = arg.Actor.Hp / maxHp;
            // The ratio is measured before the cost is paid, so the caster may fall below the
            // minimum afterwards.
            if (hpPercent < castDesc.MinimumHpRatio)
                yield break;

            var costHp = (int)(maxHp * castDesc.SacrificeHpPercentage);
            arg.Actor.UpdateHp(-costHp, arg);
            foreach (NUnitObject target in arg.Targets)
            {
                if (target == null)
                    continue;

                // Example: max HP 1000 and sacrifice 0.1 give cost 100; conversion 1.5 gives 150
                // before status factors, plus target max HP 800 times 0.05 = 40, each part
                // truncated to int separately.
                int hp = (int)arg.Actor.CalculateStatusDataWithStatusFactors(costHp * castDesc.ConversionRate, castDesc.StatusFactors) +
                    (int)(target.GetStatusValue(StatusType.MaxHp) * castDesc.HealHpPercentage);
                
                target.UpdateHp(hp,arg);
            }
        }
    }
}
