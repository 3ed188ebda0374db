using UnityEngine;

/// <summary>
/// The scenes of the build settings, by name, for the host to register.
/// </summary>
public static class SceneSetups
{
    public const string Map = "Map";

    public static void RegisterAll()
    {
        Engine.RegisterScene(Map, MapScene.Build);
        Engine.RegisterScene(MatchThreeTwoScene.Name, MatchThreeTwoScene.Build);
        Engine.RegisterScene(BloackBlastLevelBuilderScene.Name, BloackBlastLevelBuilderScene.Build);
        Engine.RegisterScene(BlockBlastTwoScene.Name, BlockBlastTwoScene.Build);
    }
}
