using System;
using UnityEngine;

/// <summary>
/// The player's hearts, kept in PlayerPrefs: a level costs one, a refill, or a wait once the last is used, brings them back to full.
/// </summary>
public static class LivesManager
{
    public const int MaxLives = 5;
    public const int RefillSeconds = 30 * 60;
    const string LivesUsedKey = "livesused";

    public static int GetLivesLeft()
    {
        if (PlayerPrefs.GetInt(LivesUsedKey) >= MaxLives && Now() - PlayerPrefs.GetInt(Keys.ZeroLivesStamp) >= RefillSeconds)
        {
            AddLives();
        }
        return MaxLives - PlayerPrefs.GetInt(LivesUsedKey);
    }

    public static void AddLives()
    {
        PlayerPrefs.SetInt(LivesUsedKey, 0);
    }

    public static void TakeLive()
    {
        PlayerPrefs.SetInt(LivesUsedKey, Mathf.Min(MaxLives, PlayerPrefs.GetInt(LivesUsedKey) + 1));
        if (PlayerPrefs.GetInt(LivesUsedKey) == MaxLives)
        {
            PlayerPrefs.SetInt(Keys.ZeroLivesStamp, Now());
        }
    }

    static int Now()
    {
        return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }
}
