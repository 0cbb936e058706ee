/*
 * Changes the shared current mana in NUserManager by a level-scaled amount, either adding it or
 * multiplying by it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FenbeTia;
using static FenbeTia.SkillSystem;
using UnityEngine;

namespace FenbeTia
{
    public class ActionBehaviourSkillManaChange : ActionBehaviour
    {
        protected override IEnumerator ProcessExecuteInternal(
            BehaviourDescription behaviourDesc, Argument arg, IList<Tuple<IEnumerator, ActionBehaviour>> executingBehaviours = null)
        {
            BehaviourDescSkillManaChange desc = (BehaviourDescSkillManaChange)behaviourDesc;
            if (arg.Actor == null)
                yield break;

            // Example: Value 10 and LevelAddValue 2 at level 4 give 16; a MaxValue of zero or less
            // turns the cap off.
            float value = desc.Value + (arg.Actor.UnitLevel - 1) * desc.LevelAddValue;
            if (desc.MaxValue > 0f && value > desc.MaxValue)
                value = desc.MaxValue;

            float prevMana = NUserManager.manaCurrent.Value;
            // In rate mode the value is a multiplier, so 1.5 raises mana by half and 0.5 halves
            // it.
            if (desc.IsRate)
            {
                NUserManager.manaCurrent.Value = prevMana * value;
                yield break;
            }
            NUserManager.manaCurrent.Value = prevMana + value;
        }
    }
}
