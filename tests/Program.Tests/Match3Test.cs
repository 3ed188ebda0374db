using System;
using System.Text;
using MatchThreeTwo;
using SimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>Starts MatchThreeTwo levels as the map does, and builds test boards.</summary>
public abstract class Match3Test : GameTest
{
    /// <summary>A board with no line and no move: colour ((x + 2y) % 4) + 1.</summary>
    protected static int Pattern(int x, int y) => (x + 2 * y) % 4 + 1;

    /// <summary>The pattern with one move: swapping (2,0) and (3,0) lines up three of colour 1 at (0..2, 0).</summary>
    protected static int OneMove(int x, int y) => y == 0 && x < 4 ? (x == 2 ? 2 : 1) : Pattern(x, y);

    protected static void StartLevel(int n) => StartLevel(Resources.Load<TextAsset>("Levels/MatchThreeTwo/" + n).text, n);

    protected static void StartLevel(string json, int n = 2, int repeat = 0)
    {
        UnityEngine.Random.InitState(0);
        GameHandler.LevelJson = JSONNode.Parse(json).AsObject;
        GameHandler.LevelNumber = GameHandler.FileLevel = n;
        GameHandler.RepeatCount = repeat;
        SceneManager.LoadScene(MatchThreeTwoScene.Name);
        Engine.Frame();
        Engine.RunSeconds(3);
    }

    /// <summary>
    /// Level JSON: cell gives a colour 1..6 (a cube of that colour), 0 for a hole, or a piece type
    /// as -type; front gives the piece over it.
    /// </summary>
    protected static string Level(Func<int, int, int> cell, int moves, string objectives, Func<int, int, int> front = null)
    {
        StringBuilder board = new StringBuilder();
        for (int x = 0; x < 9; x++)
        {
            for (int y = 0; y < 9; y++)
            {
                int c = cell(x, y), main = c > 0 ? 10000 + c : -c;
                board.Append(board.Length == 0 ? "" : ",").Append($"\"{x * 9 + y}\":{{\"X\":{x},\"Y\":{y},\"M\":{main},\"S\":{(front == null ? 0 : front(x, y))}}}");
            }
        }
        return "{\"Mease\":0,\"Hmode\":\"m\",\"rules\":{\"moves\":" + moves + ",\"score\":1500,\"colors\":4},\"board\":{" + board + "},\"objs\":{" + objectives + "}}";
    }

    protected static string Objective(int type, int count, int index = 0) => $"\"{index}\":{{\"type\":{type},\"count\":{count}}}";

    protected static Tile At(int x, int y) => Board.instance.BoardTiles[x][y];

    protected static PlayObjectBaseLogic Piece(int x, int y) => At(x, y).GetMainObject();

    protected static void Drag(int x1, int y1, int x2, int y2)
    {
        Engine.Drag("Tile_" + x1 + "_" + y1, "Tile_" + x2 + "_" + y2);
        Settle();
    }

    /// <summary>Runs until the player may act again or a panel is up (at most 60 s).</summary>
    protected static void Settle()
    {
        Engine.RunSeconds(1);
        for (int i = 0; i < 3600 && !GameHandler.instance.CanClick && MenuPanel.CurrentlyIn == null; i++) Engine.Frame();
        Engine.RunSeconds(1);
    }

    /// <summary>Every tile that exists holds a main piece whose graphic stands on it.</summary>
    protected static bool BoardIsFull()
    {
        foreach (Tile tile in Board.instance.GetAllTiles())
        {
            PlayObjectBaseLogic piece = tile.GetMainObject();
            if (piece == null || piece.GetUI() == null || Vector3.Distance(piece.GetUI().transform.localPosition, tile.GetLocalPositionForPlayObject()) > 0.01f) return false;
        }
        return true;
    }
}
