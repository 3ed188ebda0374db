/*
 * Holds the rules of one board piece, kept apart from its graphic, which is made only when the
 * game shows graphics. A piece sits on at most one Tile, set through SetTile so both tiles hear of
 * the move; GetHitableTiles gives the area a hit on it reaches, and OnHit or CollectAtBottom
 * destroy it, scoring and notifying objectives. Destroy is guarded to run once, and it removes the
 * toy's fall-down callback that the constructor adds. The remaining methods start animations on
 * the graphic and return at once when it is absent.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BlockBlastTwo
{
    /// <summary>
    /// The logic of one piece: a cube of a colour, a boost (a missile clears its row or column, a
    /// bomb the 3x3 around it, a colour bomb every cube of its colour and the boosts it made) or a
    /// toy, which no hit breaks and which is collected when it reaches the bottom, or a jail, which
    /// holds the cube under it until a hit on its tile breaks it.
    /// </summary>
    public class PlayObjectBaseLogic
    {
        public enum PlayObjectType { NON, NORMAL_CUBE, MISSLE_HORIZONTAL, MISSLE_VERTICAL, BOMB, COLOR_DESTROY, TOY, JAIL }
        public enum PlayObjectColor { NON, RED, GREEN, BLUE, YELLOW, PURPLE }

        public static int FakeHitCount;
        public int MyFakeHitCount;
        public bool disableBreakEffect;
        public bool fillConsumed;
        public PlayObjectBaseLogic flagForColorDestroy;

        public PlayObjectType MainType { get; private set; }
        public PlayObjectColor SubType { get; set; }
        public Tile CurrentTile { get; private set; }

        PlayObjectBaseUI ui;
        bool effectDisabled;
        bool destroyed;

        public PlayObjectBaseLogic(PlayObjectType type, PlayObjectColor color)
        {
            MainType = type;
            SubType = color;
            if (type == PlayObjectType.TOY)
            {
                // A toy registers a callback keyed by itself, run when falling finishes, to
                // collect it on the bottom row; Destroy removes it.
                GameHandler.instance.OnFallDownFinish[this] = CollectAtBottom;
            }
        }

        bool IsMissle => MainType == PlayObjectType.MISSLE_HORIZONTAL || MainType == PlayObjectType.MISSLE_VERTICAL;

        public bool GetIsBoost()
        {
            return IsMissle || MainType == PlayObjectType.BOMB || MainType == PlayObjectType.COLOR_DESTROY;
        }

        public bool GetCanBeTouched()
        {
            return MainType == PlayObjectType.NORMAL_CUBE || GetIsBoost();
        }

        public bool GetCanBeHit()
        {
            return MainType != PlayObjectType.TOY;
        }

        public List<Tile> GetHitableTiles()
        {
            if (CurrentTile == null)
            {
                return new List<Tile>();
            }
            if (effectDisabled)
            {
                // A boost whose effect was disabled hits only its own tile.
                return new List<Tile> { CurrentTile };
            }
            switch (MainType)
            {
                case PlayObjectType.MISSLE_HORIZONTAL:
                    // A horizontal missile takes every tile with its Y, a vertical one every tile
                    // with its X.
                    return Board.instance.GetRowY(CurrentTile.GetY(), 0);
                case PlayObjectType.MISSLE_VERTICAL:
                    return Board.instance.GetRowX(CurrentTile.GetX(), 0);
                case PlayObjectType.BOMB:
                    return Board.instance.GetAroundTiles(CurrentTile, 1);
                case PlayObjectType.COLOR_DESTROY:
                    List<Tile> tiles = Board.instance.GetTilesOfColor(SubType, false);
                    // Besides every cube of its colour, a colour bomb reaches pieces flagged with
                    // this bomb; its own tile goes first in the list.
                    tiles.AddRange(Board.instance.GetAllTiles().FindAll(t => t.GetMainObject() != null && t.GetMainObject().flagForColorDestroy == this));
                    tiles.Insert(0, CurrentTile);
                    return tiles;
                default:
                    return new List<Tile> { CurrentTile };
            }
        }

        public void OnHit(HitTreeData data)
        {
            // The effect is skipped when running logic-only or when the boost's effect was
            // disabled.
            if (GetIsBoost() && !effectDisabled && !GameHandler.instance.OnlyLogic)
            {
                ShowBoostEffect();
            }
            // A hit always destroys the piece, scored and counted toward objectives.
            Destroy(false, disableBreakEffect);
        }

        void ShowBoostEffect()
        {
            Vector3 position = CurrentTile.GetPosition();
            switch (MainType)
            {
                case PlayObjectType.MISSLE_HORIZONTAL:
                case PlayObjectType.MISSLE_VERTICAL:
                    GameObject rocket = MainType == PlayObjectType.MISSLE_HORIZONTAL ? ReferanceHandler.instance.HorizontalRocketEffect : ReferanceHandler.instance.VerticalRocketEffect;
                    GameObject effect = ReferanceHandler.Get(rocket);
                    effect.transform.position = position;
                    effect.SetActive(true);
                    Audio.instance.playSound("BlockBlast-Rocket", 0.05f);
                    break;
                case PlayObjectType.BOMB:
                    ShockWaveCamera.instance.RunEffect(position, 1);
                    Audio.instance.playSound("BlockBlast-Bomb", 0.05f);
                    break;
                default:
                    // Reached for the colour bomb, which draws a beam from itself to every tile it
                    // hits.
                    foreach (Tile tile in GetHitableTiles())
                    {
                        ColorDestroyEffect.Show(position, tile.GetPosition());
                    }
                    Audio.instance.playSound("BlockBlast2-2ColorDestroy", 0.05f);
                    break;
            }
        }

        int GetScore()
        {
            // A cube scores 20, a boost 50, any other piece such as a toy or jail 100.
            return MainType == PlayObjectType.NORMAL_CUBE ? 20 : GetIsBoost() ? 50 : 100;
        }

        public void DestroySelfDisableEffect(bool removeNow, bool noEffect)
        {
            // Removing now is silent, with no score and no objective; otherwise the piece stays
            // and only loses its area and, if asked, its break effect.
            if (removeNow)
            {
                Destroy(true, noEffect);
                return;
            }
            effectDisabled = true;
            disableBreakEffect = noEffect;
        }

        void Destroy(bool silent, bool noEffect)
        {
            // A second call, such as a hit after collection, does nothing.
            if (destroyed)
            {
                return;
            }
            destroyed = true;
            if (!silent && CurrentTile != null)
            {
                // Only a non-silent destroy of a piece still on a tile scores and raises the
                // destroyed event.
                GameHandler.instance.OnScoreMade(CurrentTile.GetPosition(), GetScore(), false);
                GameHandler.instance.OnPlayobjectDestroyed(this);
            }
            GameHandler.instance.OnFallDownFinish.Remove(this);
            SetTile(null);
            if (ui != null)
            {
                ui.Remove(noEffect);
            }
        }

        public void SetTile(Tile tile)
        {
            Tile old = CurrentTile;
            // CurrentTile is updated before the exit and enter callbacks, so both tiles see the
            // new value.
            CurrentTile = tile;
            if (old != null)
            {
                old.OnPlayObjectExit(this);
            }
            if (tile != null)
            {
                tile.OnPlayObjectEnter(this);
            }
        }

        bool CollectAtBottom(CounterByReferance counter, bool ignoreCreationAndMove, List<Tile> tiles)
        {
            // Returns false unless the toy sits on a bottom spot; otherwise its tile is added to
            // the list and it is destroyed with score.
            if (CurrentTile == null || !CurrentTile.IsBottomSpot)
            {
                return false;
            }
            tiles.Add(CurrentTile);
            Destroy(false, false);
            return true;
        }

        public void OnMoveDownFinish(List<Vector2Int> path, int genKey, bool isNew, CounterByReferance counter)
        {
            if (GameHandler.instance.OnlyLogic)
            {
                return;
            }
            if (ui == null)
            {
                CreatePlayObjectUI().OnCreate(this);
                ui.Init();
            }
            Vector3 to = GraphicHelper.GetPositionInBoardLocal(CurrentTile.GetX(), CurrentTile.GetY());
            // A new piece starts genKey minus path length tiles above the first path cell; with
            // tiles 100 units, genKey 5 and a path of 3 it starts 200 units above. An existing
            // piece falls from where its graphic is.
            Vector3 from = isNew ? GraphicHelper.GetPositionInBoardLocal(path[0].x, path[0].y) + Vector3.up * Board.instance.GetTileSize() * (genKey - path.Count) : ui.transform.localPosition;
            ui.StartCoroutine(ui.FallTo(from, to, counter));
        }

        public PlayObjectBaseUI GetUI()
        {
            return ui;
        }

        public PlayObjectBaseUI CreatePlayObjectUI()
        {
            GameObject graphic = new GameObject(MainType.ToString());
            graphic.transform.SetParent(Board.instance.BoardParent, false);
            ui = graphic.AddComponent<PlayObjectBaseUI>();
            ui.MainSprite = graphic.AddComponent<SpriteRenderer>();
            return ui;
        }

        public void OnShowCreationEffect(CounterByReferance counter)
        {
            if (GameHandler.instance.OnlyLogic)
            {
                return;
            }
            if (ui == null)
            {
                CreatePlayObjectUI().OnCreate(this);
                ui.Init();
            }
            // When this piece came from a colour bomb still on the board, a beam is drawn from
            // that bomb to it.
            if (flagForColorDestroy != null && flagForColorDestroy.CurrentTile != null)
            {
                ColorDestroyEffect.Show(flagForColorDestroy.CurrentTile.GetPosition(), CurrentTile.GetPosition());
            }
            ui.StartCoroutine(ui.Appear(counter));
        }

        public void OnBoostCombineEffect(bool isClickedTile)
        {
            if (ui != null)
            {
                // The clicked tile's boost swells to 1.4 times, the others to 1.2.
                ui.StartCoroutine(ui.Pulse(isClickedTile ? 1.4f : 1.2f, new CounterByReferance()));
            }
        }

        public void MoveToCenter(Vector3 center, CounterByReferance counter)
        {
            if (ui != null && ui.gameObject.activeInHierarchy)
            {
                ui.StartCoroutine(ui.MoveTo(center, 0.12f, counter));
            }
        }

        public void OnCantClick(CounterByReferance counter)
        {
            if (ui != null && ui.gameObject.activeInHierarchy)
            {
                ui.StartCoroutine(ui.Shake(counter));
            }
        }

        public void OnChangeCubeSign(int groupSize)
        {
            if (ui == null || MainType != PlayObjectType.NORMAL_CUBE)
            {
                return;
            }
            // Group size picks the sign: 9 or more a colour bomb, 7 or 8 a bomb, 5 or 6 a missile,
            // fewer none; only cubes with a graphic get one.
            PlayObjectType sign = groupSize >= 9 ? PlayObjectType.COLOR_DESTROY : groupSize >= 7 ? PlayObjectType.BOMB : groupSize >= 5 ? PlayObjectType.MISSLE_HORIZONTAL : PlayObjectType.NON;
            ui.SetSign(sign);
        }
    }
}
