/*
 * Walks the unit straight back to its spawn position using the base steering and movement steps,
 * skipping rally points so Destination stays at the spawn point.
 */
namespace FenbeTia
{
    public class MoveToSpawnPosition : MoveBaseState
    {
        public MoveToSpawnPosition(NUnitObject actor)
        {
            Actor = actor;
            BaseDirection = Actor.TeamForward * -1f;    // TeamForward Reverse
            MoveSpeed = Actor.MoveSpeed;
            Destination = Actor.spawnPosition;
            StartTick = NGameController.GameControlTick;
        }
        
        public override MoveStateType Type => MoveStateType.Retreat;
        public override MovePriority Priority => MovePriority.OutOfControl;

        public override bool Validate()
        {
            // The walk ends when a live target has been set through OnTargetChanged, when the unit
            // is in the spawn area, when it loses self-movement, or when it leaves the Move state.
            if (Target != null && Target.IsDeadOrDespawned == false)
                return false;

            if(Actor.isInSpawnArea)
                return false;

            if(Actor.IsSelfMovable() == false)
                return false;
            
            if(Actor.State != NUnitObject.BasicStateType.Move)
                return false;

            return true;
        }

        public override void OnUpdate()
        {
            UpdateDirection();
            UpdateSpeed();
            UpdatePosition();
            UpdatePredictedPosition();
        }
    }
}
