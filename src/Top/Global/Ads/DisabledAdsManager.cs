/*
 * No-op ads manager: nothing is shown and both readiness checks return false. A reward request
 * reports Failed at once, so callers waiting on the result still continue.
 */
using System;
using Brarorix.Injectro.Core;
using Brarorix.Top.Global.Analytics;
using Brarorix.Top.Global.Preference;
using UnityEngine;

namespace Brarorix.Top.Global.Ads
{
    [Singleton]
    [PostResolveDependency(typeof(IPreferenceManager), typeof(IAnalyticsManager))]
    public class DisabledAdsManager : MonoBehaviour, IAdsManager, IPostResolved
    {
        /// <summary>
        /// There is no state to restore, so it does nothing after injection.
        /// </summary>
        public void PostResolved()
        {
        }

        public void ToggleBanner(bool show)
        {
        }

        public void ShowInterstitial()
        {
        }

        public bool IsInterstitialReady()
        {
            return false;
        }

        public void RunRewardAds(Action<AdsResult> callback = null)
        {
            // A null callback is skipped without error.
            callback?.Invoke(AdsResult.Failed);
        }

        public bool IsRewardReady()
        {
            return false;
        }

        public void MakeAdsFree()
        {
        }
    }
}
