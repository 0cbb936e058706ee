/*
 * Holds one unit's current movement state and arbitrates changes to it. TryChangeState builds the
 * requested state and refuses it when the current state has higher priority. Otherwise it reports
 * the type change to the actor, lets the old state clean up, and swaps the new one in. The owner
 * calls ValidateState to drop finished states and OnUpdateState to advance the current one. While
 * no state is set, the read-only properties fall back to zero or the actor's position.
 */
using System;
using DG.Tweening;
using UnityEngine;
using ObvaTro;
using Object = UnityEngine.Object;


namespace FenbeTia
{
    public class MoveSystem
    {
        public MoveStateType StateType => _state?.Type ?? MoveStateType.None;
        protected Vector3 BaseDirection => _state?.BaseDirection ?? Vector3.zero;
        public Vector3 MoveDirection => _state?.MoveDirection ?? Vector3.zero;
        public Vector3 Destination => _state?.Destination ?? _actor.Position;
        public float MoveSpeed => _state?.MoveSpeed ?? 0f;
        /// <summary>
        /// Elapsed ticks times the fixed step, so 50 ticks at 0.02 s gives 1 s.
        /// </summary>
        public float StateDuration => _state != null ? (NGameController.GameControlTick - _state.StartTick) * Time.fixedDeltaTime : 0f;
        public Vector3 PredictedPosition => _state?.PredictedPosition ?? _actor.Position;
        
        private readonly NUnitObject _actor;
        private MoveBaseState _state;


        public MoveSystem(NUnitObject actor)
        {
            _actor = actor;
        }

        public Vector3 GetPredicatedPosition(float argTime)
        {
            if (_state == null)
                return _actor.Position;

            // Revise moves always report their end point, whatever argTime is.
            if (_state.Type == MoveStateType.ReviseAction)
                return Destination;

            return _state.GetPredictedPosition(argTime);
        }

        /// <summary>
        /// Lets the state clean up (a knock-back stops its tween) without notifying the actor.
        /// </summary>
        public void Reset()
        {
            _state?.OnStateChanged();
            _state = null;
        }
        
        public bool TryChangeState(MoveStateType stateType, NUnitObject target = null, Vector3? destination = null, float durationSeconds = 0f, float height = 0f)
        {
            MoveBaseState state = null;

            switch (stateType)
            {
                case MoveStateType.TeamFoward:
                    state = new MoveToTeamForwardState(_actor);
                    break;

                case MoveStateType.Stay:
                    state = new StayState(_actor);
                    break;

                case MoveStateType.Target:
                    state = new MoveToTargetState(_actor, target);
                    break;

                case MoveStateType.Fear:
                    state = new MoveByFearState(_actor);
                    break;

                case MoveStateType.Charge:
                    state = new MoveByChargeState(_actor);
                    break;

                case MoveStateType.Retreat:
                    state = new MoveByRetreatState(_actor);
                    break;

                case MoveStateType.Confused:
                    state = new MoveByConfusedState(_actor);
                    break;

                case MoveStateType.ReviseAction:
                    // ReviseAction, Action and KnockBack need a destination; a null value throws
                    // InvalidOperationException from .Value.
                    state = new MoveByReviseAction(_actor, destination.Value);
                    break;

                case MoveStateType.Action:
                    // MoveByAction turns the unit as it is made, so one that would be refused is not made.
                    if (_state != null && _state.Priority > MovePriority.Action)
                        return false;
                    state = new MoveByAction(_actor, destination.Value, durationSeconds);
                    break;

                case MoveStateType.KnockBack:
                    state = new MoveByKnockBack(_actor, destination.Value, durationSeconds, height);
                    break;

                case MoveStateType.SpawnPosition:
                    state = new MoveToSpawnPosition(_actor);
                    break;

                // Any other type, None included, is logged and refused.
                default:
                    DebugEmpty.LogErrorFormat("TryChangeState() MoveStateType does not exist. State={0}", stateType);
                    return false;
            }

            // Equal priority replaces the current state. The new state is already constructed at
            // this point, so its constructor effects, such as a knock-back tween starting, have
            // taken place before it is refused.
            if (_state != null && _state.Priority > state.Priority)
            {
                return false;
            }

            var preStateType = _state?.Type ?? MoveStateType.None;
            // This compares the requested type with the old state's reported Type, and some states
            // report a different Type. For example, MoveByConfusedState reports TeamFoward, so
            // requesting Confused again still notifies TeamFoward → Confused.
            if (preStateType != stateType)
            {
                _actor.OnMoveStateChanged(preStateType, stateType);
            }

            // The old state's cleanup runs after the notification and before the swap.
            _state?.OnStateChanged();
            _state = state;

            return true;
        }

        public bool ValidateState()
        {
            if (_state == null)
                return false;

            // An invalid state is dropped with a None notification but without OnStateChanged.
            if (_state.Validate() == false)
            {
                _actor.OnMoveStateChanged(_state.Type, MoveStateType.None);
                _state = null;
                return false;
            }

            return true;
        }

        public void OnTargetChanged(NUnitObject newTarget)
        {
            if (_state == null)
                return;

            _state.OnTargetChanged(newTarget);
        }

        public void OnUpdateState()
        {
            _state?.OnUpdate();
        }
    }

}
