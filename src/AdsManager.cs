using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Chooses among the ad networks in the scene by priority, keeps the no-ads purchase, and hands a
/// rewarded video's reward to whoever asked for it.
/// </summary>
public class AdsManager : MonoBehaviour
{
    public static AdsManager instance;

    public int admobPriority = 2;
    public int applovinPriority = 1;

    static Action onReward;

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    int PriorityOf(IAdsDataBase network)
    {
        return network is AdmobAdsImp ? admobPriority : applovinPriority;
    }

    static AdsData Best(Func<IAdsDataBase, AdsData> get)
    {
        return FindObjectsOfType<IAdsDataBase>().Select(get).Where(d => d.isAvailable()).OrderByDescending(d => d.priority).FirstOrDefault();
    }

    public static void ShowInterstetial()
    {
        if (instance == null || BoughtNoAds())
        {
            return;
        }
        AdsData ad = Best(n => n.GetInterstitalData(instance.PriorityOf(n)));
        if (ad != null)
        {
            ad.show();
        }
    }

    /// <summary>
    /// Shows the best ready rewarded video; its reward reaches onRewarded. False if none is ready.
    /// </summary>
    public static bool ShowRewardVideo(Action onRewarded)
    {
        AdsData ad = instance == null ? null : Best(n => n.GetVideoData(instance.PriorityOf(n)));
        if (ad == null)
        {
            return false;
        }
        onReward = onRewarded;
        ad.show();
        return true;
    }

    public static void OnRewardVideoFinish()
    {
        Action reward = onReward;
        onReward = null;
        if (reward != null)
        {
            reward();
        }
    }

    public static void SetNoAds()
    {
        PlayerPrefs.SetInt(Keys.NoAds, 1);
        if (AdmobAdsImp.instance != null)
        {
            AdmobAdsImp.instance.HideBanner();
        }
    }

    public static bool BoughtNoAds()
    {
        return PlayerPrefs.GetInt(Keys.NoAds) == 1;
    }
}
