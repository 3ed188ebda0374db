namespace BlockBlastTwo
{
    /// <summary>
    /// The bolts of a colour bomb, MatchThreeTwo's.
    /// </summary>
    public class ColorDestroyEffect : MatchThreeTwo.ColorDestroyEffect
    {
    }
}
