/*
 * Confused movement heads backward against the team's forward direction through rally points,
 * using the base update pipeline. It lasts only while the unit is confused, sees no target, is
 * alive and is in the Move state.
 */
using UnityEngine;


namespace FenbeTia
{
    public class MoveByConfusedState : MoveBaseState
    {
        public MoveByConfusedState(NUnitObject actor)
        {
            Actor = actor;
            BaseDirection = Actor.TeamForward * -1f;
            MoveSpeed = Actor.MoveSpeed;
            StartTick = NGameController.GameControlTick;
            InitRallyPoint();
        }
        
        public override MoveStateType Type => MoveStateType.TeamFoward;

        public override MovePriority Priority => MovePriority.OutOfControl;

        public override bool Validate()
        {
            return Actor.IsConfusedCrowdControl
                && Actor.IsTargetInSightRange == false
                && Actor.IsDeadOrDespawned == false
                && Actor.State == NUnitObject.BasicStateType.Move;
        }
    }
}
