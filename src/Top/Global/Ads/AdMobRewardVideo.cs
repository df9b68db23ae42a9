/*
 * Wraps the SDK's shared rewarded video instance. The constructor attaches the reward, failure and
 * close handlers and starts the first load. Run stores the caller's callback and shows the ad. A
 * reward event delivers Finished and clears the callback, and closing the ad starts the next load.
 */
using System;
using GoogleMobileAds.Api;

namespace Brarorix.Top.Global.Ads
{
    class AdMobRewardVideo : AbstractAdMob
    {
        private readonly string id;

        private readonly RewardBasedVideoAd rewardBasedVideo;
        private Action<AdsResult> rewardedCallback;
        private string testDeviceID;

        public AdMobRewardVideo(string id, string testDeviceId = null)
        {
            this.id = id;
            testDeviceID = testDeviceId;
            // The ad unit ID goes with each LoadAd call, because the SDK has a single shared
            // instance.
            rewardBasedVideo = RewardBasedVideoAd.Instance;
            rewardBasedVideo.OnAdRewarded += (sender, args) =>
            {
                RewardCallbackRezult(AdsResult.Finished);
            };
            rewardBasedVideo.OnAdFailedToLoad += (sender, args) => { isFailedToLoad = true; };
            // The next video loads after every close, whether or not the reward was earned.
            rewardBasedVideo.OnAdClosed += (sender, args) => { LoadNew(); };
            LoadNew();
        }

        public void Run(Action<AdsResult> callback = null)
        {
            // This replaces any earlier callback that has not yet been called.
            rewardedCallback = callback;
            rewardBasedVideo.Show();
        }

        public bool IsReady()
        {
            return rewardBasedVideo.IsLoaded();
        }

        public void LoadNew()
        {
            isFailedToLoad = false;
            rewardBasedVideo.LoadAd(CreateAdRequest(testDeviceID), id);
        }

        private void RewardCallbackRezult(AdsResult result)
        {
            if (rewardedCallback != null)
            {
                rewardedCallback(result);
            }

            // Clearing the callback makes it fire at most once per Run, so a later reward cannot
            // reach the old caller.
            rewardedCallback = null;
        }
    }
}
