/// <summary>
/// The hill event's record of the stars the last win added to the player's best.
/// </summary>
public static class EventHillManager
{
    public static int LastWinStarsDelta;
}
