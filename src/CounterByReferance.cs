/// <summary>
/// A count of pending work shared by reference: whoever is handed one may raise it and must lower
/// it again, and whoever waits on it goes on once it is back at zero.
/// </summary>
public class CounterByReferance
{
    public int counter;

    public bool IsFinish()
    {
        return counter <= 0;
    }
}
