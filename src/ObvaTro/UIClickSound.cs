/*
 * Attaches a sound callback to a Button. When m_bIsPress is set, it hooks pointer-down through an
 * EventTrigger, which it creates if the GameObject has none. Otherwise it hooks the Button's
 * onClick.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace ObvaTro
{
	[RequireComponent(typeof(Button))]
	public class UIClickSound : MonoBehaviour
	{
		public AudioClip m_audioClip;
		public bool m_bIsPress;

		Button _button;

		EventTrigger _trigger;
		EventTrigger.Entry _triggerEntry;

		#region Implementation
		void Start()
		{
			if (this.m_bIsPress)
			{
				this._trigger = GetComponent<EventTrigger>();
				if( this._trigger == null ) {
					this._trigger = this.gameObject.AddComponent<EventTrigger>();
				}
				if( this._trigger != null ) {
					this._triggerEntry = new EventTrigger.Entry();
					this._triggerEntry.eventID = EventTriggerType.PointerDown;
					// The event data is cast to PointerEventData, because entries registered for
					// PointerDown receive pointer data.
					this._triggerEntry.callback.AddListener(delegate (BaseEventData data) {
						this.PlayPressSound((PointerEventData)data);
					});
					this._trigger.triggers.Add(this._triggerEntry);
				}
			}
			else
			{
				// Button is required by the attribute, so onClick is used only in the non-press
				// mode.
				this._button = GetComponent<Button>();
				if( this._button != null ) {
					this._button.onClick.AddListener( PlayClickSound );
				}
			}
		}
		void PlayClickSound()
		{
		}
		void PlayPressSound(PointerEventData data)
		{
		}
		#endregion
	}
}
