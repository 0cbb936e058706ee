/*
 * Spins a wheel of items so it stops on a chosen slot, slowing down as it nears the target angle.
 * Each UIRotationalSpinItem places itself at its slot angle by index. Spin turns the whole spinner
 * transform through a step count made of full rounds plus the final index. A coroutine sets the
 * rotation from elapsed time every frame, then snaps to the exact angle and calls the finish
 * callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ObvaTro
{
    public class UIRotationalSpinItem : CachedMonoBehaviour
    {
        public virtual void Initialize(int newIndex, float newRotUnit)
        {
            // Item i sits at -i units, so turning the spinner by +i units brings it to 0 degrees;
            // with a 45-degree unit, item 2 sits at -90 and reaches 0 after a 90-degree turn.
            transform.localRotation = Quaternion.Euler(0, 0, newIndex * -newRotUnit);
        }
    }

    public class UIRotationalSpinner<T> : MonoCoroutine where T : UIRotationalSpinItem
    {
        [SerializeField]
        private bool m_bUnscaledTime;

        [SerializeField]
        protected Transform m_transSpinner;

        [SerializeField]
        protected List<T> m_lstItems = new List<T>();

        [SerializeField]
        private int m_iMinSpinRound = 20;

        [SerializeField]
        private float m_fSpinDuration = 3f;

        [SerializeField]
        private float m_fSpinSpeed = 1f;

        public float currentTime { get { return m_bUnscaledTime ? Time.unscaledTime : Time.time; } }


        private static float GetSpinDistance(float fTime, float fAccel, float fSpeed)
        {
            return UtilPhysics.GetAccelDistance(fTime, fAccel, fSpeed);
        }

        public void Spin(int iFinalIndex, EventEx.On onFinished)
        {
            StopCo(false);
            // Example: 8 items, 20 rounds and final index 3 give 163 steps, which is 20 full turns
            // plus 3 slots.
            StartCo(CoSpin(m_lstItems, m_fSpinDuration, m_fSpinSpeed, m_iMinSpinRound * m_lstItems.Count + iFinalIndex, onFinished));
        }

        public IEnumerator CoSpin(List<T> listRewards, float fDuration, float fSpeed, int iSpinCount, EventEx.On onFinished)
        {
            if (listRewards != null && listRewards.Count > 1)
            {
                // The slot size is computed from m_lstItems even when a different list is passed
                // in.
                float fSpinUnit = 360f / m_lstItems.Count;
                float fSpinRotation = iSpinCount * fSpinUnit;

                if (fDuration > 0f)
                {
                    float fStartTime = currentTime;
                    float fEndTime = fStartTime + fDuration;

                    // The deceleration and start speed come from UtilPhysics, using the duration,
                    // the total angle and fSpeed.
                    float fAccel = -UtilPhysics.GetAccel(fSpeed, fDuration, fSpinRotation);
                    float fStartSpeed = UtilPhysics.GetAccelSpeed(fDuration, fAccel, fSpinRotation);

                    while (fEndTime > currentTime)
                    {
                        float fPastTime = currentTime - fStartTime;
                        m_transSpinner.localRotation = Quaternion.Euler(0, 0, GetSpinDistance(fPastTime, fAccel, fStartSpeed));
                        yield return null;
                    }
                }

                // The final snap sets the exact target angle whatever the last frame reached.
                // Lists of one item or none skip straight to the callback.
                m_transSpinner.localRotation = Quaternion.Euler(0, 0, fSpinRotation);
            }
            
            if (onFinished != null)
            {
                onFinished();
            }
        }
    }
}
