/*
 * These tests drive scripted levels through drags, taps and frame steps to check special pieces: a
 * long match making a boost, boosts firing alone and in pairs, colour pieces, blockers, falling
 * collectables, idle hints, shuffles, the end-game use of spare moves, pooled effects and tapped
 * boosters. Each level comes from a cell function in which a negated piece type places that piece
 * and other values place cubes. Pieces are captured before a move so that later assertions can
 * follow the same objects after the board refills. A removed piece is recognised by its
 * CurrentTile being null.
 */
using System.Collections.Generic;
using System.Linq;
using MatchThreeTwo;
using UnityEngine;
using Xunit;
using Type = MatchThreeTwo.PlayObjectBaseLogic.PlayObjectType;
using Color = MatchThreeTwo.PlayObjectBaseLogic.PlayObjectColor;

public class Match3BoostTests : Match3Test
{
    /// <summary>OneMove with colour 3 at (4,0): swapping (2,1) down lines up four of colour 1.</summary>
    static int FourMove(int x, int y) => y == 0 && x == 4 ? 3 : OneMove(x, y);

    /// <summary>
    /// Keeps the piece objects rather than the tiles, so the checks still follow the original
    /// pieces after new ones drop onto those tiles.
    /// </summary>
    static List<PlayObjectBaseLogic> Pieces(IEnumerable<Tile> tiles) => tiles.Select(t => t.GetMainObject()).ToList();

    /// <summary>
    /// An empty list also gives true, because All holds when there are no elements.
    /// </summary>
    static bool AllGone(IEnumerable<PlayObjectBaseLogic> pieces) => pieces.All(p => p.CurrentTile == null);

    static GameHandler Game => GameHandler.instance;

