/*
 * Checks jailed purple cubes, which the board JSON marks with S 7 instead of 0. A jailed cube
 * joins the group of a tapped neighbour and loses its jail. It does not count toward the group
 * size that lets a tap go ahead or that picks a boost. An armed booster does nothing on it, and
 * boosts fired next to jails leave the board playable.
 */
using BlockBlastTwo;
using UnityEngine;
using Xunit;
using Type = BlockBlastTwo.PlayObjectBaseLogic.PlayObjectType;

public class BlockBlastJailTests : BlockBlastTest
{
    /// <summary>
    /// Takes x, y pairs and rewrites each matching board entry from S 0 to S 7, e.g. (3, 2) turns
    /// "X":3,"Y":2,"M":10005,"S":0 into ...,"S":7. Only purple cells match the text, so a pair
    /// naming any other cell leaves the level unchanged.
    /// </summary>
    static string Jails(string level, params int[] cells)
    {
        for (int i = 0; i < cells.Length; i += 2)
        {
            string cell = $"\"X\":{cells[i]},\"Y\":{cells[i + 1]},\"M\":{10000 + Purple},\"S\":";
            level = level.Replace(cell + 0, cell + 7);
        }
        return level;
    }

    [Fact]
    public void AJailedCubeJoinsAGroupWithoutCountingAndItsJailBreaks()
    {
        // Purple cells at (3,0)-(3,2), (6,0)-(6,1) and (7,7)-(7,8), with jails on (3,2) and (6,1);
        // the objective starts at 3 and drops by one per broken jail.
        StartLevel(Jails(Level(With(3, 0, 3, 1, 3, 2, 6, 0, 6, 1, 7, 7, 7, 8), 20, Objective(7, 3)), 3, 2, 6, 1));
        PlayObjectBaseLogic jailed = Piece(3, 2), single = Piece(6, 0);

        // The free (6,0) touches only the jailed (6,1), which does not count, so the tap is
        // refused and no move is used.
        Tap(6, 0);
        Assert.Same(single, Piece(6, 0));
        Assert.Equal(0, Game.MovesUsed);

        // The group (3,0)-(3,2) clears; the freed cube from (3,2) survives and falls two rows to
        // (3,0), while the jail at (6,1) is untouched.
        Tap(3, 0);
        Assert.Same(jailed, Piece(3, 0));
        Assert.False(At(3, 0).IsJail() || At(3, 2).IsJail());
        Assert.True(At(6, 1).IsJail());
        Assert.Equal(2, LevelObjectives.instance.AnalizedObjectives[0].Left);
        Assert.Equal(1, Game.MovesUsed);
        Assert.True(BoardIsFull());

        // Arms the Boost2 booster with one in stock; tapping the jailed cube must neither spend it
        // (the bomb count stays 1) nor place a boost.
        PlayerPrefs.SetInt(OverRideEvents.instance.GetBoostPKey(2), 1);
        Engine.Click("Button - Boost2");
        Tap(6, 1);
        Assert.Equal(1, BoostsHandler.GetCount(BoostsHandler.BoostType.BOMB));
        Assert.Empty(Board.instance.GetTilesAllBoosts());

        // Two touching boosts placed by hand; the 6-second tap lets their combination finish
        // before the board is checked.
        BoostsHandler.CreateBoost(At(7, 7), BoostsHandler.BoostType.COLOR_DESTROY, new CounterByReferance());
        BoostsHandler.CreateBoost(At(7, 8), BoostsHandler.BoostType.BOMB, new CounterByReferance());
        Tap(7, 7, 6);
        Assert.Empty(Board.instance.GetTilesAllBoosts());
        Assert.True(Game.CanClick);
    }

    [Fact]
    public void AJailedCubeIsLeftOutOfTheSizeThatMakesAMissile()
    {
        // Column 0 has six purples with (0,5) jailed and column 2 has five with (2,4) jailed, so
        // they count as 5 and 4 free cubes.
        StartLevel(Jails(Level((x, y) => (x == 0 && y < 6) || (x == 2 && y < 5) ? Purple : Pattern(x, y), 20, Many), 0, 5, 2, 4));

        Tap(0, 0);
        Tap(2, 0);

        // Five counted cubes still give a missile on the tapped tile, while the freed jailed cube
        // falls to (0,1).
        Assert.Contains(Piece(0, 0).MainType, new[] { Type.MISSLE_HORIZONTAL, Type.MISSLE_VERTICAL });
        // Four counted cubes give no boost; the purple cube now at (2,0) is the freed one from
        // (2,4), which fell past the four cleared tiles.
        Assert.Equal(Type.NORMAL_CUBE, Piece(2, 0).MainType);
        Assert.Equal(PlayObjectBaseLogic.PlayObjectColor.PURPLE, Piece(2, 0).SubType);
    }
}
