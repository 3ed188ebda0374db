using UnityEngine;

/// <summary>
/// The collect-items event: while it is open, each boost the player sets off counts in its
/// category (0 missile, 1 bomb, 2 colour bomb); a loss starts the counts again. Kept in
/// PlayerPrefs.
/// </summary>
public static class EventCollectItems
{
    public const string ProgressKey = "evcolitm";
    const int Categories = 3;

    public static void AddProgress(int category)
    {
        if (!new EventTime(Common.EGAME_MODE.COLLECT_ITEM_EVENT).GetIsEventOpen())
        {
            return;
        }
        PlayerPrefs.SetInt(ProgressKey + category, PlayerPrefs.GetInt(ProgressKey + category) + 1);
    }

    public static void ResetProgress()
    {
        for (int i = 0; i < Categories; i++)
        {
            PlayerPrefs.SetInt(ProgressKey + i, 0);
        }
    }
}
