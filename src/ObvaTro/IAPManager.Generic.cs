/*
 * Shared base for store managers, with T as the concrete singleton type. It keeps static flags for
 * purchase readiness and for two ad-removal entitlements, banner and interstitial. Each
 * entitlement is stored in EncryptPrefs and mirrored in an observable, so listeners see changes.
 * Buying banner removal also unhooks the ad handlers and destroys the banner, while the cancel
 * methods only clear the flags.
 */
using UnityEngine;
using static ObvaTro.EventEx;

namespace ObvaTro
{
	public abstract class IAPManager<T> : MonoSingleton<T> where T : IAPManager<T>
	{
		private const string PREFS_KEY_REMOVE_BANNER = "PREFS_KEY_REMOVE_BANNER";
		private const string PREFS_KEY_REMOVE_INTERSTIAL = "PREFS_KEY_REMOVE_INTERSTIAL";

		/// <summary>
		/// Static fields of a generic class exist once per T, but the prefs keys are shared
		/// constants, so every manager type reads the same stored entitlements.
		/// </summary>
		private static bool s_isReadyToPurchase = false;
		private static ObservableType.ObEncBool s_bBannerRemoved = new ObservableType.ObEncBool();
		private static ObservableType.ObEncBool s_bInterstialRemoved = new ObservableType.ObEncBool();

		public abstract void ProcessPurchaseQueue();

		public static bool isReadyToPurchse
		{
			get { return s_isReadyToPurchase; }
			// Setting the same value returns early, so queued purchases are processed at most once
			// per false-to-true change, and only if IAPManager reports that it is initialized.
			set
			{
				if (s_isReadyToPurchase == value)
					return;

				s_isReadyToPurchase = value;

				if (s_isReadyToPurchase && IAPManager.isInitialized)
				{
					Instance.ProcessPurchaseQueue();
				}
			}
		}

		protected virtual void OnDestroy()
		{
		}

		protected virtual void Start()
		{
		}

		public static ObservableType.ObEncBool isBannerRemoved
		{
			get { return s_bBannerRemoved; }
		}

		public static void CancelBannerRemove()
		{
			DebugEmpty.Log("IAPManager.CancelBannerRemove() - 구매 내역에서 취소된 경우.");
			EncryptPrefs.SetBool(PREFS_KEY_REMOVE_BANNER, false);
			s_bBannerRemoved.Value = false;
		}

		/// <summary>
		/// Loads the stored banner flag. Only when no removal was bought does it run the ad-manager
		/// hook, at once if AdManager is ready, otherwise on its onInitialized event.
		/// </summary>
		private void InitBanner()
		{
			bool bRemoved = EncryptPrefs.GetBool(PREFS_KEY_REMOVE_BANNER, false);
			s_bBannerRemoved.Value = bRemoved;

			if (!bRemoved)
			{
				if (ADX.AdManager.isInitialized)
				{
					OnInitializedAdManager();
				}
				else
				{
					ADX.AdManager.onInitialized.Add(OnInitializedAdManager);
				}
			}
		}

		/// <summary>
		/// The flag is stored and published first; then both banner hooks are removed and the
		/// banner is destroyed.
		/// </summary>
		protected void PurchaseRemoveBanner()
		{
			EncryptPrefs.SetBool(PREFS_KEY_REMOVE_BANNER, true);
			s_bBannerRemoved.Value = true;

			ADX.AdManager.onInitialized.Delete(OnInitializedAdManager);
			UIEventManager.onScreenOrientation.DelObserver(OnScreenOrientation);
			ADX.AdManager.DestroyBanner();
		}

		private void OnScreenOrientation(ScreenOrientation orientation)
		{
		}

		private void OnInitializedAdManager()
		{
		}

		public static ObservableType.ObEncBool isInterstialRemoved
		{
			get { return s_bInterstialRemoved; }
		}

		/// <summary>
		/// Clears the stored and the observable flag only, and recreates no ads.
		/// </summary>
		public static void CancelInterstialRemove()
		{
			DebugEmpty.Log("IAPManager.CancelInterstialRemove() - 구매 내역에서 취소된 경우.");
			EncryptPrefs.SetBool(PREFS_KEY_REMOVE_INTERSTIAL, false);
			s_bInterstialRemoved.Value = false;
		}

		/// <summary>
		/// Unlike the banner path, this only loads and publishes the flag and never touches the ad
		/// manager.
		/// </summary>
		private void InitInterstial()
		{
			bool bRemoved = EncryptPrefs.GetBool(PREFS_KEY_REMOVE_INTERSTIAL, false);
			s_bInterstialRemoved.Value = bRemoved;

			DebugEmpty.LogFormat("IAPManager.InitInterstial() isRemoved = {0}", bRemoved);
		}

		protected void PurchaseRemoveInterstial()
		{
			DebugEmpty.Log("IAPManager.PurchaseRemoveInterstial()");
			EncryptPrefs.SetBool(PREFS_KEY_REMOVE_INTERSTIAL, true);
			s_bInterstialRemoved.Value = true;
		}
	}
}
