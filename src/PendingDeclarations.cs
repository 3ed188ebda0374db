// Placeholder until issue 5 brings its files in; removed then.
public static class EventStarLeague
{
    public static void SendStarDelta(int delta) { }
}

public static class EventStarLeagueMapButton
{
    public static int STAR_DELTA;
}

public static class EventStartLevelWithBoost
{
    public static void AddProgress(int level) { }
    public static void ResetProgress() { }
}
