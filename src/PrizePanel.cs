using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the prizes just won, with their sprites and names, and a close button.
/// </summary>
public class PrizePanel : MonoBehaviour, IManageStart
{
    public static PrizePanel instance;

    public Image[] Images;
    public Text[] Texts;

    public int Priority()
    {
        return 0;
    }

    public void ManageStart()
    {
        instance = this;
    }
}
