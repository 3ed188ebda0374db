using UnityEngine;

/// <summary>
/// Keeps what the map needs across a scene change: where its camera stood, and the highest level
/// completed when the map was left, so the map can tell a newly won level.
/// </summary>
public static class LevelsMapData
{
    public static Vector3? MapCameraPosition;
    public static int MaxLevelWhenLeft = -1;

    public static void BeforeSceneChange()
    {
        MapCameraPosition = Camera.main.transform.position;
        MaxLevelWhenLeft = PlayerPrefs.GetInt(Keys.MaxLevelCompleded + Common.GetCurrentGameModePrefix());
        PlayerPrefs.Save();
    }
}
