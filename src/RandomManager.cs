/// <summary>
/// The games' own random numbers from a seed, so a level deals the same pieces each time it
/// starts.
/// </summary>
public static class RandomManager
{
    static System.Random random = new System.Random(0);
    static int rangeMin;
    static int rangeMax = 10000;

    /// <summary>
    /// Draws come from [min, max) of a generator seeded with seed.
    /// </summary>
    public static void Init(int min, int max, int seed)
    {
        rangeMin = min;
        rangeMax = max;
        random = new System.Random(seed);
    }

    /// <summary>
    /// A number from min up to, not including, maxExclusive.
    /// </summary>
    public static int GetRandom(int min, int maxExclusive)
    {
        if (maxExclusive <= min)
        {
            return min;
        }
        return min + (random.Next(rangeMin, rangeMax) - rangeMin) % (maxExclusive - min);
    }
}
