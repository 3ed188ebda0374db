/*
 * Tests game start-up. Loading the map scene must create the audio, common and project-selector
 * singletons without engine errors. A start manager must call every IManageStart in ascending
 * priority, inactive objects included, before any Unity Start runs. The tree and hill buttons must
 * switch game mode and rebuild the map. Recorder logs calls into a static list shared by all
 * tests.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : GameTest
{
    class Recorder : MonoBehaviour, IManageStart
    {
        public static List<string> calls = new List<string>();
        public int priority;
        public int Priority() => priority;
        /// <summary>
        /// The " inactive" suffix shows that ManageStart also reaches objects whose GameObject is
        /// switched off.
        /// </summary>
        public void ManageStart() => calls.Add(name + (gameObject.activeSelf ? "" : " inactive"));
        void Start() => calls.Add(name + " Start");
    }

    [Fact]
    public void StartLoadsTheMapWithItsManagers()
    {
        LoadMap();

        Assert.Equal(SceneSetups.Map, SceneManager.GetActiveScene().name);
        Assert.NotNull(Audio.instance);
        Assert.NotNull(Common.instance);
        Assert.NotNull(ProjectSelector.instance);
        Assert.Equal(SceneSetups.Map, OverRideEvents.instance.GetMapSceneName());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void StartManagerRunsEveryManageStartInPriorityOrderBeforeStart()
    {
        // The static list keeps entries across tests, so it is emptied before recording.
        Recorder.calls.Clear();
        Engine.RegisterScene("Test", () =>
        {
            SceneBuilder.Managers();
            SceneBuilder.Create<Recorder>("late").priority = 5;
            // Created inactive, as the expected "hidden inactive" entry shows.
            SceneBuilder.Create<Recorder>("hidden", null, false).priority = -1;
            SceneBuilder.Create<Recorder>("early").priority = 0;
            SceneBuilder.Finish();
        });

        Engine.LoadScene("Test");
        Engine.Frame();

        // Priorities -1, 0 and 5 give the order hidden, early, late. Only the two active objects
        // then get Start.
        Assert.Equal(new[] { "hidden inactive", "early", "late", "late Start", "early Start" }, Recorder.calls);
    }

    [Fact]
    public void TreeAndHillButtonsReloadTheMapInTheirEventMode()
    {
        LoadMap();
        GameObject oldCanvas = GameObject.Find("Canvas");

        Assert.True(Engine.Click("Button - Tree"));
        Engine.Frame();

        Assert.Equal(Common.EGAME_MODE.TREE_EVENT, Common.GAME_MODE);
        // Unity's overloaded == treats a destroyed object as null, so this checks that the reload
        // destroyed the old canvas.
        Assert.True(oldCanvas == null);
        Assert.NotNull(GameObject.Find("Canvas"));
        Assert.Equal("_TREE_EVENT", Common.GetCurrentGameModePrefix());

        Engine.Click("Button - Hill");
        Engine.Frame();
        Assert.Equal(Common.EGAME_MODE.HILL_EVENT, Common.GAME_MODE);
    }
}
