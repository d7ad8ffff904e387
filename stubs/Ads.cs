// Stand-ins for the AdMob (GoogleMobileAds.Api) and Unity Ads (UnityEngine.Advertisements) services:
// nothing is fetched or shown, each prints what it would show. The rewarded video finishes unless a
// test sets Advertisement.testResult.
using System;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        /// <summary>
        /// Does nothing here, while the real MobileAds.Initialize starts the SDK.
        /// </summary>
        public static void Initialize(string appId)
        {
        }
    }

    public enum AdPosition
    {
        Top,
        Bottom
    }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public class AdRequest
    {
        public class Builder
        {
            public Builder AddTestDevice(string deviceId) => this;
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
    }

    public class BannerView
    {
        private readonly AdPosition position;
        private bool loaded;

        public BannerView(string adUnitId, AdSize size, AdPosition position)
        {
            this.position = position;
        }

        public void LoadAd(AdRequest request) => loaded = true;

        public void Show()
        {
            if (loaded)
            {
                // Prints a line instead of drawing a banner; the ad unit id and size are ignored.
                Console.WriteLine("[ad] banner shown at the " + position.ToString().ToLower());
            }
        }
    }

    public class InterstitialAd
    {
        private bool loaded;

        public InterstitialAd(string adUnitId)
        {
        }

        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        public void LoadAd(AdRequest request)
        {
            loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded() => loaded;

        // Shown and closed at once; a shown ad is used up until the next load.
        public void Show()
        {
            loaded = false;
            Console.WriteLine("[ad] interstitial shown");
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class RewardedAd
    {
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        private static bool initialized;

        // Set by a test's own call only.
        public static ShowResult testResult = ShowResult.Finished;

        public static void Initialize(string gameId) => initialized = true;

        /// <summary>
        /// Ready whenever Initialize has run, for any placement id, with nothing loaded.
        /// </summary>
        public static bool IsReady(string placementId) => initialized;

        public static void Show(string placementId, ShowOptions options)
        {
            Console.WriteLine("[ad] rewarded video " + placementId + ": " + testResult);
            // The callback runs at once with testResult, and no video plays.
            options.resultCallback(testResult);
        }
    }
}