    [Fact]
    public void MatchesLargerThanThreeMakeBoosts()
    {
        StartLevel(Level(FourMove, 20, Objective(1, 999)));

        Drag(2, 1, 2, 0);

        // The dragged cube at (2,0) is the one that turns into the boost. It keeps the matched
        // colour, and its UI becomes a MissleUI.
        Assert.Equal(Type.MISSLE_HORIZONTAL, Piece(2, 0).MainType);
        Assert.Equal(Color.RED, Piece(2, 0).SubType);
        Assert.IsType<MissleUI>(Piece(2, 0).GetUI());
        Assert.True(BoardIsFull());
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ABoostFiresWhenSwappedOrMatched()
    {
        StartLevel(Level((x, y) => x == 4 && y == 4 ? -(int)Type.MISSLE_HORIZONTAL : x == 0 && y == 0 ? -(int)Type.BOMB : OneMove(x, y), 20, Objective(1, 999)));
        // Column 4 is left out because after the swap the missile itself sits at (4,5). The other
        // eight cells of row 5 are what its horizontal blast must clear.
        List<PlayObjectBaseLogic> row = Pieces(Board.instance.GetRowY(5).Where(t => t.GetX() != 4));

        Drag(4, 4, 4, 5);

        Assert.True(AllGone(row));
        // Firing a boost by swapping it counts as one move.
        Assert.Equal(1, Game.MovesUsed);
        // The bomb at (0,0) is untouched by the row-5 blast. Giving it a colour lets the
        // bottom-row match from the next drag include it, so it fires and reaches (0,1) and (1,1).
        Piece(0, 0).SubType = Color.RED;
        List<PlayObjectBaseLogic> around = Pieces(new[] { At(0, 1), At(1, 1) });

        Drag(3, 0, 2, 0);

        Assert.True(AllGone(around));
        Assert.True(BoardIsFull());
        // CanClick only comes back once the whole chain of blasts, falls and refills has settled.
        Assert.True(Game.CanClick);
    }

    [Fact]
    public void TwoBoostsSwappedTogetherFireTheirCombination()
    {
        StartLevel(Level((x, y) => y == 4 && x == 4 ? -(int)Type.MISSLE_HORIZONTAL : y == 4 && x == 5 ? -(int)Type.MISSLE_HORIZONTAL : OneMove(x, y), 20, Objective(1, 999)));
        // The row and both columns are captured before the swap so that the cross-shaped result of
        // the combination can be checked afterwards.
        List<PlayObjectBaseLogic> row = Pieces(Board.instance.GetRowY(4)), column4 = Pieces(Board.instance.GetRowX(4)), column5 = Pieces(Board.instance.GetRowX(5));

        Drag(4, 4, 5, 4);

        Assert.True(AllGone(row));
        // Either column counts, so the test does not fix which column the combined blast runs
        // down.
        Assert.True(AllGone(column4) || AllGone(column5));
        Assert.True(Game.ScoreMade >= 17 * 20);
        Assert.True(BoardIsFull());
        Assert.True(Game.CanClick);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ColourPiecesStrikeEveryPieceOfTheSwappedColour()
    {
        StartLevel(Level((x, y) => x == 4 && y == 4 ? -(int)Type.COLOR_DESTROY : x == 7 && y == 7 ? -(int)Type.COLOR_SWITCH : OneMove(x, y), 20, Objective(1, 999)));
        // The colour of the cube that the colour piece swaps with decides which cubes get struck.
        // Every piece of that colour is captured first.
        Color partner = Piece(4, 5).SubType;
        List<PlayObjectBaseLogic> ofColour = Board.instance.GetTilesOfColor(partner).Select(t => t.GetMainObject()).ToList();

        Drag(4, 4, 4, 5);

        Assert.True(AllGone(ofColour));
        Assert.Equal(1, Game.MovesUsed);
        Tile colourSwitch = Board.instance.GetAllTiles().First(t => t.GetMainObject().MainType == Type.COLOR_SWITCH);
        // The neighbour above the switch, or the one below when the switch has ended up in the top
        // row (y 8).
        Tile swapped = At(colourSwitch.GetX(), colourSwitch.GetY() == 8 ? 7 : colourSwitch.GetY() + 1);
        colourSwitch.GetMainObject().SubType = Color.PURPLE;
        // Only normal cubes of the neighbour's colour are kept, since boosts of that colour are
        // not recoloured.
        ofColour = Board.instance.GetTilesOfColor(swapped.GetMainObject().SubType).Select(t => t.GetMainObject()).Where(p => p.MainType == Type.NORMAL_CUBE).ToList();

        Drag(colourSwitch.GetX(), colourSwitch.GetY(), swapped.GetX(), swapped.GetY());

        // Each cube of the swapped colour must either have turned purple or been cleared by the
        // matches that the recolouring makes.
        Assert.All(ofColour, p => Assert.True(p.CurrentTile == null || p.SubType == Color.PURPLE));
        Assert.True(ofColour.Count(p => p.CurrentTile == null) >= 3);
        Assert.True(BoardIsFull());
        Assert.True(Game.CanClick);

        // Every cube has the switch's own colour: no other colour to give it.
        StartLevel(Level((x, y) => y > 0 ? -(int)Type.WALL_E : x == 2 ? -(int)Type.COLOR_SWITCH : x < 4 ? 1 : -(int)Type.WALL_E, 20, Objective(1, 999)));
        Piece(2, 0).SubType = Color.RED;
        // Every cube already shares the switch's colour, yet the swap must still finish and count
        // as a move.
        Drag(2, 0, 3, 0);
        Assert.Equal(1, Game.MovesUsed);
    }

    [Fact]
    public void BlockersTakeHitsByTheirRules()
    {
        // The second cell function lays a jail under (0,0) and chains under (4,1). The objective
        // asks for two boxes.
        StartLevel(Level((x, y) => (x, y) switch
        {
            (1, 1) or (5, 0) => -(int)Type.BOX,
            (3, 1) => -(int)Type.WALL_B,
            (6, 3) => -(int)Type.CUBE_CHANGE_COLOR,
            _ => OneMove(x, y)
        }, 20, Objective((int)Type.BOX, 2), (x, y) => x == 0 && y == 0 ? (int)Type.JAIL : x == 4 && y == 1 ? (int)Type.CHAINS : 0));
        PlayObjectBaseLogic jailed = Piece(0, 0), redBox = Piece(1, 1), greenBox = Piece(5, 0), changing = Piece(6, 3);
        // The two boxes get different colours so the test can see that the match reaches only the
        // red one.
        redBox.SubType = Color.RED;
        greenBox.SubType = Color.GREEN;
        Color before = changing.SubType;

        Drag(2, 1, 2, 0);

        // The jailed piece stays in place while the jail around it breaks.
        Assert.Same(jailed, Piece(0, 0));
        Assert.False(At(0, 0).IsJail());
        Assert.Null(redBox.CurrentTile);
        Assert.Same(greenBox, Piece(5, 0));
        // A WALL_B loses one level per hit and becomes a WALL_A.
        Assert.Equal(Type.WALL_A, Piece(3, 1).MainType);
        Assert.False(At(4, 1).IsJail());
        // One of the two boxes has been collected, so the counter shows one still needed.
        Assert.Equal("1", LevelObjectives.instance.ObjectivesTextsUI[0].text);
        Assert.NotEqual(before, changing.SubType);
        // The cube has changed colour, and its new colour must not form a match where it stands.
        Assert.Null(changing.CurrentTile.IsMatchThree());
        Assert.True(Game.CanClick);
    }

    [Fact]
    public void ToysAndHelicoptersFallAndAreCollectedAtTheBottom()
    {
        StartLevel(Level((x, y) => x == 0 && y == 1 ? -(int)Type.TOY : x == 1 && y == 1 ? -(int)Type.HELICOPTER : OneMove(x, y), 1,
            Objective((int)Type.TOY, 1) + "," + Objective((int)Type.HELICOPTER, 1, 1)));
        PlayObjectBaseLogic toy = Piece(0, 1), helicopter = Piece(1, 1);

        // The match below empties the bottom row, so the toy and the helicopter drop to the bottom
        // and are collected there. That completes both objectives with the level's single move.
        Drag(3, 0, 2, 0);

        Assert.Null(toy.CurrentTile);
        Assert.Null(helicopter.CurrentTile);
        Assert.True(LevelObjectives.instance.DidWin());
        Assert.True(GameOverPanel.instnace.gameObject.activeSelf);
    }

    /// <summary>
    /// A hint wiggle shows up as any piece's UI sitting more than 0.01 units away from its tile's
    /// resting spot.
    /// </summary>
    static bool AnyPieceOffItsTile() => Board.instance.GetAllTiles().Any(t => Vector3.Distance(t.GetMainObject().GetUI().transform.localPosition, t.GetLocalPositionForPlayObject()) > 0.01f);

    [Fact]
    public void AfterIdleSecondsAHintWigglesUnlessHintsAreOff()
    {
        StartLevel(Level(OneMove, 20, Objective(1, 999)));
        Assert.False(AnyPieceOffItsTile());
        // After 2.1 idle seconds a hint is moving. One second later every piece is back on its
        // tile.
        Engine.RunSeconds(2.1f);
        Assert.True(AnyPieceOffItsTile());
        Engine.RunSeconds(1);
        Assert.False(AnyPieceOffItsTile());

        // With "hntdis" set to 1, three hundred frames pass and no piece ever moves.
        PlayerPrefs.SetInt("hntdis", 1);
        StartLevel(Level(OneMove, 20, Objective(1, 999)));
        for (int i = 0; i < 300; i++)
        {
            Engine.Frame();
            Assert.False(AnyPieceOffItsTile());
        }
    }

    [Fact]
    public void ABoardWithNoPossibleMoveShuffles()
    {
        StartLevel(Level(Pattern, 20, Objective(1, 999)));

        // The Pattern board has no move to begin with. After the shuffle there are hints, at least
        // one cube differs from Pattern, and no match was left standing.
        Assert.NotEmpty(Game.GetAllHints());
        Assert.Contains(Board.instance.GetAllTiles(), t => (int)t.GetMainObject().SubType != Pattern(t.GetX(), t.GetY()));
        Assert.All(Board.instance.GetAllTiles(), t => Assert.Null(t.IsMatchThree()));
        Assert.True(BoardIsFull());
        Assert.True(Game.CanClick);
    }

    [Fact]
    public void AShuffleThatCannotHelpLoses()
    {
        // Only two cubes stand on the board, on the bottom row, and every other cell is empty. No
        // shuffle can make a move, so the level is lost at once.
        StartLevel(Level((x, y) => y == 0 && x < 2 ? 1 : 0, 20, Objective(1, 999)));

        Assert.True(GameOverPanel.instnace.gameObject.activeSelf);
        Assert.Equal("Level failed", GameOverPanel.instnace.transform.Find("Text - Title").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal(2, PlayerPrefs.GetInt("looslvl"));
        Assert.False(Game.CanClick);
    }

    [Fact]
    public void AWinWithMovesLeftTurnsThemIntoMissilesAtTapToSkipSpeed()
    {
        StartLevel(Level(OneMove, 4, Objective(10001, 3)));

        Engine.Drag("Tile_3_0", "Tile_2_0");
        Engine.RunSeconds(3);
        // The one real move already wins. The skip button then sets timeScale to 5 while the
        // remaining moves are turned into missiles.
        Assert.True(Engine.Click("Button - TapToSkip"));
        Assert.Equal(5, Time.timeScale);
        Settle();

        Assert.True(GameOverPanel.instnace.gameObject.activeSelf);
        // MovesUsed climbs to all 4 because the spare moves are spent. The game-over data and the
        // panel still report the single move the player made.
        Assert.Equal(4, Game.MovesUsed);
        Assert.Equal(1, Game.gameOverData.movesUsed);
        Assert.Equal("1", GameOverPanel.instnace.transform.Find("Text - Moves").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal(1, Time.timeScale);
        Assert.Empty(Board.instance.GetTilesAllBoosts());
        Assert.Empty(Engine.Errors);

        // A bot's win spends the moves left the same way.
        StartLevel(Level(OneMove, 4, Objective(10001, 3)));
        // With BotActive set, the same win still spends every remaining move within 20 seconds.
        Game.BotActive = true;
        Engine.Drag("Tile_3_0", "Tile_2_0");
        Engine.RunSeconds(20);
        Assert.Equal(4, Game.MovesUsed);
        Assert.Empty(Engine.Errors);

        // Walls above a row with no cube left after the win: no cube to turn into a missile.
        StartLevel(Level((x, y) => y > 0 ? -(int)Type.WALL_E : x == 4 || x == 5 ? -(int)Type.MISSLE_HORIZONTAL : OneMove(x, y), 4, Objective(10001, 4)));
        // Swapping the two bottom-row missiles fires them and completes the objective, and the
        // game-over panel must still open.
        Drag(4, 0, 5, 0);
        Assert.True(GameOverPanel.instnace.gameObject.activeSelf);
    }

    [Fact]
    public void TwoBombsAndTheEndGameEffectsGoAwayAndThePoolIsReused()
    {
        StartLevel(Level((x, y) => y == 4 && (x == 4 || x == 5) ? -(int)Type.BOMB : Pattern(x, y), 12, Objective(1, 15)));

        Drag(4, 4, 5, 4);

        Assert.True(GameOverPanel.instnace.gameObject.activeSelf);
        // After the two-bomb combination and the end-game boosts, no effect clone is left active
        // in the scene dump.
        Assert.DoesNotContain("TwoBombsEffect(Clone)", Engine.Dump());
        Assert.DoesNotContain("EndGameBoostCreationEffect(Clone)", Engine.Dump());
        // Inactive renderers are counted as well. Between one and ten end-game effect objects
        // means the pool reused them rather than creating one per boost.
        Assert.InRange(Object.FindObjectsOfType<SpriteRenderer>(true).Count(r => r.name == "EndGameBoostCreationEffect(Clone)"), 1, 10);
    }

    [Fact]
    public void InGameBoostersActOnTheTappedTileAndAreUsedUp()
    {
        // Grants one of booster 2, using a fixed key name when OverRideEvents has no instance.
        PlayerPrefs.SetInt(OverRideEvents.instance == null ? "prsbost2" : OverRideEvents.instance.GetBoostPKey(2), 1);
        StartLevel(Level(OneMove, 20, Objective(1, 999)));
        List<PlayObjectBaseLogic> around = Pieces(Board.instance.GetAroundTiles(At(4, 4), 1));

        Assert.True(Engine.Click("Button - Boost2"));
        Assert.Equal(BoostsHandler.BoostType.Bomb, BoostsHandler.instance.BoostActive);
        // Tapping a tile while the bomb booster is active blasts that tile and its neighbours at
        // distance 1.
        Engine.Tap("Tile_4_4");
        Settle();

        Assert.True(AllGone(around));
        // The stored count and the button label both drop to zero, and no move is used.
        Assert.Equal(0, PlayerPrefs.GetInt(OverRideEvents.instance.GetBoostPKey(2)));
        Assert.Equal("0", GameObject.Find("Button - Boost2/Text - Count").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal(0, Game.MovesUsed);
        Assert.True(BoardIsFull());
        Engine.Click("Button - Boost2");
        // Clicking the button again with none left does not activate a booster.
        Assert.Equal(BoostsHandler.BoostType.Non, BoostsHandler.instance.BoostActive);
    }
}
