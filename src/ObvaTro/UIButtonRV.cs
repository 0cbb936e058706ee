/*
 * Rewarded-video button whose clicks pass a shared cool-down check before asking the Obnenor SDK
 * manager whether a video is loaded. When one is, the button becomes the single static
 * s_buttonOnShow, subscribes its closed and rewarded handlers and shows the video. Those handlers
 * each unsubscribe themselves, and the completion event fires on whichever of reward and close
 * arrives second. Visibility follows the SDK's loaded and unavailable events, registered once the
 * SDK is initialized. A static, escalating cool-down shared by all buttons limits how often
 * rewards can be taken.
 */
namespace ObvaTro
{
	using System;
	using UnityEngine;
	using UnityEngine.UI;
	
	/// <summary>
	/// Inspector-set references to the button object, its Button and its reward label; each method
	/// does nothing when its reference is unset.
	/// </summary>
	[Serializable]
	public struct UIHndButtonRV
	{
		[SerializeField]
		private GameObject	m_objButton;
		[SerializeField]
		private Button		m_btnReward;
		[SerializeField]
		private Text		m_txtReward;
		
		public void Initialize(UnityEngine.Events.UnityAction onClick)
		{
			if (m_btnReward != null)
			{
				// Clears earlier listeners so onClick becomes the only handler.
				m_btnReward.onClick.RemoveAllListeners();
				m_btnReward.onClick.AddListener(onClick);
			}
		}
		
		public void ShowButton(bool bShow)
		{
			if (m_objButton != null)
				m_objButton.SetActive(bShow);
		}
		
		public void SetRewardText(string szReward)
		{
			if (m_txtReward != null)
				m_txtReward.SetLocalizedText(szReward);
		}
	}
	
	public class UIButtonRV : MonoBehaviour
	{
		/// <summary>
		/// Raised after each failed play attempt from any button.
		/// </summary>
		public static EventEx.Type onVideoUnavailable = new EventEx.Type();
		
		[SerializeField]
		private UIHndButtonRV	m_uiHandle;
		/// <summary>
		/// When false, isRewardFinished turns true after the first reward and OnReadyRewardVideo
		/// stops showing the button. When true, the button re-checks availability after each close.
		/// </summary>
		[SerializeField]
		private bool			m_isRewardAgain = false;
		/// <summary>
		/// When true the button starts hidden and is hidden whenever no video is available.
		/// </summary>
		[SerializeField]
		private bool			m_isHideUnloaded = false;
		
		[SerializeField]
		private OnRewardEvent	m_eventOnReward;
		[SerializeField]
		private OnCloseEvent	m_eventOnClose;
		[SerializeField]
		private UnityEngine.Events.UnityEvent	m_eventOnRewardComplete;
		[SerializeField]
		private UnityEngine.Events.UnityEvent	m_eventOnVideoUnavailable;
		
		[Serializable]
		public class OnRewardEvent : UnityEngine.Events.UnityEvent<bool>{}
		
		[Serializable]
		public class OnCloseEvent : UnityEngine.Events.UnityEvent<bool>{}
		
		[SerializeField]
		private string			m_szLogValue = string.Empty;
		
		// Member Value
		private bool			m_bPlayingVideo = false;
		/// <summary>
		/// Reset when a video starts; whichever of close and reward arrives second sees the other
		/// flag set and fires m_eventOnRewardComplete.
		/// </summary>
		private bool			m_bClosed = false;
		private bool			m_bRewarded = false;
		
		// Event Strings (Log)
		private const string EventRvPlayStart = "RewardVideo_StartedPlay";
		private const string EventRvPlayFailed = "RewardVideo_FailedPlay";
		private const string EventRvRewarded = "RewardVideo_Rewarded";
		private const string EventRvTimeLimit = "RewardVideo_TimeLimit";
		private const string ParameterRvType = "RewardType";
		private const string ParameterButtonName = "ButtonName";
		
		// Current Video
		private static UIButtonRV s_buttonOnShow = null;
		
