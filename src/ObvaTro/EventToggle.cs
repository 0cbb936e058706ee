using UnityEngine;

namespace ObvaTro
{
    /// <summary>
    /// Event Toggle Class 
    /// Editor Inspector GUI 파서 대상이기 때문에 직렬화 해야함.
    /// </summary>
    [System.Serializable]
    public struct EventToggle
    {
        #region Inspector
        // 화면 상태전환시 Event Call
        [SerializeField] UEventBool enabled;
        [SerializeField] UEventBool disabled;
        #endregion

        /// <summary>
        /// 토글 상태 전환하기, 
        /// </summary>
        public void Set(bool bOn)
        {
            // enabled always gets bOn and disabled gets its negation, so exactly one of them sees
            // true. enabled runs first.
            enabled.Invoke(bOn);
            disabled.Invoke(!bOn);
        }

        /// <summary>
        /// 현재 동기화 되어있는 상태가 true 의미
        /// </summary>
        /// <param name="bOn"></param>
        public void SetEnables(bool bOn)
        {
            enabled.Invoke(bOn);
        }
        
        /// <summary>
        /// 현재 동기화 되어있는 상태가 false 의미
        /// </summary>
        /// <param name="bOn"></param>
        public void SetDisables(bool bOn)
        {
            disabled.Invoke(bOn);
        }

    }

    /// <summary>
    /// A non-generic subclass lets Unity serialize the event and show it in the inspector.
    /// </summary>
    [System.Serializable]
    public class UEventBool : UnityEngine.Events.UnityEvent<bool> { }
}
