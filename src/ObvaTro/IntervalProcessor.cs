using UnityEngine;
using UnityEngine.Events;

namespace ObvaTro
{
    /// <summary>
    /// 주기마다 처리하는 하는 핸들러.
    /// </summary>
    public class IntervalProcessor : MonoBehaviour
    {
        ////////////////////////////////////////////////////////
        // i. 인스펙터.
        /// <summary>
        /// 실시간 처리 여부.
        /// </summary>
        /// <remarks>예: 게임 일시정지 상황에서 처리해도 되는지.</remarks>
        [SerializeField]
        private bool    m_bRealtime     = false;
        /// <summary>
        /// 갱신 주기 (초단위).
        /// </summary>
        [SerializeField]
        private float   m_fInterval     = 0.5f;

        /// <summary>
        /// 갱신 처리.
        /// </summary>
        [SerializeField]
        private UnityEvent  m_eventProcessors   = new UnityEvent();

        /// <summary>
        /// 다음 갱신 시간.
        /// </summary>
        private float   m_fNextUpdateTime       = float.MinValue;

        /// <summary>
        /// 갱신 주기 (초단위).
        /// </summary>
        public float interval
        {
            get { return m_fInterval; }
            set { m_fInterval = value; }
        }

        /// <summary>
        /// 실시간 갱신 여부.
        /// </summary>
        public bool isRealtime
        {
            get { return m_bRealtime; }
            // The stored next time is kept when the clock changes, although it was computed on the
            // other clock.
            set { m_bRealtime = value; }
        }

        /// <summary>
        /// 현재 시간.
        /// </summary>
        private float currentTime
        {
            // Realtime mode uses realtimeSinceStartup, which keeps advancing while Time.timeScale
            // is 0. Otherwise scaled game time is used.
            get { return (m_bRealtime) ? Time.realtimeSinceStartup : Time.time; }
        }

        /// <summary>
        /// 갱신 시간인지.
        /// </summary>
        public bool isUpdateTime
        {
            get
            {
                // Reading this property has a side effect, because a true result schedules the
                // next tick. Read it only once per check. The first read is always true, since the
                // start value is float.MinValue.
                if (m_fNextUpdateTime > currentTime)
                {
                    return false;
                }

                // The next tick is measured from this read, not from the previous due time, so
                // late frames push later ticks back. Example: interval 0.5 and a read at 1.03 give
                // the next tick at 1.53.
                m_fNextUpdateTime   = currentTime + m_fInterval;

                return true;
            }
        }

        #region Methods.
        #region MonoBehaviour
        /// <summary>
        /// 처리 행동 추가.
        /// </summary>
        /// <param name="action"></param>
        public void AddProcessor(UnityAction action)
        {
            // A null action is ignored rather than registered.
            if(action == null)
            {
                return;
            }

            m_eventProcessors.AddListener(action);
        }

        /// <summary>
        /// 처리 행동 제거.
        /// </summary>
        public void RemoveProcessor(UnityAction action)
        {
            m_eventProcessors.RemoveListener(action);
        }

        /// <summary>
        /// 처리 행동 제거.
        /// </summary>
        public void ClearProcessor()
        {
            m_eventProcessors.RemoveAllListeners();
        }
        #endregion

        #region MonoBehaviour
        /// <summary>
        /// 주기적인 호출.
        /// </summary>
        private void Update()
        {
            // The null check comes first and short-circuits, so when the event is null the
            // schedule does not advance.
            if(m_eventProcessors == null || isUpdateTime == false)
            {
                // 갱신 시간이 아닌 경우.
                return;
            }

            m_eventProcessors.Invoke();
        }
        #endregion
        #endregion

        #region static
        /// <summary>
        /// Each call adds another component, so repeated calls stack processors on the same object.
        /// A null object returns null, and null entries in argActions are skipped.
        /// </summary>
        public static IntervalProcessor CreateProcessor(GameObject argObject, float argInterval, params UnityAction[] argActions)
        {
            if(argObject == null)
            {
                return null;
            }

            IntervalProcessor compInterval  = argObject.AddComponent<IntervalProcessor>();
            compInterval.interval           = argInterval;

            if (argActions != null)
            {
                for (int i = 0; i < argActions.Length; i++)
                {
                    compInterval.AddProcessor(argActions[i]);
                }
            }

            return compInterval;
        }
        #endregion
    }
}
