/*
 * Receives the four EventSystem pointer callbacks (down, up, enter and exit) and forwards each to
 * an assignable event that takes no arguments; the pointer data is dropped. The events stay null
 * until assigned, so each handler checks before invoking. The handlers are virtual so subclasses
 * can add behavior after the event runs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace ObvaTro
{
	public class UIPointerEvent : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
	{
		public Button.ButtonClickedEvent	onPointerDown { get; set; }
		public Button.ButtonClickedEvent	onPointerUp { get; set; }
		public Button.ButtonClickedEvent	onPointerEnter { get; set; }
		public Button.ButtonClickedEvent	onPointerExit { get; set; }

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (onPointerDown != null)	onPointerDown.Invoke();
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			if (onPointerUp != null)	onPointerUp.Invoke();
		}

		public virtual void OnPointerEnter(PointerEventData eventData)
		{
			if (onPointerEnter != null)	onPointerEnter.Invoke();
		}

		public virtual void OnPointerExit(PointerEventData eventData)
		{
			if (onPointerExit != null)	onPointerExit.Invoke();
		}
	}
}
