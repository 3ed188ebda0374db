/// <summary>
/// The build's choice of game (Unity's per-build setting), set by the host before the first scene.
/// </summary>
public static class GameSettings
{
    public static ProjectSelector.GameType CurrentGameType = ProjectSelector.GameType.MatchThreeTwo;
}
