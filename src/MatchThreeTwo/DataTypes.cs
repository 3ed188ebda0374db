using System;
using System.Collections.Generic;
using UnityEngine;

namespace MatchThreeTwo
{
    /// <summary>
    /// One step of a piece's fall animation: a move to a position, or a wait for one round.
    /// </summary>
    public class PlayObjectMovePhase
    {
        public enum ActionType { hide, move }
        public ActionType type;
        public Vector3 pos;
    }

    /// <summary>
    /// Two pieces that a shuffle swaps.
    /// </summary>
    public class ShuffleReferance
    {
        public PlayObjectBaseLogic A;
        public PlayObjectBaseLogic B;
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
    /// A level objective: how many pieces of a type to clear. A type above 10000 means normal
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
    /// A possible move: the piece to move into the tile at center to match the members.
    /// </summary>
    public class Hint
    {
        public Tile center;
        public Tile move;
        public List<Tile> members;

        public Hint(Tile center, Tile move, List<Tile> members)
        {
            this.center = center;
            this.move = move;
            this.members = members;
        }
    }

    /// <summary>
    /// A match found on the board: its starter tile, the other tiles, its shape and, for shapes
    /// larger than three, the boost made on the starter.
    /// </summary>
    public class MatchResult
    {
        public enum EActionType { Destroy, ChangeOnlyStarter }
        public enum ResultType { Three, Four, LT, Five }

        public Tile starter;
        public List<Tile> members = new List<Tile>();
        public EActionType actionType;
        public ResultType matchType;
        public PlayObjectBaseLogic.PlayObjectType changeMain;
        public PlayObjectBaseLogic.PlayObjectColor changeSub;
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
    /// each tile whose pieces reach further (boosts) has the tiles it reaches as children, each
    /// later by its distance. A tile is reached only by its fastest path.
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
            foreach (HitTreeData child in added)
            {
                child.Spread();
            }
        }

        HitTreeData AddChild(Tile tile, float childDelay)
        {
            HitTreeData child = new HitTreeData { parent = this, delay = childDelay };
            child.hitData = new HitData { tile = tile, playObject = tile.GetMainObject() };
            childrens.Add(child);
            return child;
        }

        void Spread()
        {
            Tile tile = hitData.tile;
            foreach (Tile target in tile.GetHitableTiles(delay))
            {
                if (target == tile)
                {
                    continue;
                }
                float distance = Vector2.Distance(new Vector2(target.GetX(), target.GetY()), new Vector2(tile.GetX(), tile.GetY()));
                AddChild(target, delay + distance * DelayPerTile).Spread();
            }
        }
    }
}
