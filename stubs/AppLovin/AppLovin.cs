// Stand-in for the legacy AppLovin Unity plugin's static API: no network; a preload is ready at once, and
// the SDK's events reach the listener object by SendMessage("onAppLovinEventReceived", event).
using UnityEngine;

public static class AppLovin
{
    static string listener;
    static bool interReady, rewardReady;

    public static void SetUnityAdListener(string gameObjectName) => listener = gameObjectName;

    public static bool HasPreloadedInterstitial() => interReady;
    public static bool IsIncentInterstitialReady() => rewardReady;

    public static void PreloadInterstitial() { interReady = true; Send("LOADEDINTER"); }
    public static void LoadRewardedInterstitial() { rewardReady = true; Send("LOADEDREWARDED"); }

    public static void ShowInterstitial()
    {
        if (!interReady) return;
        interReady = false;
        Send("DISPLAYEDINTER");
        Send("HIDDENINTER");
    }

    public static void ShowRewardedInterstitial()
    {
        if (!rewardReady) return;
        rewardReady = false;
        Send("DISPLAYEDREWARDED");
        Send("REWARDAPPROVEDINFO");
        Send("HIDDENREWARDED");
    }

    static void Send(string ev)
    {
        GameObject target = listener == null ? null : GameObject.Find(listener);
        if (target != null) target.SendMessage("onAppLovinEventReceived", ev);
    }
}
