using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh engine, fresh saved data and the game's scenes for each test.</summary>
public abstract class GameTest : IDisposable
{
    readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Engine.Reset();
        Application.persistentDataPath = dataPath;
        Common.GAME_MODE = Common.EGAME_MODE.NORMAL;
        GameSettings.CurrentGameType = ProjectSelector.GameType.MatchThreeTwo;
        LevelsMapData.MapCameraPosition = null;
        BottomBarPop.AddedCrownProgress = false;
        SceneSetups.RegisterAll();
        Billing.AppStore.AnswerPaidForTest(false);
    }

    /// <summary>A boot frame (Unity's splash), then the map scene, as the example starts.</summary>
    protected static void LoadMap()
    {
        Engine.Frame();
        Engine.LoadScene(SceneSetups.Map);
        Engine.Frame();
    }

    public virtual void Dispose()
    {
        Engine.Reset();
        if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
    }
}
