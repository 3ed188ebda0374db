/*
 * Wraps Google Mobile Ads banner, interstitial and rewarded video ads behind the AdsData
 * descriptors that GetVideoData and GetInterstitalData return. Awake stores the static instance,
 * initializes the SDK, creates a hidden bottom banner, and starts loading one interstitial and the
 * shared rewarded video. Interstitials rotate through two slots: nextInter is loaded ahead of
 * time, showing it moves it into lastInter, and lastInter is destroyed at the following show while
 * a fresh ad is requested. The rewarded callback only raises the giveReward flag, and Update later
 * turns it into AdsManager.OnRewardVideoFinish. Banner show and hide raise OnBannerChange so
 * layout code can re-read BannerWorldTopY.
 */
using System;
using UnityEngine;
using GoogleMobileAds.Api;

public class AdmobAdsImp : IAdsDataBase
{
    /// <summary>
    /// Set in Awake; the static BannerWorldTopY and the banner guards reach the banner through this
    /// reference.
    /// </summary>
    public static AdmobAdsImp instance;
    /// <summary>
    /// Stays null when the banner ad unit ID has 10 characters or fewer, because RequestBanner is
    /// then skipped; every banner path checks for this.
    /// </summary>
    private BannerView bannerView;
    /// <summary>
    /// The ad loaded ahead for the next show; a reference is only kept in lastInter once a show
    /// moves it there.
    /// </summary>
    private InterstitialAd nextInter;
    /// <summary>
    /// Holds the previously shown ad so that it is destroyed at the start of the next
    /// ShowIntersstitial, not while it may still be on screen.
    /// </summary>
    private InterstitialAd lastInter;
    private RewardBasedVideoAd rewardBasedVideo;
    /// <summary>
    /// Tracked here because BannerWorldTopY offsets by the banner height only while this is true,
    /// unless the caller passes ignoreIsShown.
    /// </summary>
    private bool isShowingBanner;
    private bool bannerFailed;
    /// <summary>
    /// Written by the reward callback and consumed in Update.
    /// </summary>
    private bool giveReward;

    /// <summary>
    /// instance is assigned first because RequestBanner calls HideBanner, and HideBanner reads
    /// instance.bannerView.
    /// </summary>
    private void Awake()
    {
        instance = this;
        // The SDK is initialized only for an app ID longer than 10 characters; a shorter or empty
        // ID skips initialization.
        if (ProjectSelector.instance.AdmobAppID.Length > 10)
        {
            MobileAds.Initialize(ProjectSelector.instance.AdmobAppID);
        }
        if (ProjectSelector.instance.AdmobBanner.Length > 10)
        {
            RequestBanner();
        }
        nextInter = RequestInterstitial();
        InitRewardBasedVideo();
        RequestRewardBasedVideo();
        // Hides the banner each time the map finishes loading.
        MapDrag.OnMapLoaded += HideBanner;
    }

    public static event Action OnBannerChange;

    /// <summary>
    /// Hides the banner once the AdsManager priority for this network drops to zero or below; a
    /// priority rising again does not re-show it.
    /// </summary>
    public void OnPriorityChange()
    {
        if (AdsManager.instance.admobPriority <= 0)
        {
            HideBanner();
        }
    }

    /// <summary>
    /// Returns the world y of the banner's top edge, which is the bottom of the screen plus the
    /// banner's pixel height. Because &amp;&amp; binds tighter than ||, the priority test applies
    /// only when AdsManager.instance exists, and it falls back only on a priority of exactly 0.
    /// Example: a 100 px banner that is shown, or any banner when ignoreIsShown is true, maps
    /// screen row 100 to world y; a hidden banner maps screen row 0, the bottom of the screen.
    /// </summary>
    public static float BannerWorldTopY(bool ignoreIsShown)
    {
        if (instance == null || instance.bannerView == null || AdsManager.instance != null && AdsManager.instance.admobPriority == 0)
        {
            return Camera.main.ScreenToWorldPoint(new Vector3(0, 0, Camera.main.nearClipPlane)).y;
        }
        else
        {
            return Camera.main.ScreenToWorldPoint(new Vector3(0, instance.isShowingBanner || ignoreIsShown ? instance.bannerView.GetHeightInPixels() : 0, Camera.main.nearClipPlane)).y;
        }
    }

