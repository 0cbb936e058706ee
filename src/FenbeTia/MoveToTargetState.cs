/*
 * Move state that steers a unit toward its current target on each update, blending in an avoidance
 * vector. The speed captured at construction also acts as a validity check. Validate returns false
 * once the actor's speed changes, the target dies or despawns, or the target comes into attack
 * range.
 */
namespace FenbeTia
{
    public class MoveToTargetState : MoveBaseState
    {
        public MoveToTargetState(NUnitObject actor, NUnitObject target)
        {
            Actor = actor;
            Target = target;

            // Sets only the initial heading; UpdateDirection recomputes it on every update.
            BaseDirection = (target.Position - Actor.Position).normalized;

            MoveSpeed = Actor.MoveSpeed;
            StartTick = NGameController.GameControlTick;
        }

        public override MoveStateType Type
        {
            get { return MoveStateType.Target; }
        }

        public override MovePriority Priority
        {
            get { return MovePriority.None; }
        }

        public override bool Validate()
        {
            return Target != null
                   && !Target.IsDeadOrDespawned
                   && !Actor.IsTargetInAttackRange
                   && Actor.IsSelfMovable()
                   && Actor.State == NUnitObject.BasicStateType.Move
                   && UnityUtility.NearlyEqual(MoveSpeed, Actor.MoveSpeed);
        }

        public override void OnUpdate()
        {
            if (Target == null)
            {
                return;
            }

            // These steps run in this order on every update. Only UpdateDirection is overridden
            // here; the others come from the base state.
            UpdateDirection();
            UpdateSpeed();
            UpdatePosition();
            UpdatePredictedPosition();
        }

        protected override void UpdateDirection()
        {
            // Box targets use GetDirectionX on the two positions instead of the unit-to-unit
            // direction.
            if (Target.isBox)
            {
                BaseDirection = UnityUtility.GetDirectionX(Actor.Position, Target.Position);
            }
            else
            {
                BaseDirection = UnityUtility.GetDirection(Actor, Target);
            }

            // AvoidVector is added to the speed-scaled heading, so the faster the unit moves, the
            // less the avoidance term bends the result.
            MoveDirection = (BaseDirection * MoveSpeed + AvoidVector).normalized;
        }
    }
}
