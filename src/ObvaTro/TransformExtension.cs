/*
 * Extension methods on Transform and RectTransform that set layers down a hierarchy, destroy
 * children, and animate position, scale, rotation and size. The animation methods are iterators
 * run as coroutines or stepped by another iterator. Each one interpolates from the value read at
 * start to the target by elapsed Time.time, yielding once per frame, and sets the target at once
 * when the duration is zero or less. Time.time is scaled, so a timeScale of 0 from a TimeManager
 * pause freezes them. A null transform ends an iterator at once.
 */
using UnityEngine;
using System.Collections;

namespace ObvaTro
{
    public static class TransformExtension
    {
        #region <<--------------- Layer related.. ---------------
        /// <summary>
        /// Depth-first: sets this object's layer, then every descendant's.
        /// </summary>
        public static void SetLayerRecursively(this Transform source, int argLayer)
        {
            if (source == null)
                return;

            source.gameObject.layer = argLayer;

            for (int i = 0; i < source.childCount; ++i)
            {
                var child = source.GetChild(i);
                SetLayerRecursively(child, argLayer);
            }
        }
        /// <summary>
        /// Changes every descendant but leaves the source's own layer as it is.
        /// </summary>
        public static void SetChildLayer(this Transform source, int argLayer)
        {
            if (source == null)
                return;

            for (int i = 0; i < source.childCount; ++i)
            {
                var child = source.GetChild(i);
                SetLayerRecursively(child, argLayer);
            }
        }
        #endregion ... Layer related..
        ///<summary>Destroy all child objects.
        ///</summary>
        public static void DestroyChildren(this Transform source)
        {
            if (source == null)
                return;

            // Runs from the last index down. Each child is detached at once, which lowers
            // childCount, while Destroy finishes at the end of the frame. Going backwards keeps
            // the remaining indices valid.
            for (int i = source.childCount - 1; i >= 0; --i)
            {
                var child = source.GetChild(i);

                child.SetParent(null);
                Object.Destroy(child.gameObject);
            }
        }
        #region <<---------------- Transform related ... ---------------
        public static IEnumerator CoMoveTo(this Transform transform, Vector3 destination, float speed)
        {
            if (transform == null)
                yield break;
            float duration = 0;
            // Turns speed into a duration. For example, a distance of 10 at speed 5 gives 2 s. A
            // speed of zero or less leaves the duration at 0, so the inner call sets the
            // destination at once.
            if (speed > 0)
            { duration = (transform.position - destination).magnitude / speed; }
            System.Collections.IEnumerator coMove = ObvaTro.TransformExtension.CoMoveFor(transform, destination, duration);
            // Steps the inner iterator and yields null each frame, so it keeps only the inner
            // coroutine's frame pacing.
            while (coMove.MoveNext())
                yield return null;
        }
        public static IEnumerator CoMoveFor(this Transform transform, Vector3 destination, float duration)
        {
            if (transform == null)
            { yield break; }
            if (duration <= 0.0f)
            {
                transform.position = destination;
                yield break;
            }
            Vector3 startPosition = transform.position;
            float startTime = Time.time;
            float progress = 0.0f;
            // The loop yields first, so the first move happens on the next frame.
            do
            {
                yield return null;

                // For example, a duration of 2 s with 0.5 s elapsed gives progress 0.25, a quarter
                // of the way.
                progress = Mathf.Clamp01((Time.time - startTime) / duration);
                transform.position = Vector3.Lerp(startPosition, destination, progress);
            } while (progress < 1.0f);

            // Sets the exact target after the loop, so rounding in the lerp leaves no leftover
            // offset.
            transform.position = destination;
        }
        public static IEnumerator CoMoveFor(this Transform transform, Transform destination, float duration)
        {
            if (transform == null || destination == null)
            {
                yield break;
            }
            System.Collections.IEnumerator coMove = ObvaTro.TransformExtension.CoMoveFor(transform, destination, duration, Vector3.zero);
            while (coMove.MoveNext())
            { yield return null; }
        }
        public static IEnumerator CoMoveFor(this Transform transform, Transform destination, float duration, Vector3 offset)
        {
            if (transform == null || destination == null)
            {
                yield break;
            }

            if (duration <= 0.0f)
            {
                transform.position = destination.position + offset;
                yield break;
            }

            Vector3 startPosition = transform.position;
            float startTime = Time.time;
            float progress = 0.0f;

            do
            {
                yield return null;

                progress = Mathf.Clamp01((Time.time - startTime) / duration);
                // The target is read again every frame, so the motion follows a destination that
                // is itself moving.
                transform.position = Vector3.Lerp(startPosition, destination.position + offset, progress);
            } while (progress < 1.0f);

            transform.position = destination.position + offset;
        }
        public static IEnumerator CoJumpFor(this Transform transform, Vector3 destination, JumpData jumpData)
        {
            if (transform == null)
            {
                yield break;
            }

            if (jumpData.duration <= 0.0f)
            {
                transform.position = destination;
                yield break;
            }

            Vector3 startPosition = transform.position;
            float gravity;
            // UtilPhysics returns an initial speed and gives back a gravity value, both computed
            // from jumpData and the displacement to the destination.
            Vector2 speed = UtilPhysics.GetThrowSpeed(jumpData, destination - startPosition, out gravity);

            float startTime = Time.time;
            float time = 0;

            do
            {
                yield return null;

                // Elapsed time is capped at the duration, so the last frame is evaluated exactly
                // at the duration and the loop ends. No separate final assignment follows.
                time = Mathf.Min(jumpData.duration, Time.time - startTime);
                Vector3 distanceThrow = UtilPhysics.GetThrowPosition(time, gravity, speed);
                // Each frame's position is the start plus the throw offset for the elapsed time.
                transform.position = startPosition + distanceThrow;
            } while (time < jumpData.duration);
        }
        #endregion ... Transform related.
        #region <<---------------- Scale related ... ---------------
        public static IEnumerator CoScaleFor(this Transform transform, float fScale, float duration)
        {
            // Uniform scale: the same factor on all three axes, passed to the Vector3 overload,
            // which also handles a null transform.
            System.Collections.IEnumerator coScale = ObvaTro.TransformExtension.CoScaleFor(transform, new Vector3(fScale, fScale, fScale), duration);
            while (coScale.MoveNext())
                yield return null;
        }
        public static IEnumerator CoScaleFor(this Transform transform, Vector3 destScale, float duration)
        {
            if (transform == null)
            {
                yield break;
            }
            if (duration <= 0.0f)
            {
                transform.localScale = destScale;
                yield break;
            }
            Vector3 startScale = transform.localScale;
            float startTime = Time.time;
            float progress = 0.0f;
            do
            {
                yield return null;
                progress = Mathf.Clamp01((Time.time - startTime) / duration);
                transform.localScale = Vector3.Lerp(startScale, destScale, progress);
            } while (progress < 1.0f);
            transform.localScale = destScale;
        }
        #endregion ... Scale related.
        #region <<---------------- Rotate related ... ---------------
        public static IEnumerator CoRotateFor(this Transform transform, Vector3 destRotation, float duration)
        {
            if (transform == null)
            {
                yield break;
            }
            if (duration <= 0.0f)
            {
                transform.localRotation = Quaternion.Euler(destRotation);
                yield break;
            }
            // Interpolates each Euler component on its own, from the start angles as adjusted by
            // MakeMinAngle. The path therefore follows the Euler values, not the shortest
            // rotation.
            Vector3 startRotation = transform.localRotation.eulerAngles.MakeMinAngle();
            float startTime = Time.time;
            float progress = 0.0f;
            do
            {
                yield return null;
                progress = Mathf.Clamp01((Time.time - startTime) / duration);
                transform.localRotation = Quaternion.Euler(Vector3.Lerp(startRotation, destRotation, progress));
            } while (progress < 1.0f);
            transform.localRotation = Quaternion.Euler(destRotation);
        }
        public static IEnumerator CoRotateFor(this Transform transform, Quaternion destRotation, float duration)
        {
            if (transform == null)
            {
                yield break;
            }
            if (duration <= 0.0f)
            {
                transform.localRotation = destRotation;
                yield break;
            }
            Quaternion startRotation = transform.localRotation;
            float startTime = Time.time;
            float progress = 0.0f;
            do
            {
                yield return null;

                progress = Mathf.Clamp01((Time.time - startTime) / duration);
                // Interpolates between the two rotations themselves, unlike the Euler overload,
                // and the final assignment sets the exact target.
                transform.localRotation = Quaternion.Lerp(startRotation, destRotation, progress);
            } while (progress < 1.0f);

            transform.localRotation = destRotation;
        }
        #endregion ... Rotate related.
        #region <<---------- Size related ... ----------

        /// <summary>
        /// The Vector3 target converts to Vector2 for sizeDelta, so its z value is dropped.
        /// </summary>
        public static IEnumerator CoSizingFor(this RectTransform transform, Vector3 destSize, float duration)
        {
            if (transform == null)
            {
                yield break;
            }

            if (duration <= 0.0f)
            {
                transform.sizeDelta = destSize;
                yield break;
            }

            Vector2 startSize = transform.sizeDelta;
            float startTime = Time.time;
            float progress = 0.0f;

            do
            {
                yield return null;
                progress = Mathf.Clamp01((Time.time - startTime) / duration);
                transform.sizeDelta = Vector2.Lerp(startSize, destSize, progress);
            } while (progress < 1.0f);

            transform.sizeDelta = destSize;
        }

        #endregion ... Size related
    }
}
