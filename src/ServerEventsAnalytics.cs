using UnityEngine;

/// <summary>
/// Reports economy events (purchases, coins and boosters gained) to the game's analytics log.
/// </summary>
public static class ServerEventsAnalytics
{
    public enum EVENT_ID
    {
        IAP_PACK,
        COIN_GAIN,
        BOOSTER_GAIN
    }

    public static void SendEvent(EVENT_ID id, int value)
    {
        Debug.Log("Analytics: " + id + " " + value);
    }
}
