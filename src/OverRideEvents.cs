using UnityEngine;

/// <summary>
/// The per-game hooks the shared code asks: scene names, booster keys, names and sprites.
/// </summary>
public class OverRideEvents : MonoBehaviour
{
    public static OverRideEvents instance;

    static readonly string[] BoostNames = { "Brush", "Hammer", "Wand" };
    static readonly string[] BoostPNames = { "Missile", "Bomb", "Disco" };

    public Sprite[] BoostSprites;
    public Sprite[] BoostPSprites;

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

    public string GetBoostName(int n)
    {
        return BoostNames[n - 1];
    }

    public string GetBoostPName(int n)
    {
        return BoostPNames[n - 1];
    }

    /// <summary>This game's sprite of start-of-level booster n, or the fallback.</summary>
    public Sprite GetBoostSprite(int n, Sprite fallback)
    {
        return n <= BoostSprites.Length ? BoostSprites[n - 1] : fallback;
    }

    /// <summary>This game's sprite of in-game booster n, or the fallback.</summary>
    public Sprite GetBoostPSprite(int n, Sprite fallback)
    {
        return n <= BoostPSprites.Length ? BoostPSprites[n - 1] : fallback;
    }

    /// <summary>
    /// How hard a level is meant to be: 2 every tenth level, 1 every other fifth, else 0.
    /// </summary>
    public int GetHardLevelIndex(int level)
    {
        return level % 10 == 0 ? 2 : level % 5 == 0 ? 1 : 0;
    }
}
