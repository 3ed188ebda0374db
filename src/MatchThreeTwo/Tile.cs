/*
 * Models one board cell: it owns the play objects standing on it, its links to nearby tiles, its
 * drawn image and border pieces, and the state for hits that reach it. Create must supply the
 * TileData before Init, which places the tile and builds its graphics, neighbour list, column
 * links and borders the first time it runs. Hits flow in stages: GetHitableTiles gathers target
 * tiles, SetDirectHitData keeps the earliest offered hit, and ActHitTilesData applies it, now or
 * after a delay, and can pass it to neighbours through OnHitByNeighbor. TileHittedByNeighbor stops
 * a tile from acting twice in one wave until the board's fall-down finish event clears it. The
 * remaining queries read the object list to decide falling, hints, shuffling, spreading and
 * matches.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;

namespace MatchThreeTwo
{
    /// <summary>
    /// One instance per board cell; nearly every method reads tileData, so Create has to run before
    /// Init or any query here.
    /// </summary>
    public class Tile : MonoBehaviour
    {
        public static int SearchIndex;
        public int RecursiveSearchCounter;

        /// <summary>
        /// Kept free of duplicates by OnPlayObjectEnter; order matters, because GetMainObject and
        /// the hint and touch lookups return the first match while GetFallDownObject keeps the
        /// last.
        /// </summary>
        [HideInInspector]
        public List<PlayObjectBaseLogic> ObjectsInTile = new List<PlayObjectBaseLogic>();
        /// <summary>
        /// Filled once by SetNeighbors with up to four orthogonal tiles in the order right, left,
        /// above, below, whether or not those tiles exist.
        /// </summary>
        [HideInInspector]
        public List<Tile> Neighbors = new List<Tile>();

        public TileData tileData;
        public SpriteRenderer TileImage;
        public bool IsCreationSpot;
        public bool IsBottomSpot;

        /// <summary>
        /// Nearest existing tile up to twelve cells higher in the same column, found by
        /// SetNeighbors; stays null when none is found.
        /// </summary>
        public Tile TileAbove;
        /// <summary>
        /// Written by the lower tile's SetNeighbors when it takes this tile as its TileAbove, not
        /// by this tile's own SetNeighbors.
        /// </summary>
        public Tile TileUnder;

        /// <summary>
        /// Set by the first OnDirectHit; a later call then returns at once.
        /// </summary>
        bool TileHittedDirect;
        /// <summary>
        /// True once this tile has acted in the current hit wave; OnHitByNeighbor returns early
        /// while it is set, and OnFallDownFinish clears it.
        /// </summary>
        bool TileHittedByNeighbor;

        public bool IsBig;

        /// <summary>
        /// Every edge and corner piece made by SetBoarders or CreateBoarder, kept so SetGraphicsWC
        /// can recolour them later.
        /// </summary>
        private List<Transform> borders = new List<Transform>();

        /// <summary>
        /// Makes the set-up in Init run only once; later Init calls take the clearing branch
        /// instead.
        /// </summary>
        private bool inited;

        public Texture2D edgeTexture;

        /// <summary>
        /// The earliest hit offered through SetDirectHitData, with its delay below; ActHitTilesData
        /// consumes both and resets them.
        /// </summary>
        public HitTreeData pendingHitData;
        private float pendingDelay;

        /// <summary>
        /// Smallest parent delay GetHitableTiles has accepted since the last hit; 9999 is the reset
        /// value, so the first call after a reset is always accepted.
        /// </summary>
        public float lowestParentDelay = 9999f;

        /// <summary>
        /// Debug text, e.g. "tile 2,3 crt False objs 1 " followed by each object's MainType and
        /// SubType.
        /// </summary>
        public override string ToString()
        {
            string builder = "objs " + ObjectsInTile.Count + " ";
            for (int i = 0; i < ObjectsInTile.Count; i++)
            {
                builder += " " + ObjectsInTile[i].MainType + " " + ObjectsInTile[i].SubType;
            }
            return "tile " + GetX() + "," + GetY() + " crt " + IsCreationSpot + " " + builder;
        }

        /// <summary>
        /// Only stores the data; nothing is placed or drawn until Init.
        /// </summary>
        public void Create(TileData data)
        {
            this.tileData = data;
        }

        /// <summary>
        /// The first call builds the tile; any later call leaves the layout alone and only clears
        /// the objects standing on it.
        /// </summary>
        public void Init()
        {
            if (!inited)
            {
                
                // The flag is set before the set-up calls, so a second Init cannot repeat them or
                // add the event handler twice.
                inited = true;
                // SetPosition has to come before SetBoarders, because it swaps TileImage to the
                // EmptyImage sprite, and SetBoarders sizes and offsets its pieces from that
                // sprite's bounds.
                SetGraphics();
                SetNeighbors();
                SetPosition();
                SetBoarders();

                // Hooked only once; this event is what clears TileHittedByNeighbor between hit
                // waves.
                GameHandler.instance.OnFallDownFinishRecursive += OnFallDownFinish;
            }
            else
            {
                // Walks from the end, so indices stay valid if destroying an object takes it out
                // of this list.
                for (int i = ObjectsInTile.Count - 1; i >= 0; i--)
                {
                    ObjectsInTile[i].DestroySelfDisableEffect(true, true);
                }
            }
        }

        public void CreatePlayObject(bool  disableObjectiveCreation, PlayObject.PlayObjectType playObjectType)
        {
            
        }
        
        /// <summary>
        /// Scales the tile to one board cell, places it by grid coordinates inside BoardParent,
        /// changes its image to a tiled copy of EmptyImage, and tints every other cell in a
        /// checkerboard.
        /// </summary>
        void SetPosition()
        {
            IsBig = false;
            float extraSizeY = 1f;
            bool rightNeig = Board.GetTile(GetX(), GetY() + 1) == null;
            bool leftNeig = Board.GetTile(GetX(), GetY() - 1) == null;
            var tileSize = Board.instance.GetTileSize();
            // Passing false keeps the local values, so the scale and position below are read
            // relative to BoardParent.
            transform.SetParent(Board.instance.BoardParent, false);
            // Scale is the cell size divided by the sprite's size, e.g. tileSize 80 over a sprite
            // 1 unit wide gives 80.
            float scaleX = tileSize / TileImage.sprite.bounds.size.x;
            float scaleY = tileSize / TileImage.sprite.bounds.size.y * extraSizeY;
            transform.localScale = new Vector3(scaleX, scaleY, 0);

            // The cell centre counted from BoardParent's left edge; with width 640, tileSize 80
            // and X 0 this is -320 + 0 + 40 = -280. Y works the same way from the bottom edge.
            float x = -(Board.instance.BoardParent.sizeDelta.x / 2) + tileSize * GetX() + tileSize * 0.5f;
            float yFix = 0.5f;
            float y = -(Board.instance.BoardParent.sizeDelta.y / 2) + (tileSize) * GetY() + (tileSize) * yFix;

            transform.localPosition = new Vector3(x, y, -1);


            int size = edgeTexture.width / 9;

            // The sprite changes here, so the scale worked out above no longer fits and is
            // computed again below.
            TileImage.sprite = Board.instance.EmptyImage.GetComponent<SpriteRenderer>().sprite;
            TileImage.drawMode = SpriteDrawMode.Tiled;
            // A new Material per tile, so the SetMatVals call writes only this tile's copy and
            // leaves EmptyImage's shared material untouched.
            TileImage.material = new Material(Board.instance.EmptyImage.GetComponent<SpriteRenderer>().sharedMaterial);
            SetMatVals(TileImage.material, 4f / 9f, 4f / 9f, 1f / 9f, 1f / 9f);

            // Same formula as before, now using the bounds of the new sprite.
            scaleX = tileSize / TileImage.sprite.bounds.size.x;
            scaleY = tileSize / TileImage.sprite.bounds.size.y * extraSizeY;
            transform.localScale = new Vector3(scaleX, scaleY, 0);

            // Multiplying white by the config factor scales alpha as well, so alpha is put back to
            // 1 on the next line to keep the tile opaque.
            var col = Color.white * (BaseGameConfig.instance as MathThreeTwoGameConfig).TileColorMultiply;
            col.a = 1f;

            // Only cells whose X and Y share parity, such as (0,0), (1,1) or (2,0), get the tint;
            // the rest keep their current colour.
            if (tileData.X % 2 == 0 && tileData.Y % 2 == 0 || tileData.X % 2 == 1 && tileData.Y % 2 == 1)
            {
                TileImage.color = col;
            }
        }

        /// <summary>
        /// Sets four shader floats on the given material by name; every caller passes fractions in
        /// ninths, with the four corner-join pieces passing half-ninths.
        /// </summary>
        void SetMatVals(Material mat, float x, float y, float w, float h)
        {
            mat.SetFloat("_X", x);
            mat.SetFloat("_Y", y);
            mat.SetFloat("_W", w);
            mat.SetFloat("_H", h);
        }
        
        Vector3 cachedPosition;
        Vector3 cachedLocalPosition;

        /// <summary>
        /// GetPosition and GetLocalPositionForPlayObject return only these cached values, so they
        /// read as zero vectors until this has run at least once.
        /// </summary>
        public void CachePosition()
        {
            cachedPosition = transform.position;
            cachedLocalPosition = transform.localPosition;
        }

        /// <summary>
        /// Hides the image of a cell that does not exist, leaving it as a gap in the board.
        /// </summary>
        void SetGraphics()
        {
            TileImage.enabled = IsExist();
          
            bool isBlack = tileData.X % 2 == 0 && tileData.Y % 2 == 0 || tileData.X % 2 == 1 && tileData.Y % 2 == 1;
            Color col = isBlack? ReferanceHandler.instance.TileColors[0] : ReferanceHandler.instance.TileColors[1];
        }

        public void SetGraphicsSS()
        {
            // Turns the local position into a cell index, taking 80 units per cell and shifting by
            // 4. Example: x = -280 gives floor(-3.5) = -4, plus 4 is 0.
            int xFixed = (int)Math.Floor(transform.localPosition.x / 80f)+4;
            int yFixed = (int)Math.Floor(transform.localPosition.y / 80f) + 4;
            bool isBlack = xFixed % 2 == 0 && yFixed % 2 == 0 || xFixed % 2 == 1 && yFixed % 2 == 1;
            Color col = isBlack ? BlockBlast.ReferanceHandler.instance.TileColors[0] : BlockBlast.ReferanceHandler.instance.TileColors[1];
            TileImage.color = col;
            TileImage.GetComponentsInChildren<SpriteRenderer>()[1].color =BlockBlast.ReferanceHandler.instance.BoarderColor;
        }

        /// <summary>
        /// Same checkerboard test as SetGraphicsSS, using the other pool's colours, and it
        /// recolours every stored border piece instead of one child renderer.
        /// </summary>
        public void SetGraphicsWC()
        {
            int xFixed = (int)Math.Floor(transform.localPosition.x / 80f) + 4;
            int yFixed = (int)Math.Floor(transform.localPosition.y / 80f) + 4;
            bool isBlack = xFixed % 2 == 0 && yFixed % 2 == 0 || xFixed % 2 == 1 && yFixed % 2 == 1;
            Color col = isBlack ? WebCreatorGraphicPool.instance.TileColors[0] : WebCreatorGraphicPool.instance.TileColors[1];
            TileImage.color = col;
            for (int i = 0; i < borders.Count; i++)
            {
                borders[i].GetComponent<SpriteRenderer>().color = WebCreatorGraphicPool.instance.BoarderColor;
            }
        }

        /// <summary>
        /// Surrounds an existing tile with border pieces placed in the empty cells around it. Each
        /// piece is a copy of EmptyImage drawn behind the tile, with its own material window chosen
        /// through SetMatVals.
        /// </summary>
        void SetBoarders()
        {
            // Cells that do not exist get no border pieces.
            if (!IsExist())
            {
                return;
            }

            // Each "Neig" flag is true when there is no tile at that offset, so it marks an open
            // side and not a present neighbour.
            bool leftNeig = Board.GetTile(GetX() - 1, GetY()) == null;
            bool rightNeig = Board.GetTile(GetX() + 1, GetY()) == null;
            bool upNeig = Board.GetTile(GetX(), GetY() + 1) == null;
            bool downNeig = Board.GetTile(GetX(), GetY() - 1) == null;
            // An outer corner piece needs both sides next to that corner and the diagonal cell to
            // be empty; e.g. left-up needs left, up and up-left all missing.
            bool leftUpNeig = leftNeig && upNeig && Board.GetTile(GetX() - 1, GetY() + 1) == null;
            bool rightUpNeig = rightNeig && upNeig && Board.GetTile(GetX() + 1, GetY() + 1) == null;
            bool leftDownNeig = downNeig && leftNeig && Board.GetTile(GetX() - 1, GetY() - 1) == null;
            bool rightDownNeig = downNeig && rightNeig && Board.GetTile(GetX() + 1, GetY() - 1) == null;

            // These joins are for a side that is empty while the diagonal cell past it holds a
            // tile, e.g. nothing to the left but a tile up-left.
            bool cornerLeftUp = leftNeig && Board.GetTile(GetX() - 1, GetY() + 1) != null;
            bool cornerLeftDown = leftNeig && Board.GetTile(GetX() - 1, GetY() - 1) != null;
            bool cornerRightUp = rightNeig && Board.GetTile(GetX() + 1, GetY() + 1) != null;
            bool cornerRightDown = rightNeig && Board.GetTile(GetX() + 1, GetY() - 1) != null;

            // These bounds belong to the EmptyImage sprite that SetPosition put in place, in the
            // tile's local units.
            float boarderSizeToCheck = TileImage.sprite.bounds.size.x;
            float boarderSize = TileImage.sprite.bounds.size.y;
            // Half a width plus half a width, so each piece sits one whole cell away from the
            // tile's centre, in the neighbouring cell.
            float sizeDeneme = boarderSizeToCheck * 0.5f + boarderSizeToCheck * 0.5f;
            var boarderDelta = new Vector2(boarderSizeToCheck, boarderSizeToCheck);


            float scaleAdd = 1f;
         

            // Edges sit two orders below the tile image and corners one below it, so edges draw
            // behind corners and both draw behind the tile.
            int neigOrder = -2;
            int cornerOrder = -1;
            int hiddenOrder = -1;

            // The eight edge and outer-corner blocks below differ only in direction and material
            // window: each makes a copy, parents it, sets its window, stores it and sizes it to
            // one cell.
            if (leftNeig)
            {
                Vector3 localPos = new Vector3(-sizeDeneme, 0, 0);
                var item = Instantiate(Board.instance.EmptyImage).GetComponent<SpriteRenderer>();
                item.sortingOrder = TileImage.sortingOrder + neigOrder;
                item.transform.SetParent(transform, false);
                int size = edgeTexture.width / 9;//0.5-0.5-0.0555 perfect boarder
                // Reading item.material gives this renderer its own material copy, so each piece's
                // window is set separately.
                SetMatVals(item.material, 2f / 9f, 4f / 9f, 1f / 9f, 1f / 9f);
                borders.Add(item.transform);

                // Ratio of the tile sprite to the piece's rendered bounds, which are measured in
                // world units after parenting.
                float scaleX = TileImage.sprite.bounds.size.x / item.bounds.size.x;
                float scaleY = TileImage.sprite.bounds.size.y / item.bounds.size.y;
                Vector3 localScale = item.transform.localScale;
                localScale.x = scaleX * item.transform.lossyScale.y;//tilte might be end up different scale than board lossy becasue of than lossy can change from tile to tile
                localScale.y = scaleY * item.transform.lossyScale.y;
                item.transform.localScale = localScale;
                item.transform.localPosition = localPos;
                item.transform.localScale *= scaleAdd;
            }
            if (rightNeig)
            {
                Vector3 localPos = new Vector3(sizeDeneme, 0, 0);
                var item = Instantiate(Board.instance.EmptyImage).GetComponent<SpriteRenderer>();
                item.sortingOrder = TileImage.sortingOrder + neigOrder;
                item.transform.SetParent(transform, false);
                int size = edgeTexture.width / 9;//0.5-0.5-0.0555 perfect boarder
                SetMatVals(item.material, 6f / 9f, 4f / 9f, 1f / 9f, 1f / 9f);
                borders.Add(item.transform);

                float scaleX = TileImage.sprite.bounds.size.x / item.bounds.size.x;
                float scaleY = TileImage.sprite.bounds.size.y / item.bounds.size.y;
                Vector3 localScale = item.transform.localScale;
                localScale.x = scaleX * item.transform.lossyScale.y;
                localScale.y = scaleY * item.transform.lossyScale.y;
                item.transform.localScale = localScale;
                item.transform.localPosition = localPos;
                item.transform.localScale *= scaleAdd;
            }
            if (upNeig)
            {
                Vector3 localPos = new Vector3(0, sizeDeneme, 0);
                var item = Instantiate(Board.instance.EmptyImage).GetComponent<SpriteRenderer>();
                item.sortingOrder = TileImage.sortingOrder + neigOrder;
                item.transform.SetParent(transform, false);
                int size = edgeTexture.width / 9;//0.5-0.5-0.0555 perfect boarder
                SetMatVals(item.material, 4f / 9f, 6f / 9f, 1f / 9f, 1f / 9f);
                borders.Add(item.transform);

                float scaleX = TileImage.sprite.bounds.size.x / item.bounds.size.x;
                float scaleY = TileImage.sprite.bounds.size.y / item.bounds.size.y;
                Vector3 localScale = item.transform.localScale;
                localScale.x = scaleX * item.transform.lossyScale.y;
                localScale.y = scaleY * item.transform.lossyScale.y;
                item.transform.localScale = localScale;
                item.transform.localPosition = localPos;
                item.transform.localScale *= scaleAdd;
            }
            if (downNeig)
            {
                Vector3 localPos = new Vector3(0, -sizeDeneme, 0);
                var item = Instantiate(Board.instance.EmptyImage).GetComponent<SpriteRenderer>();
                item.sortingOrder = TileImage.sortingOrder + neigOrder;
                item.transform.SetParent(transform, false);
                int size = edgeTexture.width / 9;//0.5-0.5-0.0555 perfect boarder
                SetMatVals(item.material, 4f / 9f, 2f / 9f, 1f / 9f, 1f / 9f);
                borders.Add(item.transform);

                float scaleX = TileImage.sprite.bounds.size.x / item.bounds.size.x;
                float scaleY = TileImage.sprite.bounds.size.y / item.bounds.size.y;
                Vector3 localScale = item.transform.localScale;
                localScale.x = scaleX * item.transform.lossyScale.y;
                localScale.y = scaleY * item.transform.lossyScale.y;
                item.transform.localScale = localScale;
                item.transform.localPosition = localPos;
                item.transform.localScale *= scaleAdd;
            }
            if (leftUpNeig)
            {
                Vector3 localPos = new Vector3(-sizeDeneme, sizeDeneme, 0);
                var item = Instantiate(Board.instance.EmptyImage).GetComponent<SpriteRenderer>();
                item.sortingOrder = TileImage.sortingOrder + cornerOrder;
                item.transform.SetParent(transform, false);
                int size = edgeTexture.width / 9;//0.5-0.5-0.0555 perfect boarder
                SetMatVals(item.material, 2f / 9f, 6f / 9f, 1f / 9f, 1f / 9f);
                borders.Add(item.transform);

                float scaleX = TileImage.sprite.bounds.size.x / item.bounds.size.x;
                float scaleY = TileImage.sprite.bounds.size.y / item.bounds.size.y;
                Vector3 localScale = item.transform.localScale;
                localScale.x = scaleX * item.transform.lossyScale.y;
                localScale.y = scaleY * item.transform.lossyScale.y;
                item.transform.localScale = localScale;
                item.transform.localPosition = localPos;
                item.transform.localScale *= scaleAdd;
            }
            if (rightUpNeig)
            {
                Vector3 localPos = new Vector3(sizeDeneme, sizeDeneme, 0);
                var item = Instantiate(Board.instance.EmptyImage).GetComponent<SpriteRenderer>();
                item.sortingOrder = TileImage.sortingOrder + cornerOrder;
                item.transform.SetParent(transform, false);
                int size = edgeTexture.width / 9;//0.5-0.5-0.0555 perfect boarder
                SetMatVals(item.material, 6f / 9f, 6f / 9f, 1f / 9f, 1f / 9f);
                borders.Add(item.transform);

                float scaleX = TileImage.sprite.bounds.size.x / item.bounds.size.x;
                float scaleY = TileImage.sprite.bounds.size.y / item.bounds.size.y;
                Vector3 localScale = item.transform.localScale;
                localScale.x = scaleX * item.transform.lossyScale.y;
                localScale.y = scaleY * item.transform.lossyScale.y;
                item.transform.localScale = localScale;
                item.transform.localPosition = localPos;
                item.transform.localScale *= scaleAdd;
            }
            if (rightDownNeig)
            {
                Vector3 localPos = new Vector3(sizeDeneme, -sizeDeneme, 0);
                var item = Instantiate(Board.instance.EmptyImage).GetComponent<SpriteRenderer>();
                item.sortingOrder = TileImage.sortingOrder + cornerOrder;
                item.transform.SetParent(transform, false);
                int size = edgeTexture.width / 9;//0.5-0.5-0.0555 perfect boarder
                SetMatVals(item.material, 6f / 9f, 2f / 9f, 1f / 9f, 1f / 9f);
                borders.Add(item.transform);

                float scaleX = TileImage.sprite.bounds.size.x / item.bounds.size.x;
                float scaleY = TileImage.sprite.bounds.size.y / item.bounds.size.y;
                Vector3 localScale = item.transform.localScale;
                localScale.x = scaleX * item.transform.lossyScale.y;
                localScale.y = scaleY * item.transform.lossyScale.y;
                item.transform.localScale = localScale;
                item.transform.localPosition = localPos;
                item.transform.localScale *= scaleAdd;
            }
            if (leftDownNeig)
            {
                Vector3 localPos = new Vector3(-sizeDeneme, -sizeDeneme, 0);
                var item = Instantiate(Board.instance.EmptyImage).GetComponent<SpriteRenderer>();
                item.sortingOrder = TileImage.sortingOrder + cornerOrder;
                item.transform.SetParent(transform, false);
                int size = edgeTexture.width / 9;//0.5-0.5-0.0555 perfect boarder
                SetMatVals(item.material, 2f / 9f, 2f / 9f, 1f / 9f, 1f / 9f);
                borders.Add(item.transform);

                float scaleX = TileImage.sprite.bounds.size.x / item.bounds.size.x;
                float scaleY = TileImage.sprite.bounds.size.y / item.bounds.size.y;
                Vector3 localScale = item.transform.localScale;
                localScale.x = scaleX * item.transform.lossyScale.y;
                localScale.y = scaleY * item.transform.lossyScale.y;
                item.transform.localScale = localScale;
                item.transform.localPosition = localPos;
                item.transform.localScale *= scaleAdd;
            }

            // The four corner joins are drawn at half size and pulled in from the diagonal cell;
            // with a unit sprite the offset (-1, 1) becomes (-0.75, 0.25).
            if (cornerLeftUp)
            {
                Vector3 localPos = new Vector3(-sizeDeneme, sizeDeneme, 0);
                var item = Instantiate(Board.instance.EmptyImage).GetComponent<SpriteRenderer>();
                item.sortingOrder = TileImage.sortingOrder + hiddenOrder;
                item.transform.SetParent(transform, false);
                int size = edgeTexture.width / 9;//0.5-0.5-0.0555 perfect boarder
                SetMatVals(item.material, 5.5f / 9f, 5.5f / 9f, 0.5f / 9f, 0.5f / 9f);
                borders.Add(item.transform);

                // This block applies the 0.5 factor to the ratio, while the next three apply it to
                // the scale; the result is the same.
                float scaleX = TileImage.sprite.bounds.size.x / item.bounds.size.x * 0.5f;
                float scaleY = TileImage.sprite.bounds.size.y / item.bounds.size.y * 0.5f;
                Vector3 localScale = item.transform.localScale;
                localScale.x = scaleX * item.transform.lossyScale.y;
                localScale.y = scaleY * item.transform.lossyScale.y;
                item.transform.localScale = localScale;
                localPos.x *= 0.75f;
                localPos.y *= 0.25f;
                item.transform.localPosition = localPos;
                item.transform.localScale *= scaleAdd;
            }
            if (cornerLeftDown)
            {
                Vector3 localPos = new Vector3(-sizeDeneme, -sizeDeneme, 0);
                var item = Instantiate(Board.instance.EmptyImage).GetComponent<SpriteRenderer>();
                item.sortingOrder = TileImage.sortingOrder + hiddenOrder;
                item.transform.SetParent(transform, false);
                int size = edgeTexture.width / 9;//0.5-0.5-0.0555 perfect boarder
                SetMatVals(item.material, 5.5f / 9f, 3f / 9f, 0.5f / 9f, 0.5f / 9f);
                borders.Add(item.transform);

                float scaleX = TileImage.sprite.bounds.size.x / item.bounds.size.x;
                float scaleY = TileImage.sprite.bounds.size.y / item.bounds.size.y;
                Vector3 localScale = item.transform.localScale;
                localScale.x = scaleX * item.transform.lossyScale.y * 0.5f;
                localScale.y = scaleY * item.transform.lossyScale.y * 0.5f;
                item.transform.localScale = localScale;
                localPos.x *= 0.75f;
                localPos.y *= 0.25f;
                item.transform.localPosition = localPos;
                item.transform.localScale *= scaleAdd;
            }
            if (cornerRightDown)
            {
                Vector3 localPos = new Vector3(sizeDeneme, -sizeDeneme, 0);
                var item = Instantiate(Board.instance.EmptyImage).GetComponent<SpriteRenderer>();
                item.sortingOrder = TileImage.sortingOrder + hiddenOrder;
                item.transform.SetParent(transform, false);
                int size = edgeTexture.width / 9;//0.5-0.5-0.0555 perfect boarder
                SetMatVals(item.material, 3f / 9f, 3f / 9f, 0.5f / 9f, 0.5f / 9f);
                borders.Add(item.transform);

                float scaleX = TileImage.sprite.bounds.size.x / item.bounds.size.x;
                float scaleY = TileImage.sprite.bounds.size.y / item.bounds.size.y;
                Vector3 localScale = item.transform.localScale;
                localScale.x = scaleX * item.transform.lossyScale.y * 0.5f;
                localScale.y = scaleY * item.transform.lossyScale.y * 0.5f;
                item.transform.localScale = localScale;
                localPos.x *= 0.75f;
                localPos.y *= 0.25f;
                item.transform.localPosition = localPos;
                item.transform.localScale *= scaleAdd;
            }
            if (cornerRightUp)
            {
                Vector3 localPos = new Vector3(sizeDeneme, sizeDeneme, 0);
                var item = Instantiate(Board.instance.EmptyImage).GetComponent<SpriteRenderer>();
                item.sortingOrder = TileImage.sortingOrder + hiddenOrder;
                item.transform.SetParent(transform, false);
                int size = edgeTexture.width / 9;//0.5-0.5-0.0555 perfect boarder
                SetMatVals(item.material, 3f / 9f, 5.5f / 9f, 0.5f / 9f, 0.5f / 9f);
                borders.Add(item.transform);

                float scaleX = TileImage.sprite.bounds.size.x / item.bounds.size.x;
                float scaleY = TileImage.sprite.bounds.size.y / item.bounds.size.y;
                Vector3 localScale = item.transform.localScale;
                localScale.x = scaleX * item.transform.lossyScale.y * 0.5f;
                localScale.y = scaleY * item.transform.lossyScale.y * 0.5f;
                item.transform.localScale = localScale;
                localPos.x *= 0.75f;
                localPos.y *= 0.25f;
                item.transform.localPosition = localPos;
                item.transform.localScale *= scaleAdd;
            }
        }

        /// <summary>
        /// Makes one border child scaled to sizeDelta measured against the tile sprite, e.g.
        /// sizeDelta (0.1, 1) on a unit sprite gives scale (0.1, 1, 1). Its colour comes from
        /// ReferanceHandler, and it is stored in borders.
        /// </summary>
        void CreateBoarder(Vector3 localPosition,Vector2 sizeDelta)
        {
            var borderObj = Instantiate(Board.instance.EmptyImage).transform;
            borderObj.SetParent(transform, false);
            float scaleX = sizeDelta.x / TileImage.sprite.bounds.size.x;
            float scaleY = sizeDelta.y / TileImage.sprite.bounds.size.y;
            borderObj.localScale = new Vector3(scaleX, scaleY, 1);
            borderObj.localPosition = localPosition;
            borderObj.GetComponent<SpriteRenderer>().color = ReferanceHandler.instance.BoarderColor;
            borders.Add(borderObj);
        }

        /// <summary>
        /// Reads other tiles through Board.GetTile, including whether they exist, so every tile
        /// must already hold its TileData when this runs.
        /// </summary>
        void SetNeighbors()
        {
            // Each lookup is repeated, once to test it and once to add it; the list ends up
            // ordered right, left, above, below.
            if (Board.GetTile(GetX() + 1, GetY(), false) != null)
            {
                Neighbors.Add(Board.GetTile(GetX() + 1, GetY(), false));
            }
            if (Board.GetTile(GetX() - 1, GetY(), false) != null)
            {
                Neighbors.Add(Board.GetTile(GetX() - 1, GetY(), false));
            }
            if (Board.GetTile(GetX(), GetY() + 1, false) != null)
            {
                Neighbors.Add(Board.GetTile(GetX(), GetY() + 1, false));
            }
            if (Board.GetTile(GetX(), GetY() - 1, false) != null)
            {
                Neighbors.Add(Board.GetTile(GetX(), GetY() - 1, false));
            }

            int startY = GetY();
            int startX = GetX();
            // Scans upward for up to twelve cells. Each gap or missing cell marks the tile as a
            // creation spot, and the first existing tile clears that mark and ends the scan; e.g.
            // a missing cell at y+1 and a tile at y+2 leaves IsCreationSpot false and TileAbove at
            // y+2.
            for (int i = 1; i < 13; i++)
            {
                Tile neig = Board.GetTile(startX, startY + i, false);
                if (neig != null && neig.IsExist() && TileAbove == null)
                {
                    TileAbove = neig;
                    TileAbove.TileUnder = this;
                    IsCreationSpot = false;
                    break;
                }
                else if(neig == null || !neig.IsExist())
                {
                    IsCreationSpot = true;
                }
            }
            // Same scan downward: IsBottomSpot stays true only when none of the twelve cells below
            // holds an existing tile.
            for (int i = 1; i < 13; i++)
            {
                Tile neig = Board.GetTile(startX, startY - i, false);
                if (neig != null && neig.IsExist())
                {
                    IsBottomSpot = false;
                    break;
                }
                else if (neig == null || !neig.IsExist())
                {
                    IsBottomSpot = true;
                }
            }
        }
        
        public int GetX()
        {
            return tileData.X;
        }

        public int GetY()
        {
            return tileData.Y;
        }


        public bool IsExist()
        {
            return tileData.Exist;
        }

        public PlayObject GetUnFallingObject()
        {
            return null;
        }

        public PlayObject GetSpreading()
        {
            return null;
        }

        /// <summary>
        /// The duplicate check lets the same object report its entry more than once without being
        /// listed twice.
        /// </summary>
        public void OnPlayObjectEnter(PlayObjectBaseLogic  playObject)
        {
            if (!ObjectsInTile.Contains(playObject))
            {
                ObjectsInTile.Add(playObject);
            }

            // Tells GameHandler the tile is taken once a main object stands here; OnTileChanged is
            // sent every time.
            if (!IsFree())
            {
                GameHandler.instance.OnTileFree(this, false);
            }
            GameHandler.instance.OnTileChanged(this);

        }

        /// <summary>
        /// A null or unknown object changes nothing in the list, but the free check and the change
        /// notice still run.
        /// </summary>
        public void OnPlayObjectExit(PlayObjectBaseLogic playObject)
        {
            if (playObject != null && ObjectsInTile.Contains(playObject))
            {
                ObjectsInTile.Remove(playObject);
            }
            if (IsFree() && GetUnFallingObject() == null)
            {
                GameHandler.instance.OnTileFree(this, true);
            }
            GameHandler.instance.OnTileChanged(this);
        }

        /// <summary>
        /// Only main objects count, so a tile can be "free" while it still holds objects that are
        /// not main.
        /// </summary>
        public bool IsFree()
        {
            return GetMainObject() == null;
        }
        
        public void OnSelect(PlayObject.PlayObjectType creationType)
        {
            
        }

        public void OnUnSelect()
        {
           
        }
        
        /// <summary>
        /// Only records that a direct hit happened; the arguments are not read.
        /// </summary>
        public void OnDirectHit(PlayObject.PlayObjectType creationType, CounterByReferance counter, float delay, List<Tile> affectedTiles, PlayObject.PlayObjectColor changeToColor, 
             bool ignoreEffect)
        {
            if (TileHittedDirect)
            {
                return;
            }
           
            TileHittedDirect = true;
        }

   

        /// <summary>
        /// Any object at all allows it; an empty tile returns false.
        /// </summary>
        bool CanHitNeighbors()
        {
            if (ObjectsInTile.Count == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Non-existing tiles are excluded; every existing tile returns true, whether it is empty
        /// or not.
        /// </summary>
        public bool CanUseForSpreading()
        {
            if (!IsExist())
            {
                return false;
            }
            if (ObjectsInTile.Count == 0)
            {
                return true;
            }

            return true;
        }

        /// <summary>
        /// Returns the first object flagged main, in list order, or null when none is.
        /// </summary>
        public PlayObjectBaseLogic GetMainObject()
        {
            for (int i = 0; i < ObjectsInTile.Count; i++)
			{
			    if(ObjectsInTile[i].GetIsMain())
                {
                    return ObjectsInTile[i];
                }
			}
            return null;
        }

        /// <summary>
        /// When userClicked is true, any object that blocks touch makes the whole tile return null;
        /// when false, that check is skipped. Walls return null either way.
        /// </summary>
        public PlayObjectBaseLogic GetObjectForHint(bool userClicked)
        {
            for (int i = 0; i < ObjectsInTile.Count; i++)
            {
                if (ObjectsInTile[i].GetIsBlockTileTouch() && userClicked)
                {
                    return null;
                }
            }
            
            if(IsWall())
            {
                return null;
            }

            for (int i = 0; i < ObjectsInTile.Count; i++)
            {
                // Returns the first object of one of the six listed types, even when an object
                // earlier in the list is of another type.
                if(ObjectsInTile[i].MainType == PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE
                    || ObjectsInTile[i].MainType == PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL
                    || ObjectsInTile[i].MainType == PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL
                    || ObjectsInTile[i].MainType == PlayObjectBaseLogic.PlayObjectType.BOMB
                    || ObjectsInTile[i].MainType == PlayObjectBaseLogic.PlayObjectType.COLOR_SWITCH
                    || ObjectsInTile[i].MainType == PlayObjectBaseLogic.PlayObjectType.CUBE_CHANGE_COLOR
                    )
                {
                    return ObjectsInTile[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Same gating as GetObjectForHint, but the pick is the first object that reports it can be
        /// touched instead of a fixed list of types.
        /// </summary>
        public PlayObjectBaseLogic GetTouchableObject(bool userClicked)
        {
            for (int i = 0; i < ObjectsInTile.Count; i++)
            {
                if (ObjectsInTile[i].GetIsBlockTileTouch() && userClicked)
                {
                    return null;
                }
            }

            if (IsWall())
            {
                return null;
            }

            for (int i = 0; i < ObjectsInTile.Count; i++)
            {
                if (ObjectsInTile[i].GetCanBeTouched())
                {
                    return ObjectsInTile[i];
                }
            }
            return null;
        }

        /// <summary>
        /// True when any object is one of the five wall types.
        /// </summary>
        public bool IsWall()
        {
            for (int i = 0; i < ObjectsInTile.Count; i++)
            {
                if (ObjectsInTile[i].MainType == PlayObjectBaseLogic.PlayObjectType.WALL_A
                    || ObjectsInTile[i].MainType == PlayObjectBaseLogic.PlayObjectType.WALL_B
                    || ObjectsInTile[i].MainType == PlayObjectBaseLogic.PlayObjectType.WALL_C
                    || ObjectsInTile[i].MainType == PlayObjectBaseLogic.PlayObjectType.WALL_D
                    || ObjectsInTile[i].MainType == PlayObjectBaseLogic.PlayObjectType.WALL_E)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Passes the same counter to every object, so each one can register its own reaction on
        /// it.
        /// </summary>
        public void OnCantClick(CounterByReferance counter)
        {
            for (int i = 0; i < ObjectsInTile.Count; i++)
            {
                ObjectsInTile[i].OnCantClick(counter);
            }
        }

        /// <summary>
        /// Collects the tiles the objects here would hit, but only when parentDelay is no larger
        /// than any delay accepted since the last reset. E.g. after a call with 0.2, a call with
        /// 0.3 returns an empty list and a call with 0.1 runs again.
        /// </summary>
        public List<Tile> GetHitableTiles(float parentDelay)
        {
            List<Tile> tiles = new List<Tile>();

            // Equal delays pass the test too, so the same delay can be asked about again.
            if(parentDelay <= lowestParentDelay)
            {
                lowestParentDelay = parentDelay;

                for (int j = 0; j < ObjectsInTile.Count; j++)
                {
                    // Jail or chains, or any object whose hit-count check fails, cuts the search
                    // short: the result is this tile alone, even if earlier objects had already
                    // added tiles. An empty tile returns an empty list.
                    if(IsJail() || !ObjectsInTile[j].GetLogicHitCountOnTile(this))
                    {
                        List<Tile> tm = new List<Tile>();
                        tm.Add(this);
                        return tm;
                    }
                    // Merges each object's targets into one list without duplicates.
                    List<Tile> tempTiles = ObjectsInTile[j].GetHitableTiles();
                    for (int i = 0; i < tempTiles.Count; i++)
                    {
                        if (!tiles.Contains(tempTiles[i]))
                        {
                            tiles.Add(tempTiles[i]);
                        }
                    }
                }
            }
            

            return tiles;
        }

        /// <summary>
        /// Keeps only the earliest hit: with nothing pending any data is taken; after delay 0.3, an
        /// offer at 0.1 replaces it and returns true, while 0.5 or an equal 0.3 is refused and
        /// returns false.
        /// </summary>
        public bool SetDirectHitData(HitTreeData  data,float delay)
        {
            if( pendingHitData == null || delay < pendingDelay)
            {
                pendingHitData = data;
                pendingDelay = delay;
                return true;
            }

            return false;        
        }

        /// <summary>
        /// Needs pendingHitData set by an accepted SetDirectHitData; the action reads it, including
        /// its parent.
        /// </summary>
        public void ActHitTilesData(CounterByReferance counter,bool ignoreCreation)
        {
            // Raised before the action is built and lowered only at its end, so the counter stays
            // raised for as long as a delayed hit is still waiting.
            counter.counter++;

            Action del = () =>
             {
                 // Set first, so neighbour hits raised during this same wave skip this tile.
                 TileHittedByNeighbor = true;
                 bool hitNeig = false;

                 // Only objects whose destroy priority equals the highest take the hit; the
                 // maximum starts at 0, so priorities 1 and 3 hit only the 3, and if every
                 // priority is below 0 none of them match.
                 int maxPriority = 0;
                 for (int i = ObjectsInTile.Count - 1; i >= 0; i--)
                 {
                     if (ObjectsInTile[i].GetDestroyPriority() > maxPriority)
                     {
                         maxPriority = ObjectsInTile[i].GetDestroyPriority();
                     }
                 }


                 
                 // Walks from the end, so indices stay valid should a hit object take itself out
                 // of the list.
                 for (int i = ObjectsInTile.Count - 1; i >= 0; i--)
                 {
                     if (ObjectsInTile[i].GetDestroyPriority() == maxPriority)
                     {
                         if (!hitNeig)
                         {
                             hitNeig = ObjectsInTile[i].GetCanHitNeighbor();
                         }

                         // PreOnHit runs for each top-priority object even when the checks below
                         // then keep OnHit from running.
                         ObjectsInTile[i].PreOnHit(pendingHitData, counter);


                       // The hit count on this tile is recorded just before OnHit, so the same
                       // object's count check is what stops it being hit here again.
                       if (ObjectsInTile[i].GetCanBeHit(pendingHitData) && ObjectsInTile[i].GetLogicHitCountOnTile(this))
                        {
                                ObjectsInTile[i].SetLogicHitCountOnTile(this);
                                ObjectsInTile[i].OnHit(pendingHitData, counter, ignoreCreation);
                            }
                     }
                 }

                 // When the hit came from a colour-switch object, the spread to neighbours is
                 // skipped even if a hit object could hit neighbours.
                 bool ignoreHittingNeighbors = false;
                 if(pendingHitData.parent.hitData != null)
                 {
                     PlayObjectBaseLogic hitter = pendingHitData.parent.hitData.playObject;
                     ignoreHittingNeighbors = hitter.MainType == MatchThreeTwo.PlayObjectBaseLogic.PlayObjectType.COLOR_SWITCH;
                 }

                 if (hitNeig && !ignoreHittingNeighbors)
                 {
                     HitNeighbors(counter, pendingHitData);
                 }
                 // Reset after the hit so the next SetDirectHitData is taken and the next
                 // GetHitableTiles call is accepted.
                 pendingHitData = null;
                 pendingDelay = 0;
                 lowestParentDelay = 9999;
                 counter.counter--;
             };

            // In logic-only mode, or with no delay, the hit runs at once. Otherwise the coroutine
            // waits; the action reads pendingHitData when it runs, so data accepted in the
            // meantime is the data used.
            if (pendingDelay > 0 && !GameHandler.instance.OnlyLogic)
            {
                StartCoroutine(DelayAction(pendingDelay, del));
            }
            else
            {
                del.Invoke();
            }
        }

       
        /// <summary>
        /// Sends the same hit data to all stored neighbours, including any that do not exist.
        /// </summary>
        void HitNeighbors(CounterByReferance counter, HitTreeData  data)
        {
            for (int i = 0; i < Neighbors.Count; i++)
            {
                Neighbors[i].OnHitByNeighbor(counter, data);
            }
        }

        /// <summary>
        /// A hit spread from a neighbour: only objects that accept neighbour hits take part, and of
        /// those only the top-priority ones actually receive OnHit.
        /// </summary>
        public void OnHitByNeighbor(CounterByReferance counter, HitTreeData  data)
        {
            if (TileHittedByNeighbor)
            {
                return;
            }
            // PreOnHit is called for every eligible object while the highest priority is found,
            // before any of them is hit.
            int maxPriority = 0;
            for (int i = ObjectsInTile.Count - 1; i >= 0; i--)
            {
                if(!ObjectsInTile[i].GetCanBeHitByNeighbor())
                {
                    continue;
                }
                ObjectsInTile[i].PreOnHit(data, counter);
                if (ObjectsInTile[i].GetDestroyPriority() > maxPriority)
                {
                    maxPriority = ObjectsInTile[i].GetDestroyPriority();
                }
            }
            for (int i = ObjectsInTile.Count - 1; i >= 0; i--)
            {
                if (!ObjectsInTile[i].GetCanBeHitByNeighbor())
                {
                    continue;
                }
                // The hit count is recorded for each eligible object that passes the checks, but
                // OnHit and the flag happen only at the top priority; when nothing is hit, the
                // flag stays clear and a later neighbour can still reach this tile.
                if (ObjectsInTile[i].GetCanBeHit(data) && ObjectsInTile[i].GetLogicHitCountOnTile(this))
                {
                    ObjectsInTile[i].SetLogicHitCountOnTile(this);
                    if (ObjectsInTile[i].GetDestroyPriority() == maxPriority)
                    {
                        TileHittedByNeighbor = true;
                        ObjectsInTile[i].OnHit(data, counter, true);
                    }
                }
            }
        }

        /// <summary>
        /// Walks from the end so objects that leave the list while moving do not shift those still
        /// to be visited.
        /// </summary>
        public void OnMoveToCenter(Vector3 center, CounterByReferance counter, bool userSwipe)
        {
            for (int i = ObjectsInTile.Count - 1; i >= 0; i--)
            {
                ObjectsInTile[i].MoveToCenter(center, counter, userSwipe);
            }
        }

        /// <summary>
        /// The delay comes from the main object alone; a tile without one gives 0.
        /// </summary>
        public float GetUIHitDelay(Tile tile, List<Tile> hitableTiles)
        {
            PlayObjectBaseLogic mainObj = GetMainObject();
            if (mainObj != null)
            {
                return mainObj.GetUIHitDelay(tile, hitableTiles);
            }
            return 0;
        }

        /// <summary>
        /// WaitForSeconds follows scaled game time, so pausing time scale also holds pending hits.
        /// </summary>
        IEnumerator DelayAction(float delay,Action action)
        {
            yield return new WaitForSeconds(delay);
            action.Invoke();
        }

        /// <summary>
        /// A tile without a main object ignores the call.
        /// </summary>
        public void ChangeCubeSign(int nearMatchColorsCount)
        {
            var obj = GetMainObject();
            if (obj != null)
            {
                obj.OnChangeCubeSign(nearMatchColorsCount);
            }
        }

        /// <summary>
        /// Returns the last falling object in the list, but any object that blocks falling wins
        /// over it wherever it sits; e.g. a falling object followed by a blocker gives null.
        /// </summary>
        public PlayObjectBaseLogic GetFallDownObject()
        {
            PlayObjectBaseLogic result = null;
            for (int i = 0; i < ObjectsInTile.Count; i++)
            {
                if (ObjectsInTile[i].GetIsFallDown())
                {
                    result = ObjectsInTile[i];
                }
                if (ObjectsInTile[i].GetIsBlockFallDown())
                {
                    return null;
                }
            }
            return result;
        }

        /// <summary>
        /// Jail and chains both count, so either one makes GetHitableTiles keep hits on this tile
        /// alone.
        /// </summary>
        public bool IsJail()
        {
            for (int i = 0; i < ObjectsInTile.Count; i++)
            {
                if (ObjectsInTile[i].MainType == PlayObjectBaseLogic.PlayObjectType.JAIL)
				{
					return true;
				}
                if (ObjectsInTile[i].MainType == PlayObjectBaseLogic.PlayObjectType.CHAINS)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Called through the GameHandler event hooked in Init, so this tile can be hit by
        /// neighbours again in the next wave.
        /// </summary>
        void OnFallDownFinish()
        {
            TileHittedByNeighbor = false;
        }

        /// <summary>
        /// Starts at 2 for an existing tile and -1 otherwise, then takes the lowest object value;
        /// e.g. objects at 5 and 1 give 1, an empty existing tile gives 2, and a non-existing tile
        /// never goes above -1.
        /// </summary>
        public int GetSpreadPriority()
        {
            int val = IsExist() ? 2 : -1;
            for (int i = 0; i < ObjectsInTile.Count; i++)
            {
                val = ObjectsInTile[i].GetSpreadPriority() < val ? ObjectsInTile[i].GetSpreadPriority() : val;
            }
            return val;
        }

        /// <summary>
        /// Needs an existing tile holding at least one normal cube, boost or colour-changing cube;
        /// other objects on it do not prevent that.
        /// </summary>
        public bool CanUseForShuffle()
        {
            if (!IsExist())
            {
                return false;
            }
            if (ObjectsInTile.Count == 0)
            {
                return false;
            }

            for (int i = 0; i < ObjectsInTile.Count; i++)
            {
                if (ObjectsInTile[i].MainType == PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE
                    || ObjectsInTile[i].GetIsBoost()
                    || ObjectsInTile[i].MainType == PlayObjectBaseLogic.PlayObjectType.CUBE_CHANGE_COLOR)
                {
                    return true;
                }
            }
            return false;
        }

        public Vector3 GetPosition()
        {
            return cachedPosition;
        }

        public Vector3 GetLocalPositionForPlayObject()
        {
            return cachedLocalPosition;
        }

        /// <summary>
        /// Counts objective and ease progress a hit here would make, returned as {objectiveNeed,
        /// easeNeed}. Objects stamped with the current FakeHitCount are skipped and each one
        /// counted is stamped, so counting many tiles with one stamp counts each object once; a
        /// fresh stamp is needed to count again.
        /// </summary>
        public int[] GetIsProgressObjectiveCompletion()
        {
            int objectiveNeed = 0;
            int easeNeed = 0;
            bool columnCounted = false;
            for (int i = 0; i < ObjectsInTile.Count; i++)
            {
                // Stamped objects are skipped before anything else, so a tile whose objects are
                // all stamped adds nothing, not even the column count.
                bool alreadyCounted = ObjectsInTile[i].MyFakeHitCount == PlayObjectBaseLogic.FakeHitCount;

                if (alreadyCounted)
                {
                    continue;
                }

                // The stamp is set before the hittable check, so an object that cannot be hit is
                // also left out of later tiles' counts.
                ObjectsInTile[i].MyFakeHitCount = PlayObjectBaseLogic.FakeHitCount;
                bool canBeHit = ObjectsInTile[i].GetCanBeHitType() != PlayObjectBaseLogic.CanBeHitTypes.NON;
                if (canBeHit)
                {
                    if (LevelObjectives.instance.IsObjective(ObjectsInTile[i]))
                    {
                        objectiveNeed++;
                    }
                    if(ObjectsInTile[i].GetIsBlockerEase())
                    {
                        easeNeed++;
                    }
                }

                // Toys and helicopters above in this column count as progress, once per call.
                var column = columnCounted ? new List<Tile>() : Board.instance.GetRowX(GetX());
                columnCounted = true;
                foreach (var item in column)
                {
                    if (item.GetY() > GetY())
                    {
                        foreach (var col in item.ObjectsInTile)
                        {
                            if (col.MainType == PlayObjectBaseLogic.PlayObjectType.TOY 
                                || col.MainType == PlayObjectBaseLogic.PlayObjectType.HELICOPTER)
                            {
                                objectiveNeed++;
                            }
                        }
                    }
                }

                // For objects that can hit neighbours, the neighbours' objects are counted as
                // well, using the same stamp rule.
                if (ObjectsInTile[i].GetCanHitNeighbor())
                {
                    for (int j = 0; j < Neighbors.Count; j++)
                    {
                        for (int l = 0; l < Neighbors[j].ObjectsInTile.Count; l++)
                        {
                            var item = Neighbors[j].ObjectsInTile[l];
                            if (item.GetCanBeHitByNeighbor())
                            {
                                bool nalreadyCounted = item.MyFakeHitCount == PlayObjectBaseLogic.FakeHitCount;

                                if (nalreadyCounted)
                                {
                                    continue;
                                }

                                item.MyFakeHitCount = PlayObjectBaseLogic.FakeHitCount;
                                bool ncanBeHit = item.GetCanBeHitType() != PlayObjectBaseLogic.CanBeHitTypes.NON;

                                // Objects hit only by the same colour count just when their
                                // SubType equals the hitting object's; others are still stamped
                                // and so skipped later.
                                if (item.GetCanBeHitType() == PlayObjectBaseLogic.CanBeHitTypes.SAME_COLOR)
                                {
                                    if (ObjectsInTile[i].SubType != item.SubType)
                                    {
                                        ncanBeHit = false;
                                    }
                                }

                                if (ncanBeHit)
                                {
                                    if (LevelObjectives.instance.IsObjective(item))
                                    {
                                        objectiveNeed++;
                                    }
                                    if (item.GetIsBlockerEase())
                                    {
                                        easeNeed++;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return new int[2] { objectiveNeed, easeNeed };
        }

        /// <summary>
        /// Asks the same question of the linked tile above; false when this tile does not exist or
        /// has no TileAbove.
        /// </summary>
        public bool AboveHaveFromSides()
        {
            if(!IsExist() || TileAbove == null)
            {
                return false;
            }
            return TileAbove.HaveFromSides();
        }

        /// <summary>
        /// True when the left or right tile holds a falling object that may move in more than a
        /// straight vertical line.
        /// </summary>
        public bool HaveFromSides()
        {
            if (!IsExist())
            {
                return false;
            }
            Tile leftTile = Board.GetTile(GetX() - 1, GetY());
            Tile rightTile = Board.GetTile(GetX() + 1, GetY());
            return (leftTile != null && leftTile.GetFallDownObject() != null && !leftTile.GetFallDownObject().GetIsFallDownVerticalOnly()) ||
                (rightTile != null && rightTile.GetFallDownObject() != null && !rightTile.GetFallDownObject().GetIsFallDownVerticalOnly());
        }

        /// <summary>
        /// Blocked when any object blocks falling or a main object cannot fall; empty and
        /// non-existing tiles are never blocked.
        /// </summary>
        public bool IsBlocked()
        {
            if (!IsExist())
            {
                return false;
            }
            if (ObjectsInTile.Count == 0)
            {
                return false;
            }
            for (int i = 0; i < ObjectsInTile.Count; i++)
            {
                if (ObjectsInTile[i].GetIsBlockFallDown()
                    || (!ObjectsInTile[i].GetIsFallDown() && ObjectsInTile[i].GetIsMain()))
                {
                    return true;
                }
            }
            return false;
        }

        public PlayObjectBaseLogic GetFallDownObjectForSides()
        {
            // hasUnder is true only when the cell right below is on the board but marked as not
            // existing; hasUnderObj looks at the linked TileUnder, which may lie further down.
            var under = Board.GetTile(GetX(), GetY() - 1, false);
            bool hasUnder = under != null && !under.IsExist();
            bool hasUnderObj = TileUnder != null && (TileUnder.IsFree() && TileUnder.GetUnFallingObject() == null);

            // With a free linked tile below and no gap directly under this one, null is returned;
            // e.g. an empty existing cell below gives null, while a non-existing cell below still
            // lets the sideways object through.
            if (hasUnderObj && !hasUnder)
            {
                return null;
            }
            return GetFallDownObject() != null && !GetFallDownObject().GetIsFallDownVerticalOnly() ? GetFallDownObject() : null;
        }

        /// <summary>
        /// Rejects non-existing and empty tiles and any tile with a touch-blocking object, then
        /// needs a normal cube, colour-changing cube or boost.
        /// </summary>
        public bool CanUseForHint()
        {
            if (!IsExist())
            {
                return false;
            }
            if (ObjectsInTile.Count == 0)
            {
                return false;
            }
            for (int i = 0; i < ObjectsInTile.Count; i++)
            {
                if (ObjectsInTile[i].GetIsBlockTileTouch())
                {
                    return false;
                }
            }

            for (int i = 0; i < ObjectsInTile.Count; i++)
            {
                if (ObjectsInTile[i].MainType == PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE
                    || ObjectsInTile[i].MainType == PlayObjectBaseLogic.PlayObjectType.CUBE_CHANGE_COLOR
                    || ObjectsInTile[i].GetIsBoost())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns this tile and its match partners, or null when the tile does not exist, its main
        /// object is not a normal or colour-changing cube, or MatchLogic finds no match.
        /// </summary>
        public List<Tile> IsMatchThree()
        {
            if(!IsExist())
            {
                return null;
            }

            List<Tile> result = new List<Tile>() {this};

            PlayObjectBaseLogic main = GetMainObject();

            if(main == null || (main.MainType != PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE && main.MainType != PlayObjectBaseLogic.PlayObjectType.CUBE_CHANGE_COLOR))
            {
                return null;
            }

            // Keeps orthogonal neighbours whose main object is one of the same two cube types with
            // an equal SubType; e.g. a red cube with two red neighbours passes three tiles on.
            for (int i = 0; i < Neighbors.Count; i++)
            {
                PlayObjectBaseLogic nmain = Neighbors[i].GetMainObject();

                if (nmain != null)
                {
                    if (nmain.MainType == PlayObjectBaseLogic.PlayObjectType.NORMAL_CUBE || nmain.MainType == PlayObjectBaseLogic.PlayObjectType.CUBE_CHANGE_COLOR)
                    {
                        if (nmain.SubType == main.SubType)
                        {
                            result.Add(Neighbors[i]);
                        }
                    }
                }
            }

            // The candidates start with this tile, and this tile is also given as the single
            // starter.
            MatchResult matchResult = MatchLogic.GetMatchThree(new List<Tile>() { this }, result);

            if(matchResult == null)
            {
                return null;
            }
            
            // The starter comes first, then the members, in the order MatchLogic returns them.
            return new List<Tile> { matchResult.starter}.Concat(matchResult.members).ToList();
        }
    }

}
