/*
 * Keeps an integer count in an observed value and mirrors it on screen. Subclasses pass counts to
 * UpdateCount, which stores the count, shows the indicator object only when the count is above
 * zero and writes the number into the text. Subscribe and Unsubscribe add and remove observers of
 * that value.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ObvaTro
{
	// 카운터(Counter)에 따라서 Indicator를 보여주거나 숨기는 소스
	// UIBaseIndicator -> 실 오브젝트를 갖고 있음
	public class UIBaseIndicator : CachedMonoBehaviour
	{
		[SerializeField]
		GameObject	m_objIndicator;
		[SerializeField]
		Text		m_txtIndicatorCount;

		// PUBLIC: PROPERTIES
		//-------------------------------------------------------
		public int	counter
		{
			get { return m_iCounter.value; }
		}


		// EVENT: CALLBACK_EX
		//-------------------------------------------------------
		public EventEx.Value<int>	m_iCounter = new EventEx.Value<int>();


		// PUBLIC: METHODS
		//-------------------------------------------------------
		public void Subscribe(EventEx.On<int> onChangedCount, bool bCallbackNow = false)
		{
			m_iCounter.AddObserver(onChangedCount, bCallbackNow);
		}

		public void Unsubscribe(EventEx.On<int> onChangedCount)
		{
			m_iCounter.DelObserver(onChangedCount);
		}

		//-------------------------------------------------------
		protected virtual void UpdateCount(int iCount)
		{
			m_iCounter.value = iCount;

			// UPDATE_UI
			if (m_objIndicator != null)
			{
				// A count of zero or below hides the indicator, but the text below is still
				// written, so a count of 0 sets it to "0".
				m_objIndicator.SetActive(iCount > 0);
			}
			if (m_txtIndicatorCount != null)
			{
				m_txtIndicatorCount.text = iCount.ToString();
			}
		}
	}
}
