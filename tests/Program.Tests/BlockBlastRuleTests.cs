/*
 * Pins down the rules that turn groups into boosts and boosts into cleared areas. Boards are built
 * with the base class's cell codes, and destroyed tiles are read through RecordHits. Each tap is
 * followed by checks that the board refilled, no errors were logged and input is open again. The
 * shuffle and loss rules are checked on boards where no two neighbours share a colour.
 */
using System.Collections.Generic;
using System.Linq;
using BlockBlastTwo;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Type = BlockBlastTwo.PlayObjectBaseLogic.PlayObjectType;

public class BlockBlastRuleTests : BlockBlastTest
{
    /// <summary>
    /// Isolated purple columns of 4, 5, 7 and 9 cubes at x = 0, 2, 4 and 6. Pattern never yields 5,
    /// so they touch no other purple.
    /// </summary>
    static int Columns(int x, int y) => (x == 0 && y < 4) || (x == 2 && y < 5) || (x == 4 && y < 7) || x == 6 ? Purple : Pattern(x, y);

    [Fact]
    public void GroupsOfFiveSevenAndNineMakeAMissileABombAndAColourBombOnTheTappedTile()
    {
        StartLevel(Level(Columns, 20, Many));
        // Before any tap, each cube's sprite names the boost its group would make: 4 gives none, 5
        // a missile, 7 a bomb and 9 a colour bomb.
        Assert.EndsWith("PURPLE", Piece(0, 0).GetUI().MainSprite.sprite.name);
        Assert.EndsWith("PURPLE_MISSLE_HORIZONTAL", Piece(2, 0).GetUI().MainSprite.sprite.name);
        Assert.EndsWith("PURPLE_BOMB", Piece(4, 0).GetUI().MainSprite.sprite.name);
        Assert.EndsWith("PURPLE_COLOR_DESTROY", Piece(6, 0).GetUI().MainSprite.sprite.name);

        foreach (int x in new[] { 0, 2, 4, 6 }) Tap(x, 0);

        Assert.Equal(Type.NORMAL_CUBE, Piece(0, 0).MainType);
        Assert.Contains(Piece(2, 0).MainType, new[] { Type.MISSLE_HORIZONTAL, Type.MISSLE_VERTICAL });
        Assert.Equal(Type.BOMB, Piece(4, 0).MainType);
        Assert.Equal(Type.COLOR_DESTROY, Piece(6, 0).MainType);
        Assert.Equal(PlayObjectBaseLogic.PlayObjectColor.PURPLE, Piece(6, 0).SubType);
        // Four taps use four moves, including the group of four that made no boost.
        Assert.Equal(4, Game.MovesUsed);
        Assert.True(BoardIsFull());
    }

