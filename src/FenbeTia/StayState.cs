/*
 * Move state that keeps a unit in place. The predicted position is pinned to where the unit stood
 * at construction, and OnUpdate does nothing. It stays valid while the target is in attack range
 * and the unit is neither dead nor despawned.
 */
using UnityEngine;

namespace FenbeTia
{
    public class StayState : MoveBaseState
    {
        public StayState(NUnitObject actor)
        {
            Actor = actor;
            PredictedPosition = actor.Position;
            StartTick = NGameController.GameControlTick;
        }

        public override MoveStateType Type
        {
            get { return MoveStateType.Stay; }
        }

        public override MovePriority Priority
        {
            get { return MovePriority.None; }
        }

        public override bool Validate()
        {
            return Actor.IsTargetInAttackRange && !Actor.IsDeadOrDespawned;
        }

        public override void OnUpdate()
        {
        }
    }
}
