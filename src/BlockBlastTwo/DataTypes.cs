using System;
using System.Collections.Generic;
using UnityEngine;

namespace BlockBlastTwo
{
    /// <summary>
    /// One board cell of a level file: where it is, whether it exists, and the pieces on it.
    /// </summary>
    public class TileData
    {
        public int X;
        public int Y;
        public bool Exist;
        public int MainPlayObject;
        public int FrontPlayObject;
    }

    /// <summary>
    /// Result of a level, passed to GameOverPanel.
    /// </summary>
    public class GameOverData
    {
        public bool win;
        public bool reward;
        public int score;
        public bool boughtMoves;
        public bool boughtCoins;
        public bool useBooster;
        public int movesUsed;
        public int trysToWin;
    }

    /// <summary>
    /// The older piece types, numbered as PlayObjectBaseLogic's so one converts to the other.
    /// </summary>
    public class PlayObject
    {
        public enum PlayObjectType
        {
            Non = 0,
            Normal = 1,
            MISSLE_HORIZONTAL = 2,
            Bomb = 4,
            COLOR_DESTROY = 5
        }

        public enum PlayObjectColor
        {
            Non
        }
    }

    /// <summary>
    /// A piece type with its colour.
    /// </summary>
    public class MainAndSub
    {
        public PlayObjectBaseLogic.PlayObjectType Main;
        public PlayObjectBaseLogic.PlayObjectColor Sub;
    }

    /// <summary>
    /// A level objective: how many pieces of a type to clear or collect. A type above 10000 means
    /// cubes of colour type - 10000.
    /// </summary>
    public class ObjectiveData
    {
        public int type;
        public int count;
    }

    /// <summary>
    /// A listener told of every destroyed piece; higher priorities hear first.
    /// </summary>
    public class PlayobjectDestroyedEvent
    {
        public int priority;
        public Action<PlayObjectBaseLogic> action;

        public int getPriotiy()
        {
            return priority;
        }
    }

    /// <summary>
    /// The boosts chosen on the map for the next level.
    /// </summary>
    public class StartGameBoostData
    {
        public int Count;
    }

    /// <summary>
    /// What a hit lands on: a tile and the piece that was its main piece when the hit was planned.
    /// </summary>
    public class HitData
    {
        public Tile tile;
        public PlayObjectBaseLogic playObject;
    }

    /// <summary>
    /// The planned hits of one destroy step as a tree: the hit tiles are the root's children, and
    /// each tile whose piece reaches further (a boost) has the tiles it reaches as children, each
    /// later by its distance. A tile spreads again only when reached sooner than before.
    /// </summary>
    public class HitTreeData
    {
        public const float DelayPerTile = 0.05f;

        public HitTreeData parent;
        public List<HitTreeData> childrens = new List<HitTreeData>();
        public HitData hitData;
        float delay;

        public float GetDelay()
        {
            return delay;
        }

        public static void CreateWithList(HitTreeData root, List<Tile> tiles, bool forceBoost)
        {
            List<HitTreeData> added = new List<HitTreeData>();
            foreach (Tile tile in tiles)
            {
                added.Add(root.AddChild(tile, 0));
            }
            Dictionary<Tile, float> spreadAt = new Dictionary<Tile, float>();
            foreach (HitTreeData child in added)
            {
                child.Spread(spreadAt);
            }
        }

        HitTreeData AddChild(Tile tile, float childDelay)
        {
            HitTreeData child = new HitTreeData { parent = this, delay = childDelay };
            child.hitData = new HitData { tile = tile, playObject = tile.GetMainObject() };
            childrens.Add(child);
            return child;
        }

        void Spread(Dictionary<Tile, float> spreadAt)
        {
            Tile tile = hitData.tile;
            float earlier;
            if (hitData.playObject == null || (spreadAt.TryGetValue(tile, out earlier) && earlier <= delay))
            {
                return;
            }
            spreadAt[tile] = delay;
            foreach (Tile target in hitData.playObject.GetHitableTiles())
            {
                if (target == tile)
                {
                    continue;
                }
                float distance = Vector2.Distance(new Vector2(target.GetX(), target.GetY()), new Vector2(tile.GetX(), tile.GetY()));
                AddChild(target, delay + distance * DelayPerTile).Spread(spreadAt);
            }
        }
    }
}
