/*
 * Turns pointer input on this element into UnityEvents: press and click events pass straight
 * through, and a drag fires at most one directional swipe event. OnBeginDrag resets the latch.
 * OnDrag measures the offset from the press position along its dominant axis and fires once that
 * offset passes the threshold.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace ObvaTro
{
	public class UIGestureMenu : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler
	{
		[SerializeField]
		private UnityEvent m_eventBtnDown;
		[SerializeField]
		private UnityEvent m_eventBtnClick;

		[SerializeField]
		private UnityEvent m_eventUp;
		[SerializeField]
		private UnityEvent m_eventDown;
		[SerializeField]
		private UnityEvent m_eventLeft;
		[SerializeField]
		private UnityEvent m_eventRight;

		/// <summary>
		/// Latch that allows only one swipe event per drag. OnBeginDrag clears it.
		/// </summary>
		private bool m_bEventInvoked = false;


		/// <summary>
		/// Fraction of Screen.height the drag must cover. For example, at 1920 px and 0.1, the
		/// offset must exceed 192 px.
		/// </summary>
		[SerializeField]
		[Range(0.01f, 0.5f)]
		private float m_fThreshold = 0.1f;
		/// <summary>
		/// When true, the drag offset is negated before it is compared, so the event fired is the
		/// opposite of the raw drag direction.
		/// </summary>
		[SerializeField]
		private bool m_bInverse = true;
		#region Implementation
		public void OnPointerDown(PointerEventData eventData)
		{
			DebugEmpty.LogFormat("OnPointerDown({0})", eventData);
			m_eventBtnDown.Invoke();
		}
		public void OnPointerUp(PointerEventData eventData)
		{
			DebugEmpty.LogFormat("OnPointerUp({0})", eventData);
		}
		public void OnPointerClick(PointerEventData eventData)
		{
			DebugEmpty.LogFormat("OnPointerClick({0})", eventData);
			m_eventBtnClick.Invoke();
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			DebugEmpty.LogFormat("OnBeginDrag({0})", eventData);
			m_bEventInvoked = false;
		}
		public void OnDrag(PointerEventData eventData)
		{
			if (m_bEventInvoked)
			{
				return;
			}

			Vector2 delta = eventData.position - eventData.pressPosition;
			// The dominant axis decides which pair of events is tested. A diagonal drag with equal
			// components is tested as horizontal.
			if (Mathf.Abs(delta.y) > Mathf.Abs(delta.x))
			{
				// Example: with m_bInverse true and Screen.height 1920, dragging 250 px upward
				// gives -250/1920 ≈ -0.13, which is below -0.1, so m_eventDown fires.
				float vertical = (m_bInverse ? -delta.y : delta.y) / Screen.height;
				if (vertical > m_fThreshold)
				{
					DebugEmpty.LogFormat("OnEndDrag({0}) - eventUp", eventData);
					m_bEventInvoked = true;
					m_eventUp.Invoke();
				}
				else if (vertical < -m_fThreshold)
				{
					DebugEmpty.LogFormat("OnEndDrag({0}) - eventDown", eventData);
					m_bEventInvoked = true;
					m_eventDown.Invoke();
				}
			}
			else
			{
				// The horizontal offset is also divided by Screen.height, so the same pixel
				// threshold applies on both axes.
				float horizontal = (m_bInverse ? -delta.x : delta.x) / Screen.height;
				if (horizontal > m_fThreshold)
				{
					DebugEmpty.LogFormat("OnEndDrag({0}) - eventRight", eventData);
					m_bEventInvoked = true;
					m_eventRight.Invoke();
				}
				else if (horizontal < -m_fThreshold)
				{
					DebugEmpty.LogFormat("OnEndDrag({0}) - eventLeft", eventData);
					m_bEventInvoked = true;
					m_eventLeft.Invoke();
				}
			}
		}
		#endregion
	}
}
