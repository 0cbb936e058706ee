using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;

namespace ObvaTro
{
    /// <summary>
    /// 가상 스틱 구현
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class VirtualPad : MonoBehaviour
        , IDragHandler
        , IPointerUpHandler
        , IPointerDownHandler
    {
        /// <summary>
        /// 터치 영역.
        /// </summary>
        [SerializeField]
        private RectTransform   m_tranTouchArea = default(RectTransform);
        /// <summary>
        /// 스틱 위치.
        /// </summary>
        [SerializeField]
        private RectTransform   m_tranStick     = default(RectTransform);

        /// <summary>
        /// 터치 영역 크기.
        /// </summary>
        private Vector2 m_vecTouchAreaSize      = Vector2.zero;
        /// <summary>
        /// 입력 값.
        /// </summary>
        private Vector3 m_vecInput              = Vector3.zero;

        /// <summary>
        /// 입력 값.
        /// </summary>
        public Vector3 input
        {
            get { return m_vecInput; }
        }

        #region Methods.

        #region MonoBehaviour
        /// <summary>
        /// 초기화.
        /// </summary>
        private void Start()
        {
            // When no touch area is assigned, this object's own Image rect is used.
            // RequireComponent guarantees that the Image exists.
            if(m_tranTouchArea == null)
            {
                // 없는 경우 외부에서 설정 안한 경우 인스펙터를 이용하도록 유도하자.
                m_tranTouchArea     = GetComponent<Image>().rectTransform;
            }

            // The size is cached once here, so a later resize of the touch area is not seen by the
            // normalisation in OnDrag.
            m_vecTouchAreaSize      = m_tranTouchArea.sizeDelta;
        }
        #endregion

        #region Implemented
        /// <summary>
        /// 드래그 설정.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            Vector2 posInput;
            // This returns false when the screen point cannot be mapped onto the rectangle's
            // plane. The event is then dropped and the previous input stays as it was.
            if(RectTransformUtility.ScreenPointToLocalPointInRectangle(m_tranTouchArea, eventData.position, eventData.pressEventCamera, out posInput) == false)
            {
                // i. local 좌표 구하기.
                return;
            }

            // ii. 정규화.
            posInput.x  = posInput.x / m_vecTouchAreaSize.x * 2f - 1f;
            // This maps local coordinates to -1..1 only when they run from 0 to size, as with a
            // bottom-left pivot. Example: width 200 and x 150 give 150/200*2-1 = 0.5.
            posInput.y  = posInput.y / m_vecTouchAreaSize.y * 2f - 1f;

            SetInput(posInput);
        }

        /// <summary>
        /// 초기화.
        /// </summary>
        public void OnPointerUp(PointerEventData eventData)
        {
            // Releasing the pointer recentres the stick and zeroes the input.
            SetInput(Vector2.zero);
        }

        /// <summary>
        /// 누름 처리.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            // A press is handled like a drag, so the stick jumps to the touch point at once.
            OnDrag(eventData);
        }
        #endregion

        /// <summary>
        /// 스틱위치, 데이터 갱신.
        /// </summary>
        /// <param name="posInput"></param>
        private void SetInput(Vector2 posInput)
        {
            ////////////////////////////////////////////////////////
            // i. 최대 입력 길이 보정.
            if(posInput.sqrMagnitude > 1f)
            {
                // Input is clamped to the unit circle so a diagonal push is no longer than a
                // straight one. For example, (1,1) becomes about (0.707,0.707).
                posInput.Normalize();
            }

            m_vecInput  = posInput;

            ////////////////////////////////////////////////////////
            // ii. 조이스틱 이동 값 갱신.
            if(m_tranStick != null)
            {
                // The stick travels at most a third of the area size. For example, a 300x300 area
                // puts full right input at x=100.
                Vector2 vecStickPos     = m_vecTouchAreaSize / 3f;
                m_tranStick.anchoredPosition = new Vector3(posInput.x * vecStickPos.x, posInput.y * vecStickPos.y);
            }
        }
        #endregion
    }
}
