using System;
using GoogleMobileAds.Api;
using Brarorix.Injectro.Core;
using Brarorix.Top.Common.EventController;
using Brarorix.Top.Common.PanelManager.UI;
using Brarorix.Top.Common.YesNo;
using Brarorix.Top.Global.Analytics;
using Brarorix.Top.Global.IAP;
using Brarorix.Top.Global.MainThread;
using Brarorix.Top.Global.Preference;
using Brarorix.Top.Global.RemoteConfig;
using Brarorix.Top.Global.TimeTracking;
using UnityEngine;

namespace Brarorix.Top.Global.Ads
{
    [Singleton]
    [PostResolveDependency(typeof(IPreferenceManager), typeof(IAnalyticsManager), typeof(IRemoteConfigManager))]
    public class AdsManager : MonoBehaviour, IAdsManager, IPostResolved
    {
        private const float InterstitialShowMinTime = 120;

        private const float DefaultRewardShowMinTime = 120f;

        private const float RewardFirstTime = 10;

        private const float FailCheckDeltaTime = 30;

        private const double NoAdsCooldown = 7;


        [Inject] private IPreferenceManager preferenceManager;
        [Inject] private IMainThreadExecutor mainThreadExecutor;
        [Inject] private ITimedAnalyticManager timedAnalyticsManager;
        [Inject] private IRemoteConfigManager remoteConfigManager;
        [Inject] private IYesNoView yesNoView;
        [Inject] private IIAPView IAPView;

        [Header("Android")]
        [SerializeField] private string unityAppIdAndroid;
        [Space]
        [SerializeField] private string addMobAppIdAndroid;
        [Space]
        [SerializeField] private string addMobBannerIdAndroid;
        [SerializeField] private string addMobInterstitialIdAndroid;
        [SerializeField] private string addMobRewardedIdAndroid;

        [Space]
        [Header("iOS")]
        [SerializeField] private string unityAppIdIos;
        [Space]
        [SerializeField] private string addMobAppIdIos;
        [Space]
        [SerializeField] private string addMobBannerIdIos;
        [SerializeField] private string addMobInterstitialIdIos;
        [SerializeField] private string addMobRewardedIdIos;
        
        [Space]
        [SerializeField] private string unityAdsRewardedZone;
        [SerializeField] private string testDeviceID;

        private AdMob adMob;
        private RewardBasedVideoAd rewardBasedVideo;
        private bool isNoAds;
        private bool bannerToggled;
        private float interstitialLastTime;
        private float rewardLastTime = -110;
        private string adMobRWAnalyticId, adMobFSAnalyticId, unityAnalyticId;
        private float remoteRewardShowTime;

        private float lastFailCheckTime;

        public void PostResolved()
        {
            isNoAds = preferenceManager.LoadValue<bool>("IsAdsFree", false);

            if (isNoAds)
            {
                var timeSpan = DateTime.Now - preferenceManager.LoadValue<DateTime>("FullScreenAdsSwitchOffTime", DateTime.MinValue);
                
                if(timeSpan.TotalDays >= NoAdsCooldown)
                {
                    isNoAds = false;
                    preferenceManager.SaveValue<bool>("IsAdsFree", false);
                }
            }
                        
            if (preferenceManager.LoadValue<bool>("PrivacyPolicyAcceptedKey", false) && !isNoAds)
            {
                var config = new YesNoViewConfig
                {
                    FirstButtonConfig =
                    {
                        ButtonTextKey = "YES",
                        IsHighlight = true,
                        ClickAction = () => {IAPView.Open();}
                    },
                    SecondButtonConfig =
                    {
                        ButtonTextKey = "NO",
                        IsHighlight = false,
                        ClickAction = null
                    },
                    MessageKey = "No Ads push"
                };

                yesNoView.OpenWithSpecificConfig(config);
            }

            adMob = new AdMob(GetAddMobAppId(), GetAddMobBannerId(), GetAddMobInterstitialId(), GetAddMobRewardedId(), testDeviceID);     
            adMobRWAnalyticId = makeIdForAnalytic(GetAddMobRewardedId());
            adMobFSAnalyticId = makeIdForAnalytic(GetAddMobInterstitialId());
            unityAnalyticId = makeIdForAnalytic(GetUnityAppId());

            remoteRewardShowTime = remoteConfigManager.GetLongValue(RemoteConfigParameterName.RewardAdsTime);
            if (remoteRewardShowTime == -1)
            {
                remoteConfigManager.AddListener<OnLoadRemoteConfigEvent>(OnRemoteConfigLoad, EventContextType.Global);
                remoteRewardShowTime = DefaultRewardShowMinTime;
            }
        }

