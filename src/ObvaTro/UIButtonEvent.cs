/*
 * Extends the UI Button with four optional events for pointer down, up, enter and exit. Each
 * override first runs the Button's own handling, so its pressed and highlighted states still
 * change, and then invokes the matching event if one is assigned. The properties start null, so
 * nothing extra happens until a caller sets them.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ObvaTro
{
	public class UIButtonEvent : Button
	{
		public ButtonClickedEvent onPointerDown
		{
			get;
			set;
		}
		public ButtonClickedEvent onPointerUp
		{
			get;
			set;
		}
		public ButtonClickedEvent onPointerEnter
		{
			get;
			set;
		}
		public ButtonClickedEvent onPointerExit
		{
			get;
			set;
		}

		public override void OnPointerDown(PointerEventData eventData)
		{
			base.OnPointerDown(eventData);

			if (onPointerDown != null)
			{
				onPointerDown.Invoke();
			}

		}
		public override void OnPointerUp(PointerEventData eventData)
		{
			base.OnPointerUp(eventData);

			if (onPointerUp != null)
			{
				onPointerUp.Invoke();
			}
		}
		public override void OnPointerEnter(PointerEventData eventData)
		{
			base.OnPointerEnter(eventData);

			if (onPointerEnter != null)
			{
				onPointerEnter.Invoke();
			}
		}
		public override void OnPointerExit(PointerEventData eventData)
		{
			base.OnPointerExit(eventData);

			if (onPointerExit != null)
			{
				onPointerExit.Invoke();
			}
		}
	}
}
