/*
 * Builds level JSON for a 9x9 board from a function of (x, y). StartLevel puts that JSON on
 * GameHandler and loads the BlockBlastTwo scene the way the map does. Tap drives play by tile name
 * and lets animations run. RecordHits and BoardIsFull then read what the tap destroyed and whether
 * every piece has come to rest. Boards mostly use Pattern as a background with no groups, and With
 * adds purple cells on top.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BlockBlastTwo;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>Starts BlockBlastTwo levels as the map does, builds test boards and taps tiles.</summary>
public abstract class BlockBlastTest : GameTest
{
    protected const int Purple = 5;

    protected BlockBlastTest()
    {
        GameSettings.CurrentGameType = ProjectSelector.GameType.BlockBlastTwo;
    }

    /// <summary>
    /// Gives colours 1-4 with no equal side neighbours: the right neighbour differs by 1 and the
    /// upper one by 2 (mod 4). E.g. (0,0)=1, (1,0)=2, (0,1)=3.
    /// </summary>
    protected static int Pattern(int x, int y) => (x + 2 * y) % 4 + 1;

    protected static Func<int, int, int> With(params int[] cells) => (x, y) =>
    {
        for (int i = 0; i < cells.Length; i += 2) if (cells[i] == x && cells[i + 1] == y) return Purple;
        return Pattern(x, y);
    };

    protected static void StartLevel(string json, int n = 2)
    {
        // The level is set on GameHandler before the scene loads, and n is used as both level
        // number and file level.
        GameHandler.LevelJson = JSONNode.Parse(json).AsObject;
        GameHandler.LevelNumber = GameHandler.FileLevel = n;
        GameHandler.RepeatCount = 0;
        SceneManager.LoadScene(BlockBlastTwoScene.Name);
        // LoadScene takes effect only at the end of a frame, so one frame is needed before the 3
        // seconds that let the opening settle.
        Engine.Frame();
        Engine.RunSeconds(3);
    }

    protected static string Level(Func<int, int, int> cell, int moves, string objectives)
    {
        StringBuilder board = new StringBuilder();
        for (int x = 0; x < 9; x++)
        {
            for (int y = 0; y < 9; y++)
            {
                // A positive c becomes the colour cube code 10000 + c (purple is 10005). Zero or
                // negative c gives -c as the main code directly.
                int c = cell(x, y), main = c > 0 ? 10000 + c : -c;
                // Keys are x * 9 + y, e.g. (2, 3) is "21", and every cell starts with S 0.
                board.Append(board.Length == 0 ? "" : ",").Append($"\"{x * 9 + y}\":{{\"X\":{x},\"Y\":{y},\"M\":{main},\"S\":0}}");
            }
        }
        return "{\"Mease\":0,\"Hmode\":\"m\",\"rules\":{\"moves\":" + moves + ",\"score\":1500,\"colors\":4},\"board\":{" + board + "},\"objs\":{" + objectives + "}}";
    }

    protected static string Objective(int type, int count) => $"\"0\":{{\"type\":{type},\"count\":{count}}}";

    /// <summary>
    /// 99 cubes of code 10001, a goal a few taps cannot meet, so these levels keep running.
    /// </summary>
    protected static string Many => Objective(10001, 99);

    protected static Tile At(int x, int y) => Board.instance.BoardTiles[x][y];

    protected static PlayObjectBaseLogic Piece(int x, int y) => At(x, y).GetMainObject();

    protected static GameHandler Game => GameHandler.instance;

    protected static void Tap(int x, int y, float seconds = 3)
    {
        Engine.Tap("Tile_" + x + "_" + y);
        // Three seconds by default, enough for clears, falls and refills in these tests; longer
        // chains pass a larger value.
        Engine.RunSeconds(seconds);
    }

    protected static List<(int, int)> RecordHits()
    {
        List<(int, int)> hits = new List<(int, int)>();
        // Records the tile of each destroyed piece as it goes, so tests can count a blast's area.
        Game.OnPlayobjectDestroyedEvents.Add(new PlayobjectDestroyedEvent { priority = 8, action = p => hits.Add((p.CurrentTile.GetX(), p.CurrentTile.GetY())) });
        return hits;
    }

    protected static bool BoardIsFull()
    {
        foreach (Tile tile in Board.instance.GetAllTiles())
        {
            PlayObjectBaseLogic piece = tile.GetMainObject();
            // A tile fails if it has no piece, if the piece has no UI, or if the UI sits more than
            // 0.01 from the tile, i.e. is still falling.
            if (piece == null || piece.GetUI() == null || Vector3.Distance(piece.GetUI().transform.localPosition, tile.transform.localPosition) > 0.01f) return false;
        }
        return true;
    }
}
