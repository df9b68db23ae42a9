// Stand-in of the Google Mobile Ads SDK (an ad service): the API classes that src/GoogleMobileAds
// and the game's ads code name. No ad network is reached: every load reports failure through
// OnAdFailedToLoad, no ad is ever loaded, and Show on an ad that is not loaded does nothing.
using System;
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class CustomNativeEventArgs : EventArgs
    {
    }

    /// <summary>The reward that a rewarded video grants; this stand-in never grants one.</summary>
    public class Reward : EventArgs
    {
    }

    /// <summary>An ad request: the test devices it names and nothing else.</summary>
    public class AdRequest
    {
        public List<string> TestDevices { get; private set; } = new List<string>();

        public class Builder
        {
            private readonly List<string> testDevices = new List<string>();

            public Builder AddTestDevice(string deviceId)
            {
                testDevices.Add(deviceId);
                return this;
            }

            public AdRequest Build()
            {
                var request = new AdRequest();
                request.TestDevices.AddRange(testDevices);
                return request;
            }
        }
    }

    /// <summary>The size of a banner.</summary>
    public class AdSize
    {
        /// <summary>A banner as wide as the screen.</summary>
        public static readonly AdSize SmartBanner = new AdSize();

        private AdSize()
        {
        }
    }

    /// <summary>Global SDK settings; no SDK is started.</summary>
    public static class MobileAds
    {
        public static string AppId { get; private set; }
        public static bool IsInitialized { get; private set; }
        public static bool IOSAppPauseOnBackground { get; private set; }

        public static void Initialize(string appId)
        {
            AppId = appId;
            IsInitialized = true;
        }

        public static void SetiOSAppPauseOnBackground(bool pause)
        {
            IOSAppPauseOnBackground = pause;
        }
    }

    /// <summary>Shared load logic of the ad stand-ins: every load fails, since no network is reached.</summary>
    internal static class AdLoad
    {
        public const string NoFillMessage = "No ad network in this build";

        public static void Fail(object sender, EventHandler<AdFailedToLoadEventArgs> handler)
        {
            handler?.Invoke(sender, new AdFailedToLoadEventArgs { Message = NoFillMessage });
        }
    }

    /// <summary>A banner at a fixed position; it never loads.</summary>
    public class BannerView
    {
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public bool IsDestroyed { get; private set; }

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
        }

        public void LoadAd(AdRequest request)
        {
            AdLoad.Fail(this, OnAdFailedToLoad);
        }

        public void Destroy()
        {
            IsDestroyed = true;
        }
    }

    /// <summary>A full-screen ad; it never loads, so it is never shown and never closes.</summary>
    public class InterstitialAd
    {
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public bool IsDestroyed { get; private set; }

        public InterstitialAd(string adUnitId)
        {
        }

        public void LoadAd(AdRequest request)
        {
            AdLoad.Fail(this, OnAdFailedToLoad);
        }

        public bool IsLoaded()
        {
            return false;
        }

        /// <summary>Shows nothing: an ad that is not loaded cannot be shown.</summary>
        public void Show()
        {
        }

        public void Destroy()
        {
            IsDestroyed = true;
        }
    }

    /// <summary>The one shared rewarded video; it never loads, so it never rewards nor closes.</summary>
    public class RewardBasedVideoAd
    {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        private RewardBasedVideoAd()
        {
        }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            AdLoad.Fail(this, OnAdFailedToLoad);
        }

        public bool IsLoaded()
        {
            return false;
        }

        /// <summary>Shows nothing: an ad that is not loaded cannot be shown.</summary>
        public void Show()
        {
        }
    }
}
