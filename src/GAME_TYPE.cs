/// <summary>
/// Whether the level being played belongs to the normal map or to an event.
/// </summary>
public enum GAME_TYPE
{
    NORMAL,
    EVENT
}
