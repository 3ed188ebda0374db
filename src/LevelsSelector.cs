using System;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Starts a level: hands the game its level file, number and repeat count, and loads the game scene
/// of the build's game; with hearts on, the start goes through the heart prompt.
/// </summary>
public static class LevelsSelector
{
    public const int DISTANCE_FROM_FIRST_CROWN = 10;

    public static string GameSceneName()
    {
        return ProjectSelector.instance.CurrentGameType.ToString();
    }

    public static string LevelPath(int fileLevel)
    {
        return "Levels/" + ProjectSelector.instance.CurrentGameType + "/" + fileLevel;
    }

    public static void StartLevel(int levelNumber)
    {
        StartLevel(levelNumber, levelNumber);
    }

    /// <summary>
    /// levelNumber keys the saved progress of the current mode; fileLevel names the level file; closing the prompt reopens panel;
    /// beforeLoad runs only when the level really starts.
    /// </summary>
    public static void StartLevel(int levelNumber, int fileLevel, MenuPanel panel = null, Action beforeLoad = null)
    {
        Action start = () => { beforeLoad?.Invoke(); Load(levelNumber, fileLevel); };
        if (Common.IsHeartsActive())
        {
            LoseHeartPanel.instance.ShowWitchAction(start, "Play", panel, true);
        }
        else
        {
            start();
        }
    }

    static void Load(int levelNumber, int fileLevel)
    {
        string prefix = Common.GetCurrentGameModePrefix();
        int repeatCount = PlayerPrefs.GetInt(Keys.LoseLevel + prefix) == levelNumber ? PlayerPrefs.GetInt(Keys.LoseCount + prefix) : 0;
        JSONClass json = JSONNode.Parse(Resources.Load<TextAsset>(LevelPath(fileLevel)).text).AsObject;

        MatchThreeTwo.GameHandler.LevelJson = json;
        MatchThreeTwo.GameHandler.LevelNumber = levelNumber;
        MatchThreeTwo.GameHandler.FileLevel = fileLevel;
        MatchThreeTwo.GameHandler.RepeatCount = repeatCount;
        int crowns = EventStartLevelWithBoost.IsOpen() ? EventStartLevelWithBoost.GetProgress() : 0;
        MatchThreeTwo.GameHandler.BoostData = new MatchThreeTwo.StartGameBoostData { Count = crowns };
        if (ProjectSelector.instance.CurrentGameType == ProjectSelector.GameType.BlockBlastTwo)
        {
            BlockBlastTwo.GameHandler.LevelJson = json;
            BlockBlastTwo.GameHandler.LevelNumber = levelNumber;
            BlockBlastTwo.GameHandler.FileLevel = fileLevel;
            BlockBlastTwo.GameHandler.RepeatCount = repeatCount;
            BlockBlastTwo.GameHandler.BoostData = new BlockBlastTwo.StartGameBoostData { Count = crowns };
        }

        LevelsMapData.BeforeSceneChange();
        SceneManager.LoadScene(GameSceneName());
    }
}
