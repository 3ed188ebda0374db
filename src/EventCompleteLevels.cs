using UnityEngine;

/// <summary>
/// The complete-levels event: while it is open, each new level won in a row counts; a loss starts
/// the count again. Kept in PlayerPrefs.
/// </summary>
public static class EventCompleteLevels
{
    public const string ProgressKey = "evcmplvl";

    public static void AddProgress(int level)
    {
        if (!new EventTime(Common.EGAME_MODE.COMPLETE_LEVELS_EVENT).GetIsEventOpen())
        {
            return;
        }
        PlayerPrefs.SetInt(ProgressKey, PlayerPrefs.GetInt(ProgressKey) + 1);
    }

    public static void ResetProgress()
    {
        PlayerPrefs.SetInt(ProgressKey, 0);
    }
}
