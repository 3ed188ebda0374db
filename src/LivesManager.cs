using UnityEngine;

/// <summary>
/// The player's hearts, kept in PlayerPrefs: a level costs one, a refill brings them back to full.
/// </summary>
public static class LivesManager
{
    public const int MaxLives = 5;
    const string LivesUsedKey = "livesused";

    public static int GetLivesLeft()
    {
        return MaxLives - PlayerPrefs.GetInt(LivesUsedKey);
    }

    public static void AddLives()
    {
        PlayerPrefs.SetInt(LivesUsedKey, 0);
    }

    public static void TakeLive()
    {
        PlayerPrefs.SetInt(LivesUsedKey, Mathf.Min(MaxLives, PlayerPrefs.GetInt(LivesUsedKey) + 1));
    }
}
