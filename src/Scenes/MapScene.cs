using UnityEngine;

/// <summary>
/// The map scene: the managers, the canvas with the event map buttons, and the start manager.
/// </summary>
public static class MapScene
{
    public static void Build()
    {
        SceneBuilder.Managers();
        if (LevelsMapData.MapCameraPosition.HasValue)
        {
            Camera.main.transform.position = LevelsMapData.MapCameraPosition.Value;
        }

        Transform canvas = SceneBuilder.UI("Canvas", null).transform;
        EventTreeMapButton tree = SceneBuilder.Create<EventTreeMapButton>("EventTreeMapButton", canvas);
        SceneBuilder.Button("Button - Tree", tree.transform, tree.OnClick);
        SceneBuilder.Button("Button - Hill", tree.transform, tree.OnClickHill);

        SceneBuilder.Finish();
    }
}
