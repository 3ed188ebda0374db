using UnityEngine;

/// <summary>
/// The map scene: the managers, the canvas with the event map buttons, the menu panels and the buttons that open them, and the start manager.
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

        SceneBuilder.Create<MapDrag>("Map");
        SceneBuilder.Create<RateUsPanel>("RateUsPanel");

        MapMenuPanel mapMenu = SceneBuilder.Panel<MapMenuPanel>("MapMenuPanel", canvas,
            "Button - Exit", "Button - Share", "Button - leaderboard", "Button - achievements", "Button - MuteMusic", "Button - MuteSound");
        ExitGamePanel exitMenu = SceneBuilder.Panel<ExitGamePanel>("ExitGamePanel", canvas,
            "Button - Exit", "Button - MoreGames", "Button - ExitGame", "Button - RateUs");
        SceneBuilder.Button("Button - Settings", canvas, mapMenu.Show);
        SceneBuilder.Button("Button - ExitMenu", canvas, exitMenu.Show);

        SceneBuilder.Finish();
    }
}
