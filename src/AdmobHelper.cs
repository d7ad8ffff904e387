using GoogleMobileAds.Api;
using System;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Ad manager for banner, interstitial and rewarded ads, kept alive across scene loads so one
/// instance serves every scene.
/// </summary>
public class AdmobHelper : MonoBehaviour
{
    private string gameId = "YOUR_UNITY_ADS_GAME_ID";

    #region Admob广告
    //Admob横幅与插屏广告
    private string appId = "YOUR_ADMOB_APP_ID";
    private string adBannerId = "YOUR_ADMOB_BANNER_ID";
    private string interstitialId = "YOUR_ADMOB_INTERSTITIAL_ID";

    private BannerView bannerView;
    // Create an Interstitial instance with given ID
    private InterstitialAd interstitial;
    #endregion

    private static AdmobHelper instance;
    public static AdmobHelper Instance
    {
        get
        {
            if (instance == null)
            {
                // Lazy lookup by name: a GameObject called "Admob" carrying this component must
                // exist, or GetComponent on the null result throws.
                instance = GameObject.Find("Admob").GetComponent<AdmobHelper>();
            }
            return instance;
        }
    }

    // Create an empty ad request, reward ad
    public delegate void rewardAdCallback();
    public event rewardAdCallback rewardCallbackEvent;
    private RewardedAd rewardedAd;


    private void Start()
    {
        // Persisting this object keeps the loaded banner and interstitial across GameScene
        // reloads.
        DontDestroyOnLoad(this.gameObject);
        Advertisement.Initialize(gameId);
        MobileAds.Initialize(appId);

        //横幅广告
        this.bannerView = new BannerView(adBannerId, AdSize.Banner, AdPosition.Bottom);
        // Create an empty ad request.
        AdRequest admobBannerRequest = new AdRequest.Builder().Build();
        // Load the banner with the request.
        bannerView.LoadAd(admobBannerRequest);

        // Initialize an InterstitialAd.
        this.interstitial = new InterstitialAd(interstitialId);

        // Called when an ad request has successfully loaded.
        this.interstitial.OnAdLoaded += HandleInterstitialOnAdLoaded;
        // Called when an ad request failed to load.
        this.interstitial.OnAdFailedToLoad += HandleInterstitialOnAdFailedToLoad;
        // Called when an ad is shown.
        this.interstitial.OnAdOpening += HandleInterstitialOnAdOpened;
        // Called when the ad is closed.
        this.interstitial.OnAdClosed += HandleInterstitialOnAdClosed;
        // Called when the ad click caused the user to leave the application.
        this.interstitial.OnAdLeavingApplication += HandleInterstitialOnAdLeavingApplication;

        // Create an empty ad request.
        AdRequest adInterstitialRequest = new AdRequest.Builder().Build();
        // Load the interstitial with the request.
        this.interstitial.LoadAd(adInterstitialRequest);

        // Shown right after LoadAd, so the banner appears as soon as it finishes loading.
        ShowBanner();
    }

    public void ShowBanner()
    {
        bannerView.Show();
    }

    /// <summary>
    /// 插屏广告
    /// </summary>
    public void ShowInterstitial()
    {
        // Shows only an already loaded ad; otherwise the call does nothing and no retry is queued.
        if (interstitial.IsLoaded())
        {
            this.interstitial.Show();
        }
    }

    /// <summary>
    /// 激励广告
    /// </summary>
    public void ShowRewardedAd()
    {
        // If the placement isn't ready nothing is shown and no reward is granted; the handlers
        // added for this show are dropped, as after a shown one.
        if (Advertisement.IsReady("rewardedVideo"))
        {
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
        }
        else
        {
            rewardCallbackEvent = null;
        }
    }

    void HandleShowResult(ShowResult result)
    {
        // The handlers serve this show alone, so they don't pile up on this kept object.
        rewardAdCallback callback = rewardCallbackEvent;
        rewardCallbackEvent = null;
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                // Only a finished view grants the reward; skipped and failed views just log.
                if (callback != null)
                {
                    callback();
                }
                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }

    public void HandleInterstitialOnAdClosed(object sender, EventArgs args)
    {
        // Reloads after every close so the next game over has an interstitial ready. This request
        // adds a test device, unlike the first load in Start.
        AdRequest request = new AdRequest.Builder().
                AddTestDevice("TEST_DEVICE_ID").
                Build();
        interstitial.LoadAd(request);
    }


    //The callback method invoked when an interstitial ad request is successfully loaded.
    public void HandleInterstitialOnAdLoaded(object sender, EventArgs args)
    {
    }

    //The callback method invoked when an interstitial ad request fails to be loaded.
    public void HandleInterstitialOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
    }

    //The callback method invoked when the interstitial ad has been shown on the screen.
    public void HandleInterstitialOnAdOpened(object sender, EventArgs args)
    {
    }

    //The callback method invoked when the interstitial ad caused the user to click on the ad.
    public void HandleInterstitialOnAdLeavingApplication(object sender, EventArgs args)
    {
    }
}
