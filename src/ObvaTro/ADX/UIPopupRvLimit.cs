/*
 * Popup that opens when UIButtonRV refuses a rewarded video during its cool-down, showing a limit
 * message and a live countdown. Start subscribes to UIButtonRV.onLimitRewardedTime and OnDestroy
 * unsubscribes. Each event builds the message from the static format set through
 * SetLimitMessageFormat, stores the cool-down end time and opens the popup. Update then redraws
 * the remaining seconds each frame, writing the text only when the whole-second value changes.
 */
namespace ObvaTro.ADX
{
	using UnityEngine;
	using UnityEngine.UI;

	public class UIPopupRvLimit : UIPopupBase
	{
		[SerializeField]
		private Text	m_txtLimitMessage;
		[SerializeField]
		private Text	m_txtRemainTime;
		
		/// <summary>
		/// Shared by every instance and stays empty until SetLimitMessageFormat is called; the
		/// message is rebuilt from it on each limit event.
		/// </summary>
		private static string s_szMessageFormat = string.Empty;
		private static TimeFormat s_timeFormat = TimeFormat.EnglishFullText;
		private static TimeFormat s_timeFormatRemainSec = TimeFormat.DefaultHours;
		
		/// <summary>
		/// Cool-down end on the Time.realtimeSinceStartup clock, as passed with the limit event.
		/// </summary>
		private float m_fCoolEndTime = 0f;
		/// <summary>
		/// Last whole second written to the label; -1 forces the next UpdateRemainTime to write the
		/// text.
		/// </summary>
		private int m_iRemainSecs = -1;
		
		//================================================================================
		// Function
		//================================================================================
		public static void SetLimitMessageFormat(string argMessageFormat, TimeFormat argTimeFormat, TimeFormat argTimeFormatRemainSec)
		{
			s_szMessageFormat = argMessageFormat;
			s_timeFormat = argTimeFormat;
			s_timeFormatRemainSec = argTimeFormatRemainSec;
		}
		
		private void UpdateRemainTime()
		{
			if (m_txtRemainTime != null)
			{
				// Rounds up, so 2.3 s left shows as 3 and the final partial second shows as 1;
				// values below zero clamp to 0 once the cool-down has passed.
				int iTimeTick = Mathf.CeilToInt(m_fCoolEndTime - Time.realtimeSinceStartup);
				if (iTimeTick < 0)
					iTimeTick = 0;
				
				if (m_iRemainSecs != iTimeTick)
				{
					m_iRemainSecs = iTimeTick;
					m_txtRemainTime.text = m_iRemainSecs.FromSecondsToText(s_timeFormatRemainSec);
				}
			}
		}
		
		private void OnLimitRvRewardedTime(int argRewardedIndex, float argCoolEndTime)
		{
			if (m_txtLimitMessage != null)
				m_txtLimitMessage.text = UIButtonRV.GetRewardLimitText(argRewardedIndex, s_szMessageFormat, s_timeFormat);
			
			m_fCoolEndTime = argCoolEndTime;
			// Reset so the label is redrawn even when the new remaining seconds equal the value
			// shown before.
			m_iRemainSecs = -1;
			UpdateRemainTime();
			
			Open();
		}
		
		//================================================================================
		// Initialize & Destroy
		//================================================================================
		protected override void OnDestroy()
		{
			base.OnDestroy();
			
			UIButtonRV.onLimitRewardedTime.Delete(OnLimitRvRewardedTime);
		}
		
		void Start()
		{
			UIButtonRV.onLimitRewardedTime.Add(OnLimitRvRewardedTime);
		}
		
		//================================================================================
		// MonoBehaviour
		//================================================================================
		void Update()
		{
			UpdateRemainTime();
		}
	}
}
