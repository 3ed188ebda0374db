using UnityEngine;

/// <summary>
/// The game's reporting and server link: logs the level events and gates the shop.
/// </summary>
public class AnalyticsHandler : MonoBehaviour
{
    public static AnalyticsHandler instance;

    public bool IAPActive = true;

    void Awake()
    {
        instance = this;
    }

    public bool IsIAPActive()
    {
        return IAPActive;
    }

    public void OnLevelStarted(int level)
    {
        Debug.Log("Analytics: level started " + level);
    }

    public void TrySendDay1Level10Event()
    {
        Debug.Log("Analytics: day 1 level 10");
    }
}