    /// <summary>
    /// Does nothing when the video has not loaded yet, so no reward follows.
    /// </summary>
    public void ShowRewardVideo()
    {
        if (rewardBasedVideo != null && rewardBasedVideo.IsLoaded())
        {
            rewardBasedVideo.Show();
        }
    }

    /// <summary>
    /// Order matters: the old ad is destroyed first, then nextInter is shown if it is ready, and it
    /// moves to lastInter whether or not it was shown, after which a new load starts.
    /// </summary>
    public void ShowIntersstitial()
    {
        if (lastInter != null)
        {
            lastInter.Destroy();
        }
        lastInter = null;
        if (nextInter != null && nextInter.IsLoaded())
        {
            nextInter.Show();
        }
        lastInter = nextInter;
        nextInter = RequestInterstitial();
    }

    /// <summary>
    /// Returns without raising OnBannerChange when there is no banner, when no-ads was bought, or
    /// when the priority is zero or below.
    /// </summary>
    public void ShowBanner()
    {
        Debug.Log("sbcalled " + (instance == null) + " " + (instance.bannerView == null) + " " + AdsManager.BoughtNoAds() + " " + (AdsManager.instance.admobPriority <= 0));
        if (instance == null || instance.bannerView == null || AdsManager.BoughtNoAds() || AdsManager.instance.admobPriority <= 0)
        {
            return;
        }
        bannerView.Show();
        isShowingBanner = true;
        if (AdmobAdsImp.OnBannerChange != null)
        {
            AdmobAdsImp.OnBannerChange();
        }
    }

    /// <summary>
    /// Always clears isShowingBanner and raises OnBannerChange, even when no banner exists.
    /// </summary>
    public void HideBanner()
    {
        if (instance != null && instance.bannerView != null)
        {
            bannerView.Hide();
        }
        isShowingBanner = false;
        if (AdmobAdsImp.OnBannerChange != null)
        {
            AdmobAdsImp.OnBannerChange();
        }
    }

    /// <summary>
    /// The readiness lambda captures priority and re-checks the load state at each call, so a
    /// priority of 0 or below is never ready.
    /// </summary>
    public override AdsData GetVideoData(int priority)
    {
        return new AdsData(priority, ShowRewardVideo, () => priority > 0 && rewardBasedVideo != null && rewardBasedVideo.IsLoaded());
    }

    public override AdsData GetInterstitalData(int priority)
    {
        return new AdsData(priority, ShowIntersstitial, () => priority > 0 && nextInter != null && nextInter.IsLoaded());
    }

    /// <summary>
    /// The flag is cleared before the notification, so each rewarded event yields one
    /// OnRewardVideoFinish call.
    /// </summary>
    void Update()
    {
        if (giveReward)
        {
            giveReward = false;
            AdsManager.OnRewardVideoFinish();
        }
    }
    /// <summary>
    /// RewardBasedVideoAd.Instance is a shared singleton, so these handlers stay attached across
    /// every later load.
    /// </summary>
    void InitRewardBasedVideo()
    {
        rewardBasedVideo = RewardBasedVideoAd.Instance;
        rewardBasedVideo.OnAdLoaded += HandleOnAdLoaded;
        rewardBasedVideo.OnAdFailedToLoad += HandleOnAdFailedToLoad;
        rewardBasedVideo.OnAdOpening += HandleOnAdOpened;
        rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
        rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
        rewardBasedVideo.OnAdLeavingApplication += HandleOnAdLeavingApplication;
        RequestRewardBasedVideo();
    }

    void RequestRewardBasedVideo()
    {
        string adUnitId = ProjectSelector.instance.AdmobReward;
        AdRequest request = new AdRequest.Builder()
        .Build();
        rewardBasedVideo.LoadAd(request, adUnitId);
    }

