using System.Collections.Generic;
using UnityEngine;

namespace MatchThreeTwo
{
    /// <summary>
    /// The logic of one piece: where it is, how it falls, matches, is touched and hit, and what a
    /// hit does. Cubes match by colour and break their blocking neighbours; boosts reach other
    /// tiles (missiles a row or column, a bomb the 3x3 around it, a colour bomb every piece of a
    /// colour, a colour switch turns every cube of a colour into its own colour); a change-colour
    /// cube takes the next colour after each move; a box breaks from a neighbouring match of its
    /// colour; walls A to E take one to five hits; jail and chains lock the piece under them
    /// until their tile is hit (chains also from a neighbouring match); toys and helicopters fall
    /// and are collected at the bottom, and a helicopter can also be hit away.
    /// </summary>
    public class PlayObjectBaseLogic
    {
        public enum PlayObjectType
        {
            NON, NORMAL_CUBE, BOX, TOY, BOMB, MISSLE_HORIZONTAL, MISSLE_VERTICAL, COLOR_DESTROY, COLOR_SWITCH,
            CUBE_CHANGE_COLOR, WALL_A, WALL_B, WALL_C, WALL_D, WALL_E, JAIL, CHAINS, HELICOPTER
        }
        public enum PlayObjectColor { NON, RED, GREEN, BLUE, YELLOW, PURPLE, ORANGE }
        public enum CanBeHitTypes { NON, SAME_COLOR, ANY }

        public static int FakeHitCount;
        public int MyFakeHitCount;
        public bool hitByPlayerMove;
        public bool forceHitOnFinishMatch;
        public bool disableBreakEffect;
        public bool fillConsumed;
        public PlayObjectBaseLogic flagForColorDestroy;

        public PlayObjectType MainType { get; private set; }
        public PlayObjectColor SubType { get; set; }
        public PlayObjectColor HitSubType { get; set; }
        public Tile CurrentTile { get; private set; }

        PlayObjectBaseUI ui;
        bool effectDisabled;
        bool destroyed;
        int hitLogicCount = -1;
        Tile hitTile;
        int colorMoves;

        public PlayObjectBaseLogic(PlayObjectType type, PlayObjectColor color)
        {
            MainType = type;
            SubType = color;
            if (type == PlayObjectType.CUBE_CHANGE_COLOR)
            {
                colorMoves = GameHandler.instance.MovesUsed;
                GameHandler.instance.OnMoveFinishEvent += ChangeColor;
            }
            if (IsItem)
            {
                GameHandler.instance.OnFallDownFinish[this] = CollectAtBottom;
            }
        }

        bool IsCube => MainType == PlayObjectType.NORMAL_CUBE || MainType == PlayObjectType.CUBE_CHANGE_COLOR;
        bool IsWall => MainType >= PlayObjectType.WALL_A && MainType <= PlayObjectType.WALL_E;
        bool IsCover => MainType == PlayObjectType.JAIL || MainType == PlayObjectType.CHAINS;
        bool IsItem => MainType == PlayObjectType.TOY || MainType == PlayObjectType.HELICOPTER;
        bool IsMissle => MainType == PlayObjectType.MISSLE_HORIZONTAL || MainType == PlayObjectType.MISSLE_VERTICAL;

        public bool GetIsBoost()
        {
            return IsMissle || MainType == PlayObjectType.BOMB || MainType == PlayObjectType.COLOR_DESTROY || MainType == PlayObjectType.COLOR_SWITCH;
        }

        /// <summary>
        /// Boosts go off when swapped with any piece.
        /// </summary>
        public bool GetIsOneTileSwitchBoost()
        {
            return GetIsBoost();
        }

        /// <summary>
        /// Pieces with a colour: cubes and the boosts other than the colour bomb.
        /// </summary>
        public bool CanBeUsedForShapesMatch()
        {
            return IsCube || (GetIsBoost() && MainType != PlayObjectType.COLOR_DESTROY);
        }

        public bool GetIsMain() { return !IsCover; }
        public bool GetIsBlockTileTouch() { return IsCover; }
        public bool GetCanBeTouched() { return IsCube || GetIsBoost(); }
        public bool GetIsFallDown() { return !IsWall && !IsCover; }
        public bool GetIsBlockFallDown() { return IsWall || IsCover; }
        public bool GetIsFallDownVerticalOnly() { return IsItem; }
        public bool GetCanHitNeighbor() { return IsCube; }
        public bool GetIsBlockerEase() { return IsWall || IsCover || MainType == PlayObjectType.BOX; }

        public bool GetCanBeHitByNeighbor()
        {
            return IsWall || MainType == PlayObjectType.BOX || MainType == PlayObjectType.CHAINS || MainType == PlayObjectType.HELICOPTER;
        }

