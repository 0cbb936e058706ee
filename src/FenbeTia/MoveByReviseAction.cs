/*
 * Short corrective slide of the actor to a given point at a fixed 2 units per second, ending on
 * arrival or when a step is refused.
 */
using UnityEngine;


namespace FenbeTia
{
    public class MoveByReviseAction : MoveBaseState
    {
        private bool _validate;
        

        public MoveByReviseAction(NUnitObject actor, Vector3 destination)
        {
            Actor = actor;
            MoveDirection = actor.Position.GetDirection(destination);
            StartTick = NGameController.GameControlTick;
            MoveSpeed = 2f;

            _validate = true;

            Destination = destination;
            // The prediction is the destination from the start and is never refreshed, since
            // OnUpdate skips UpdatePredictedPosition.
            PredictedPosition = destination;
        }
        
        public override MoveStateType Type => MoveStateType.ReviseAction;
        public override MovePriority Priority => MovePriority.None;

        public override bool Validate()
        {
            return _validate && Actor.IsDeadOrDespawned == false;
        }

        public override void OnUpdate()
        {
            UpdatePosition();
        }

        protected override void UpdatePosition()
        {
            var distance = Actor.Position.GetDistance(Destination);
            // At speed 2 and a 0.02 s fixed step, the actor snaps to Destination once within 0.04
            // units.
            var widthDistance = MoveSpeed * Time.fixedDeltaTime;
            if (widthDistance > distance)
            {
                Actor.MoveTo(Destination);
                _validate = false;
                return;
            }

            // The state stays alive only while MoveTowards succeeds.
            _validate = Actor.MoveTowards(MoveDirection, MoveSpeed);
        }
    }
}
