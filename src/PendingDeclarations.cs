// Placeholder until issue 7 brings EventStartLevelWithBoost.cs in; removed then.
public static class EventStartLevelWithBoost
{
    public static void AddProgress(int level) { }
    public static void ResetProgress() { }
}
