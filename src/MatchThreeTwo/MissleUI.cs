namespace MatchThreeTwo
{
    /// <summary>
    /// The graphic of a missile.
    /// </summary>
    public class MissleUI : PlayObjectBaseUI
    {
    }
}
