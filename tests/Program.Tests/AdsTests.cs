/*
 * Checks the ad layer on the map scene. A shown banner puts its top edge above the bottom of the
 * screen, and reloading the map hides it again. A zero admob priority or the no-ads purchase keeps
 * both the banner and interstitials away, and a rewarded video pays its callback exactly once
 * through either network.
 */
using UnityEngine;
using Xunit;

public class AdsTests : GameTest
{
    /// <summary>
    /// World y of the screen's bottom edge at the near plane; these tests read a banner top equal
    /// to this value as a hidden banner.
    /// </summary>
    static float BottomY => Camera.main.ScreenToWorldPoint(new Vector3(0, 0, Camera.main.nearClipPlane)).y;

    [Fact]
    public void BannerShowsOnRequestAndHidesOnMapLoad()
    {
        LoadMap();
        AdmobAdsImp.instance.ShowBanner();
        Assert.True(AdmobAdsImp.BannerWorldTopY(false) > BottomY);

        Engine.LoadScene(SceneSetups.Map);
        Engine.Frame();
        Assert.Equal(BottomY, AdmobAdsImp.BannerWorldTopY(false));
    }

    [Fact]
    public void NoAdsOrZeroPriorityKeepTheBannerAndInterstitialsAway()
    {
        LoadMap();
        AdsManager.instance.admobPriority = 0;
        AdmobAdsImp.instance.ShowBanner();
        Assert.Equal(BottomY, AdmobAdsImp.BannerWorldTopY(true));

        AdsManager.instance.admobPriority = 2;
        AdsManager.SetNoAds();
        AdmobAdsImp.instance.ShowBanner();
        Assert.Equal(BottomY, AdmobAdsImp.BannerWorldTopY(false));
        int shown = GoogleMobileAds.Api.InterstitialAd.ShownCount;
        AdsManager.ShowInterstetial();
        Assert.Equal(shown, GoogleMobileAds.Api.InterstitialAd.ShownCount);
    }

    [Fact]
    public void RewardedVideoRewardsTheCallerThroughEitherNetwork()
    {
        LoadMap();
        int rewards = 0;

        Assert.True(AdsManager.ShowRewardVideo(() => rewards++));
        // On this path the reward only arrives after a frame runs, so the count is checked after
        // Engine.Frame.
        Engine.Frame();
        Assert.Equal(1, rewards);

        // With admob off, AppLovin's reward message reaches OnRewardVideoFinish.
        AdsManager.instance.admobPriority = 0;
        Assert.True(AdsManager.ShowRewardVideo(() => rewards += 10));
        // Here the reward lands before any frame runs (1 + 10 = 11), and the later
        // OnRewardVideoFinish call adds nothing, so a callback pays once.
        Assert.Equal(11, rewards);
        AdsManager.OnRewardVideoFinish();
        Assert.Equal(11, rewards);
    }
}
