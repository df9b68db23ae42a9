/*
 * Double-buffered interstitial: one ad is shown while a second loads in the background. Closing
 * either ad calls LoadNew, which destroys the current ad, promotes the background ad and starts a
 * new background load. Ads whose load failed are kept in a set, so the flag can be set again when
 * such an ad is promoted.
 */
using System;
using System.Collections.Generic;
using GoogleMobileAds.Api;

namespace Brarorix.Top.Global.Ads
{
    class AdMobInterstitial : AbstractAdMob
    {
        private readonly string id;
        private readonly string testDeviceID;
        /// <summary>
        /// Show and IsReady use only interstitial; interstitialBackground is the one loading ahead.
        /// </summary>
        private InterstitialAd interstitial, interstitialBackground;
        /// <summary>
        /// An entry is removed when its ad is destroyed as current, so the set holds only live ads.
        /// </summary>
        private readonly HashSet<InterstitialAd> failedAds = new HashSet<InterstitialAd>();

        public AdMobInterstitial(string id, string testDeviceId = null)
        {
            this.id = id;
            testDeviceID = testDeviceId;
            LoadNew();
        }

        public void Show()
        {
            interstitial.Show();
        }

        public bool IsReady()
        {
            return interstitial.IsLoaded();
        }

        public void LoadNew() 
        {
            if (interstitial == null)
            {
                interstitial = GetNew((sender, args) => { LoadNew(); });
                interstitialBackground = GetNew((sender, args) => { LoadNew(); });
                return;
            }

            interstitial.Destroy();
            failedAds.Remove(interstitial);
            interstitial = interstitialBackground;
            // Example: A is current and B is background. When A closes, A is destroyed, B becomes
            // current and C starts loading.
            interstitialBackground = GetNew((sender, args) => { LoadNew(); });
            // GetNew has just cleared the flag, so it is set again if the promoted ad had already
            // failed.
            if (failedAds.Contains(interstitial)) isFailedToLoad = true;
        }

        private InterstitialAd GetNew(EventHandler<EventArgs> onAdClosed)
        {
            // The flag is cleared on every new load, and only this ad's failure event sets it
            // again.
            isFailedToLoad = false;
            var newInterstitial = new InterstitialAd(id);
            newInterstitial.OnAdClosed += onAdClosed;
            newInterstitial.OnAdFailedToLoad += (sender, args) => { failedAds.Add(newInterstitial); isFailedToLoad = true; };
            newInterstitial.LoadAd(CreateAdRequest(testDeviceID));
            return newInterstitial;
        }
    }
}
