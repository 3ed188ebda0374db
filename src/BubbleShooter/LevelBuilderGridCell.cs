using System.Collections.Generic;
using UnityEngine;

namespace BubbleShooter
{
    /// <summary>
    /// One cell of the level builder's hex grid: its main, front and back values, shown on the cell.
    /// Rows are zig-zag: a cell at an even x sits on hex row 2y, at an odd x on hex row 2y-1, so the
    /// cells beside it in a row are x-2 and x+2.
    /// </summary>
    public class LevelBuilderGridCell : MonoBehaviour
    {
        public int IndexX;
        public int IndexY;
        public List<LevelBuilderGridCell> Neighbors;
        public TextMesh ValueText;

        public int MainType { get; private set; }
        public int FrontType { get; private set; }
        public int BackType { get; private set; }

        public void SetMainType(int value)
        {
            MainType = value;
            Show();
        }

        public void SetFrontType(int value)
        {
            FrontType = value;
            Show();
        }

        public void SetBackType(int value)
        {
            BackType = value;
            Show();
        }

        private void Show()
        {
            ValueText.text = MainType + (FrontType != 0 ? " f" + FrontType : "") + (BackType != 0 ? " b" + BackType : "");
        }

        public static LevelBuilderGridCell GetLeftN(LevelBuilderGridCell cell)
        {
            return Get(cell, -2, 0);
        }

        public static LevelBuilderGridCell GetRightN(LevelBuilderGridCell cell)
        {
            return Get(cell, 2, 0);
        }

        public static LevelBuilderGridCell GetUpLeftN(LevelBuilderGridCell cell)
        {
            return Get(cell, -1, cell.IndexX % 2 == 0 ? 0 : -1);
        }

        public static LevelBuilderGridCell GetUpRightN(LevelBuilderGridCell cell)
        {
            return Get(cell, 1, cell.IndexX % 2 == 0 ? 0 : -1);
        }

        public static LevelBuilderGridCell GetDownLeftN(LevelBuilderGridCell cell)
        {
            return Get(cell, -1, cell.IndexX % 2 == 0 ? 1 : 0);
        }

        public static LevelBuilderGridCell GetDownRightN(LevelBuilderGridCell cell)
        {
            return Get(cell, 1, cell.IndexX % 2 == 0 ? 1 : 0);
        }

        private static LevelBuilderGridCell Get(LevelBuilderGridCell cell, int dx, int dy)
        {
            return LevelBuilderGrid.instance.GetCell(cell.IndexX + dx, cell.IndexY + dy);
        }
    }
}
