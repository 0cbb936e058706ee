/*
 * Serializable jump setting that pairs a power with a duration in seconds. It is set in the
 * constructor or inspector and read by TransformExtension.CoJumpFor.
 */
using UnityEngine;

namespace ObvaTro
{
    [System.Serializable]
    public struct JumpData
    {
        [SerializeField]
        private float m_fPower;
        [SerializeField]
        private float m_fDuration;

        public JumpData(float fPower, float fDuration)
        {
            m_fPower = fPower;
            m_fDuration = fDuration;
        }

        public float power => m_fPower;
        public float duration => m_fDuration;
    };
}
