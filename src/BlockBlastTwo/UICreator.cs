using UnityEngine;

namespace BlockBlastTwo
{
    /// <summary>
    /// The bar prefabs the game puts at the canvas's edges; the game shares MatchThreeTwo's top
    /// bar (moves, score bar with stars, four objectives) and bottom bar (the boosters).
    /// </summary>
    public static class UICreator
    {
        public static GameObject GetTopBar()
        {
            return MatchThreeTwo.UICreator.GetTopBar();
        }

        public static GameObject GetBottomBar()
        {
            return MatchThreeTwo.UICreator.GetBottomBar();
        }
    }
}
