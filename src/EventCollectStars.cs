using UnityEngine;

/// <summary>
/// The collect-stars event: while it is open, the stars each win adds to a level's best count; a
/// loss starts the count again. Kept in PlayerPrefs.
/// </summary>
public static class EventCollectStars
{
    public const string ProgressKey = "evcolstar";

    public static void AddProgress(int delta)
    {
        if (delta <= 0 || !new EventTime(Common.EGAME_MODE.COLLECT_STARS_EVENT).GetIsEventOpen())
        {
            return;
        }
        PlayerPrefs.SetInt(ProgressKey, PlayerPrefs.GetInt(ProgressKey) + delta);
    }

    public static void ResetProgress()
    {
        PlayerPrefs.SetInt(ProgressKey, 0);
    }
}
