/*
 * Shows one prologue page. It fades the background in, types the localized message letter by
 * letter, waits, fades both out, then hides the page and calls the finish callback. OnClick lets a
 * tap hurry or end the page.
 */
using System;
using System.Collections;

using ObvaTro;

using UnityEngine;
using UnityEngine.UI;

namespace FenbeTia {	

	public class UIProloguePage : MonoBehaviour {

		[SerializeField]
		private Image m_imgBackground = null;

		[SerializeField]
		private Text m_txtMessage = null;

		[SerializeField]
		private float m_fTextSpeed = 5.0f;

		[SerializeField]
		private float m_fTextDelay = 1.0f;
		
		[SerializeField]
		private float m_fFadeInDuration = 1.0f;

		[SerializeField]
		private float m_fFadeOutDelay = 2.0f;

		[SerializeField]
		private float m_fFadeOutDuration = 1.0f;

		private string m_szMessage = string.Empty;
		private int m_iLetterIndex = 0;

		private Action m_onFinished = null;

		private Coroutine m_coFadeInBg = null;

		public void Play(Action argFinishedAction) {
			if(m_txtMessage != null) {
				// The label's own text is passed to the localizer, and the label is emptied until
				// typing starts.
				m_szMessage = StringLocalizer.GetLocalizedString(m_txtMessage.text);
				m_txtMessage.text = string.Empty;
			}
			gameObject.SetActive(true);		

			m_onFinished = argFinishedAction;

			// Text speed is in letters per second, converted to seconds per letter: a speed of 5
			// gives 0.2 s per letter.
			float a_fSpeed = m_fTextSpeed > 0.0f ? (1.0f / m_fTextSpeed) : 5.0f;
			StartCoroutine(CoPlayPage(m_szMessage, a_fSpeed, m_fTextDelay, m_fFadeInDuration, m_fFadeOutDelay, m_fFadeOutDuration));
		}

		public void Stop(bool argAction = false) {
			// Deactivating the object also halts its running coroutines.
			gameObject.SetActive(false);
			// The callback runs only on request. UIPrologue.NextPage calls Stop without it, so
			// moving on does not trigger NextPage again.
			if(argAction && m_onFinished != null) {
				m_onFinished();
			}
		}

		private IEnumerator CoPlayPage(string argMessage, float argLetterDuration, float argTextDelay, float argFadeIn, float argFadeOutDelay, float argFadeOut) {
            // The handle is kept so a tap or the fade-out can stop the fade-in early.
            m_coFadeInBg = StartCoroutine(CoFadeColor(m_imgBackground, Color.clear, Color.white, argFadeIn));

            if(m_txtMessage != null) {
				yield return new WaitForSeconds(argTextDelay);

				WaitForSeconds waitLetter = new WaitForSeconds(argLetterDuration);
				m_txtMessage.color = Color.white;
				int iLength = argMessage.Length;
				m_iLetterIndex = 0;
				while(m_iLetterIndex < iLength) {
					// Shows the first m_iLetterIndex + 1 letters. OnClick can move the index
					// forward while the loop waits.
					m_txtMessage.text = argMessage.Substring(0, m_iLetterIndex + 1);
					yield return waitLetter;
					m_iLetterIndex++;
				}
			}			        
            yield return new WaitForSeconds(argFadeOutDelay);
            // The fade-in is stopped first so it cannot fight the fade-out over the background
            // colour.
            if(m_coFadeInBg != null) {
                StopCoroutine(m_coFadeInBg);
                m_coFadeInBg = null;
            }
            StartCoroutine(CoFadeColor(m_imgBackground, Color.white, Color.clear, argFadeOut));
            yield return StartCoroutine(CoFadeColor(m_txtMessage, Color.white, Color.clear, argFadeOut));
            Stop(true);
		}

		private IEnumerator CoFadeColor(Graphic argGraphic, Color argColStart, Color argColEnd, float argDuration) {
			if(argGraphic == null) {
				yield break;
			}
			float fStartTime = Time.time;
			float fProgress = 0.0f;
			while(fProgress < 1.0f) {
				// Progress runs from 0 to 1 over argDuration seconds: 0.5 s into a 1 s fade, the
				// colour is halfway.
				fProgress = Mathf.Clamp01((Time.time - fStartTime) / argDuration);
				argGraphic.color = Color.Lerp(argColStart, argColEnd, fProgress);
				yield return null;
			}			
		}

		public void OnClick() {
			int a_iLength = m_szMessage.Length - 2;
			// The first tap moves the index close to the end and shows the background fully. A tap
			// once typing is near the end finishes the page.
			if(m_iLetterIndex < a_iLength) {
				m_iLetterIndex = a_iLength;
                if(m_coFadeInBg != null) {
                    StopCoroutine(m_coFadeInBg);
                    m_coFadeInBg = null;
                }
                if(m_imgBackground != null) {
                    m_imgBackground.color = Color.white;
                }
			} else {
				Stop(true);
			}
		}
	}
}
