using UnityEngine;

/// <summary>
/// The per-game hooks the shared code asks: scene names, booster keys, names and sprites.
/// </summary>
public class OverRideEvents : MonoBehaviour
{
    public static OverRideEvents instance;

    void Awake()
    {
        instance = this;
    }

    public string GetMapSceneName()
    {
        return SceneSetups.Map;
    }

    /// <summary>PlayerPrefs key of start-of-level booster n (1..3).</summary>
    public string GetBoostKey(int n)
    {
        return Keys.StartGameBoost + n;
    }

    /// <summary>PlayerPrefs key of in-game booster n (1..3).</summary>
    public string GetBoostPKey(int n)
    {
        return Keys.PressedBoost + n;
    }

    /// <summary>
    /// How hard a level is meant to be: 2 every tenth level, 1 every other fifth, else 0.
    /// </summary>
    public int GetHardLevelIndex(int level)
    {
        return level % 10 == 0 ? 2 : level % 5 == 0 ? 1 : 0;
    }
}
