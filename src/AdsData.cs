using System;

/// <summary>
/// One network's ad: its priority, how to show it and whether it is ready now.
/// </summary>
public class AdsData
{
    public int priority;
    public Action show;
    public Func<bool> isAvailable;

    public AdsData(int priority, Action show, Func<bool> isAvailable)
    {
        this.priority = priority;
        this.show = show;
        this.isAvailable = isAvailable;
    }
}
