/*
 * Checks the levels map: which level buttons open, where the avatar stands, and how a tap goes
 * through the heart prompt into the match-three scene. Progress comes from PlayerPrefs keys set
 * before LoadMap: "mlc" for levels done, per-mode keys, star and loss counts, and the zero-lives
 * stamp. LevelsMapData.BeforeSceneChange runs before each map reload so that a later win plays the
 * open-and-fly animation. Open reads a level button's interactable flag, and the camera test feeds
 * pointer input frame by frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MapLevelTests : GameTest
{
    static bool Open(int level) => Engine.FindActive("Level " + level).GetComponent<Button>().interactable;

    [Fact]
    public void TappingAnOpenLevelStartsItThroughTheHeartPrompt()
    {
        LoadMap();
        Assert.True(Open(1));
        Assert.False(Open(2));
        // With no progress stored, the avatar stands on button position 0; with "mlc" set to 2, it
        // stands on position 2.
        Assert.Equal(MapPositioner.instance.GetLevelButtonPosition(0), LevelAvatar.instance.transform.localPosition);

        Engine.Click("Level 2");
        // Tapping a locked level opens no panel.
        Assert.True(MenuPanel.CurrentlyIn == null);
        Engine.Click("Level 1");
        Engine.RunSeconds(1);
        Engine.Click("LoseHeartPanel/Button - Act");
        Engine.Frames(2);

        Assert.Equal(MatchThreeTwoScene.Name, SceneManager.GetActiveScene().name);
        Assert.Equal(1, MatchThreeTwo.GameHandler.LevelNumber);
        // Confirming the heart prompt spends one life as the level starts.
        Assert.Equal(LivesManager.MaxLives - 1, LivesManager.GetLivesLeft());
    }

    [Fact]
    public void HeartsAreFullAgainOnceTheWaitHasPassed()
    {
        for (int i = 0; i < LivesManager.MaxLives; i++) LivesManager.TakeLive();
        Assert.Equal(0, LivesManager.GetLivesLeft());
        // Moving the zero-lives stamp back by RefillSeconds makes the refill time look already
        // passed, so the map restores full lives and the start spends one of them.
        PlayerPrefs.SetInt(Keys.ZeroLivesStamp, PlayerPrefs.GetInt(Keys.ZeroLivesStamp) - LivesManager.RefillSeconds);
        LoadMap();

        Engine.Click("Level 1");
        Engine.RunSeconds(1);
        Engine.Click("LoseHeartPanel/Button - Act");
        Engine.Frames(2);

        Assert.Equal(MatchThreeTwoScene.Name, SceneManager.GetActiveScene().name);
        Assert.Equal(LivesManager.MaxLives - 1, LivesManager.GetLivesLeft());
    }

    [Fact]
    public void ANewWinOpensTheNextLevelAndTheAvatarFliesThere()
    {
        PlayerPrefs.SetInt("mlc", 2);
        LoadMap();
        Assert.Equal(MapPositioner.instance.GetLevelButtonPosition(2), LevelAvatar.instance.transform.localPosition);
        // Records the map's state before leaving it, so the reloaded map can compare that state
        // with the new progress.
        LevelsMapData.BeforeSceneChange();

        // The game saves the win, then its result panel goes back to the map.
        PlayerPrefs.SetInt("mlc", 3);
        // Level 3 is marked done with two stars.
        PlayerPrefs.SetInt("lsta3", 2);
        SceneManager.LoadScene(SceneSetups.Map);
        Engine.Frames(2);
        // Right after the reload the next level is still locked and dragging is off while the
        // unlock plays.
        Assert.False(Open(4));
        Assert.False(MapDrag.instance.CanDrag);

        Engine.RunSeconds(3);
        Assert.True(Open(4));
        Assert.True(MapDrag.instance.CanDrag);
        // After 3 s the level is open, dragging works again, the avatar sits on level 4's button,
        // and level 3 shows two stars and no third.
        Assert.True(Vector3.Distance(MapPositioner.instance.GetLevelButton(4).transform.position, LevelAvatar.instance.transform.position) < 0.01f);
        Assert.True(Engine.FindActive("Level 3/Star2") != null && Engine.FindActive("Level 3/Star3") == null);
    }

    [Fact]
    public void ATreeMapWinFliesTheAvatarOnInTheTreesProgress()
    {
        PlayerPrefs.SetInt("mlc", 5);
        Common.GAME_MODE = Common.EGAME_MODE.TREE_EVENT;
        LoadMap();
        LevelsMapData.BeforeSceneChange();
        // The tree map reads its own progress key, so one tree level done opens level 2 there
        // whatever "mlc" says.
        PlayerPrefs.SetInt("mlc_TREE_EVENT", 1);
        SceneManager.LoadScene(SceneSetups.Map);
        Engine.RunSeconds(3);
        Assert.True(Open(2));
        Assert.False(Open(3));
        Assert.True(Vector3.Distance(MapPositioner.instance.GetLevelButton(2).transform.position, LevelAvatar.instance.transform.position) < 0.01f);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void LossesOnTheLevelBecomeItsRepeatCount()
    {
        // Two stored losses on level 1 start that level with RepeatCount 2. With hearts off, no
        // life is spent.
        PlayerPrefs.SetInt("looslvl", 1);
        PlayerPrefs.SetInt("looscou", 2);
        LoadMap();
        Common.instance.HeartsActive = false;

        Engine.Click("Level 1");
        Engine.Frame();
        Assert.Equal(2, MatchThreeTwo.GameHandler.RepeatCount);
        Assert.Equal(LivesManager.MaxLives, LivesManager.GetLivesLeft());
    }

    [Fact]
    public void DraggingTheMapMovesTheCameraAlongThePath()
    {
        LoadMap();
        Vector3 start = Camera.main.transform.position;
        // Holding the pointer at y 400, then at y 200, and releasing on the third frame drags the
        // map. Dragging down the screen must raise the camera.
        Input.Set(new Vector3(540, 400), true); Engine.Frame();
        Input.Set(new Vector3(540, 200), true); Engine.Frame();
        Input.Set(new Vector3(540, 200), false); Engine.Frame();
        Assert.True(Camera.main.transform.position.y > start.y);
    }
}
