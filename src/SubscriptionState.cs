using UnityEngine;

/// <summary>
/// Whether a subscription product is active, as the store last confirmed it (kept in PlayerPrefs).
/// </summary>
public class SubscriptionState
{
    string id;

    public static SubscriptionState Load(string id)
    {
        return new SubscriptionState { id = id };
    }

    public bool GetIsActive()
    {
        return PlayerPrefs.GetInt("subact" + id) == 1;
    }
}
