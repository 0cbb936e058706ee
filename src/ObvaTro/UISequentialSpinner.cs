/*
 * Moves a highlight around a list of items one item at a time, slowing down until it lands on a
 * chosen one. Spin requests full rounds plus the final index as a step count. Each frame, CoSpin
 * turns elapsed time into a floored step count, moves the selection marker whenever that count
 * grows and plays a tick sound. At the end it clears the selection, marks the item at step count
 * modulo item count as rewarded, plays the reward sound and calls the finish callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

namespace ObvaTro
{
    public class UISequentialSpinItem : MonoBehaviour
    {
        [SerializeField]
        protected GameObject m_objSelected;

        [SerializeField]
        protected GameObject m_objRewarded;

        public virtual void SetRewarded(bool bRewarded)
        {
            if (m_objRewarded != null)
            {
                m_objRewarded.SetActive(bRewarded);
            }
        }

        public virtual void SetSelected(bool bSelected)
        {
            if (m_objSelected != null)
            {
                m_objSelected.SetActive(bSelected);
            }
        }
    }

    public class UISequentialSpinner<T> : MonoCoroutine where T : UISequentialSpinItem
    {
        [SerializeField]
        private bool m_bUnscaledTime;

        [SerializeField]
        protected List<T> m_lstItems = new List<T>();

        [SerializeField]
        private int m_iMinSpinRound = 20;

        [SerializeField]
        private float m_fSpinDuration = 3f;

        [SerializeField]
        private float m_fSpinSpeed = 1f;

        [SerializeField]
        private SoundObject m_soundObject;

        [SerializeField]
        private AudioClip m_audioSelected;

        [SerializeField]
        private AudioClip m_audioRewarded;

        public float currentTime { get { return m_bUnscaledTime ? Time.unscaledTime : Time.time; } }


        /// <summary>
        /// Flooring turns the continuous distance into whole item steps; for example, 12.7 becomes
        /// 12.
        /// </summary>
        private static int GetSpinDistance(float fTime, float fAccel, float fSpeed)
        {
            float fDistance = UtilPhysics.GetAccelDistance(fTime, fAccel, fSpeed);
            return Mathf.FloorToInt(fDistance);
        }

        public void Spin(int iFinalIndex, EventEx.On onFinished)
        {
            StopCo(false);
            // Example: 10 items, 20 rounds and index 4 give 204 steps, and 204 % 10 lands on item
            // 4.
            StartCo(CoSpin(m_lstItems, m_fSpinDuration, m_fSpinSpeed, m_iMinSpinRound * m_lstItems.Count + iFinalIndex, onFinished));
        }

        public IEnumerator CoSpin(List<T> listRewards, float fDuration, float fSpeed, int iSpinCount, EventEx.On onFinished)
        {
            // A null or empty list ends the coroutine without calling onFinished.
            if (listRewards == null || listRewards.Count < 1)
            {
                yield break;
            }

            int iCurrentIndex = 0;

            if (fDuration > 0f)
            {
                float fStartTime = currentTime;
                float fEndTime = fStartTime + fDuration;

                float fAccel = -UtilPhysics.GetAccel(fSpeed, fDuration, iSpinCount);
                float fStartSpeed = UtilPhysics.GetAccelSpeed(fDuration, fAccel, iSpinCount);

                int iDistance = 0;
                while (fEndTime > currentTime)
                {
                    float fPastTime = currentTime - fStartTime;
                    // Abs keeps the step count non-negative, and only growth moves the marker, so
                    // a count that stalls or drops changes nothing.
                    int iNewDistance = Mathf.Abs(GetSpinDistance(fPastTime, fAccel, fStartSpeed));
                    if (iNewDistance > iDistance)
                    {
                        iDistance = iNewDistance;
                        listRewards[iCurrentIndex].SetSelected(false);
                        // If several steps pass in one frame, the marker jumps straight to the
                        // latest item and the tick sound plays once.
                        iCurrentIndex = iDistance % listRewards.Count;
                        listRewards[iCurrentIndex].SetSelected(true);
                        PlaySound(m_audioSelected);
                    }
                    yield return null;
                }
            }
            // With zero duration no step ran, so item 0 is cleared. The rewarded item comes from
            // the step count, not from where the marker last stopped, and this coroutine only ever
            // sets rewarded to true.
            listRewards[iCurrentIndex].SetSelected(false);
            iCurrentIndex = iSpinCount % listRewards.Count;
            listRewards[iCurrentIndex].SetRewarded(true);
            PlaySound(m_audioRewarded);

            if (onFinished != null)
            {
                onFinished();
            }
        }

        /// <summary>
        /// Nothing plays when either the clip or the sound object is missing.
        /// </summary>
        public void PlaySound(AudioClip audioClip)
        {
            if (audioClip == null)
            {
                return;
            }

            if (m_soundObject != null)
            {
                m_soundObject.PlayOnce(audioClip);
            }
        }
    }
}
