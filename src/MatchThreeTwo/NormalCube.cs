namespace MatchThreeTwo
{
    /// <summary>
    /// The graphic of a cube.
    /// </summary>
    public class NormalCube : PlayObjectBaseUI
    {
    }
}