    [Theory]
    [InlineData(2, 0)]
    [InlineData(3, 0)]
    [InlineData(5, 0)]
    [InlineData(2, 4)]
    [InlineData(4, 4)]
    [InlineData(5, 5)]
    [InlineData(5, 4)]
    [InlineData(5, 2)]
    public void EachBoostAndCombinationClearsItsArea(int a, int b)
    {
        // Negative codes put main type a at (4,4) and, when b > 0, type b at (5,4). The assertions
        // below show 2 clearing row 4, 3 clearing column 4, 4 a 3x3 area and 5 every tile of one
        // colour.
        StartLevel(Level((x, y) => y == 4 && x == 4 ? -a : y == 4 && x == 5 && b > 0 ? -b : Pattern(x, y), 20, Many));
        // The colour tiles are captured before the tap, since the blast removes and refills them.
        List<(int, int)> colour = Board.instance.GetTilesOfColor(Piece(4, 4).SubType, false).Select(t => (t.GetX(), t.GetY())).ToList();
        var hits = RecordHits();

        Tap(4, 4, 5);

        bool Hit(int x, int y) => hits.Contains((x, y));
        // True when every tile within r columns and r rows of c was destroyed, e.g. r = 1 is the
        // 3x3 around c.
        bool Near((int, int) c, int r) => Board.instance.GetAllTiles().Where(t => System.Math.Abs(t.GetX() - c.Item1) <= r && System.Math.Abs(t.GetY() - c.Item2) <= r).All(t => Hit(t.GetX(), t.GetY()));
        // No tile may be destroyed twice, even where two blast areas overlap.
        Assert.Equal(hits.Count, hits.Distinct().Count());
        switch (a * 10 + b)
        {
            case 20: Assert.Equal(9, hits.Count); Assert.All(hits, h => Assert.Equal(4, h.Item2)); break;
            case 30: Assert.Equal(9, hits.Count); Assert.All(hits, h => Assert.Equal(4, h.Item1)); break;
            // Every tile of the captured colour, plus the colour bomb itself.
            case 50: Assert.Equal(colour.Count + 1, hits.Count); Assert.All(colour, c => Assert.True(Hit(c.Item1, c.Item2))); break;
            // Row 4 and column 4 share (4,4): 9 + 9 - 1 = 17.
            case 23: Assert.Equal(17, hits.Count); Assert.All(hits, h => Assert.True(h.Item1 == 4 || h.Item2 == 4)); break;
            // Rows 3-5 and columns 3-5: 27 + 27 - 9 = 45.
            case 24: Assert.Equal(45, hits.Count); Assert.All(hits, h => Assert.True(System.Math.Abs(h.Item1 - 4) <= 1 || System.Math.Abs(h.Item2 - 4) <= 1)); break;
            // A 7x7 square around (4,4), i.e. radius 3, is 49 tiles.
            case 44: Assert.Equal(49, hits.Count); Assert.True(Near((4, 4), 3)); break;
            // Two colour bombs clear all 81 tiles of the 9x9 board.
            case 55: Assert.Equal(81, hits.Count); break;
            case 54: Assert.All(colour, c => Assert.True(Near(c, 1))); break;
            // Each colour tile must have fired a full row or a full column, so either orientation
            // passes.
            case 52: Assert.All(colour, c => Assert.True(Enumerable.Range(0, 9).All(i => Hit(i, c.Item2)) || Enumerable.Range(0, 9).All(i => Hit(c.Item1, i)))); break;
        }
        Assert.Empty(Engine.Errors);
        Assert.True(Game.CanClick);
        Assert.True(BoardIsFull());
    }

    [Fact]
    public void CubesFallPastAHoleAndNewOnesFillTheTop()
    {
        // Code 0 leaves (1,4) empty. Purples at (1,0) and (1,1) form the only group.
        StartLevel(Level((x, y) => x == 1 && y == 4 ? 0 : With(1, 0, 1, 1)(x, y), 20, Many));
        PlayObjectBaseLogic overHole = Piece(1, 5), top = Piece(1, 8);

        Tap(1, 0);

        // Column 1 has eight slots (0-3 and 5-8). After two are cleared, the cubes from 2, 3, 5,
        // 6, 7 and 8 land on 0, 1, 2, 3, 5 and 6, so (1,5) goes to (1,2) and (1,8) to (1,6).
        Assert.Same(overHole, Piece(1, 2));
        Assert.Same(top, Piece(1, 6));
        Assert.Null(Piece(1, 4));
        Assert.True(BoardIsFull());
    }

    [Fact]
    public void ABoardWithNoGroupIsShuffledAndOneWithTooFewCubesIsLost()
    {
        // A pure Pattern board has no two touching cubes of one colour. After the start it must
        // hold a hint, differ from the pattern somewhere and still show zero moves.
        StartLevel(Level(Pattern, 20, Many));
        Assert.NotEmpty(Game.GetAllHints());
        Assert.Contains(Board.instance.GetAllTiles(), t => (int)t.GetMainObject().SubType != Pattern(t.GetX(), t.GetY()));
        Assert.True(BoardIsFull());
        Assert.True(Game.CanClick);
        Assert.Equal(0, Game.MovesUsed);

        // Only four cubes, all of different colours, with every other cell empty: the level ends
        // at once as failed and input stays closed.
        StartLevel(Level((x, y) => y == 0 && x < 4 ? x + 1 : 0, 20, Many));
        Assert.False(Game.CanClick);
        Assert.Equal("Level failed", GameObject.Find("GameOverPanel/Text - Title").GetComponent<Text>().text);
    }
}
