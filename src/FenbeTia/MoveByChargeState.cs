/*
 * Charge movement: the unit advances along its team's forward direction through rally points at
 * its own speed, for as long as it is charged, self-movable and in the Move state.
 */
using UnityEngine;


namespace FenbeTia
{
    public class MoveByChargeState : MoveBaseState
    {
        public MoveByChargeState(NUnitObject actor)
        {
            Actor = actor;
            BaseDirection = Actor.TeamForward;
            MoveSpeed = Actor.MoveSpeed;
            StartTick = NGameController.GameControlTick;
            InitRallyPoint();
        }
        
        public override MoveStateType Type => MoveStateType.Charge;

        public override MovePriority Priority => MovePriority.OutOfControl;

        public override bool Validate()
        {
            return Actor.IsCharged
                && Actor.IsSelfMovable()
                && Actor.State == NUnitObject.BasicStateType.Move;
        }
    }
}
