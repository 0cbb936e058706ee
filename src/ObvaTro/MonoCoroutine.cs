/*
 * Runs one coroutine at a time on this object, tracks whether it is running, and calls a finish
 * callback. StartCo wraps the routine in ManagedRoutine, which sets and clears the running flag
 * and calls the callback when the routine ends normally. StopCo cancels the routine and, when
 * asked, calls the stored copy of that callback. Disabling the object stops the routine without
 * calling the callback.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace ObvaTro
{
    public class MonoCoroutine : MonoBehaviour
    {
        /// <summary>
        /// 코루틴.
        /// </summary>
        private Coroutine m_coroutine   = null;
        /// <summary>
        /// 실행 상태.
        /// </summary>
        private bool m_isRunning        = false;

        private EventEx.Type m_onFinished;

        /// <summary>
        /// 실행중 상태.
        /// </summary>
        public bool isRunning
        {
            get { return m_isRunning; }
        }

        #region MonoBehaviour.
        /// <summary>
        /// 시작 처리.
        /// </summary>
        /// <param name="coroutine"></param>
        /// <returns></returns>
        public Coroutine StartCo(IEnumerator coroutine, EventEx.On onFinished = null)
        {
            if (isRunning == true)
            {
                DebugEmpty.LogErrorFormat("{1} is still running. failed StartCoroutine( {2} )", name, m_coroutine, coroutine);
                return null;
            }

            // StartCoroutine runs the wrapper up to its first yield before returning. If the inner
            // routine ends on its first step, the flag is already false and the callback has
            // already run, so null is returned.
            Coroutine compCo = StartCoroutine(ManagedRoutine(coroutine, onFinished));
            if (isRunning == true)
            {
                m_coroutine = compCo;

                // 완료 이벤트 추가.
                m_onFinished.Set(onFinished);
            }

            return m_coroutine;
        }

        /// <summary>
        /// 중단 처리.
        /// </summary>
        public void StopCo(bool bFinished = false)
        {
            if (m_coroutine != null)
            {
                StopCoroutine(m_coroutine);
                m_isRunning = false;
                m_coroutine = null;

                // 강제 종료시 완료 처리.
                if (bFinished == true)
                {
                    if (m_onFinished.Call())
                    {
                        m_onFinished.DeleteAll();
                    }
                }
            }
        }

        /// <summary>
        /// 코루틴 처리.
        /// </summary>
        /// <param name="coroutine"></param>
        /// <returns></returns>
        private IEnumerator ManagedRoutine(IEnumerator coroutine, EventEx.On onFinished)
        {
            m_isRunning = true;
            {
                // Values the inner routine yields are ignored, and each step waits exactly one
                // frame, so yield instructions such as WaitForSeconds do not delay it.
                while (coroutine.MoveNext())
                {
                    yield return null;
                }
            }
            m_isRunning = false;
            m_coroutine = null;

            if (onFinished != null)
            {
                onFinished();
            }
        }

        /// <summary>
        /// 비활성화 시 중단.
        /// </summary>
        private void OnDisable()
        {
            StopCo(false);
        }
        #endregion

        #region static
        /// <summary>
        /// 대기.
        /// </summary>
        /// <param name="seconds"></param>
        /// <returns></returns>
        public static IEnumerator CoWaitForSeconds(float seconds)
        {
            // Polls scaled time every frame. With seconds 2 at Time.time 10, it ends on the first
            // frame where Time.time reaches 12; a zero timeScale never ends it.
            float fEndWaitTime  = Time.time + seconds;
            while (fEndWaitTime > Time.time)
            {
                yield return null;
            }
        }

        /// <summary>
        /// 대기.
        /// </summary>
        /// <param name="seconds"></param>
        /// <returns></returns>
        public static IEnumerator CoWaitForUnscaledSeconds(float seconds)
        {
            // Same wait on unscaled time, so it still ends while timeScale is zero.
            float fEndWaitTime  = Time.unscaledTime + seconds;
            while (fEndWaitTime > Time.unscaledTime)
            {
                yield return null;
            }
        }
        #endregion
    }
}
