/*
 * Bottom smart banner. Showing it destroys any existing view and loads a new one, and hiding it
 * destroys the view. A failed load sets the inherited flag, so AdMob.CheckLoadFail reloads it.
 */
using GoogleMobileAds.Api;

namespace Brarorix.Top.Global.Ads
{
    class AdMobBanner : AbstractAdMob
    {
        private const AdPosition position = AdPosition.Bottom;
        private readonly string id;
        private readonly AdSize size = AdSize.SmartBanner;
        private BannerView bannerView;
        private string testDeviceId;

        public AdMobBanner(string id, string testDeviceId)
        {
            this.id = id;
            this.testDeviceId = testDeviceId;
        }

        public void Toggle(bool show)
        {
            if (show)
            {
                // Showing a banner that is already up reloads it from scratch.
                LoadNew();
                return;
            }

            // A hidden banner's failed load is not retried by the periodic fail check.
            isFailedToLoad = false;
            if (bannerView == null)
            {
                return;
            }

            // Nulling the field after Destroy stops a later hide or load from destroying the same
            // view twice.
            bannerView.Destroy();
            bannerView = null;
        }

        public void LoadNew()
        {
            isFailedToLoad = false;
            {
                if (bannerView != null)
                {
                    bannerView.Destroy();
                }

                bannerView = new BannerView(id, size, AdPosition.Bottom);
                // The handler only raises the flag. The retry happens later, when the owner polls
                // CheckLoadFail and calls LoadNew.
                bannerView.OnAdFailedToLoad += (sender, args) => { isFailedToLoad = true; };
                bannerView.LoadAd(CreateAdRequest(testDeviceId));
            }
        }
    }
}
