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
}
