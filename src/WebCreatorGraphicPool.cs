using UnityEngine;

/// <summary>
/// The web level creator's board colours: the two checker colours and the border colour.
/// </summary>
public class WebCreatorGraphicPool : MonoBehaviour
{
    public static WebCreatorGraphicPool instance;
    public Color[] TileColors;
    public Color BoarderColor;

    void Awake()
    {
        instance = this;
    }
}
