/*
 * Links each board square to the board once the board exists, and tracks which pieces sit on it.
 * Create stores the square's data; Init then needs Board.GetTile to answer for every square. Init
 * finds the four orthogonal neighbours and the nearest tile higher in the same column, decides
 * whether the square is a creation spot or a bottom spot, and places and scales the transform.
 * Pieces report when they enter and leave, and every change is passed on to
 * GameHandler.OnTileFree. Hits take two steps: SetDirectHitData keeps the earliest-arriving hit,
 * and ActHitTilesData delivers it later while holding a shared counter up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BlockBlastTwo
{
    /// <summary>
    /// A square of the board: knows its neighbours and the tile it is filled from, holds its
    /// pieces, reports when it is free, and hits its pieces when a planned hit lands.
    /// </summary>
    public class Tile : MonoBehaviour
    {
        public static int SearchIndex;
        public int lastSearchIndex;

        /// <summary>
        /// Everything on this square, a jail included; at most one entry per piece, since
        /// OnPlayObjectEnter skips pieces already listed.
        /// </summary>
        [HideInInspector]
        public List<PlayObjectBaseLogic> ObjectsInTile = new List<PlayObjectBaseLogic>();
        /// <summary>
        /// Filled by Init with up to four orthogonally adjacent tiles; edge squares get fewer.
        /// </summary>
        [HideInInspector]
        public List<Tile> Neighbors = new List<Tile>();

        public TileData tileData;
        public SpriteRenderer TileImage;
        /// <summary>
        /// Nearest tile Board.GetTile finds higher in the same column, skipping gaps; null for the
        /// topmost one.
        /// </summary>
        public Tile TileAbove;
        public bool IsCreationSpot;
        public bool IsBottomSpot;

        /// <summary>
        /// The hit that ActHitTilesData will deliver, and how long after that call it lands; null
        /// means no hit is waiting.
        /// </summary>
        HitTreeData pendingHitData;
        float pendingDelay;

        public void Create(TileData data)
        {
            tileData = data;
        }

        public void Init()
        {
            // Squares whose data says they don't exist stay on the board but draw nothing.
            TileImage.enabled = IsExist();
            // Offsets are right, left, up and down; a null result from Board.GetTile is simply not
            // added.
            int[] dx = { 1, -1, 0, 0 }, dy = { 0, 0, 1, -1 };
            for (int i = 0; i < dx.Length; i++)
            {
                Tile neighbor = Board.GetTile(GetX() + dx[i], GetY() + dy[i]);
                if (neighbor != null)
                {
                    Neighbors.Add(neighbor);
                }
            }
            // Walks up from the next row and stops at the first tile found, so gaps are skipped:
            // with tiles at y=2 and y=5 and none at 3 or 4, the tile at 2 gets the one at 5.
            for (int y = GetY() + 1; y < Board.Size && TileAbove == null; y++)
            {
                TileAbove = Board.GetTile(GetX(), y);
            }
            // Only a square with no tile anywhere above it counts as a creation spot.
            IsCreationSpot = TileAbove == null;
            // Starts true and is cleared by any tile found lower in the column, so it stays true
            // only for a column's lowest tile.
            IsBottomSpot = true;
            for (int y = GetY() - 1; y >= 0; y--)
            {
                IsBottomSpot &= Board.GetTile(GetX(), y) == null;
            }

            float tileSize = Board.instance.GetTileSize();
            transform.SetParent(Board.instance.BoardParent, false);
            // Centres the grid in BoardParent's rect: with a 400-wide parent and tileSize 50, x=0
            // lands at -200 + 25 = -175; z is fixed at -1.
            transform.localPosition = new Vector3(-Board.instance.BoardParent.sizeDelta.x / 2 + tileSize * (GetX() + 0.5f), -Board.instance.BoardParent.sizeDelta.y / 2 + tileSize * (GetY() + 0.5f), -1);
            transform.localScale = Vector3.one * tileSize;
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

        /// <summary>
        /// A jail alone does not make a square busy; only a non-jail piece does.
        /// </summary>
        public bool IsFree()
        {
            return GetMainObject() == null;
        }

        public bool IsJail()
        {
            return ObjectsInTile.Exists(o => o.MainType == PlayObjectBaseLogic.PlayObjectType.JAIL);
        }

        public Vector3 GetPosition()
        {
            return transform.position;
        }

        /// <summary>
        /// Duplicate entries are ignored, but GameHandler is told the free state on every call.
        /// </summary>
        public void OnPlayObjectEnter(PlayObjectBaseLogic playObject)
        {
            if (!ObjectsInTile.Contains(playObject))
            {
                ObjectsInTile.Add(playObject);
            }
            GameHandler.instance.OnTileFree(this, IsFree());
        }

        public void OnPlayObjectExit(PlayObjectBaseLogic playObject)
        {
            ObjectsInTile.Remove(playObject);
            GameHandler.instance.OnTileFree(this, IsFree());
        }

        /// <summary>
        /// The first non-jail piece in entry order; null when the square holds only a jail or
        /// nothing.
        /// </summary>
        public PlayObjectBaseLogic GetMainObject()
        {
            return ObjectsInTile.Find(o => o.MainType != PlayObjectBaseLogic.PlayObjectType.JAIL);
        }

        public PlayObjectBaseLogic GetTouchableObject(bool userClicked)
        {
            return ObjectsInTile.Find(o => o.GetCanBeTouched());
        }

        /// <summary>
        /// Nothing falls out of a jailed square.
        /// </summary>
        public PlayObjectBaseLogic GetFallDownObject()
        {
            return IsJail() ? null : GetMainObject();
        }

        public bool CanUseForShuffle()
        {
            return IsExist() && GetTouchableObject(false) != null;
        }

        public void OnCantClick(CounterByReferance counter)
        {
            foreach (PlayObjectBaseLogic playObject in ObjectsInTile)
            {
                playObject.OnCantClick(counter);
            }
        }

        public void OnMoveToCenter(Vector3 center, CounterByReferance counter)
        {
            foreach (PlayObjectBaseLogic playObject in ObjectsInTile)
            {
                playObject.MoveToCenter(center, counter);
            }
        }

        /// <summary>
        /// Only the main piece gets the group size; jails and empty squares are left alone.
        /// </summary>
        public void ChangeCubeSign(int groupSize)
        {
            PlayObjectBaseLogic playObject = GetMainObject();
            if (playObject != null)
            {
                playObject.OnChangeCubeSign(groupSize);
            }
        }

        /// <summary>
        /// When several hits aim at this square, the one with the smallest delay wins and a tie
        /// keeps the earlier one; the return value says whether this data was taken.
        /// </summary>
        public bool SetDirectHitData(HitTreeData data, float delay)
        {
            if (pendingHitData == null || delay < pendingDelay)
            {
                pendingHitData = data;
                pendingDelay = delay;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The counter goes up now and comes down only after the hit is delivered, so callers can
        /// wait on it across the delay.
        /// </summary>
        public void ActHitTilesData(CounterByReferance counter)
        {
            counter.counter++;
            Action act = () =>
            {
                // The pending hit is copied and cleared before any OnHit call, so a hit set while
                // those calls run is stored fresh and not wiped afterwards.
                HitTreeData data = pendingHitData;
                bool jailed = IsJail();
                pendingHitData = null;
                pendingDelay = 0;
                // Walking backwards keeps the loop valid if a hit piece leaves the square during
                // OnHit through OnPlayObjectExit.
                for (int i = ObjectsInTile.Count - 1; i >= 0; i--)
                {
                    // On a jailed square only the jail is hit; the piece inside is shielded while
                    // the jail is there.
                    if (ObjectsInTile[i].GetCanBeHit() && (!jailed || ObjectsInTile[i].MainType == PlayObjectBaseLogic.PlayObjectType.JAIL))
                    {
                        ObjectsInTile[i].OnHit(data);
                    }
                }
                counter.counter--;
            };
            // In logic-only runs the delay is skipped and the hit lands at once.
            if (pendingDelay > 0 && !GameHandler.instance.OnlyLogic)
            {
                StartCoroutine(DelayAction(pendingDelay, act));
            }
            else
            {
                act();
            }
        }

        IEnumerator DelayAction(float delay, Action action)
        {
            yield return new WaitForSeconds(delay);
            action();
        }

        /// <summary>
        /// Counts the hittable objective pieces on this square and skips any piece already stamped
        /// with the current FakeHitCount. A piece seen again from another square or pass is
        /// therefore counted once per stamp.
        /// </summary>
        public int GetIsProgressObjectiveCompletion()
        {
            int progress = 0;
            foreach (PlayObjectBaseLogic playObject in ObjectsInTile)
            {
                if (playObject.MyFakeHitCount == PlayObjectBaseLogic.FakeHitCount)
                {
                    continue;
                }
                playObject.MyFakeHitCount = PlayObjectBaseLogic.FakeHitCount;
                if (playObject.GetCanBeHit() && LevelObjectives.instance.IsObjective(playObject))
                {
                    progress++;
                }
            }
            return progress;
        }
    }
}
