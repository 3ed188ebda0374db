using UnityEngine;

/// <summary>
/// Sprites the map and event UI share: the league trophies and the in-game booster icons.
/// </summary>
public class SpritesRef : MonoBehaviour
{
    public static SpritesRef instance;

    public Sprite[] LeagueTrophySprites;
    public Sprite[] InGameBoostSprits;

    void Awake()
    {
        instance = this;
    }
}
