using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The win panel's line about the crown event's progress.
/// </summary>
public class PrizesShower : MonoBehaviour, IManageStart
{
    public static PrizesShower instance;

    public Text CrownDeltaText;

    public int Priority()
    {
        return 0;
    }

    public void ManageStart()
    {
        instance = this;
        CrownDeltaText.text = string.Empty;
    }

    public void SetCrowndDelta(string text)
    {
        CrownDeltaText.text = text;
    }
}
