/*
 * Scrolls a content RectTransform inside a mask so a given item ends up at a chosen fraction of
 * the visible area, animated over a short time. SetScrollPosition records the target and starts a
 * coroutine. The coroutine waits for the end of the frame, converts the item's anchored position
 * to a clamped content position and lerps toward it. The target stays stored until an animated
 * scroll finishes, so if the object was inactive, OnEnable or Start launches the scroll again.
 */
using UnityEngine;
using System.Collections;

namespace ObvaTro
{
    public class UIScrollSetter : MonoBehaviour
    {
        [SerializeField]
        private UnityEngine.RectTransform m_transContents;

        [SerializeField]
        private UnityEngine.RectTransform m_transMask;

        [SerializeField]
        private float m_fScrollDuration = 0.5f;

        [SerializeField]
        private RectTransform.Axis m_axis = RectTransform.Axis.Vertical;

        [SerializeField, Range(0f, 1f)]
        private float m_fScrollCenter = 0.5f;

        private Coroutine m_coScroll;
        private RectTransform m_transScrollTarget;



        private Vector2 GetContentsPosition()
        {
            if (m_transContents == null)
            {
                return Vector2.zero;
            }

            return m_transContents.anchoredPosition;
        }

        private Vector2 GetContentsItemPosition(Vector2 position)
        {
            if (m_transContents == null || m_transMask == null)
            {
                return Vector2.zero;
            }

            // Only the scroll axis uses m_fScrollCenter; the other axis centres on 0.5 before
            // clamping.
            float fX = GetPosition(position.x, m_axis == RectTransform.Axis.Horizontal ? m_fScrollCenter : 0.5f,
                                   m_transMask.rect.width, m_transContents.sizeDelta.x);
            float fY = GetPosition(position.y, m_axis == RectTransform.Axis.Vertical ? m_fScrollCenter : 0.5f,
                                   m_transMask.rect.height, m_transContents.sizeDelta.y);

            // Items further right have larger x, so the content must move to negative x to reach
            // them; vertical results stay positive because content moves up to show lower items.
            if(m_axis == RectTransform.Axis.Horizontal)
            {
                fX = -fX;
            }

            return new Vector2(fX, fY);
        }

        /// <summary>
        /// Example: item at -700, centre 0.5, mask 400 and contents 1000 give an offset of 200 and
        /// a limit of 600, so 700 - 200 = 500. The sign of argPos is dropped so items with negative
        /// y work.
        /// </summary>
        private static float GetPosition(float argPos, float argScrollCenter, float argMaskSize, float argContentsSize)
        {
            if (argPos < 0f)
            {
                argPos = -argPos;
            }

            float fOffset = argMaskSize * Mathf.Clamp01(argScrollCenter);
            float fLimitMax = Mathf.Max(0f, argContentsSize - argMaskSize);
            return Mathf.Clamp(argPos - fOffset, 0f, fLimitMax);
        }

        private void SetContentsPosition(Vector2 position)
        {
            m_transContents.anchoredPosition = position;
        }

        public void SetScrollPosition(RectTransform transItem)
        {
            // A running scroll is stopped before a new one starts, so two coroutines never write
            // the position at the same time.
            if (m_coScroll != null)
            {
                StopCoroutine(m_coScroll);
                m_coScroll = null;
                m_transScrollTarget = null;
            }

            m_transScrollTarget = transItem;

            // While inactive, the target is only remembered; OnEnable picks it up later.
            if (isActiveAndEnabled == false)
            {
                return;
            }

            m_coScroll = StartCoroutine(CoScrollPosition(transItem, m_fScrollDuration));
        }

        private IEnumerator CoScrollPosition(RectTransform transItem, float fDuration)
        {
            // Waiting for the end of the frame means the positions and sizes read below reflect
            // this frame's layout.
            yield return new WaitForEndOfFrame();

            Vector2 startPosition = GetContentsPosition();
            Vector2 endPosition = Vector2.zero;
            if (transItem != null)
            {
                endPosition = GetContentsItemPosition(transItem.anchoredPosition);
            }

            if (fDuration <= 0f)
            {
                SetContentsPosition(endPosition);
                yield break;
            }

            float fPastTime = 0f;
            while (fPastTime < fDuration)
            {
                yield return null;
                // Time.deltaTime is scaled time, so a time scale of zero freezes the scroll.
                fPastTime += Time.deltaTime;
                float fProgress = Mathf.Clamp01(fPastTime / fDuration);
                SetContentsPosition(Vector2.Lerp(startPosition, endPosition, fProgress));
            }
            m_transScrollTarget = null;
        }

        private void OnEnable()
        {
            if (m_transScrollTarget != null)
            {
                SetScrollPosition(m_transScrollTarget);
            }
        }

        private void Start()
        {
            if (m_transScrollTarget != null)
            {
                SetScrollPosition(m_transScrollTarget);
            }
        }
    }
}
