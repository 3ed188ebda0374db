using UnityEngine;

namespace BlockBlastTwo
{
    /// <summary>
    /// Where board graphics go.
    /// </summary>
    public static class GraphicHelper
    {
        /// <summary>
        /// A piece's place on the tile at x, y, in the board's local space.
        /// </summary>
        public static Vector3 GetPositionInBoardLocal(int x, int y)
        {
            return Board.instance.BoardTiles[x][y].transform.localPosition;
        }
    }
}
