/*
 * Applies a buff or debuff description to each non-null target, passing the actor, skill action
 * type and spell card id. The BehaviourDescDebuff subtype goes to AddDebuff and every other buff
 * description goes to AddBuff. Null or empty targets, or a null description, end the coroutine
 * without any effect.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace FenbeTia
{
    // property, 도트 대미지, 도트 회복
    public class ActionBehaviourBuff : ActionBehaviour
    {
        /// <summary>
        /// 타입 이펙트.
        /// </summary>
        protected override IEnumerator ProcessExecuteInternal(BehaviourDescription behaviourDesc, SkillSystem.Argument arg, IList<Tuple<IEnumerator, ActionBehaviour>> executingBehaviours = null)
        {
            if (arg.Targets == null || arg.Targets.Any() == false || behaviourDesc == null)
            {
                yield break;
            }
            
            // The cast throws unless the description is a BehaviourDescBuff or a subtype of it.
            var castedBehaviour = (BehaviourDescBuff)behaviourDesc;

            foreach (var target in arg.Targets)
            {
                if (target == null)
                {
                    continue;
                }

                if (behaviourDesc is BehaviourDescDebuff)
                {
                    target.AddDebuff( castedBehaviour, arg.Actor, arg.SkillActionType, arg.SpellCardId);
                }
                else
                {
                    target.AddBuff( castedBehaviour, arg.Actor, arg.SkillActionType, arg.SpellCardId);
                }
            }
        }
    }
}
