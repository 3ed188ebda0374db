/*
 * Builds and queries the 9x9 game board. Create makes one Tile per cell from the level's
 * TileDatas, falling back to an empty TileData, initialises every tile once all exist, then places
 * the pieces each tile's data names through CommonCreateNewPlayObject. The query methods walk the
 * grid with a predicate that always skips tiles that do not exist, so holes never appear in
 * results. GetTile is static and reads the single instance set in Awake, returning null off the
 * board or before a board exists. Sizes come from the board parent's width divided by the cell
 * count.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BlockBlastTwo
{
    /// <summary>
    /// The 9x9 board: builds a tile for every cell from the level's tile data (holes included)
    /// with the pieces the data names, and answers which tiles lie where.
    /// </summary>
    public class Board : MonoBehaviour
    {
        public const int Size = 9;
        public static Board instance;

        public RectTransform BoardParent;
        public GameObject TilePrefab;
        public List<TileData> TileDatas = new List<TileData>();
        public List<List<Tile>> BoardTiles = new List<List<Tile>>();

        void Awake()
        {
            instance = this;
        }

        public void Create()
        {
            BoardTiles = new List<List<Tile>>();
            for (int x = 0; x < Size; x++)
            {
                BoardTiles.Add(new List<Tile>());
                for (int y = 0; y < Size; y++)
                {
                    // A cell missing from TileDatas gets a default TileData at its coordinates, so
                    // all 81 cells always get a tile.
                    TileData data = TileDatas.Find(d => d.X == x && d.Y == y) ?? new TileData { X = x, Y = y };
                    Tile tile = Instantiate(TilePrefab).GetComponent<Tile>();
                    tile.name = "Tile_" + x + "_" + y;
                    tile.Create(data);
                    BoardTiles[x].Add(tile);
                }
            }
            foreach (List<Tile> column in BoardTiles)
            {
                // Init runs only after all 81 tiles are already in BoardTiles.
                column.ForEach(t => t.Init());
            }
            // GetAllTiles filters out tiles that do not exist, so holes get no pieces even if
            // their data names some.
            foreach (Tile tile in GetAllTiles())
            {
                // A tile can carry both a main and a front piece; zero or negative values mean
                // none.
                foreach (int value in new[] { tile.tileData.MainPlayObject, tile.tileData.FrontPlayObject })
                {
                    if (value <= 0)
                    {
                        continue;
                    }
                    PlayObjectBaseLogic.PlayObjectType type = value > 10000 ? PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE : GameHandler.ConvertMainType(value);
                    // A value above 10000 is a cube whose colour is value minus 10000, so 10003
                    // gives a cube of converted colour 3; cubes and colour bombs from type codes
                    // get a random colour, shifted by one past NON, and every other type gets NON.
                    PlayObjectBaseLogic.PlayObjectColor color = value > 10000 ? GameHandler.ConvertSubType((PlayObject.PlayObjectColor)(value - 10000))
                        : type == PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE || type == PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY
                        ? (PlayObjectBaseLogic.PlayObjectColor)(RandomManager.GetRandom(0, GameHandler.instance.MaxColor) + 1) : PlayObjectBaseLogic.PlayObjectColor.NON;
                    CommonCreateNewPlayObject(tile, type, color, true, false, 0, false);
                }
            }
        }

        /// <summary>
        /// Makes a piece and puts it on the tile through SetTile, which tells the tile it entered;
        /// UI is built only when asked for and the game is not running logic-only.
        /// </summary>
        public PlayObjectBaseLogic CommonCreateNewPlayObject(Tile tile, PlayObjectBaseLogic.PlayObjectType type, PlayObjectBaseLogic.PlayObjectColor color, bool withUI, bool overrideGlobalColor, int layer, bool hidden)
        {
            PlayObjectBaseLogic piece = new PlayObjectBaseLogic(type, color);
            piece.SetTile(tile);
            if (withUI && !GameHandler.instance.OnlyLogic)
            {
                piece.CreatePlayObjectUI().OnCreate(piece);
                piece.GetUI().Init();
            }
            return piece;
        }

        public static Tile GetTile(int x, int y, bool onlyExisting = true)
        {
            if (instance == null || x < 0 || y < 0 || x >= instance.BoardTiles.Count || y >= instance.BoardTiles[x].Count)
            {
                return null;
            }
            Tile tile = instance.BoardTiles[x][y];
            // With onlyExisting, a cell that does not exist reads as null just like one off the
            // board.
            return onlyExisting && !tile.IsExist() ? null : tile;
        }

        List<Tile> Where(System.Predicate<Tile> match)
        {
            List<Tile> tiles = new List<Tile>();
            foreach (List<Tile> column in BoardTiles)
            {
                // Tiles come out column by column, x then y, and only tiles that exist are tested.
                tiles.AddRange(column.FindAll(t => t.IsExist() && match(t)));
            }
            return tiles;
        }

        public List<Tile> GetAllTiles()
        {
            return Where(t => true);
        }

        public List<Tile> GetAroundTiles(Tile center, int radius)
        {
            // A square, not a circle: radius 1 around (4,4) gives the nine tiles with X and Y from
            // 3 to 5, and at corner (0,0) only four.
            return Where(t => Mathf.Abs(t.GetX() - center.GetX()) <= radius && Mathf.Abs(t.GetY() - center.GetY()) <= radius);
        }

        public List<Tile> GetRowX(int x, int halfWidth)
        {
            // All tiles whose X is within halfWidth of x, so halfWidth 0 gives the single line at
            // that X.
            return Where(t => Mathf.Abs(t.GetX() - x) <= halfWidth);
        }

        public List<Tile> GetRowY(int y, int halfWidth)
        {
            return Where(t => Mathf.Abs(t.GetY() - y) <= halfWidth);
        }

        public List<Tile> GetTilesOfColor(PlayObjectBaseLogic.PlayObjectColor color, bool freeOnly)
        {
            // Only plain cubes of the colour count; with freeOnly, cubes on jailed tiles are left
            // out.
            return Where(t => t.GetMainObject() != null && t.GetMainObject().MainType == PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE && t.GetMainObject().SubType == color && !(freeOnly && t.IsJail()));
        }

        public List<Tile> GetTilesAllColors(bool freeOnly)
        {
            return Where(t => t.GetMainObject() != null && t.GetMainObject().MainType == PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE && !(freeOnly && t.IsJail()));
        }

        public List<Tile> GetTilesAllBoosts()
        {
            return Where(t => t.GetMainObject() != null && t.GetMainObject().GetIsBoost());
        }

        public bool ManipulateFallingTiles(List<PlayObjectBaseLogic> newCubes)
        {
            // True when any new cube has a neighbour whose main piece is a boost or a toy.
            return newCubes.Exists(c => c.CurrentTile.Neighbors.Exists(n => n.GetMainObject() != null
                && (n.GetMainObject().GetIsBoost() || n.GetMainObject().MainType == PlayObjectBaseLogic.PlayObjectType.TOY)));
        }

        public float GetTileSize()
        {
            // For example a parent 900 units wide gives tiles 100 units across, in the parent's
            // local units.
            return BoardParent.sizeDelta.x / Size;
        }

        public float GetWorldTileSize()
        {
            return GetTileSize() * BoardParent.lossyScale.x;
        }
    }
}
