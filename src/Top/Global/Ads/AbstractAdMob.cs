/*
 * Shared base for the ad wrappers: a load-failed flag that subclasses set and clear, plus a
 * builder for ad requests.
 */
using GoogleMobileAds.Api;

namespace Brarorix.Top.Global.Ads
{
    class AbstractAdMob
    {
        protected bool isFailedToLoad = false;

        public bool IsFailedToLoad()
        {
            return isFailedToLoad;
        }

        protected AdRequest CreateAdRequest(string testDeviceID = null)
        {
            // A null or empty ID gives a plain request, and any other ID registers that device as
            // a test device.
            return string.IsNullOrEmpty(testDeviceID)
                ? new AdRequest.Builder()
                    .Build()
                : new AdRequest.Builder()
                    .AddTestDevice(testDeviceID)
                    .Build();
        }
    }
}
