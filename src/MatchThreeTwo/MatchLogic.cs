using System.Collections.Generic;

namespace MatchThreeTwo
{
    /// <summary>
    /// Finds matches: groups of touching pieces of one colour, the lines of three or more in them
    /// and the shape they make (three, four, an L or T, or five), which decides the boost made.
    /// </summary>
    public static class MatchLogic
    {
        public static int RecursiveSearchCounter;

        /// <summary>
        /// Adds to result every tile joined to current through pieces that can match and have the
        /// colour of origin's piece.
        /// </summary>
        public static void FindNearTilesByColor(Tile origin, Tile current, List<Tile> result, int searchId, bool ignoreCreationAndMove)
        {
            PlayObjectBaseLogic first = origin.GetMainObject();
            PlayObjectBaseLogic piece = current.GetMainObject();
            if (first == null || piece == null || result.Contains(current) || !first.CanBeUsedForShapesMatch()
                || !piece.CanBeUsedForShapesMatch() || piece.SubType != first.SubType)
            {
                return;
            }
            result.Add(current);
            foreach (Tile neighbor in current.Neighbors)
            {
                FindNearTilesByColor(origin, neighbor, result, searchId, ignoreCreationAndMove);
            }
        }

        /// <summary>
        /// The matches through the starters, each tile in one match at most. On a player's move
        /// (ignoreCreationAndMove false) a boost the player moved fires on its own: the move's
        /// check passes it as the only starter and marks it hitByPlayerMove for the move's logic.
        /// </summary>
        public static List<MatchResult> GetShapesMatchResults(List<Tile> starterCandidates, List<Tile> group, bool ignoreCreationAndMove)
        {
            List<MatchResult> results = new List<MatchResult>();
            List<Tile> used = new List<Tile>();
            foreach (Tile starter in starterCandidates)
            {
                if (!group.Contains(starter) || used.Contains(starter))
                {
                    continue;
                }
                MatchResult result = GetShape(starter, group, used);
                PlayObjectBaseLogic piece = starter.GetMainObject();
                if (result == null && !ignoreCreationAndMove && piece != null && piece.GetIsOneTileSwitchBoost()
                    && (starterCandidates.Count == 1 || piece.hitByPlayerMove))
                {
                    piece.hitByPlayerMove = true;
                    result = new MatchResult { starter = starter };
                }
                if (result != null)
                {
                    used.Add(starter);
                    used.AddRange(result.members);
                    results.Add(result);
                }
            }
            return results;
        }

        /// <summary>
        /// A line of three among the candidates through one of the starters, or null.
        /// </summary>
        public static MatchResult GetMatchThree(List<Tile> starters, List<Tile> candidates)
        {
            foreach (Tile starter in starters)
            {
                MatchResult result = GetShape(starter, candidates, new List<Tile>());
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// The lines of three or more through the starter, with the crossing lines of their
        /// tiles: five in a line makes a colour bomb, crossing lines a bomb, four a missile along
        /// the line.
        /// </summary>
        static MatchResult GetShape(Tile starter, List<Tile> group, List<Tile> used)
        {
            List<Tile> horizontal = Line(starter, 1, 0, group, used);
            List<Tile> vertical = Line(starter, 0, 1, group, used);
            List<Tile> shape = new List<Tile>();
            int longest = 0;
            bool crossed = false;
            foreach (List<Tile> line in new[] { horizontal, vertical })
            {
                if (line.Count < 3)
                {
                    continue;
                }
                AddNew(shape, line);
                longest = System.Math.Max(longest, line.Count);
                foreach (Tile tile in line)
                {
                    List<Tile> arm = line == horizontal ? Line(tile, 0, 1, group, used) : Line(tile, 1, 0, group, used);
                    if (arm.Count >= 3)
                    {
                        crossed = true;
                        longest = System.Math.Max(longest, arm.Count);
                        AddNew(shape, arm);
                    }
                }
            }
            if (shape.Count == 0)
            {
                return null;
            }
            shape.Remove(starter);
            MatchResult result = new MatchResult { starter = starter, members = shape };
            result.matchType = longest >= 5 ? MatchResult.ResultType.Five : crossed ? MatchResult.ResultType.LT
                : longest == 4 ? MatchResult.ResultType.Four : MatchResult.ResultType.Three;
            result.changeSub = starter.GetMainObject().SubType;
            switch (result.matchType)
            {
                case MatchResult.ResultType.Five:
                    result.changeMain = PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY;
                    result.changeSub = PlayObjectBaseLogic.PlayObjectColor.NON;
                    break;
                case MatchResult.ResultType.LT:
                    result.changeMain = PlayObjectBaseLogic.PlayObjectType.BOMB;
                    break;
                case MatchResult.ResultType.Four:
                    result.changeMain = horizontal.Count == 4 ? PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL : PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL;
                    break;
            }
            result.actionType = result.matchType == MatchResult.ResultType.Three ? MatchResult.EActionType.Destroy : MatchResult.EActionType.ChangeOnlyStarter;
            return result;
        }

        /// <summary>
        /// The unbroken run of group tiles through the tile along (dx, dy), in board order.
        /// </summary>
        static List<Tile> Line(Tile tile, int dx, int dy, List<Tile> group, List<Tile> used)
        {
            List<Tile> line = new List<Tile> { tile };
            for (int side = -1; side <= 1; side += 2)
            {
                for (int step = 1; ; step++)
                {
                    Tile next = Board.GetTile(tile.GetX() + dx * step * side, tile.GetY() + dy * step * side, false);
                    if (next == null || !group.Contains(next) || used.Contains(next))
                    {
                        break;
                    }
                    if (side < 0)
                    {
                        line.Insert(0, next);
                    }
                    else
                    {
                        line.Add(next);
                    }
                }
            }
            return line;
        }

        static void AddNew(List<Tile> list, List<Tile> tiles)
        {
            foreach (Tile tile in tiles)
            {
                if (!list.Contains(tile))
                {
                    list.Add(tile);
                }
            }
        }
    }
}
