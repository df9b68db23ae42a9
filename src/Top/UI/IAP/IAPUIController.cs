/*
 * Runs the purchase panel's logic: opening a tab loads that tab's available offers from the IAP
 * manager into the view, item clicks go to Buy, and the rewarded-ad button pays a fixed amount of
 * the tab's currency. While the panel is open, Update feeds unscaled time to a slow-update timer
 * whose tick polls ad readiness into the view.
 */
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.PanelManager.UI;
using Brarorix.Top.Common.SlowUpdate;
using Brarorix.Top.Global.Ads;
using Brarorix.Top.Global.Analytics;
using Brarorix.Top.Global.IAP;
using Brarorix.Top.Global.Storage;
using Brarorix.Top.Global.TimeTracking;
using UnityEngine;

namespace Brarorix.Top.UI.IAP
{
	[Singleton]
	public class IAPUIController: BaseUIController, IIAPUIController
	{
		[Inject] private IIAPView iapView;
		[Inject] private IIAPManager iapManager;
		[Inject] private IStorageManager storageManager;
		[Inject] private IAdsManager adsManager;
		[Inject] private ITimedAnalyticManager timedAnalyticsManager;

		private SlowUpdateProc adsStatusSlowUpdate;
		
		public void PostResolved()
		{
			adsStatusSlowUpdate = new SlowUpdateProc(AdsStatusUpdate, 10);
		}

		public void OpenPanelEvent()
		{
			timedAnalyticsManager.SendEvent(AnalyticsEventType.InAppOpen);
		}

		public void OnOpen(IAPViewTab viewTab)
		{
			IsOpened = true;
			iapView.ShowIAPs(iapManager.GetInAppsOfType(viewTab));
			adsStatusSlowUpdate.CallTick(true);
		}

		public void IAPClicked(string id)
		{
			iapManager.Buy(id, OnBuyResult);
		}

		public void AdsClicked(IAPViewTab viewTab)
		{
			if(!adsManager.IsRewardReady())
			{
				return;
			}
			
			// The button is disabled at once so a second ad can't be started; only a later
			// AdsStatusUpdate poll turns it back on.
			iapView.SetAdsStatus(false);
			adsManager.RunRewardAds(result =>
			{
				if (result != AdsResult.Finished)
				{
					return;
				}

				// Only a finished ad pays, and only on the Credits or Gems tab; any other tab gets
				// nothing.
				switch (viewTab)
				{
					case IAPViewTab.Credits:
						storageManager.ChangeItemCount("Currency/Money", MoneyForAds);
						break;
					case IAPViewTab.Gems:
						storageManager.ChangeItemCount("Currency/Gems", GemsForAds);
						break;
				}
			});
		}
		
		private const int MoneyForAds = 500;
		private const int GemsForAds = 10;
		
		public int GetMoneyForAds()
		{
			return MoneyForAds;
		}

		public int GetGemsForAds()
		{
			return GemsForAds;
		}

		private void Update()
		{
			if(!IsOpened)
			{
				return;
			}
			
			adsStatusSlowUpdate.ProceedOnFixedUpdate(Time.unscaledDeltaTime);
		}

		private void AdsStatusUpdate()
		{
			if(!IsOpened)
			{
				return;
			}
			
			iapView.SetAdsStatus(adsManager.IsRewardReady());
		}

		private void OnBuyResult(IAPResultEventParametrs e)
		{
		}
	}
}
