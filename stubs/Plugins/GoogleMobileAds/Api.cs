// Stand-in of the Google Mobile Ads SDK (an ad service): the API classes that src/GoogleMobileAds
// and the game's ads code name. No ad network is reached.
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

    /// <summary>An ad request: the test devices it names and nothing else.</summary>
    public class AdRequest
    {
        public List<string> TestDevices { get; private set; } = new List<string>();
    }
}
