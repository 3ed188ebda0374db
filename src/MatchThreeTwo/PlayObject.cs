namespace MatchThreeTwo
{
    /// <summary>
    /// The older piece types, numbered as PlayObjectBaseLogic's so one converts to the other.
    /// </summary>
    public class PlayObject
    {
        public enum PlayObjectType
        {
            Non = 0,
            Bomb = 4,
            HorizontalRocket = 5,
            ColorTouch = 7
        }

        public enum PlayObjectColor
        {
            Non
        }
    }
}
