// Stand-in for the Google Mobile Ads SDK (GoogleMobileAds.Api): no network; a request loads at once and
// raises the loaded event, Show raises opening then closed, a rewarded video raises its reward.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        /// <summary>
        /// Does nothing in this stub, while the real SDK initializes itself with the app ID.
        /// </summary>
        public static void Initialize(string appId) { }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition { Bottom }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; }
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

#pragma warning disable CS0067 // no network and no device here: no load fails and nobody leaves the app
    public abstract class AdBase
    {
        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        protected bool loaded;
        public bool IsLoaded() => loaded;
        protected void Load() { loaded = true; OnAdLoaded?.Invoke(this, EventArgs.Empty); }
        protected void Open() => OnAdOpening?.Invoke(this, EventArgs.Empty);
        protected void Close() => OnAdClosed?.Invoke(this, EventArgs.Empty);
    }
#pragma warning restore CS0067

    public class BannerView : AdBase
    {
        public BannerView(string adUnitId, AdSize size, AdPosition position) { }
        public void LoadAd(AdRequest request) => Load();
        public void Show() => Debug.Log("Banner shown");
        /// <summary>
        /// Hides nothing in this stub; the real banner leaves the screen.
        /// </summary>
        public void Hide() { }
        /// <summary>A smart banner's height on a 1080x1920 screen.</summary>
        public float GetHeightInPixels() => 168f;
    }

    public class InterstitialAd : AdBase
    {
        public static int ShownCount;
        public InterstitialAd(string adUnitId) { }
        public void LoadAd(AdRequest request) => Load();
        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            ShownCount++;
            Debug.Log("Interstitial shown");
            Open();
            Close();
        }
        public void Destroy() => loaded = false;
    }

    public class RewardBasedVideoAd : AdBase
    {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();
        public event EventHandler<Reward> OnAdRewarded;
        public void LoadAd(AdRequest request, string adUnitId) => Load();
        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Debug.Log("Rewarded video shown");
            Open();
            // The reward is always type "reward", amount 1, here; the real SDK passes the reward
            // set for the ad unit.
            OnAdRewarded?.Invoke(this, new Reward { Type = "reward", Amount = 1 });
            Close();
        }
    }
}
