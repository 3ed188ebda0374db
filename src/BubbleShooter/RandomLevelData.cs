namespace BubbleShooter
{
    /// <summary>
    /// One level's recipe for the random level generator: up to three element ids with their percents,
    /// and whether to add boosts.
    /// </summary>
    public class RandomLevelData
    {
        public int elementAId;
        public int elementAPrecent;
        public int elementBId;
        public int elementBPrecent;
        public int elementCId;
        public int elementCPrecent;
        public bool createBoosts;
        public int boostsPrecent;

        public RandomLevelData Copy()
        {
            return (RandomLevelData)MemberwiseClone();
        }
    }
}
