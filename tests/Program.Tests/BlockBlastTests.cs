/*
 * Plays BlockBlastTwo end to end. Levels are started from the map or straight from JSON. The tests
 * cover taps on groups, single cubes and boosts, toys reaching the bottom, and the win and
 * out-of-moves panels. They also cover pause, the idle hint and armed boosters. Results are read
 * from GameHandler counters, on-screen labels, recorded hits and PlayerPrefs.
 */
using System.Collections.Generic;
using BlockBlastTwo;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class BlockBlastTests : BlockBlastTest
{
    static string Label(string path) => GameObject.Find(path).GetComponent<Text>().text;

    [Fact]
    public void TappingALevelOnTheMapStartsIt()
    {
        LoadMap();
        // With hearts on, a heart panel opens first, and its Act button starts the level.
        Engine.Click("Level 1");
        Engine.RunSeconds(1);
        Engine.Click("LoseHeartPanel/Button - Act");
        Engine.RunSeconds(3);

        Assert.Equal(BlockBlastTwoScene.Name, SceneManager.GetActiveScene().name);
        Assert.Equal(1, GameHandler.LevelNumber);
        Assert.Equal(20, Game.MaxMoves);
        Assert.Equal("20", Game.MovesText.text);
        Assert.Equal("15", GameObject.Find("Objective1/Text - Count").GetComponent<TextMesh>().text);
        Assert.True(BoardIsFull());
        Assert.True(Game.CanClick);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ThreeCrownsStartALevelFromTheMapWithAMissileABombAndAColourBomb()
    {
        // The start-with-boost event at progress 3 must place exactly three boosts when the level
        // opens. Hearts are turned off so no heart panel stands in the way.
        PlayerPrefs.SetInt("startBOOSTPiS", EventStartLevelWithBoost.GetEventID());
        PlayerPrefs.SetInt("startBOOSTProg", 3);
        LoadMap();
        Common.instance.HeartsActive = false;
        Engine.Click("Level 1");
        Engine.RunSeconds(3);

        List<string> boosts = Board.instance.GetTilesAllBoosts().ConvertAll(t => t.GetMainObject().MainType.ToString());
        Assert.Equal(3, boosts.Count);
        Assert.Contains("BOMB", boosts);
        Assert.Contains("COLOR_DESTROY", boosts);
        Assert.Contains(boosts, b => b.StartsWith("MISSLE"));
    }

    [Fact]
    public void TappingAGroupClearsItCubesFallAndRefillAMoveIsUsedAndTheScoreRises()
    {
        // Purples at (3,0), (3,1) and (4,1) touch as one group of three, and the objective asks
        // for 5 purples.
        StartLevel(Level(With(3, 0, 3, 1, 4, 1), 20, Objective(10000 + Purple, 5)));
        PlayObjectBaseLogic above = Piece(3, 2), top = Piece(3, 8);

        Tap(3, 0);

        Assert.Equal(1, Game.MovesUsed);
        Assert.Equal("19", Game.MovesText.text);
        // A group of three scores 60 here, and the objective drops from 5 to 2.
        Assert.Equal(60, Game.ScoreMade);
        Assert.Equal("2", GameObject.Find("Objective1/Text - Count").GetComponent<TextMesh>().text);
        // The column loses two cubes, so (3,2) lands on (3,0) and (3,8) on (3,6).
        Assert.Same(above, Piece(3, 0));
        Assert.Same(top, Piece(3, 6));
        Assert.True(BoardIsFull());
        Assert.True(Game.CanClick);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ASingleCubeShakesAndUsesNoMove()
    {
        // A purple pair at (0,0) and (1,0) keeps the board from being shuffled; the Pattern cube
        // at (4,4) has no match.
        StartLevel(Level(With(0, 0, 1, 0), 20, Many));
        PlayObjectBaseLogic single = Piece(4, 4);

        Engine.Tap("Tile_4_4");
        // After three frames the cube's UI is off its tile, i.e. shaking; a second later it is
        // back, and the cube is the same one.
        Engine.Frames(3);
        Assert.NotEqual(At(4, 4).transform.localPosition, single.GetUI().transform.localPosition);
        Engine.RunSeconds(1);

        Assert.Same(single, Piece(4, 4));
        Assert.Equal(At(4, 4).transform.localPosition, single.GetUI().transform.localPosition);
        Assert.Equal(0, Game.MovesUsed);
        Assert.True(Game.CanClick);
    }

    [Fact]
    public void TappingABoostFiresItAndTappingTouchingBoostsFiresTheirCombination()
    {
        // Code 4 at (2,2) is a lone bomb. Codes 2 and 3 at (6,6) and (7,6) touch, so tapping (6,6)
        // fires both.
        StartLevel(Level((x, y) => x == 2 && y == 2 ? -4 : x == 6 && y == 6 ? -2 : x == 7 && y == 6 ? -3 : Pattern(x, y), 20, Many));
        var hits = RecordHits();

        Tap(2, 2);
        Assert.Equal(9, hits.Count);
        Assert.All(hits, h => Assert.True(System.Math.Abs(h.Item1 - 2) <= 1 && System.Math.Abs(h.Item2 - 2) <= 1));

        hits.Clear();
        Tap(6, 6);
        // Row 6 and column 6 share (6,6): 9 + 9 - 1 = 17 tiles, and each of the two taps uses a
        // move.
        Assert.Equal(17, hits.Count);
        Assert.All(hits, h => Assert.True(h.Item1 == 6 || h.Item2 == 6));
        Assert.Equal(2, Game.MovesUsed);
        Assert.True(Game.CanClick);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AToyThatReachesTheBottomIsCollectedForTheObjective()
    {
        // Code 6 at (3,2) is the toy, and the objective asks for two of type 6. Clearing (3,0) and
        // (3,1) drops it to the bottom row.
        StartLevel(Level((x, y) => x == 3 && y == 2 ? -6 : With(3, 0, 3, 1)(x, y), 20, Objective(6, 2)));
        PlayObjectBaseLogic toy = Piece(3, 2);

        Tap(3, 0);

        // A collected toy leaves the board, so it has no tile, and the objective drops from 2 to
        // 1.
        Assert.Null(toy.CurrentTile);
        Assert.Equal(1, LevelObjectives.instance.AnalizedObjectives[0].Left);
        Assert.Equal("1", GameObject.Find("Objective1/Text - Count").GetComponent<TextMesh>().text);
        Assert.Equal(140, Game.ScoreMade);
        Assert.True(BoardIsFull());
        Assert.True(Game.CanClick);
    }

    [Fact]
    public void WinningFiresTheEndBoostsShowsTheWinPanelAndSavesProgress()
    {
        // Four moves and two purples to clear, so one tap wins with three moves left.
        StartLevel(Level(With(3, 0, 3, 1), 4, Objective(10000 + Purple, 2)), 2);

        // Twenty seconds lets the moves left over turn into boosts that fire before the win panel
        // shows.
        Tap(3, 0, 20);

        // The leftover moves are spent as end boosts, so used equals max, yet the Moves label
        // shows the one move the player made.
        Assert.Equal(Game.MaxMoves, Game.MovesUsed);
        Assert.Empty(Board.instance.GetTilesAllBoosts());
        Assert.True(Game.ScoreMade > 40);
        Assert.Equal("Level complete!", Label("GameOverPanel/Text - Title"));
        Assert.Equal(Game.ScoreMade.ToString(), Label("GameOverPanel/Text - Score"));
        Assert.Equal("1", Label("GameOverPanel/Text - Moves"));
        Assert.True(Game.GetStarsCount() > 0);
        Assert.True(GameOverPanel.instnace.transform.Find("Star1").gameObject.activeSelf);
        // The level number 2 goes into the key names, e.g. lsta2 for stars and lsco2 for score.
        Assert.Equal(2, PlayerPrefs.GetInt("mlc"));
        Assert.Equal(Game.GetStarsCount(), PlayerPrefs.GetInt("lsta2"));
        Assert.Equal(Game.ScoreMade, PlayerPrefs.GetInt("lsco2"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheEndGameMissilesEffectsGoAwayAndThePoolIsReused()
    {
        // Sixteen moves leave fifteen to convert into end-game missiles.
        StartLevel(Level(With(3, 0, 3, 1), 16, Objective(10000 + Purple, 2)), 2);

        Tap(3, 0, 30);

        Assert.Equal("Level complete!", Label("GameOverPanel/Text - Title"));
        Assert.DoesNotContain("RocketEffect(Clone)", Engine.Dump());
        Assert.DoesNotContain("EndGameBoostCreationEffect(Clone)", Engine.Dump());
        // Counting inactive renderers too, there are 1 to 10 effect objects for fifteen
        // conversions, so effects come back from a pool.
        Assert.InRange(System.Linq.Enumerable.Count(Object.FindObjectsOfType<SpriteRenderer>(true), r => r.name == "EndGameBoostCreationEffect(Clone)"), 1, 10);
    }

    [Fact]
    public void OutOfMovesShowsTheNoMovesPanelToBuyMovesOrGiveUp()
    {
        // Sixty coins with one move: the single tap runs out of moves.
        PlayerPrefs.SetInt(Keys.Currency, 60);
        StartLevel(Level(With(3, 0, 3, 1), 1, Many));
        Tap(3, 0);
        Assert.True(NoMovesPanel.instnace.gameObject.activeSelf);
        Assert.False(Game.CanClick);

        Engine.Click("Button - Buy");
        Engine.RunSeconds(1);
        // Buying costs 50 coins (60 to 10) and grants 5 moves.
        Assert.Equal(10, PlayerPrefs.GetInt(Keys.Currency));
        Assert.Equal(5, Game.MaxMoves - Game.MovesUsed);
        Assert.True(Game.CanClick);

        // Using up every move and calling OnMoveFinish brings back the no-moves panel, where Exit
        // gives up the level.
        Game.MovesUsed = Game.MaxMoves;
        Game.OnMoveFinish();
        Engine.RunSeconds(1);
        Engine.Click("Button - Exit");
        Engine.RunSeconds(1);
        Assert.Equal("Level failed", Label("GameOverPanel/Text - Title"));
        Assert.Equal(2, PlayerPrefs.GetInt("looslvl"));
    }

    [Fact]
    public void ThePauseButtonOpensThePauseMenuAndTapsWaitForIt()
    {
        StartLevel(Level(With(3, 0, 3, 1), 20, Many));

        Engine.Click("Button - Pause");
        Engine.RunSeconds(1);
        Assert.True(PauseGamePanel.instance.gameObject.activeSelf);
        // While the pause panel is open the tap is ignored and no move is used.
        Tap(3, 0);
        Assert.Equal(0, Game.MovesUsed);

        Engine.Click("PauseGamePanel/Button - Exit");
        Engine.RunSeconds(1);
        Tap(3, 0);
        Assert.Equal(1, Game.MovesUsed);
    }

    [Fact]
    public void AHintPulsesAfterSevenIdleSeconds()
    {
        StartLevel(Level(With(3, 0, 3, 1), 20, Many));
        SpriteRenderer hinted = Piece(3, 0).GetUI().MainSprite;

        // At 3.5 idle seconds the cube keeps its normal sorting order. By 7.2 seconds it is raised
        // by 5 and scaled up, the pulse.
        Engine.RunSeconds(3.5f);
        Assert.Equal(PlayObjectBaseUI.SortingOrder, hinted.sortingOrder);
        Engine.RunSeconds(3.7f);

        Assert.Equal(PlayObjectBaseUI.SortingOrder + 5, hinted.sortingOrder);
        Assert.True(hinted.transform.localScale.x > Board.instance.GetTileSize() * 0.9f);
    }

    [Fact]
    public void AnArmedBoosterTurnsTheTappedCubeIntoItsBoostWithoutUsingAMove()
    {
        StartLevel(Level(With(3, 0, 3, 1), 20, Many));
        // One Boost2 in stock; after clicking its button, the next tap turns the cube into a bomb
        // and fires it.
        PlayerPrefs.SetInt(OverRideEvents.instance.GetBoostPKey(2), 1);
        var hits = RecordHits();

        Engine.Click("Button - Boost2");
        Tap(5, 5);

        // The bomb clears the 3x3 around (5,5) and uses the booster, not a move, and the game-over
        // data records it.
        Assert.Equal(9, hits.Count);
        Assert.Equal(0, Game.MovesUsed);
        Assert.Equal(0, BoostsHandler.GetCount(BoostsHandler.BoostType.BOMB));
        Assert.True(Game.gameOverData.useBooster);
        Assert.True(Game.CanClick);
    }
}