		// Constants
		private const float REWARD_VIDEO_COOL_INIT_TIME = 60.0f;
		/// <summary>
		/// Seconds after the first reward of a cycle before the next video may start, indexed by
		/// rewards taken: after 1 reward the wait runs to 3 s past the first, after 2 to 30 s, and
		/// after 3 to 60 s.
		/// </summary>
		private static readonly float[] REWARD_VIDEO_COOLTIMES = new float[]{0.0f, 3.0f, 30.0f, 60.0f};
		
		/// <summary>
		/// Rewards taken in the current cycle and when the first one landed; a time of 0 means no
		/// cycle has started.
		/// </summary>
		private static int s_iRewardedIndex = 0;
		private static float s_fFirstRewardedTime = 0.0f;
		
		/// <summary>
		/// Raised with the checked index and the cool-down end time when a click is refused.
		/// </summary>
		public static EventEx.Type<int, float> onLimitRewardedTime = new EventEx.Type<int, float>();
		
		public bool isRewardFinished
		{
			get { return (m_bRewarded && !m_isRewardAgain); }
		}
		
		public void OnClickOpenVideo()
		{
			if (CheckRewardedTime() == false)
			{
				LogTimeLimit();
				return;
			}
			
			// The SDK manager calls OnVideoAvailable when a video is loaded, otherwise
			// OnVideoUnavailable.
			Syleto.Obnenor.ObnenorSDKManager.CallbackLoadedRV(OnVideoAvailable, OnVideoUnavailable);
		}
		
		public void Initialize(UnityEngine.Events.UnityAction argRewardComplete, string argLogMessage)
		{
			// Buttons set up from code are always reusable. The listener is added rather than
			// replacing earlier ones, so calling Initialize twice makes it run twice.
			m_isRewardAgain = true;
			
			if (m_eventOnRewardComplete == null)
				m_eventOnRewardComplete = new UnityEngine.Events.UnityEvent();
			
			m_eventOnRewardComplete.AddListener(argRewardComplete);
			
			m_szLogValue = argLogMessage;
		}
		
		void OnVideoAvailable()
		{
			// Log
			LogPlayStart();
			
			// Reset for each play so flags left from a previous video cannot complete this one
			// early.
			m_bPlayingVideo = true;
			m_bClosed = false;
			m_bRewarded = false;
			
			ShowRewardVideo(this);
		}
		
		void OnVideoUnavailable()
		{
			LogPlayFailed();
			
			if (m_eventOnVideoUnavailable != null)
				m_eventOnVideoUnavailable.Invoke();
			
			// Requests a new load so a later click may find a video.
			Syleto.Obnenor.ObnenorSDKManager.LoadRewardVideo();
			
			onVideoUnavailable.Call();
		}
		
		void OnRewardedVideo()
		{
			LogRewarded();
			SetRewardedTime();
			
			m_bRewarded = true;
			// Unsubscribes itself so a later video's reward reaches this button only if it is
			// shown again.
			Syleto.Obnenor.ObnenorSDKManager.onRewardedVideo.Delete(OnRewardedVideo);
			
			if (m_eventOnReward != null)
				m_eventOnReward.Invoke(m_bClosed);
			
			// Close already happened, so the reward is the second event and completes the flow.
			if (m_bClosed == true)
				m_eventOnRewardComplete.Invoke();
		}
		
		void OnClosedVideo()
		{
			m_bPlayingVideo = false;
			m_bClosed = true;
			Syleto.Obnenor.ObnenorSDKManager.onClosedVideo.Delete(OnClosedVideo);
			
			if (m_eventOnClose != null)
				m_eventOnClose.Invoke(m_bRewarded);
			
			// Reward arrived before close, so the close completes the flow; a later reward
			// completes it in OnRewardedVideo instead.
			if (m_bRewarded == true)
				m_eventOnRewardComplete.Invoke();
			
			// Reusable buttons check again whether another video is ready, to set their
			// visibility.
			if (m_isRewardAgain == true)
				Syleto.Obnenor.ObnenorSDKManager.CallbackLoadedRV(OnReadyRewardVideo, OnNoRewardVideo);
		}
		
