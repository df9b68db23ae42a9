/*
 * Ads contract: banner toggling, interstitial display with a readiness check, reward ads whose
 * optional callback receives an AdsResult, and an ads-free switch.
 */
using Brarorix.Injectro.Core;
using System;

namespace Brarorix.Top.Global.Ads
{
    public enum AdsResult
    {
        Failed = 0,
        Skipped = 100,
        Finished = 200
    }

    public interface IAdsManager : IBean
    {
        void ToggleBanner(bool show);
        void ShowInterstitial();
        bool IsInterstitialReady();
        void RunRewardAds(Action<AdsResult> callback = null);
        bool IsRewardReady();

        void MakeAdsFree();
    }
}
