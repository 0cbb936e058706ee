/*
 * Scripted move of the actor to a fixed point over a given time, ending on arrival or when a step
 * is refused.
 */
using UnityEngine;


namespace FenbeTia
{
    public class MoveByAction : MoveBaseState
    {
        private bool _validate;


        public MoveByAction(NUnitObject actor, Vector3 destination, float durationSeconds)
        {
            Actor = actor;
            Destination = destination;
            // Speed is fixed up front as distance over time, so 6 units in 2 s gives 3;
            // durationSeconds must be positive for a finite speed.
            MoveSpeed = Vector3.Distance(Destination, Actor.Position) / durationSeconds;
            MoveDirection = actor.Position.GetDirection(Destination);
            
            StartTick = NGameController.GameControlTick;
            _validate = true;
            Actor.LookAtFowardSmoothly(MoveDirection);
        }
        
        public override MoveStateType Type => MoveStateType.Action;
        public override MovePriority Priority => MovePriority.Action;

        
        public override bool Validate()
        {
            return _validate && Actor.IsForceMovableCrowdControl && Actor.IsDeadOrDespawned == false;
        }

        /// <summary>
        /// Moves only along the direction set at creation, with no rally points, steering or
        /// avoidance.
        /// </summary>
        public override void OnUpdate()
        {
            UpdatePosition();
            UpdatePredictedPosition();
        }

        protected override void UpdatePosition()
        {
            var distance = Actor.Position.GetDistance(Destination);
            // This is one fixed step's travel. When it exceeds the remaining distance, the actor
            // is placed on Destination and the state ends; at speed 3 and a 0.02 s step, that
            // happens within 0.06 units.
            var widthDistance = MoveSpeed * Time.fixedDeltaTime;
            if (widthDistance > distance)
            {
                Actor.MoveTo(Destination);
                _validate = false;
                return;
            }

            // A refused move also ends the state.
            if (Actor.MoveTowards(MoveDirection, MoveSpeed) == false)
            {
                _validate = false;
                return;                
            }
        }

        public override Vector3 GetPredictedPosition(float argTime)
        {
            var widthDistance = MoveSpeed * argTime;
            var distance = Actor.Position.GetDistance(Destination);
            // The extrapolation is clamped so it never goes past Destination.
            if (widthDistance < distance)
                return Actor.Position + MoveDirection * widthDistance;

            return Destination;
        }
    }
}
