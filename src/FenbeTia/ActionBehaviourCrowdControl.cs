/*
 * Applies a crowd-control effect to the argument's targets. Aiming is handled separately and
 * returns early. For every other type, each target is checked, given a push or pull direction
 * written into the shared argument when its type needs one, and then handed the effect. The
 * argument is changed in place, so its Actor and Direction keep the last values written.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using ObvaTro;

namespace FenbeTia
{
    public class ActionBehaviourCrowdControl : ActionBehaviour
    {
        protected override IEnumerator ProcessExecuteInternal(BehaviourDescription behaviourDesc, SkillSystem.Argument arg, IList<System.Tuple<IEnumerator, ActionBehaviour>> executingBehaviours = null)
        {
            if (arg.Targets == null || !arg.Targets.Any())
                yield break;

            var crowdControlDesc = (BehaviourDescCrowdControl) behaviourDesc;

            if (crowdControlDesc.Desc.Type == CrowdControlType.Aiming)
            {
                var firstTarget = arg.Targets.FirstOrDefault();
                if (firstTarget == null)
                    yield break;

                var aimingDesc = (CrowdControlDescAiming) crowdControlDesc.Desc;
                if (aimingDesc.ActorDescriptionForAiming != null)
                {

                    // The returned actors act only as a gate: when the first target finds none for
                    // this aiming description, no one is affected.
                    var actors = aimingDesc.ActorDescriptionForAiming.GetTargets(firstTarget, true);
                    if (actors == null || !actors.Any())
                        yield break;

                    // Every target gets the effect with a zeroed direction and the first target
                    // set as actor.
                    arg.Direction = Vector3.zero;
                    arg.Actor = firstTarget;
                    
                    foreach (var argTarget in arg.Targets)
                    {
                        if (argTarget == null) continue;
                        argTarget.AddCrowdControl(crowdControlDesc, arg);
                    }
                }
                else
                {
                    // Otherwise the caster aims at the first target itself; a castle caster is
                    // refused with an error log.
                    if (arg.Actor.UnitObjectType == UnitObjectType.Castle)
                    {
                        DebugEmpty.LogError("ProcessExecuteInternal() - ActionBehaviourCrowdControl: Castle cannot aim target.");
                        yield break;
                    }

                    // The caster is held aside because arg.Actor becomes the first target before
                    // the effect is added to the caster.
                    var bakupActor = arg.Actor;
                    arg.Direction = Vector3.zero;
                    arg.Actor = firstTarget;

                    bakupActor.AddCrowdControl(crowdControlDesc, arg);
                }
                    
                yield break;
            }

            // The incoming direction is inverted once, before the loop; the per-target switch
            // below may still overwrite it.
            if (crowdControlDesc.Desc.Type == CrowdControlType.ReverseKnockBackAirborne)
                arg.Direction = arg.Direction * -1f;

            // Conquest stages exempt boss enemies from the grab and knock-back types below.
            var isConquestPlay = NGameController.currentStage is NConquestData;
                
            foreach (var target in arg.Targets)
            {
                if (target == null) continue;

                switch (crowdControlDesc.Desc.Type)
                {
                    case CrowdControlType.GrabAirborne:
                        // Conquest 보스는 끌어당기기 불가
                        if (isConquestPlay && target is NUnitEnemyBoss)
                            continue;
                            
                        var data = (CrowdControlDescGrabAirborne) crowdControlDesc.Desc;

                        // The pull vector points from the target to either the caster or the
                        // argument position. It is not normalized here, so its length is the
                        // distance.
                        if (data.Target == CrowdControlDescGrabAirborne.GrabTarget.Actor)
                            arg.Direction = arg.Actor.Tf.transform.position - target.Tf.transform.position;
                        else 
                            arg.Direction = arg.Position - target.Tf.transform.position;
                        break;
                    case CrowdControlType.KnockBackAirborne:
                    case CrowdControlType.ReverseKnockBackAirborne:
                    case CrowdControlType.Airborne:
                        // Conquest 보스는 넉백 불가
                        if (isConquestPlay && target is NUnitEnemyBoss)
                            continue;
                            
                        var forceMoveDesc = (CrowdControlDescForceMove) crowdControlDesc.Desc;
                        // A direction type not listed keeps the direction left by the previous
                        // target or by the reversal above.
                        switch (forceMoveDesc.MoveDirectionType)
                        {
                            case CcDirectionType.Actor:
                                arg.Direction = arg.Actor.Tf.forward;
                                break;
                            case CcDirectionType.TargetTeamForward:
                                arg.Direction = target.TeamForward;
                                break;
                            case CcDirectionType.TargetTeamBackward:
                                arg.Direction = -target.TeamForward;
                                break;
                            case CcDirectionType.TargetTeamOrBackWard:
                                // Vector3.Scale multiplies per component. With the position right
                                // of the target, target forward (1,0,0) and actor forward
                                // (-1,0,0), the result is (-1,0,0); with the position on the left
                                // it is (1,0,0).
                                arg.Direction = arg.Position.x > target.Position.x ? Vector3.Scale(target.TeamForward, arg.Actor.TeamForward) : Vector3.Scale(-target.TeamForward, arg.Actor.TeamForward);
                                break;
                            case CcDirectionType.ToOtherLine:
                                // A local z of zero or more counts as the first lane and is pushed
                                // toward negative z; any other z is pushed toward positive z.
                                var isTargetLane1 = target.Tf.localPosition.z >= 0f;
                                arg.Direction = isTargetLane1 ? new Vector3(0f, 0f, -1f) : new Vector3(0f, 0f, 1f);
                                break;
                            case CcDirectionType.UserInput:
                                // The argument position is used as an input vector here, and only
                                // its normalized direction matters.
                                arg.Direction = arg.Position.normalized;
                                break;
                        }
                            
                        break;
                }

                target.AddCrowdControl(crowdControlDesc, arg);
            }
        }
    }
}
