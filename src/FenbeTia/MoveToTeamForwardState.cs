/*
 * Move state that advances a unit along its team's forward direction. It stays valid only while
 * the unit can move on its own, no target is in sight range, the unit is in the Move state and its
 * speed still matches the value captured at construction. It keeps the base class update.
 */
namespace FenbeTia
{
    public class MoveToTeamForwardState : MoveBaseState
    {
        public MoveToTeamForwardState(NUnitObject actor)
        {
            Actor = actor;

            BaseDirection = Actor.TeamForward;

            MoveSpeed = Actor.MoveSpeed;
            StartTick = NGameController.GameControlTick;

            InitRallyPoint();
        }

        public override MoveStateType Type
        {
            get { return MoveStateType.TeamFoward; }
        }

        public override MovePriority Priority
        {
            get { return MovePriority.None; }
        }

        public override bool Validate()
        {
            return Actor.IsSelfMovable()
                   && !Actor.IsTargetInSightRange
                   && Actor.State == NUnitObject.BasicStateType.Move
                   && UnityUtility.NearlyEqual(MoveSpeed, Actor.MoveSpeed);
        }
    }
}
