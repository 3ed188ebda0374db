/*
 * These tests check core rules below the UI. They cover how MatchLogic sorts shapes into three,
 * four, five and L results, how pieces fall past a hole and refill, and the order in which
 * TasksManager runs counter-gated and timed tasks. They also cover star thresholds and the moves
 * taken off for a repeated level. Shape paints a purple group onto a Pattern board and calls the
 * matcher directly, so shapes are tested without any drag.
 */
using System.Collections.Generic;
using MatchThreeTwo;
using UnityEngine;
using Xunit;

public class Match3RuleTests : Match3Test
{
    /// <summary>
    /// Cells come as x,y pairs, and the first pair is the starter, which is where a boost result is
    /// placed. Every tile is repainted from Pattern first so that the previous call's group is
    /// wiped. The pre-incremented search counter gives the flood fill a fresh visit mark. The
    /// method returns null when no shape is found.
    /// </summary>
    static MatchResult Shape(params int[] cells)
    {
        foreach (Tile tile in Board.instance.GetAllTiles()) tile.GetMainObject().SubType = (PlayObjectBaseLogic.PlayObjectColor)Pattern(tile.GetX(), tile.GetY());
        for (int i = 0; i < cells.Length; i += 2) Piece(cells[i], cells[i + 1]).SubType = PlayObjectBaseLogic.PlayObjectColor.PURPLE;
        Tile starter = At(cells[0], cells[1]);
        List<Tile> group = new List<Tile>();
        MatchLogic.FindNearTilesByColor(starter, starter, group, ++MatchLogic.RecursiveSearchCounter, true);
        List<MatchResult> results = MatchLogic.GetShapesMatchResults(new List<Tile> { starter }, group, true);
        return results.Count == 0 ? null : results[0];
    }

    [Fact]
    public void MatchShapesOfThreeFourAndFiveMakeTheirBoosts()
    {
        StartLevel(Level(Pattern, 20, Objective(1, 999)));

        // (2,4) is missing, so the three purple cells are not connected and no shape forms.
        Assert.Null(Shape(0, 4, 1, 4, 3, 4));
        MatchResult three = Shape(1, 4, 0, 4, 2, 4);
        Assert.Equal(MatchResult.ResultType.Three, three.matchType);
        Assert.Equal(MatchResult.EActionType.Destroy, three.actionType);
        // members counts the cells other than the starter: two for a three. The L below has five
        // cells and four members.
        Assert.Equal(2, three.members.Count);
        MatchResult four = Shape(6, 2, 6, 0, 6, 1, 6, 3);
        Assert.Equal(MatchResult.ResultType.Four, four.matchType);
        Assert.Equal(MatchResult.EActionType.ChangeOnlyStarter, four.actionType);
        // A vertical line of four gives a vertical missile, and a horizontal one gives a
        // horizontal missile.
        Assert.Equal(PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL, four.changeMain);
        Assert.Equal(PlayObjectBaseLogic.PlayObjectColor.PURPLE, four.changeSub);
        Assert.Equal(PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL, Shape(0, 8, 1, 8, 2, 8, 3, 8).changeMain);
        MatchResult five = Shape(2, 6, 0, 6, 1, 6, 3, 6, 4, 6);
        Assert.Equal(MatchResult.ResultType.Five, five.matchType);
        Assert.Equal(PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY, five.changeMain);
        MatchResult l = Shape(4, 0, 4, 1, 4, 2, 5, 0, 6, 0);
        Assert.Equal(MatchResult.ResultType.LT, l.matchType);
        Assert.Equal(PlayObjectBaseLogic.PlayObjectType.BOMB, l.changeMain);
        Assert.Equal(4, l.members.Count);
    }

    [Fact]
    public void PiecesFallPastHolesAndNewOnesFillTheTopAfterAMatch()
    {
        StartLevel(Level((x, y) => x == 1 && y == 4 ? 0 : OneMove(x, y), 20, Objective(1, 999)));
        PlayObjectBaseLogic overHole = Piece(1, 5), top = Piece(1, 8);

        Drag(3, 0, 2, 0);

        // One bottom cell of column 1 is cleared, so each piece above moves down one place. The
        // piece at (1,5) skips the hole at (1,4) and lands at (1,3), the hole stays empty, and a
        // new piece fills (1,8).
        Assert.Same(overHole, Piece(1, 3));
        Assert.Same(top, Piece(1, 7));
        Assert.Null(Piece(1, 4));
        Assert.NotNull(Piece(1, 8));
        Assert.True(BoardIsFull());
    }

    [Fact]
    public void TasksRunOnLaterFramesInOrderOnceTheirOwnCounterAndTimeAreDone()
    {
        List<string> log = new List<string>();
        // While this counter is 1, both tasks that share it are held back.
        CounterByReferance wait = new CounterByReferance { counter = 1 };
        TasksManager.CreateTask(false, wait).AddAction(() => log.Add("waits"));
        TasksManager.CreateTimedTask(false, 0.5f, wait).AddAction(() => log.Add("timed after wait"));
        TasksManager.CreateTask(false).AddAction(() => log.Add("a")).AddAction(() => log.Add("b"));
        TasksManager.CreateTimedTask(false, 0.25f).AddAction(() => log.Add("timed"));
        TasksManager.CreateTask(false).AddAction(() => TasksManager.CreateTask(false).AddAction(() => log.Add("made by a task")));
        Assert.Empty(log);

        Engine.Frame();
        // The first frame runs only the ungated, untimed tasks, with actions in the order they
        // were added. A task created by a task waits until the next frame.
        Assert.Equal(new[] { "a", "b" }, log);
        Engine.Frame();
        Assert.Equal("made by a task", log[2]);
        wait.counter--;
        Engine.Frame();
        Assert.Equal("waits", log[3]);
        Engine.RunSeconds(0.3f);
        Assert.Equal("timed", log[4]);
        // The last timed task is not done at 0.6 seconds even though its counter is free, because
        // it needs both its counter and its own 0.5 seconds.
        Assert.Equal(5, log.Count);
        Engine.RunSeconds(0.3f);
        Assert.Equal("timed after wait", log[5]);
    }

    [Fact]
    public void StarsComeAtThirtySeventyAndHundredTwentyPercentOfTheTarget()
    {
        StartLevel(Level(OneMove, 20, Objective(1, 999)));
        GameHandler game = GameHandler.instance;
        game.TargetScore = 1000;

        int[] stars = new int[4];
        foreach (int score in new[] { 299, 300, 699, 700, 1199, 1200 })
        {
            game.ScoreMade = score;
            stars[game.GetStarsCount()]++;
        }
        // With a target of 1000: 299 gives 0 stars, 300 and 699 give 1, 700 and 1199 give 2, and
        // 1200 gives 3, hence {1, 2, 2, 1}.
        Assert.Equal(new[] { 1, 2, 2, 1 }, stars);
    }

    [Fact]
    public void EachRepeatOfALevelTakesTwoMovesOff()
    {
        StartLevel(Level(OneMove, 20, Objective(1, 999)), 2, 3);

        // 20 moves less two for each of three repeats leaves 14.
        Assert.Equal(14, GameHandler.instance.MaxMoves);
        Assert.Equal("14", GameHandler.instance.MovesText.text);
    }
}