        /// <summary>
        /// A cover takes its tile's hit before the piece under it; a toy is never hit.
        /// </summary>
        public int GetDestroyPriority()
        {
            return IsCover ? 2 : MainType == PlayObjectType.TOY ? -1 : 1;
        }

        public int GetSpreadPriority()
        {
            return GetDestroyPriority();
        }

        public CanBeHitTypes GetCanBeHitType()
        {
            return MainType == PlayObjectType.TOY ? CanBeHitTypes.NON : MainType == PlayObjectType.BOX ? CanBeHitTypes.SAME_COLOR : CanBeHitTypes.ANY;
        }

        /// <summary>
        /// A same-colour piece takes a neighbour's hit only from a piece of its colour.
        /// </summary>
        public bool GetCanBeHit(HitTreeData data)
        {
            switch (GetCanBeHitType())
            {
                case CanBeHitTypes.NON:
                    return false;
                case CanBeHitTypes.SAME_COLOR:
                    HitData hit = data == null ? null : data.hitData;
                    return hit == null || hit.tile == CurrentTile || (hit.playObject != null && hit.playObject.SubType == SubType);
                default:
                    return true;
            }
        }

        /// <summary>
        /// A piece is hit at most once on a tile in each logic pass.
        /// </summary>
        public bool GetLogicHitCountOnTile(Tile tile)
        {
            return !(hitLogicCount == GameHandler.LogicCount && hitTile == tile);
        }

        public void SetLogicHitCountOnTile(Tile tile)
        {
            hitLogicCount = GameHandler.LogicCount;
            hitTile = tile;
        }

        /// <summary>
        /// The tiles a hit on this piece reaches, its own included. A colour bomb or switch with
        /// no colour to hit picks one on the board.
        /// </summary>
        public List<Tile> GetHitableTiles()
        {
            if (CurrentTile == null)
            {
                return new List<Tile>();
            }
            if (effectDisabled)
            {
                return new List<Tile> { CurrentTile };
            }
            List<Tile> tiles;
            switch (MainType)
            {
                case PlayObjectType.MISSLE_HORIZONTAL:
                    return Board.instance.GetRowY(CurrentTile.GetY());
                case PlayObjectType.MISSLE_VERTICAL:
                    return Board.instance.GetRowX(CurrentTile.GetX());
                case PlayObjectType.BOMB:
                    return Board.instance.GetAroundTiles(CurrentTile, 1);
                case PlayObjectType.COLOR_DESTROY:
                case PlayObjectType.COLOR_SWITCH:
                    for (int i = 0; i < 20 && (HitSubType == PlayObjectColor.NON || (HitSubType == SubType && MainType == PlayObjectType.COLOR_SWITCH)); i++)
                    {
                        HitSubType = GameHandler.instance.GetRandomColorExsiting();
                    }
                    tiles = Board.instance.GetTilesOfColor(HitSubType, null);
                    if (MainType == PlayObjectType.COLOR_SWITCH)
                    {
                        tiles.RemoveAll(t => t == CurrentTile);
                    }
                    tiles.Insert(0, CurrentTile);
                    return tiles;
                default:
                    return new List<Tile> { CurrentTile };
            }
        }

        public void PreOnHit(HitTreeData data, CounterByReferance counter)
        {
        }

        /// <summary>
        /// A cube hit through a colour switch takes the switch's colour and so changes its tile;
        /// a wall above A loses a layer; anything else is destroyed, a boost with its effect.
        /// </summary>
        public void OnHit(HitTreeData data, CounterByReferance counter, bool ignoreCreation)
        {
            PlayObjectBaseLogic hitter = data != null && data.parent != null && data.parent.hitData != null ? data.parent.hitData.playObject : null;
            if (IsCube && hitter != null && hitter != this && hitter.MainType == PlayObjectType.COLOR_SWITCH)
            {
                SubType = hitter.SubType;
                SetGraphic();
                GameHandler.instance.OnTileChanged(CurrentTile);
                return;
            }
            if (IsWall && MainType != PlayObjectType.WALL_A)
            {
                MainType--;
                SetGraphic();
                GameHandler.instance.OnScoreMade(CurrentTile.GetPosition(), GetScore(), false);
                return;
            }
            if (GetIsBoost() && !effectDisabled && !GameHandler.instance.OnlyLogic)
            {
                ShowBoostEffect();
            }
            Destroy(false, disableBreakEffect);
        }

