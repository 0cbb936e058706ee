/*
 * Hides the purchase button once both banner and interstitial ads are marked removed, and shows it
 * while either is still present. Start subscribes to both IAPManager flags. Each change stores its
 * flag and recomputes visibility from both. OnDestroy removes both observers.
 */
using ObvaTro.ObservableType;

namespace ObvaTro
{
	using UnityEngine;
	
	public class UIButtonNoAds : UIButtonIAP
	{
		private bool m_bRemovedBanner = false;
		private bool m_bRemovedInterstitial = false;
		
		//================================================================================
		// Function
		//================================================================================
		private void ApplyRemoved()
		{
			bool bShowButton = false;
			// Both removed makes bShowButton true, so ShowButton(false) hides the button; any
			// other combination shows it.
			if (m_bRemovedBanner == true && m_bRemovedInterstitial == true)
				bShowButton = true;
			
			ShowButton(!bShowButton);
		}
		
		private void OnRemoveBanner(ObEncBool argRemovedBanner)
		{
			m_bRemovedBanner = argRemovedBanner;
			ApplyRemoved();
		}
		
		private void OnRemoveInterstial(ObEncBool argRemovedInterstial)
		{
			m_bRemovedInterstitial = argRemovedInterstial;
			ApplyRemoved();
		}
		
		//================================================================================
		// Initialize & Destroy
		//================================================================================
		void OnDestroy()
		{
			IAPManager.isBannerRemoved.DelObserver(OnRemoveBanner);
			IAPManager.isInterstialRemoved.DelObserver(OnRemoveInterstial);
		}
		
		protected override void Start()
		{
			IAPManager.isBannerRemoved.AddObserver(OnRemoveBanner, true);
			IAPManager.isInterstialRemoved.AddObserver(OnRemoveInterstial, true);
		}
	}
}
