/*
 * A singleton that copies Application.internetReachability into the static currentStatus. It
 * samples once in Awake and then on an interval run by an IntervalProcessor added in Start;
 * CheckNetworkConnection reads only that cached value.
 */
using UnityEngine;
using UnityEngine.Events;

namespace ObvaTro
{
    public class NetworkStatus : MonoSingleton<NetworkStatus>
    {
        static public EventEx.Type onNetworkConnectionCheckingFailed = new EventEx.Type();

        static public EventEx.Value<NetworkReachability> currentStatus = new EventEx.Value<NetworkReachability>();

        [SerializeField] float checkStatusInterval = 0.5f;
        IntervalProcessor m_intervalProcessor;

        void UpdateNetworkStatus()
        {
            currentStatus.value = Application.internetReachability;
        }

        static public bool CheckNetworkConnection(bool argNotice = false)
        {
            // Only NotReachable fails, so carrier data and local network both count as connected;
            // the failure event fires only when argNotice is true.
            if (currentStatus.value == NetworkReachability.NotReachable)
            {
                if (argNotice)
                    onNetworkConnectionCheckingFailed.Call();
                return false;
            }
            return true;
        }

        void Awake()
        {
            UpdateNetworkStatus();
        }

        void Start()
        {
            m_intervalProcessor = gameObject.AddComponent<IntervalProcessor>();
            // The interval is read once here, so changing checkStatusInterval afterwards does not
            // reach the processor.
            m_intervalProcessor.interval = checkStatusInterval;
            m_intervalProcessor.isRealtime = true;
            m_intervalProcessor.AddProcessor(UpdateNetworkStatus);
        }
    }
}
