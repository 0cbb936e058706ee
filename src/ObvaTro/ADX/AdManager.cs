/*
 * Reports the ad system as always initialized with a rewarded video always loaded, and plays no
 * real ads. Showing a rewarded video raises the rewarded, closed and loaded events at once, in
 * that order, so listeners finish their whole reward flow inside the call. Banner and interstitial
 * calls do nothing, and no interstitial is ever reported loaded.
 */
namespace ObvaTro.ADX
{
	using System.Collections;
	using UnityEngine;
	
	public class MoPub
	{
		public enum AdPosition
		{
			BottomCenter = 0,
			BottomLeft = 1
		}
	}
	
	public class AdManager : MonoSingleton<AdManager>
	{
		public static EventEx.Type onInitialized = new EventEx.Type();
		public static EventEx.Type onLoadedRewardVideo = new EventEx.Type();
		public static EventEx.Type onRewardedVideo = new EventEx.Type();
		public static EventEx.Type onClosedVideo = new EventEx.Type();
		public static EventEx.Type onUnavailableRewardVideo = new EventEx.Type();
		
		public static bool isInitialized
		{
			get { return true; }
		}
		
		public static bool isLoadedRewardVideo
		{
			get { return true; }
		}
		
		/// <summary>
		/// onNotLoaded is never called; onLoaded runs at once when it is not null.
		/// </summary>
		public static void CallbackLoadedRV(EventEx.On onLoaded, EventEx.On onNotLoaded)
		{
			if (onLoaded != null)
				onLoaded();
		}
		
		static void CallbackLoadedMoPubRV(EventEx.On onLoaded, EventEx.On onNotLoaded)
		{
			if (onLoaded != null)
				onLoaded();
		}
		
		public IEnumerator CoWaitCheckLoadedMoPubRV()
		{
			yield return null;
		}
		
		public static void ShowRewardVideo()
		{
			// Rewarded comes before closed, and loaded is raised last so subscribers see a new
			// video ready after each one.
			onRewardedVideo.Call();
			onClosedVideo.Call();
			onLoadedRewardVideo.Call();
		}
		
		public static void LoadRewardVideo()
		{
			onLoadedRewardVideo.Call();
		}
		
		public static void LoadBanner(MoPub.AdPosition position)
		{
		}
		
		public static void DestroyBanner()
		{
		}
		
		public static bool isLoadedInterstitial
		{
			get { return false; }
		}
		
		public static void LoadInterstitial()
		{
		}
		
		public static void ShowInterstitial()
		{
		}
		
		public static bool CheckInterstitialClickTime()
		{
			return true;
		}
	}
}