		void OnReadyRewardVideo()
		{
			// Leaves visibility unchanged while a video plays or after a one-time reward.
			if (m_bPlayingVideo == true)
				return;
			if (isRewardFinished == true)
				return;
			
			m_uiHandle.ShowButton(true);
		}
		
		void OnNoRewardVideo()
		{
			if (m_isHideUnloaded == true)
				m_uiHandle.ShowButton(false);
			
			if (m_bPlayingVideo == true)
				return;
		}
		
		void OnAdManagerInitialized()
		{
			AddRewardButton(this);
		}
		
		void OnEnable()
		{
			// Each enable asks the SDK manager to load a video so the button can appear when it
			// arrives.
			Syleto.Obnenor.ObnenorSDKManager.LoadRewardVideo();
		}
		
		protected virtual void OnDestroy()
		{
			RemoveRewardButton(this);
			Syleto.Obnenor.ObnenorSDKManager.onInitialized.Delete(OnAdManagerInitialized);
		}
		
		protected virtual void Start()
		{
			m_uiHandle.Initialize(OnClickOpenVideo);
			
			if (m_isHideUnloaded == true)
				m_uiHandle.ShowButton(false);
			
			// Registration waits for SDK initialization; until then, OnAdManagerInitialized runs
			// from the onInitialized event.
			if (Syleto.Obnenor.ObnenorSDKManager.isInitialized == true)
			{
				OnAdManagerInitialized();
			}
			else
			{
				Syleto.Obnenor.ObnenorSDKManager.onInitialized.Add(OnAdManagerInitialized);
			}
		}
		
		private static void ShowRewardVideo(UIButtonRV buttonRV)
		{
			if (buttonRV == null)
				return;
			
			// Detaches the previous button's handlers so only one button receives close and reward
			// events for the shown video.
			ClearRewardVideo();
			
			s_buttonOnShow = buttonRV;
			
			Syleto.Obnenor.ObnenorSDKManager.onClosedVideo.Add(s_buttonOnShow.OnClosedVideo);
			Syleto.Obnenor.ObnenorSDKManager.onRewardedVideo.Add(s_buttonOnShow.OnRewardedVideo);
			
			Syleto.Obnenor.ObnenorSDKManager.ShowRewardVideo();
		}
		
		private static void ClearRewardVideo()
		{
			if (s_buttonOnShow != null)
			{
				Syleto.Obnenor.ObnenorSDKManager.onClosedVideo.Delete(s_buttonOnShow.OnClosedVideo);
				Syleto.Obnenor.ObnenorSDKManager.onRewardedVideo.Delete(s_buttonOnShow.OnRewardedVideo);
				
				s_buttonOnShow = null;
			}
		}
		
		private static void AddRewardButton(UIButtonRV buttonRV)
		{
			if (buttonRV == null)
				return;
			
			// Sets visibility from the current state once, then follows the later loaded and
			// unavailable events.
			Syleto.Obnenor.ObnenorSDKManager.CallbackLoadedRV(buttonRV.OnReadyRewardVideo, buttonRV.OnNoRewardVideo);
			
			Syleto.Obnenor.ObnenorSDKManager.onLoadedRewardVideo.Add(buttonRV.OnReadyRewardVideo);
			Syleto.Obnenor.ObnenorSDKManager.onUnavailableRewardVideo.Add(buttonRV.OnNoRewardVideo);
		}
		
		private static void RemoveRewardButton(UIButtonRV buttonRV)
		{
			if (buttonRV == null)
				return;
			
			Syleto.Obnenor.ObnenorSDKManager.onLoadedRewardVideo.Delete(buttonRV.OnReadyRewardVideo);
			Syleto.Obnenor.ObnenorSDKManager.onUnavailableRewardVideo.Delete(buttonRV.OnNoRewardVideo);
			// Also drops the play handlers in case the button is destroyed while its video is
			// showing.
			Syleto.Obnenor.ObnenorSDKManager.onClosedVideo.Delete(buttonRV.OnClosedVideo);
			Syleto.Obnenor.ObnenorSDKManager.onRewardedVideo.Delete(buttonRV.OnRewardedVideo);
		}
		