        public void ToggleBanner(bool show)
        {
            if (show == bannerToggled)
            {
                return;
            }

            bannerToggled = show;

            if (isNoAds)
            {
                adMob.ToggleBanner(false);
                return;
            }

            adMob.ToggleBanner(show);
        }

        public void ShowInterstitial()
        {
            if (isNoAds || !IsInterstitialTimeOk())
            {
                return;
            }

            interstitialLastTime = Time.unscaledTime;

            adMob.ShowInterstitial();
            timedAnalyticsManager.SendEvent(AnalyticsEventType.AdsFSStart, adMobFSAnalyticId);
        }

        public bool IsInterstitialReady()
        {
            if (isNoAds || !IsInterstitialTimeOk())
            {
                return false;
            }

            return adMob.IsInterstitialReady();
        }

        public void RunRewardAds(Action<AdsResult> callback)
        {
            if (!IsRewardReady())
            {
                return;
            }

            rewardLastTime = Time.unscaledTime;
            adMob.RunReward(MainThreadCallBack(callback, adMobRWAnalyticId));
            timedAnalyticsManager.SendEvent(AnalyticsEventType.AdsRWStart, adMobRWAnalyticId);
        }

        public bool IsRewardReady()
        {
            if (!IsRewardTimeOk())
            {
                return false;
            }

            return adMob.IsRewardReady();
        }

        public void MakeAdsFree()
        {
            preferenceManager.SaveValue<DateTime>("FullScreenAdsSwitchOffTime", DateTime.Now);
            
            if (isNoAds)
            {
                return;
            }

            isNoAds = true;
            preferenceManager.SaveValue<bool>("IsAdsFree", true);
            adMob.ToggleBanner(false);
        }

        private void FixedUpdate()
        {
            if (lastFailCheckTime + FailCheckDeltaTime > Time.unscaledTime)
            {
                return;
            }

            FailCheck();
            lastFailCheckTime = Time.unscaledTime;
        }

        private void FailCheck()
        {
            adMob.CheckLoadFail();
        } 

        private void OnDestroy()
        {
            remoteConfigManager.RemoveListener<OnLoadRemoteConfigEvent>(OnRemoteConfigLoad, EventContextType.Global);
        }

        private string makeIdForAnalytic(string baseId)
        {
            return baseId.Substring(Mathf.Max(0, baseId.Length - 4));
        }
        
        private Action<AdsResult> MainThreadCallBack(Action<AdsResult> callback, string analyticId = "-1")
        {
            if (callback == null)
            {
                return result => { };
            }

            return result =>
            {
                mainThreadExecutor.Run(() =>
                {
                    timedAnalyticsManager.SendEvent(AnalyticsEventType.AdsRWCallback, analyticId);
                    callback(result);
                }, EventContextType.Scene);
            };
        }

        private bool IsInterstitialTimeOk()
        {
            return Time.unscaledTime - interstitialLastTime > InterstitialShowMinTime;
        }

        private bool IsRewardTimeOk()
        {
            return Time.unscaledTime - rewardLastTime > remoteRewardShowTime;
        }

        private void OnRemoteConfigLoad(OnLoadRemoteConfigEventParametrs configEvent)
        {
            var newRemoteRewardShowTime = remoteConfigManager.GetLongValue(RemoteConfigParameterName.RewardAdsTime);
            if (newRemoteRewardShowTime == -1)
            {
                Debug.Log("Not found parametr RewardAdsTime in remote config.");
                return;
            }

            remoteRewardShowTime = newRemoteRewardShowTime;
        }

        private string GetAddMobAppId()
        {
#if UNITY_EDITOR || !UNITY_IOS
            return addMobAppIdAndroid;
#endif
            return addMobAppIdIos;
        }
        
        private string GetAddMobBannerId()
        {
#if UNITY_EDITOR || !UNITY_IOS
            return addMobBannerIdAndroid;
#endif
            return addMobBannerIdIos;
        }

        private string GetAddMobInterstitialId()
        {
#if UNITY_EDITOR || !UNITY_IOS
            return addMobInterstitialIdAndroid;
#endif
            return addMobInterstitialIdIos;
        }

        private string GetAddMobRewardedId()
        {
#if UNITY_EDITOR || !UNITY_IOS
            return addMobRewardedIdAndroid;
#endif
            return addMobRewardedIdIos;
        }
                
        private string GetUnityAppId()
        {
#if UNITY_EDITOR || !UNITY_IOS
            return unityAppIdAndroid;
#endif
            return unityAppIdIos;
        }
    }
}
