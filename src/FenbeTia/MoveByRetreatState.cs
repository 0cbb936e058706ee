/*
 * Retreat movement sets up a backward base direction and a rally-point destination, then runs the
 * base pipeline except for the direction step. It ends once the unit is no longer retreating,
 * cannot move itself, or leaves the Move state.
 */
using UnityEngine;


namespace FenbeTia
{
    public class MoveByRetreatState : MoveBaseState
    {
        public MoveByRetreatState(NUnitObject actor)
        {
            Actor = actor;
            BaseDirection = Actor.TeamForward * -1f;    // TeamForward Reverse
            MoveSpeed = Actor.MoveSpeed;
            StartTick = NGameController.GameControlTick;
            
            InitRallyPoint();
        }

        public override MoveStateType Type => MoveStateType.Retreat;
        public override MovePriority Priority => MovePriority.OutOfControl;

        public override bool Validate()
        {
            if (Actor.IsRetreat == false)
                return false;

            if (Actor.IsSelfMovable() == false)
                return false;

            if (Actor.State != NUnitObject.BasicStateType.Move)
                return false;

            return true;
        }

        /// <summary>
        /// Left empty, so MoveDirection is never recomputed and keeps whatever value it already
        /// holds.
        /// </summary>
        protected override void UpdateDirection()
        {
        }
    }
}
