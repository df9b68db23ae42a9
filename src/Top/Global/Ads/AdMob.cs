/*
 * Facade over the three ad formats. The constructor starts the SDK and then creates the banner,
 * interstitial and rewarded wrappers with a shared test device ID, and later calls are passed
 * straight through to them. CheckLoadFail is meant to be polled by the owner: it restarts loading
 * for each wrapper whose last load failed.
 */
using System;
using GoogleMobileAds.Api;

namespace Brarorix.Top.Global.Ads
{
    class AdMob
    {
        private readonly AdMobBanner adMobBanner;
        private readonly AdMobInterstitial adMobInterstitial;
        private readonly AdMobRewardVideo adMobRewardVideo;

        public AdMob(string addMobAppId, string bannerId, string interstitialId, string rewardId, string testDeviceId = null)
        {
            // The SDK is started before any wrapper exists because the interstitial and rewarded
            // constructors begin loading at once.
            MobileAds.Initialize(addMobAppId);
            MobileAds.SetiOSAppPauseOnBackground(true);
            // The banner makes no request here; it loads only when ToggleBanner(true) is called.
            adMobBanner = new AdMobBanner(bannerId, testDeviceId);
            adMobInterstitial = new AdMobInterstitial(interstitialId, testDeviceId);
            adMobRewardVideo = new AdMobRewardVideo(rewardId, testDeviceId);
        }

        public void ToggleBanner(bool show)
        {
            adMobBanner.Toggle(show);
        }

        public void ShowInterstitial()
        {
            adMobInterstitial.Show();
        }

        public bool IsInterstitialReady()
        {
            return adMobInterstitial.IsReady();
        }

        public bool IsRewardReady()
        {
            return adMobRewardVideo.IsReady();
        }

        /// <summary>
        /// The wrapper calls this callback only when the SDK reports a reward, so closing the ad
        /// early never calls it.
        /// </summary>
        public void RunReward(Action<AdsResult> callback)
        {
            adMobRewardVideo.Run(callback);
        }

        public void RequestReward()
        {
            adMobRewardVideo.LoadNew();
        }

        public void CheckLoadFail()
        {
            // Each format is checked on its own. For the interstitial, LoadNew promotes the
            // preloaded background ad instead of reloading the current one.
            if (adMobInterstitial.IsFailedToLoad())
            {
                adMobInterstitial.LoadNew();
            }

            if (adMobBanner.IsFailedToLoad())
            {
                adMobBanner.LoadNew();
            }

            if (adMobRewardVideo.IsFailedToLoad())
            {
                adMobRewardVideo.LoadNew();
            }
        }
    }
}
