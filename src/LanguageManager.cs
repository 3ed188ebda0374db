/// <summary>
/// The game's texts; "$1" stands for a number filled in by the caller.
/// </summary>
public static class LanguageManager
{
    public const string YOU_NEED_MORE = "$1 more levels to the crown!";
}
