/*
 * Adds a one-shot sound to each pointer callback: the base event runs first, then the clip set for
 * that callback plays on the AudioSource, and the sound is skipped if either the source or the
 * clip is missing. The source comes from the field or, lazily, from the same GameObject. Awake
 * turns off play-on-awake and stops the source, so it only sounds on pointer events.
 */
using UnityEngine;

namespace ObvaTro
{
	public class UIPointerSound : UIPointerEvent
	{
		[SerializeField]
		private	AudioSource	m_audioSource;

		[SerializeField]
		private	AudioClip	m_audioClipOnPointerDown;

		[SerializeField]
		private	AudioClip	m_audioClipOnPointerUp;

		[SerializeField]
		private	AudioClip	m_audioClipOnPointerEnter;

		[SerializeField]
		private	AudioClip	m_audioClipOnPointerExit;

		/// <summary>
		/// Fetches the component only while the field is unset; if the object has none,
		/// GetComponent runs again on each access.
		/// </summary>
		private	AudioSource	audioSource
		{
			get
			{
				if (m_audioSource == null)
				{
					m_audioSource	= GetComponent<AudioSource>();
				}

				return m_audioSource;
			}
		}

		public override void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
		{
			base.OnPointerDown(eventData);

			if (audioSource != null && m_audioClipOnPointerDown != null)
			{
				// PlayOneShot lets clips overlap on one source, for example an enter sound still
				// playing when the down sound starts.
				audioSource.PlayOneShot(m_audioClipOnPointerDown);
			}
		}

		public override void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
		{
			base.OnPointerUp(eventData);

			if (audioSource != null && m_audioClipOnPointerUp != null)
			{
				audioSource.PlayOneShot(m_audioClipOnPointerUp);
			}
		}

		public override void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
		{
			base.OnPointerEnter(eventData);

			if (audioSource != null && m_audioClipOnPointerEnter != null)
			{
				audioSource.PlayOneShot(m_audioClipOnPointerEnter);
			}
		}

		public override void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
		{
			base.OnPointerExit(eventData);

			if (audioSource != null && m_audioClipOnPointerExit != null)
			{
				audioSource.PlayOneShot(m_audioClipOnPointerExit);
			}
		}

		private void Awake()
		{
			if (audioSource != null)
			{
				audioSource.playOnAwake	= false;
				audioSource.Stop();
			}
		}
	}
}
