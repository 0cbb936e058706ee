/*
 * Plays the animation named by a BehaviourDescAnimation on the actor, and does nothing when the
 * description has no AnimationDescription.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FenbeTia
{
    public class ActionBehaviourAnimation : ActionBehaviour
    {
        #region Overridden Methods

        protected override IEnumerator ProcessExecuteInternal(BehaviourDescription behaviourDesc, SkillSystem.Argument arg, IList<Tuple<IEnumerator, ActionBehaviour>> executingBehaviours = null)
        {
            // The cast throws for any other description type; GetActionBehaviour pairs this class
            // only with BehaviourDescAnimation.
            var castedBehaviour = (BehaviourDescAnimation)behaviourDesc;
            var desc = castedBehaviour.AnimationDescription;

            if (desc == null)
            {
                yield break;
            }

            // Dividing here mirrors the multiplied delays elsewhere. Example: Speed 1 with a
            // multiplier of 0.5 plays at 2, while delays are halved.
            var speed = desc.Speed / arg.AttackSpeedMultiplier;
            var actor = arg.Actor;
            actor.SetAnimation(desc.Name, speed);
        }

        #endregion Overridden Methods
    }
}
