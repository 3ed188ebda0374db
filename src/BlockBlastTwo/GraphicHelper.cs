using UnityEngine;

namespace BlockBlastTwo
{
    /// <summary>
    /// Where board graphics go.
    /// </summary>
    public static class GraphicHelper
    {
        public static Vector3 GetPositionInBoardLocal(int x, int y)
        {
            return Board.instance.BoardTiles[x][y].transform.localPosition;
        }
    }
}