		private void LogPlayStart()
		{
			DebugEmpty.LogFormat("UIButtonRV({0}).LogPlayVideo()", m_szLogValue);
		}
		
		private void LogPlayFailed()
		{
			DebugEmpty.LogFormat("UIButtonRV({0}).LogFailedVideo()", m_szLogValue);
		}
		
		private void LogRewarded()
		{
			DebugEmpty.LogFormat("UIButtonRV({0}).LogRewarded()", m_szLogValue);
		}
		
		private void LogTimeLimit()
		{
			DebugEmpty.LogFormat("UIButtonRV({0}).LogTimeLimit()", m_szLogValue);
		}
		
		public static string GetRewardLimitText(int argIndex, string argTextFormat, TimeFormat argTimeFormat)
		{
			// {0} receives the cool-down for argIndex as text, and {1} the index itself; e.g.
			// index 2 fills {0} from the 30 s entry.
			return string.Format(argTextFormat, REWARD_VIDEO_COOLTIMES.ClampGetAt(argIndex).RemainSecondsToText(argTimeFormat), argIndex);
		}
		
		private static void SetRewardedTime()
		{
			DebugEmpty.LogWarning("UIButtonRV.SetRewardedTime()");
			
			// The first reward of a cycle sets the index to 1 and stamps the time. Later rewards
			// only raise the index, so every cool-down is measured from the first reward.
			if (s_fFirstRewardedTime > 0.0f)
			{
				s_iRewardedIndex++;
			}
			else
			{
				s_iRewardedIndex = 1;
				s_fFirstRewardedTime = Time.realtimeSinceStartup;
			}
			
			DebugEmpty.LogWarningFormat("UIButtonRV.SetRewardedTime() - m_iRewardIndex = {0}, m_fFirstRewardedTime = {1}", s_iRewardedIndex, s_fFirstRewardedTime);
		}
		
		private static bool CheckRewardedTime()
		{
			int iCheckIndex = REWARD_VIDEO_COOLTIMES.ClampIndex(s_iRewardedIndex);
			
			float fCurrTime = Time.realtimeSinceStartup;
			// E.g. first reward at 100 s and index 2 give a cool end of 130 s: a click at 120 s is
			// refused, and one at 135 s passes.
			float fCoolEndTime = s_fFirstRewardedTime + REWARD_VIDEO_COOLTIMES.SafeGetAt(iCheckIndex, 0.0f);
			
			// On a refusal the popup gets the end time, and a load is requested so a video is
			// ready when the wait ends.
			if (fCoolEndTime > fCurrTime)
			{
				onLimitRewardedTime.Call(iCheckIndex, fCoolEndTime);
				
				DebugEmpty.LogWarningFormat("UIButtonRV.CheckRewardedTime() is false. - m_iRewardIndex = {0}, m_fFirstRewardedTime = {1}, fCoolEndTime = {2}"
					, s_iRewardedIndex, s_fFirstRewardedTime, fCoolEndTime);
				
				Syleto.Obnenor.ObnenorSDKManager.LoadRewardVideo();
				return false;
			}
			else
			{
				// The cycle resets after the last table entry has passed, or once 60 s
				// (REWARD_VIDEO_COOL_INIT_TIME) more have gone by past the current end. E.g. at
				// index 1 with the first reward at 100 s, clicks after 163 s reset it.
				if (REWARD_VIDEO_COOLTIMES.IsLastIndex(iCheckIndex) == true || (fCoolEndTime + REWARD_VIDEO_COOL_INIT_TIME) < fCurrTime)
				{
					s_iRewardedIndex = 0;
					s_fFirstRewardedTime = 0.0f;
					
					DebugEmpty.Log("UIButtonRV.CheckRewardedTime() - cooltime initialized.");
				}
				
				DebugEmpty.LogWarningFormat("UIButtonRV.CheckRewardedTime() is true. - m_iRewardIndex = {0}, m_fFirstRewardedTime = {1}, fCoolEndTime = {2}"
					, s_iRewardedIndex, s_fFirstRewardedTime, fCoolEndTime);
				
				return true;
			}
		}
	}
}