        void ShowBoostEffect()
        {
            Vector3 position = CurrentTile.GetPosition();
            switch (MainType)
            {
                case PlayObjectType.MISSLE_HORIZONTAL:
                case PlayObjectType.MISSLE_VERTICAL:
                    ReferanceHandler.Get(ReferanceHandler.instance.RocketEffect).GetComponent<StripesEffect>()
                        .RunEffect(position, MainType == PlayObjectType.MISSLE_VERTICAL, new CounterByReferance(), Color.yellow, Color.white);
                    Audio.instance.playSound("Match3_stripes", 0.25f);
                    break;
                case PlayObjectType.BOMB:
                    ShockWaveCamera.instance.RunEffect(position, 1);
                    Audio.instance.playSound("BlockBlast-Bomb", 0.05f);
                    break;
                default:
                    foreach (Tile tile in Board.instance.GetTilesOfColor(HitSubType, null))
                    {
                        ColorDestroyEffect.Show(position, tile.GetPosition());
                    }
                    Audio.instance.playSound("BlockBlast2-2ColorDestroy", 0.05f);
                    break;
            }
        }

        int GetScore()
        {
            return IsCube ? 20 : GetIsBoost() ? 50 : 30;
        }

        /// <summary>
        /// With removeNow the piece leaves at once, scoring nothing; else it stays until hit and
        /// then goes without its boost effect. noEffect skips the break effect.
        /// </summary>
        public void DestroySelfDisableEffect(bool removeNow, bool noEffect)
        {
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
            if (destroyed)
            {
                return;
            }
            destroyed = true;
            if (!silent && CurrentTile != null)
            {
                GameHandler.instance.OnScoreMade(CurrentTile.GetPosition(), GetScore(), false);
                GameHandler.instance.OnPlayobjectDestroyed(this);
            }
            GameHandler.instance.OnMoveFinishEvent -= ChangeColor;
            GameHandler.instance.OnFallDownFinish.Remove(this);
            SetTile(null);
            if (ui != null)
            {
                ui.Remove(noEffect);
            }
        }

        /// <summary>
        /// Leaves the old tile, then enters the new one; the tiles report the change.
        /// </summary>
        public void SetTile(Tile tile)
        {
            Tile old = CurrentTile;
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

        /// <summary>
        /// After each move the cube takes the next colour that makes no line with its neighbours.
        /// </summary>
        void ChangeColor()
        {
            if (CurrentTile == null || GameHandler.instance.MovesUsed == colorMoves)
            {
                return;
            }
            colorMoves = GameHandler.instance.MovesUsed;
            PlayObjectColor start = SubType;
            int colors = GameHandler.instance.MaxColor;
            for (int i = 1; i < colors; i++)
            {
                SubType = (PlayObjectColor)(((int)start - 1 + i) % colors + 1);
                if (!MakesLine())
                {
                    SetGraphic();
                    return;
                }
            }
            SubType = start;
        }

        bool MakesLine()
        {
            if (CurrentTile.IsMatchThree() != null)
            {
                return true;
            }
            foreach (Tile neighbor in CurrentTile.Neighbors)
            {
                if (neighbor.IsMatchThree() != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A toy or helicopter on the bottom row is collected once the board settles; its tile
        /// then refills in another pass.
        /// </summary>
        bool CollectAtBottom(CounterByReferance counter, bool ignoreCreationAndMove, List<Tile> tiles)
        {
            if (CurrentTile == null || !CurrentTile.IsBottomSpot)
            {
                return false;
            }
            tiles.Add(CurrentTile);
            Destroy(false, false);
            return true;
        }

        public void OnMoveDownFinish()
        {
            hitByPlayerMove = false;
        }

        public PlayObjectBaseUI GetUI()
        {
            return ui;
        }

        public PlayObjectBaseUI CreatePlayObjectUI()
        {
            GameObject graphic = new GameObject(MainType.ToString());
            graphic.transform.SetParent(Board.instance.BoardParent, false);
            ui = IsCube ? graphic.AddComponent<NormalCube>() : IsMissle ? graphic.AddComponent<MissleUI>() : graphic.AddComponent<PlayObjectBaseUI>();
            ui.MainSprite = graphic.AddComponent<SpriteRenderer>();
            return ui;
        }

        void SetGraphic()
        {
            if (ui != null)
            {
                ui.SetGraphic();
            }
        }

        /// <summary>
        /// Shows the piece appearing on its tile; a piece made by a colour bomb shows the bolt
        /// from it.
        /// </summary>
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
                ui.StartCoroutine(ui.Pulse(isClickedTile ? 1.4f : 1.2f, new CounterByReferance()));
            }
        }

        public void MoveToCenter(Vector3 center, CounterByReferance counter, bool userSwipe)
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
                ui.StartCoroutine(ui.Pulse(0.9f, counter));
            }
        }

        /// <summary>
        /// A hit from the tile reaches this piece later by its distance.
        /// </summary>
        public float GetUIHitDelay(Tile tile, List<Tile> hitableTiles)
        {
            return Vector2.Distance(new Vector2(tile.GetX(), tile.GetY()), new Vector2(CurrentTile.GetX(), CurrentTile.GetY())) * HitTreeData.DelayPerTile;
        }

        public void OnChangeCubeSign(int nearMatchColorsCount)
        {
        }
    }
}
