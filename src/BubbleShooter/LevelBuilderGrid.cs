/*
 * Creates the level builder's cells on Awake as a hex layout and links each cell to its existing
 * neighbours. AllCellsDic is keyed by row, and null marks the missing odd slots of row 0. GetCell
 * returns null outside the grid. SearchUnconnectedBalls spreads from every ball in row 0 to
 * neighbours that hold a ball, then collects each remaining cluster as its own group. A MainType
 * of 0 means an empty cell throughout.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BubbleShooter
{
    /// <summary>
    /// The level builder's hex grid: AllCellsDic[y][x], Rows by Columns, with no cell at odd x in row 0,
    /// and the search for balls that hang from nothing.
    /// </summary>
    public class LevelBuilderGrid : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; LevelBuilderHandler reaches the grid through it.
        /// </summary>
        public static LevelBuilderGrid instance;
        public int Rows = 11;
        public int Columns = 21;
        public float CellSize = 0.5f;
        public Dictionary<int, List<LevelBuilderGridCell>> AllCellsDic = new Dictionary<int, List<LevelBuilderGridCell>>();

        void Awake()
        {
            instance = this;
            for (int y = 0; y < Rows; y++)
            {
                AllCellsDic[y] = new List<LevelBuilderGridCell>();
                for (int x = 0; x < Columns; x++)
                {
                    // Every row stays Columns long so AllCellsDic[y][x] indexes by x; the odd
                    // slots of row 0 hold null.
                    AllCellsDic[y].Add(y == 0 && x % 2 == 1 ? null : CreateCell(x, y));
                }
            }
            // Neighbours are linked only after every cell exists, because the lookups need the
            // full grid.
            foreach (List<LevelBuilderGridCell> row in AllCellsDic.Values)
            {
                foreach (LevelBuilderGridCell cell in row)
                {
                    if (cell != null)
                    {
                        cell.Neighbors = new List<LevelBuilderGridCell>
                        {
                            LevelBuilderGridCell.GetLeftN(cell), LevelBuilderGridCell.GetUpLeftN(cell), LevelBuilderGridCell.GetUpRightN(cell),
                            LevelBuilderGridCell.GetRightN(cell), LevelBuilderGridCell.GetDownRightN(cell), LevelBuilderGridCell.GetDownLeftN(cell)
                        };
                        // Edge cells and the null row-0 slots give null neighbours, which are
                        // dropped here, so Neighbors never holds null.
                        cell.Neighbors.RemoveAll(n => n == null);
                    }
                }
            }
        }

        private LevelBuilderGridCell CreateCell(int x, int y)
        {
            GameObject go = new GameObject("Cell " + x + "," + y);
            go.transform.SetParent(transform, false);
            // Odd columns sit half a step higher: x=3, y=2 gives hexRow 4-1=3, while x=2, y=2
            // gives 4. Columns step by half a cell and rows by 0.866 of a cell, centred on x. Row
            // 0 at an odd x would give hexRow -1, the slot Awake leaves null.
            int hexRow = 2 * y - x % 2;
            go.transform.localPosition = new Vector3((x - (Columns - 1) / 2f) * CellSize / 2, ((Rows - 1) - hexRow) * CellSize * 0.866f, 0);
            LevelBuilderGridCell cell = go.AddComponent<LevelBuilderGridCell>();
            cell.IndexX = x;
            cell.IndexY = y;
            cell.ValueText = go.AddComponent<TextMesh>();
            // New cells start empty.
            cell.SetMainType(0);
            return cell;
        }

        public LevelBuilderGridCell GetCell(int x, int y)
        {
            if (y < 0 || y >= AllCellsDic.Count || x < 0 || x >= AllCellsDic[y].Count)
            {
                return null;
            }
            return AllCellsDic[y][x];
        }

        /// <summary>The groups of connected balls that no chain of balls joins to a ball in row 0.</summary>
        public List<List<LevelBuilderGridCell>> SearchUnconnectedBalls()
        {
            HashSet<LevelBuilderGridCell> reached = new HashSet<LevelBuilderGridCell>();
            // Seeds one shared search with every ball in row 0, so all balls reachable from the
            // top end up in reached.
            Spread(AllCellsDic[0].FindAll(c => c != null && c.MainType != 0), reached);
            List<List<LevelBuilderGridCell>> groups = new List<List<LevelBuilderGridCell>>();
            for (int y = 0; y < AllCellsDic.Count; y++)
            {
                foreach (LevelBuilderGridCell cell in AllCellsDic[y])
                {
                    // Any ball still unreached starts a new group. Spread marks its whole cluster
                    // reached, so each cluster is reported once, from its first cell in row order.
                    if (cell != null && cell.MainType != 0 && !reached.Contains(cell))
                    {
                        groups.Add(Spread(new List<LevelBuilderGridCell> { cell }, reached));
                    }
                }
            }
            return groups;
        }

        /// <summary>
        /// Breadth-first flood in which the list grows while it is walked, so i also covers newly
        /// added cells. reached.Add returning false skips cells seen by this call or an earlier
        /// one. Returns the list it was given, now extended.
        /// </summary>
        private static List<LevelBuilderGridCell> Spread(List<LevelBuilderGridCell> group, HashSet<LevelBuilderGridCell> reached)
        {
            reached.UnionWith(group);
            for (int i = 0; i < group.Count; i++)
            {
                foreach (LevelBuilderGridCell n in group[i].Neighbors)
                {
                    if (n.MainType != 0 && reached.Add(n))
                    {
                        group.Add(n);
                    }
                }
            }
            return group;
        }
    }
}
