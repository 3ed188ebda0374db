/*
 * Turns left-mouse input into tile events for GameHandler. Each frame the cursor is projected into
 * world space and flattened to z 0, and a press, a drag or a release calls OnTouchDownTile,
 * OnTouchMoveTile or OnTouchUpTile. A drag that starts on a tile and goes past a tenth of a tile
 * along its dominant axis retargets to the neighbouring tile in that direction. Tiles are found by
 * a nearest-centre search over the whole board, which yields null beyond 0.6 tile sizes.
 */
using UnityEngine;

namespace MatchThreeTwo
{
    public class TouchListener : MonoBehaviour
    {
        private Vector3 lastMousePosition;
        static Vector3 topRight;
        static Vector3 downLeft;
        private Vector3 touchDown;
        private Tile touchDownTile;


        // Use this for initialization
        void Start()
        {
            initCorners();
        }

        private void initCorners()
        {
            RectTransform rt = Board.instance.BoardParent;
            Vector3[] corners = new Vector3[4];
            rt.GetWorldCorners(corners);
            downLeft = corners[0];
            topRight = corners[2];
        }

        // Update is called once per frame
        void Update()
        {
            Vector3 p = Input.mousePosition;
            // A depth of 10 gives ScreenToWorldPoint a distance in front of the camera; z is
            // zeroed after the conversion.
            p.z = 10f;
            p = Camera.main.ScreenToWorldPoint(p);
            p.z = 0;
            if (Input.GetMouseButtonDown(0))
            {
                OnMouseDown(p);
            }
            else if (Input.GetMouseButton(0))
            {
                // A held button that is not moving sends no move events.
                if (lastMousePosition != p)
                {
                    OnMouseMoved(p);
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                OnMouseUp(p);
            }
        }

        void OnMouseDown(Vector3 mousePosition)
        {
            touchDown = mousePosition;
            touchDownTile = GetTileFromTouch(mousePosition);
            lastMousePosition = mousePosition;
            GameHandler.instance.OnTouchDownTile(touchDownTile);
        }

        void OnMouseMoved(Vector3 mousePosition)
        {
            lastMousePosition = mousePosition;
            Tile targetTile = GetTileFromTouch(mousePosition);
            // Retargeting applies only while the cursor is still nearest the starting tile;
            // otherwise the tile under the cursor is sent as is.
            if (targetTile == touchDownTile && touchDownTile != null)
            {
                Vector3 diff = lastMousePosition - touchDown;

                float size = Board.instance.GetWorldTileSize() * 0.1f;

                // Ties go horizontal. Example: with a tile size of 1, a drag of 0.3 right and 0.1
                // up clears the 0.1 threshold on x and targets the tile at X+1.
                if (Mathf.Abs(diff.x) >= Mathf.Abs(diff.y) && Mathf.Abs(diff.x) > size)
                {
                    int dif = diff.x > 0 ? 1 : -1;
                    targetTile = Board.GetTile(touchDownTile.GetX() + dif, touchDownTile.GetY(), true);
                }
                if (Mathf.Abs(diff.y) > Mathf.Abs(diff.x) && Mathf.Abs(diff.y) > size)
                {
                    int dif = diff.y > 0 ? 1 : -1;
                    targetTile = Board.GetTile(touchDownTile.GetX(), touchDownTile.GetY() + dif, true);
                }
            }

            GameHandler.instance.OnTouchMoveTile(targetTile);
        }

        void OnMouseUp(Vector3 mousePosition)
        {
            GameHandler.instance.OnTouchUpTile(GetTileFromTouch(mousePosition));
            // Cleared so that a drag retargets only after a fresh press.
            touchDownTile = null;
        }

        /// <summary>
        /// Scans every tile, so the board must hold at least tile [0][0]. The position's z is
        /// matched to the tiles' z so that only the x and y offsets count. Example: with a tile
        /// size of 1, a cursor 0.7 from the nearest centre returns null.
        /// </summary>
        public static Tile GetTileFromTouch(Vector3 position)
        {

            Tile nearest = Board.instance.BoardTiles[0][0];
            position.z = nearest.GetPosition().z;
            for (int x = 0; x < Board.instance.BoardTiles.Count; x++)
            {
                for (int y = 0; y < Board.instance.BoardTiles[x].Count; y++)
                {
                    Tile t = Board.instance.BoardTiles[x][y];
                    if (Vector3.Distance(position, t.GetPosition()) < Vector3.Distance(position, nearest.GetPosition()))
                    {
                        nearest = t;
                    }
                }
            }

            if (Vector3.Distance(nearest.GetPosition(), position) > Board.instance.GetWorldTileSize() * 0.6f)
            {
                nearest = null;
            }

            return nearest;
        }
    }
}
