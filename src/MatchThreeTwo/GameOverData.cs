/*
 * Plain record of a level's result, which GameHandler fills and passes to GameOverPanel.
 */
namespace MatchThreeTwo
{
    public class GameOverData{
        public bool win;
        public bool reward;
        public int score;
        public bool boughtMoves;
        public bool boughtCoins;
        public int movesUsed;
        public int trysToWin;
    }
}
