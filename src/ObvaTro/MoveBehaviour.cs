/*
 * Tweens its own transform's position, scale and rotation, and each kind has its own MonoCoroutine
 * slot. Every request first stops that slot's current coroutine through SafeStopCo and then starts
 * the new tween on the same component. The tweens come from the transform's CoMoveFor, CoScaleFor
 * and CoRotateFor extensions.
 */
using UnityEngine;

namespace ObvaTro
{
    public class MoveBehaviour : CachedMonoBehaviour
    {
        /// <summary>
        /// Each slot stays null until its first start or stop adds the component.
        /// </summary>
        MonoCoroutine m_coMove;
        MonoCoroutine m_coScale;
        MonoCoroutine m_coRotate;

        /// <summary>
        /// Reads false before any move has started, because IsRunning accepts a null slot.
        /// </summary>
        public bool isMoving { get { return m_coMove.IsRunning(); } }

        void StopMove()
        {
            // The private stops pass the default bFinished of false, while the restarts below pass
            // true before starting the next tween.
            this.SafeStopCo(ref m_coMove);
        }

        public void MoveFor(Vector3 posDest, float fDuration, EventEx.On onFinished = null)
        {
            this.SafeStopCo(ref m_coMove, true);
            this.SafeStartCo(ref m_coMove, transform.CoMoveFor(posDest, fDuration), onFinished);
        }
        public void MoveFor(Transform tranDest, float fDuration, EventEx.On onFinished = null)
        {
            this.SafeStopCo(ref m_coMove, true);
            this.SafeStartCo(ref m_coMove, transform.CoMoveFor(tranDest, fDuration), onFinished);
        }
        public void MoveFor(Transform tranDest, Vector3 offset, float fDuration, EventEx.On onFinished = null)
        {
            this.SafeStopCo(ref m_coMove, true);
            this.SafeStartCo(ref m_coMove, transform.CoMoveFor(tranDest, fDuration, offset), onFinished);
        }


        void StopScale()
        {
            this.SafeStopCo(ref m_coScale);
        }

        public void ScaleFor(float fScale, float fDuration, EventEx.On onFinished = null)
        {
            this.SafeStopCo(ref m_coScale, true);
            this.SafeStartCo(ref m_coScale, transform.CoScaleFor(fScale, fDuration), onFinished);
        }

        void StopRotate()
        {
            this.SafeStopCo(ref m_coRotate);
        }

        public void RotateFor(Vector3 vRotate, float fDuration, EventEx.On onFinished = null)
        {
            this.SafeStopCo(ref m_coRotate, true);
            this.SafeStartCo(ref m_coRotate, transform.CoRotateFor(vRotate, fDuration), onFinished);
        }
        public void RotateFor(Quaternion argRotate, float fDuration, EventEx.On onFinished = null)
        {
            this.SafeStopCo(ref m_coRotate, true);
            this.SafeStartCo(ref m_coRotate, transform.CoRotateFor(argRotate, fDuration), onFinished);
        }

    }
}
