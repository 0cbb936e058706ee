using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ObvaTro
{
    /// <summary>
    /// Camera Look 스크립트.
    /// </summary>
    public class ScreenLook : MonoBehaviour
        , IDragHandler
        , IPointerUpHandler
        , IPointerDownHandler
    {
        /// <summary>
        /// 입력 감도.
        /// </summary>
        [SerializeField]
        private Vector2 Sensitivity = Vector2.one;

        /// <summary>
        /// 터치 입력 방향 값 반환.
        /// </summary>
        /// <param name="posInput"></param>
        /// <returns></returns>
        private Vector2 ApplySensitivity(Vector2 posInput)
        {
            // The delta is scaled per axis. Example: sensitivity (2,0.5) and delta (10,10) give
            // (20,5).
            return new Vector2(posInput.x * Sensitivity.x, posInput.y * Sensitivity.y);
        }

        /// <summary>
        /// 드래그 처리.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            // The delta is the pointer movement in pixels since the previous event.
            SetInput(eventData.delta);
        }

        /// <summary>
        /// 범위 벗어남 처리.
        /// </summary>
        public void OnPointerUp(PointerEventData eventData)
        {
            SetInput(Vector2.zero);
        }

        /// <summary>
        /// 누름 처리.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            // A press goes through OnDrag, so the press delta is applied at once.
            OnDrag(eventData);
        }

        /// <summary>
        /// 값 설정.
        /// </summary>
        private void SetInput(Vector2 posInput)
        {
            posInput = ApplySensitivity(posInput);
        }
    }
}
