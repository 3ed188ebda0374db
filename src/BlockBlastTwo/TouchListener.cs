/*
 * Once per frame with a left press or release, converts the pointer to world space, picks the
 * nearest tile centre, and passes that tile (or null) to GameHandler's down or up handler. A frame
 * with both a press and a release reports only the press.
 */
using UnityEngine;

namespace BlockBlastTwo
{
    /// <summary>
    /// Turns the pointer's press and release over the board into taps on tiles for the game.
    /// </summary>
    public class TouchListener : MonoBehaviour
    {
        void Update()
        {
            if (!Input.GetMouseButtonDown(0) && !Input.GetMouseButtonUp(0))
            {
                return;
            }
            Vector3 p = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Tile tile = GetTileFromTouch(p);
            if (Input.GetMouseButtonDown(0))
            {
                GameHandler.instance.OnTouchDownTile(tile);
            }
            else
            {
                GameHandler.instance.OnTouchUpTile(tile);
            }
        }

        public static Tile GetTileFromTouch(Vector3 position)
        {
            Tile nearest = null;
            // Starting best at 0.6 tile widths makes a far touch return null: with 1-unit tiles, a
            // point 0.7 from every centre hits no tile. Distance ignores z.
            float best = Board.instance.GetWorldTileSize() * 0.6f;
            foreach (Tile tile in Board.instance.GetAllTiles())
            {
                Vector3 p = tile.GetPosition();
                float distance = Vector2.Distance(new Vector2(p.x, p.y), new Vector2(position.x, position.y));
                if (distance < best)
                {
                    best = distance;
                    nearest = tile;
                }
            }
            return nearest;
        }
    }
}