    /// <summary>
    /// Each call builds a new InterstitialAd, attaches the shared handlers and starts loading it.
    /// The returned ad may still be loading, so callers test IsLoaded before showing it.
    /// </summary>
    InterstitialAd RequestInterstitial()
    {
        string adUnitId = ProjectSelector.instance.AdmobInterstital;
        InterstitialAd interstitial = new InterstitialAd(adUnitId);
        interstitial.OnAdLoaded += HandleOnAdLoaded;
        interstitial.OnAdFailedToLoad += HandleOnAdFailedToLoad;
        interstitial.OnAdOpening += HandleOnAdOpened;
        interstitial.OnAdClosed += HandleOnAdClosed;
        interstitial.OnAdLeavingApplication += HandleOnAdLeavingApplication;
        AdRequest request = new AdRequest.Builder().Build();
        interstitial.LoadAd(request);
        return interstitial;
    }

    /// <summary>
    /// A smart-size banner is placed at the bottom and hidden straight after the load request, so
    /// it only appears through ShowBanner.
    /// </summary>
    void RequestBanner()
    {
        Debug.Log("rbcalled");
        string adUnitId = ProjectSelector.instance.AdmobBanner;
        bannerView = new BannerView(adUnitId, AdSize.SmartBanner, AdPosition.Bottom);
        bannerView.OnAdLoaded += BannerHandleOnAdLoaded;
        bannerView.OnAdFailedToLoad += BannerHandleOnAdFailedToLoad;
        bannerView.OnAdOpening += BannerHandleOnAdOpened;
        bannerView.OnAdClosed += BannerHandleOnAdClosed;
        bannerView.OnAdLeavingApplication += BannerHandleOnAdLeavingApplication;
        AdRequest request = new AdRequest.Builder()
        .Build();
        bannerView.LoadAd(request);
        HideBanner();
    }

    public void InterstitialHandleOnAdLoaded(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdLoaded event received");
    }
    public void InterstitialHandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        MonoBehaviour.print("HandleFailedToReceiveAd event received with message: " + args.Message);
    }
    public void InterstitialHandleOnAdOpened(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdOpened event received");
    }
    public void InterstitialHandleOnAdClosed(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdClosed event received");
    }

    public void InterstitialHandleOnAdLeavingApplication(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdLeavingApplication event received");
    }


    public void BannerHandleOnAdLoaded(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdLoaded event received");
        bannerFailed = false;
    }
    public void BannerHandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        MonoBehaviour.print("HandleFailedToReceiveAd event received with message: " + args.Message);
        bannerFailed = true;
    }
    public void BannerHandleOnAdOpened(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdOpened event received");
        bannerFailed = false;
    }
    public void BannerHandleOnAdClosed(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdClosed event received");
    }

    public void BannerHandleOnAdLeavingApplication(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdLeavingApplication event received");
    }

    /// <summary>
    /// These shared handlers serve both the interstitials and the rewarded video, and they only
    /// log.
    /// </summary>
    public void HandleOnAdLoaded(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdLoaded event received");
    }
    public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        MonoBehaviour.print("HandleFailedToReceiveAd event received with message: " + args.Message);
    }
    public void HandleOnAdOpened(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdOpened event received");
    }
    public void HandleOnAdClosed(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdClosed event received");
    }
    public void HandleOnAdLeavingApplication(object sender, EventArgs args)
    {
        MonoBehaviour.print("HandleAdLeavingApplication event received");
    }

    /// <summary>
    /// The reward type and amount are only logged; the grant is deferred to Update through
    /// giveReward.
    /// </summary>
    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        string type = args.Type;
        double amount = args.Amount;
        MonoBehaviour.print(
            "HandleRewardBasedVideoRewarded event received for "
            + amount.ToString() + " " + type);
        giveReward = true;
    }

    /// <summary>
    /// Loading starts again on close, so another rewarded video can be shown later.
    /// </summary>
    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        RequestRewardBasedVideo();
    }
}
