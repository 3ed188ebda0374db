using UnityEngine;

/// <summary>
/// The star chest event: while it is open, the stars each win adds to a level's best fill the
/// chest, kept in PlayerPrefs.
/// </summary>
public static class EventChestStars
{
    public const string ProgressKey = "evchststar";
    public static int LastWinStarsDelta;
    public static int LastWinLevel;

    public static void AddProgress(int stars)
    {
        if (stars <= 0 || !new EventTime(Common.EGAME_MODE.COLLET_STARS_CHEST_EVENT).GetIsEventOpen())
        {
            return;
        }
        PlayerPrefs.SetInt(ProgressKey, PlayerPrefs.GetInt(ProgressKey) + stars);
    }
}
