/*
 * Base class for the movement states a unit's move system runs one at a time. Each frame, OnUpdate
 * runs a fixed pipeline: it advances the rally point when the unit is near the current
 * destination, steers toward Destination blended with AvoidVector, refreshes speed from the actor,
 * moves and turns the actor, then stores where the unit will be after one game tick. Subclasses
 * set Actor, BaseDirection, speed and StartTick in their constructors, usually followed by
 * InitRallyPoint. They override individual steps or Validate to change behaviour. The owner reads
 * the exposed properties back to report direction, speed and predicted position.
 */
using UnityEngine;


namespace FenbeTia
{
    public abstract class MoveBaseState
    {
        /// <summary>
        /// The owner checks this, and a false result ends the state.
        /// </summary>
        public abstract bool Validate();
        
        public virtual MoveStateType Type => MoveStateType.None;
        public virtual MovePriority Priority => MovePriority.None;
        public Vector3 BaseDirection { get; protected set; }
        public Vector3 MoveDirection { get; protected set; }
        public float MoveSpeed { get; protected set; }
        public Vector3 Destination { get; protected set; }
        public Vector3 AvoidVector { get; protected set; }
        public Vector3 PredictedPosition { get; protected set; }
        
        protected NUnitObject Actor;
        protected NUnitObject Target;
        protected NRallyPoint TargetRallyPoint;
        protected int UpdateCollisionTickCount;
        /// <summary>
        /// Holds the game control tick at creation, which the owner turns into an elapsed duration.
        /// </summary>
        public int StartTick;
        

        /// <summary>
        /// Order matters: the direction step reads the Destination the rally step may have just
        /// moved, and the position step uses the direction and speed computed just before it.
        /// </summary>
        public virtual void OnUpdate()
        {
            UpdateRallyPoint();
            UpdateDirection();
            UpdateSpeed();
            UpdatePosition();
            UpdatePredictedPosition();    
        }

        public virtual void OnStateChanged()
        {
        }

        public void OnTargetChanged(NUnitObject target)
        {
            Target = target;
        }

        protected virtual void UpdateDirection()
        {
            var direcion = Actor.Position.GetDirection(Destination);
            direcion.y = 0f;
            // The destination pull is scaled by speed before AvoidVector is added. For example, at
            // speed 3 heading +x with AvoidVector (0,0,3), and assuming GetDirection gives unit
            // length, the sum is (3,0,3), which normalizes to a 45° heading.
            MoveDirection = (direcion * MoveSpeed + AvoidVector).normalized;
        }

        protected virtual void UpdateSpeed()
        {
            MoveSpeed = Actor.MoveSpeed;
        }

        protected virtual void UpdatePosition()
        {
            Actor.MoveTowards(MoveDirection, MoveSpeed);
            Actor.LookAtFowardSmoothly(MoveDirection);
        }

        protected virtual void UpdatePredictedPosition()
        {
            PredictedPosition = GetPredictedPosition(NGameController.GameTickDelayTime);
        }

        /// <summary>
        /// Straight-line extrapolation: speed 2 over 0.5 s gives a point 1 unit along
        /// MoveDirection.
        /// </summary>
        public virtual Vector3 GetPredictedPosition(float argTime)
        {
            var moveDis = MoveSpeed * argTime;
            return Actor.Position + (MoveDirection * moveDis);
        }

        protected void InitRallyPoint()
        {
            TargetRallyPoint = NMapManager.SafeGetNextRallyPoint(BaseDirection, Actor.Position);
            // When no rally point is found, Destination keeps its previous value, which is zero
            // for a freshly built state.
            if (TargetRallyPoint == null)
                return;

            var offset = TargetRallyPoint.GetRallyPointOffset(BaseDirection, Actor.Position);
            Destination = TargetRallyPoint.Position + offset;
        }

        protected void UpdateRallyPoint()
        {
            // The next rally point is taken only once the actor is within 3 units of Destination;
            // farther away, the current target stands.
            if (Actor.Position.GetDistance(Destination) > 3f)
                return;

            TargetRallyPoint = NMapManager.SafeGetNextRallyPoint(BaseDirection, Actor.Position);
            if (TargetRallyPoint == null)
                return;

            var offset = TargetRallyPoint.GetRallyPointOffset(BaseDirection, Actor.Position);
            Destination = TargetRallyPoint.Position + offset;
        }
        
        protected void UpdateCollisionAvoidVectorVector()
        {
            // Throttled: the scan runs only once the tick reaches the value stored from
            // GetGameControlTick(0.2f) on the previous run.
            if (NGameController.GameControlTick < UpdateCollisionTickCount)
                return;

            UpdateCollisionTickCount = NGameController.GetGameControlTick(0.2f);

            // The throttle is armed before this check, so a unit that cannot move waits a full
            // interval and keeps its old AvoidVector.
            if (Actor.IsSelfMovable() == false)
                return;

            // A neighbour counts when it is within 1.5× the actor's radius, and adds its direction
            // weighted by overlap. For example, radius 1 gives a range of 1.5, and a neighbour of
            // radius 0.5 at distance 1.2 adds weight 1.5+0.5−1.2 = 0.8.
            const float HitRatio = 1.5f;
            var hitRadbaseRange = Actor.Radius * HitRatio;
            var avoidVector = Vector3.zero;

            foreach (var other in NFieldObjects.Instance.UnitObjects)
            {
                if (other == Actor)
                    continue;

                if (other.IsDeadOrDespawned)
                    continue;

                var distance = other.GetDistance(Actor);
                if (hitRadbaseRange < distance)
                    continue;

                var hitRadius = hitRadbaseRange + other.Radius - distance;
                var direction = other.GetDirection(Actor);
                avoidVector += direction * hitRadius;
            }

            if (avoidVector == Vector3.zero)
            {
                AvoidVector = Vector3.zero;
                return;
            }

            // The sum is clamped against BaseDirection. Beyond 150° it becomes BaseDirection
            // turned 150°; under 90° it becomes BaseDirection turned 90°; between the two it is
            // kept. The sign of the cross product's y picks which side to turn.
            var angle = Vector2.Angle(BaseDirection.ToVector2(), avoidVector.ToVector2());
            float clock = Vector3.Cross(BaseDirection, avoidVector).y;

            if (angle > 150f)
                avoidVector = (clock < 0) ? Quaternion.Euler(0f, -150f, 0f) * BaseDirection : Quaternion.Euler(0f, 150f, 0f) * BaseDirection;
            else if (angle < 90f)
                avoidVector = (clock < 0) ? Quaternion.Euler(0f, -90f, 0f) * BaseDirection : Quaternion.Euler(0f, 90f, 0f) * BaseDirection;

            const float SpeedScale = 1f;
            // A weak push is stretched to MoveSpeed (for example, 0.8 becomes 3 at speed 3), so it
            // can outweigh the destination term in UpdateDirection.
            var minMagnitude = MoveSpeed * SpeedScale;
            if (avoidVector.magnitude < minMagnitude)
                avoidVector = avoidVector.normalized * minMagnitude;

            AvoidVector = avoidVector;
        }
    }

}
