using UnityEngine;

/// <summary>
/// Keeps what the map needs across a scene change: where its camera stood, and the saved progress.
/// </summary>
public static class LevelsMapData
{
    public static Vector3? MapCameraPosition;

    public static void BeforeSceneChange()
    {
        MapCameraPosition = Camera.main.transform.position;
        PlayerPrefs.Save();
    }
}
