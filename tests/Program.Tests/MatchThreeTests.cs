/*
 * These tests play through the basic game loop on a real level and on scripted levels. They cover
 * the board and HUD on start, a scoring match with its fall and refill, a swap that goes back,
 * winning with saved stars and score, buying extra moves or losing, repeated presses, and the
 * level-10 analytics event. Each test acts through Engine input and then reads GameHandler, the UI
 * texts and PlayerPrefs.
 */
using System;
using System.IO;
using MatchThreeTwo;
using UnityEngine;
using Xunit;

public class MatchThreeTests : Match3Test
{
    [Fact]
    public void LevelShowsTheBoardWithMovesScoreBarAndObjectives()
    {
        StartLevel(2);

        Assert.Equal(22, Game.MaxMoves);
        Assert.Equal("22", GameObject.Find("Text - Moves").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal(0f, GameObject.Find("BarFront").GetComponent<UnityEngine.UI.Image>().fillAmount);
        Assert.Equal("15", GameObject.Find("Objective1/Text - Count").GetComponent<TextMesh>().text);
        Assert.Null(GameObject.Find("Objective3"));
        // Level 2 leaves (0,0) out of play: the static lookup returns no tile and the cell holds
        // no piece.
        Assert.Null(Board.GetTile(0, 0));
        Assert.Null(At(0, 0).GetMainObject());
        Assert.True(BoardIsFull());
        Assert.True(Game.CanClick);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AMatchClearsFallsRefillsScoresAndUsesAMove()
    {
        StartLevel(Level(OneMove, 20, Objective(10004, 30)));
        PlayObjectBaseLogic above = Piece(0, 1);

        Drag(3, 0, 2, 0);

        Assert.Equal(1, Game.MovesUsed);
        Assert.True(Game.ScoreMade >= 60);
        Assert.True(GameObject.Find("BarFront").GetComponent<UnityEngine.UI.Image>().fillAmount > 0);
        Assert.Equal("19", Game.MovesText.text);
        // The cleared cell at (0,0) is filled by the piece that was directly above it.
        Assert.Same(above, Piece(0, 0));
        Assert.True(BoardIsFull());
        Assert.True(Game.CanClick);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ASwapWithNoMatchSwapsBackWithoutUsingAMove()
    {
        StartLevel(Level(OneMove, 20, Objective(10004, 30)));
        PlayObjectBaseLogic a = Piece(5, 5), b = Piece(6, 5);

        // These two cubes form no match, so they swap back and no move is used.
        Drag(5, 5, 6, 5);

        Assert.Equal(0, Game.MovesUsed);
        Assert.Same(a, Piece(5, 5));
        Assert.Same(b, Piece(6, 5));
        Assert.True(BoardIsFull());
        Assert.True(Game.CanClick);
    }

    [Fact]
    public void CollectingTheObjectivesWinsWithStarsAndScoreSaved()
    {
        StartLevel(Level(OneMove, 2, Objective(10001, 3)));

        Drag(3, 0, 2, 0);

        Assert.True(LevelObjectives.instance.DidWin());
        Assert.True(GameOverPanel.instnace.gameObject.activeSelf);
        Assert.Equal("Level complete!", GameOverPanel.instnace.transform.Find("Text - Title").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal(Game.ScoreMade.ToString(), GameOverPanel.instnace.transform.Find("Text - Score").GetComponent<UnityEngine.UI.Text>().text);
        Assert.True(Game.GetStarsCount() > 0);
        Assert.True(GameOverPanel.instnace.transform.Find("Star1").gameObject.activeSelf);
        Assert.True(GameOverPanel.instnace.transform.Find("Fireworks").gameObject.activeSelf);
        Assert.Equal(2, PlayerPrefs.GetInt("mlc"));
        Assert.Equal(Game.GetStarsCount(), PlayerPrefs.GetInt("lsta2"));
        Assert.Equal(Game.ScoreMade, PlayerPrefs.GetInt("lsco2"));
        Assert.Equal(Game.GetStarsCount(), PlayerPrefs.GetInt(EventChestStars.ProgressKey));
        // One match wins, but both moves end up used because the spare one is spent after the win.
        Assert.Equal(2, Game.MovesUsed);
        Assert.Empty(Engine.Errors);

        // The Map button leaves the level and loads the map scene on the next frame.
        Engine.Click("Button - Map");
        Engine.Frame();
        Assert.Equal(SceneSetups.Map, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void OutOfMovesBuysMoreMovesWithCoinsOrGivesUpAndLoses()
    {
        PlayerPrefs.SetInt(Keys.Currency, 60);
        StartLevel(Level(OneMove, 1, Objective(10004, 50)));
        Drag(3, 0, 2, 0);
        Assert.True(NoMovesPanel.instnace.gameObject.activeSelf);
        Assert.False(Game.CanClick);

        // 60 coins buy five extra moves for 50, leaving 10.
        Engine.Click("Button - Buy");
        Engine.RunSeconds(1);

        Assert.Equal(10, PlayerPrefs.GetInt(Keys.Currency));
        Assert.Equal(5, Game.MaxMoves - Game.MovesUsed);
        Assert.True(Game.CanClick);
        Assert.False(NoMovesPanel.instnace.gameObject.activeSelf);

        // Forcing the moves to run out again brings the panel back at a higher price of 100. With
        // only 10 coins Buy does nothing, and Exit loses the level.
        Game.MovesUsed = Game.MaxMoves;
        Game.OnMoveFinish();
        Engine.RunSeconds(1);
        Assert.Equal("100", NoMovesPanel.instnace.transform.Find("Text - Price").GetComponent<UnityEngine.UI.Text>().text);
        Engine.Click("Button - Buy");
        Engine.Click("Button - Exit");
        Engine.RunSeconds(1);

        Assert.Equal(10, PlayerPrefs.GetInt(Keys.Currency));
        Assert.Equal("Level failed", GameOverPanel.instnace.transform.Find("Text - Title").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal(2, PlayerPrefs.GetInt("looslvl"));
        Assert.Equal(1, PlayerPrefs.GetInt("looscou"));

        Engine.Click("Button - Retry");
        Engine.RunSeconds(1);
        Engine.Click("LoseHeartPanel/Button - Act");
        Engine.RunSeconds(3);
        // Retrying through the heart panel restarts the level with no moves used.
        Assert.Equal(0, GameHandler.instance.MovesUsed);
        Assert.True(GameHandler.instance.CanClick);
    }

    [Fact]
    public void OnePressSwapsOnce()
    {
        StartLevel(Level(OneMove, 20, Objective(10004, 30)));
        int swaps = 0;
        Game.OnPlayerMoveEvent += () => swaps++;

        // The press is held the whole time while sliding over several tiles. Only the first pair,
        // (3,0) to (2,0), may swap until the press is released.
        foreach (int[] p in new[] { new[] { 3, 0 }, new[] { 2, 0 }, new[] { 2, 0 }, new[] { 5, 5 }, new[] { 6, 5 } })
        {
            Input.Set(Camera.main.WorldToScreenPoint(At(p[0], p[1]).GetPosition()), true);
            Engine.RunSeconds(2);
        }
        Input.Set(Vector3.zero, false);
        Engine.RunSeconds(2);

        Assert.Equal(1, swaps);
        Assert.Equal(1, Game.MovesUsed);
    }

    [Fact]
    public void TheDay1Level10EventIsLoggedOnceWhenLevel10IsFirstWonOnTheInstallDay()
    {
        StringWriter log = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(log);
        // Wins the given level and counts how many times the event line appears in the captured
        // console output so far.
        int Win(int level)
        {
            StartLevel(Level(OneMove, 2, Objective(10001, 3)), level);
            Drag(3, 0, 2, 0);
            return log.ToString().Split("Analytics: day 1 level 10").Length - 1;
        }
        try
        {
            Assert.Equal(0, Win(3));
            Assert.Equal(1, Win(10));
            // The count is cumulative, so staying at 1 shows that a second win of level 10 logs
            // nothing new.
            Assert.Equal(1, Win(10));
            PlayerPrefs.DeleteAll();
            PlayerPrefs.SetInt(Keys.InstallTime, AnalyticsHandler.GetTimeStamp() - 86400);
            // After a reset with the install time set one day (86400 seconds) back, winning level
            // 10 logs no new event.
            Assert.Equal(1, Win(10));
        }
        finally
        {
            // Restores the console even when an assertion fails.
            Console.SetOut(console);
        }
    }

    static GameHandler Game => GameHandler.instance;
}
