using System;
using UnityEngine;

/// <summary>
/// The map's scroll; it tells the rest of the game when the map scene has loaded.
/// </summary>
public class MapDrag : MonoBehaviour
{
    public static MapDrag instance;
    public static event Action OnMapLoaded;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        if (OnMapLoaded != null)
        {
            OnMapLoaded();
        }
    }
}
