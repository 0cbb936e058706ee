/*
 * Feared movement runs backward against the team's forward direction along rally points with the
 * base pipeline, lasting while the unit is feared, self-movable and in the Move state.
 */
using UnityEngine;


namespace FenbeTia
{
    public class MoveByFearState : MoveBaseState
    {
        public MoveByFearState(NUnitObject actor)
        {
            Actor = actor;
            BaseDirection = Actor.TeamForward * -1f;    // TeamForward Reverse
            MoveSpeed = Actor.MoveSpeed;
            StartTick = NGameController.GameControlTick;

            InitRallyPoint();
        }

        public override MoveStateType Type => MoveStateType.Fear;

        public override MovePriority Priority => MovePriority.OutOfControl;

        public override bool Validate()
        {
            return Actor.IsFeared
                && Actor.IsSelfMovable()
                && Actor.State == NUnitObject.BasicStateType.Move;
        }
    }
}
