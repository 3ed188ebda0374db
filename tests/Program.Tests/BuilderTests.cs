/*
 * Drives the level builder scene through its buttons and direct calls, and checks the boards it
 * generates, saves, reloads and validates. LoadBuilder must run first in every test: it seeds the
 * random generator, loads the scene, and caches the grid, handler and generator that the helpers
 * and assertions read. Cells, Cell and Mirror address the hex grid by column and row. Board
 * flattens every cell's three type layers into one string, so a whole grid can be compared before
 * and after an action. SmallLevel builds the smallest grid the validity check accepts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BubbleShooter;
using UnityEngine;
using Xunit;

public class BuilderTests : GameTest
{
    LevelBuilderGrid grid;
    LevelBuilderHandler handler;
    RandomLevelGenerator generator;
    string folder;

    void LoadBuilder()
    {
        // Seeding UnityEngine.Random before the scene loads makes the generated boards repeat from
        // run to run, so exact values such as the colour and move counts can be asserted.
        UnityEngine.Random.InitState(7);
        Engine.LoadScene("BloackBlastLevelBuilder");
        // One frame lets the scene's objects start, so the instance fields read below are set
        // before they are cached.
        Engine.Frame();
        grid = LevelBuilderGrid.instance;
        handler = LevelBuilderHandler.instance;
        generator = UnityEngine.Object.FindObjectOfType<RandomLevelGenerator>();
        // Saved levels land here as numbered text files, so level 1 is written as folder +
        // "1.txt".
        folder = SaveAndReadFromFile.GetRootProjectPath() + "bubbleshooternew/random_levels/";
    }

    /// <summary>
    /// Rows can hold null slots where no cell exists (Cell(1, 0) is one), so those are dropped
    /// before any assertion touches a cell.
    /// </summary>
    IEnumerable<LevelBuilderGridCell> Cells() => grid.AllCellsDic.Values.SelectMany(r => r).Where(c => c != null);
    LevelBuilderGridCell Cell(int x, int y) => grid.AllCellsDic[y][x];
    /// <summary>
    /// Pairs a cell with the cell at the mirrored row in the same column. The row is Count -
    /// IndexY, less one for even columns. For example, with 11 rows, (0,0) pairs with (0,10) and
    /// (1,1) pairs with (1,10).
    /// </summary>
    LevelBuilderGridCell Mirror(LevelBuilderGridCell c) => Cell(c.IndexX, grid.AllCellsDic.Count - c.IndexY - (c.IndexX % 2 == 0 ? 1 : 0));
    /// <summary>
    /// The string lists main, front and back type per cell in dictionary order, so equal strings
    /// mean every layer of every cell matches.
    /// </summary>
    string Board() => string.Join(" ", Cells().Select(c => c.MainType + "/" + c.FrontType + "/" + c.BackType));

    /// <summary>A small valid level: one colour hanging from row 0, with the fields filled.</summary>
    void SmallLevel()
    {
        Cell(0, 0).SetMainType(2);
        Cell(1, 1).SetMainType(2);
        Cell(1, 1).SetFrontType(50);
        // One colour is declared because the grid uses only main type 2; the validity test shows
        // that adding a type 3 ball is refused as more colours than this field allows.
        handler.ColorsInputField.text = "1";
        handler.MovesInputField.text = "20";
    }

    [Fact]
    public void RandomButtonFillsTheGridWithAValidMirroredLevel()
    {
        LoadBuilder();
        generator.elementAId = 231;
        generator.elementAPrecent = 30;
        generator.createBoosts = true;
        generator.boostsPrecent = 10;

        // Click reports whether the press went through, so a missing button fails here rather than
        // in a later, less clear assertion.
        Assert.True(Engine.Click("Button - Random"));

        Assert.Equal("4", handler.ColorsInputField.text);
        Assert.Equal("35", handler.MovesInputField.text);
        Assert.True(handler.isObjectsValid(false));
        // Only rows 0 to 5 are checked, because the occupancy, colour-range and mirror rules are
        // asserted on that band alone.
        List<LevelBuilderGridCell> top = Cells().Where(c => c.IndexY <= 5).ToList();
        Assert.True(top.Count(c => c.MainType != 0) > 40, "top " + top.Count(c => c.MainType != 0));
        // With "4" colours set, every plain colour placed in the band must fall within the four
        // values 2 to 5.
        Assert.All(top.Where(c => c.MainType >= 1 && c.MainType <= 6), c => Assert.InRange(c.MainType, 2, 5));
        // Occupancy must be symmetric: a cell holds a ball exactly when its Mirror partner does,
        // whatever the two ball types are.
        Assert.All(top, c => Assert.Equal(c.MainType != 0, Mirror(c).MainType != 0));
        Assert.Contains(Cells(), c => c.FrontType == 50);
        Assert.Contains(Cells(), c => c.MainType >= 231 && c.MainType <= 235);
        Assert.Contains(Cells(), c => c.MainType == 11 || c.MainType == 9);
        // A floating group passes only if it holds a type of 231 or more. This matches the
        // validity test, where a lone floating type 2 is refused but a lone 231 is accepted.
        Assert.All(grid.SearchUnconnectedBalls(), g => Assert.Contains(g, c => c.MainType >= 231));
        // The grid's on-screen label for cell 4,2 must begin with that cell's main type, so the
        // display follows the data.
        Assert.StartsWith(Cell(4, 2).MainType.ToString(), GameObject.Find("LevelBuilderGrid/Cell 4,2").GetComponent<TextMesh>().text);
    }

    [Fact]
    public void NextGeneratesFromTheNextRecipeUpToTheLast()
    {
        LoadBuilder();
        List<RandomLevelData> recipes = RandomLevelGenerator.GetLevelsData();

        // From level 1, Next moves the field to 2 and builds from recipes[1]: level n uses the
        // zero-based recipe n - 1.
        Engine.Click("Button - Next");
        Assert.Equal("2", handler.LevelInputField.text);
        Assert.Equal(recipes[1].elementAId, generator.elementAId);
        Assert.True(handler.isObjectsValid(false));

        // Setting the field to Count - 1 makes the next press reach the final recipe.
        handler.LevelInputField.text = (recipes.Count - 1).ToString();
        Engine.Click("Button - Next");
        Assert.Equal(recipes[recipes.Count - 1].elementCId, generator.elementCId);
        Assert.True(handler.isObjectsValid(false));

        // At the last recipe a further Next must leave every layer unchanged, so the board
        // fingerprint is taken just before it.
        string last = Board();
        Engine.Click("Button - Next");
        Assert.Equal(last, Board());
    }

    [Fact]
    public void SaveAndNextSavesAValidLevelAndNextSkipsItOrLoadsAnInvalidOne()
    {
        LoadBuilder();
        SmallLevel();
        string saved = Board();

        // Saving writes the valid small level as file 1, moves the field on to 2 and builds a new
        // board in its place.
        Engine.Click("Button - SaveAndNext");
        Assert.True(File.Exists(folder + "1.txt"));
        Assert.Equal("2", handler.LevelInputField.text);
        Assert.NotEqual(saved, Board());

        // Loading level 1 must bring back both the exact board and the moves field saved with it.
        handler.LevelInputField.text = "1";
        handler.LoadLevel();
        Assert.Equal(saved, Board());
        Assert.Equal("20", handler.MovesInputField.text);

        // A second colour makes level 1 invalid against its one-colour field. SaveLevel writes it
        // without the button's validity check.
        Cell(4, 4).SetMainType(3);
        handler.SaveLevel(1);
        handler.LevelInputField.text = "0";
        // Starting from 0, Next does not generate a board here: the cells at 4,4 and 1,1 show that
        // the saved invalid file 1 was loaded for editing.
        Engine.Click("Button - Next");
        Assert.Equal("2", handler.LevelInputField.text);
        Assert.Equal(3, Cell(4, 4).MainType);
        Assert.Equal(2, Cell(1, 1).MainType);
    }

    [Fact]
    public void AnInvalidGridIsNotSaved()
    {
        LoadBuilder();

        // The freshly loaded grid is empty, so the check refuses it: nothing is written and the
        // field stays at 1.
        Engine.Click("Button - SaveAndNext");

        Assert.Equal("1", handler.LevelInputField.text);
        Assert.False(File.Exists(folder + "1.txt"));
    }

    [Fact]
    public void SpinnerSidesLeaveTheLocksOfChainsBesideThem()
    {
        LoadBuilder();
        generator.elementAId = 37;
        generator.elementAPrecent = 30;
        generator.elementBId = 17;
        generator.elementBPrecent = 30;

        // Ten boards from the same seed sequence are checked, to cover more than one random
        // layout.
        for (int i = 0; i < 10; i++)
        {
            generator.CreateRandomLevel();
            HashSet<LevelBuilderGridCell> seen = new HashSet<LevelBuilderGridCell>();
            // Each connected run of front types 17 and 18 is walked once, starting from any 18 not
            // yet seen.
            foreach (LevelBuilderGridCell start in Cells().Where(c => c.FrontType == 18 && !seen.Contains(c)))
            {
                List<LevelBuilderGridCell> chain = new List<LevelBuilderGridCell> { start };
                seen.Add(start);
                // The loop bound is read on every pass, so neighbours appended during the walk are
                // visited too. seen.Add admits each cell once, which keeps the walk finite.
                for (int j = 0; j < chain.Count; j++)
                    chain.AddRange(chain[j].Neighbors.Where(n => (n.FrontType == 17 || n.FrontType == 18) && seen.Add(n)));
                // Every such run must contain at least one 17.
                Assert.Contains(chain, c => c.FrontType == 17);
            }
        }
    }

    [Fact]
    public void HexNeighboursStopAtTheGridsEdges()
    {
        LoadBuilder();
        LevelBuilderGridCell corner = Cell(0, 0), inner = Cell(5, 3), last = Cell(20, 10);

        // Odd columns have no cell at row 0, which is why the corner's only neighbours are (2,0)
        // to the right and (1,1) below right.
        Assert.Null(Cell(1, 0));
        Assert.Null(LevelBuilderGridCell.GetLeftN(corner));
        Assert.Null(LevelBuilderGridCell.GetUpLeftN(corner));
        Assert.Null(LevelBuilderGridCell.GetUpRightN(corner));
        Assert.Null(LevelBuilderGridCell.GetDownLeftN(corner));
        Assert.Same(Cell(2, 0), LevelBuilderGridCell.GetRightN(corner));
        Assert.Same(Cell(1, 1), LevelBuilderGridCell.GetDownRightN(corner));
        Assert.Equal(2, corner.Neighbors.Count);
        Assert.Null(LevelBuilderGridCell.GetRightN(last));
        Assert.Null(LevelBuilderGridCell.GetDownRightN(last));
        Assert.Null(LevelBuilderGridCell.GetDownLeftN(last));
        Assert.Same(Cell(19, 10), LevelBuilderGridCell.GetUpLeftN(last));

        // An inner cell has six different neighbours, and each direction undoes its opposite, so
        // the neighbour links are reciprocal.
        Assert.Equal(6, inner.Neighbors.Distinct().Count());
        Assert.Same(inner, LevelBuilderGridCell.GetDownRightN(LevelBuilderGridCell.GetUpLeftN(inner)));
        Assert.Same(inner, LevelBuilderGridCell.GetDownLeftN(LevelBuilderGridCell.GetUpRightN(inner)));
        Assert.Same(inner, LevelBuilderGridCell.GetLeftN(LevelBuilderGridCell.GetRightN(inner)));
        Assert.All(inner.Neighbors, n => Assert.Contains(inner, n.Neighbors));
    }

    [Fact]
    public void FloatingGroupsAreFoundApartFromTheHangingOnes()
    {
        LoadBuilder();
        // (3,1) touches (2,0), which sits in row 0, so that pair hangs and is not reported.
        Cell(2, 0).SetMainType(2);
        Cell(3, 1).SetMainType(3);
        Cell(10, 4).SetMainType(4);
        Cell(12, 4).SetMainType(4);
        Cell(11, 5).SetMainType(5);
        Cell(0, 9).SetMainType(2);

        List<List<LevelBuilderGridCell>> groups = grid.SearchUnconnectedBalls();

        Assert.Equal(2, groups.Count);
        // Group order is not fixed, so the three-cell group is sorted by column before it is
        // compared.
        Assert.Equal(new[] { Cell(10, 4), Cell(11, 5), Cell(12, 4) }, groups.Single(g => g.Count == 3).OrderBy(c => c.IndexX));
        Assert.Equal(new[] { Cell(0, 9) }, groups.Single(g => g.Count == 1));
    }

    [Fact]
    public void ValidityCheckRefusesUnplayableGridsAndSaysWhy()
    {
        LoadBuilder();
        StringWriter log = new StringWriter();
        TextWriter console = Console.Out;
        // isObjectsValid(true) writes its reasons to the console, so output is captured here to
        // read the messages. The finally block restores it for later tests.
        Console.SetOut(log);
        try
        {
            Assert.False(handler.isObjectsValid(true));
            Assert.Contains("Level 1 is not valid: the grid has no balls", log.ToString());

            SmallLevel();
            Assert.True(handler.isObjectsValid(true));
            // An empty moves field or a colours field that is not a number makes an otherwise
            // valid grid fail.
            handler.MovesInputField.text = "";
            Assert.False(handler.isObjectsValid(false));
            handler.MovesInputField.text = "20";
            handler.ColorsInputField.text = "x";
            Assert.False(handler.isObjectsValid(false));
            handler.ColorsInputField.text = "1";
            Cell(2, 0).SetMainType(3);
            Assert.False(handler.isObjectsValid(true));
            Assert.Contains("2 colours, more than 1", log.ToString());
            Cell(2, 0).SetMainType(0);
            Cell(6, 6).SetMainType(2);
            Assert.False(handler.isObjectsValid(true));
            Assert.Contains("hang from nothing", log.ToString());
            Cell(6, 6).SetMainType(231);
            Assert.True(handler.isObjectsValid(false));
        }
        finally
        {
            Console.SetOut(console);
        }
    }
}
