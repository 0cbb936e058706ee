/*
 * Knock-back driven by a DOTween tween rather than per-frame updates. The constructor starts a
 * jump or straight move to the map contact point, and the state ends when the tween completes or
 * is killed on replacement.
 */
using DG.Tweening;
using UnityEngine;


namespace FenbeTia
{
    public class MoveByKnockBack : MoveBaseState
    {
        private bool _validate;

        private readonly Sequence _sequence;


        public MoveByKnockBack(NUnitObject actor, Vector3 destination, float durationSeconds, float height)
        {
            Actor = actor;
            _validate = true;
            // The end point comes from the map contact query, not the raw destination; speed is
            // only recorded, computed from that distance over durationSeconds.
            var knockBackPos = NMapManager.SafeGetContactPosition(Actor.Position, destination);
            MoveSpeed = Vector3.Distance(knockBackPos, Actor.Position) / durationSeconds;

            // A positive height makes a single arc jump, while zero or a negative value slides in
            // a straight line.
            if (height > 0f)
            {
                _sequence = Actor.Tf.DOJump(knockBackPos, height, 1, durationSeconds)
                    .SetEase(Ease.InOutSine)
                    .Play()
                    .OnComplete(() => { _validate = false; });
            }
            else
            {
                _sequence = DOTween.Sequence()
                    .Append(Actor.Tf.DOMove(knockBackPos, durationSeconds))
                    .Play()
                    .OnComplete(() => { _validate = false; });
            }

            // The actor turns to face opposite the push; this is skipped when that direction comes
            // back zero.
            var forward = -actor.Position.GetDirection(destination);
            if (forward != Vector3.zero)
            {
                Actor.LookAtFowardSmoothly(forward);
            }

            // Prediction reports the requested destination, not the contact point the tween ends
            // at.
            PredictedPosition = destination;
            StartTick = NGameController.GameControlTick;
        }

        public override MoveStateType Type => MoveStateType.KnockBack;
        public override MovePriority Priority => MovePriority.Forced;

        /// <summary>
        /// Stops the tween when another state replaces this one.
        /// </summary>
        public override void OnStateChanged()
        {
            _sequence.Kill();
        }

        public override bool Validate()
        {
            return _validate;
        }

        /// <summary>
        /// Nothing runs per frame, because the tween moves the transform.
        /// </summary>
        public override void OnUpdate()
        {
        }
    }
}
