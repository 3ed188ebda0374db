using UnityEngine;

/// <summary>
/// Stacks the map's side buttons from the top, leaving no gap for the ones that are gone; the
/// special offer button goes once the offer was bought.
/// </summary>
public class MapUIPositioner : MonoBehaviour
{
    public static MapUIPositioner instance;

    public GameObject SpecialOfferButton;
    public Transform[] Buttons;
    public float Top = 800;
    public float Spacing = 180;

    void Awake()
    {
        instance = this;
    }

    public void Start()
    {
        if (PlayerPrefs.GetInt(Keys.SpecialOfferActive) == 1)
        {
            SpecialOfferButton.SetActive(false);
        }
        float y = Top;
        foreach (Transform button in Buttons)
        {
            if (button.gameObject.activeSelf)
            {
                button.localPosition = new Vector3(button.localPosition.x, y, 0);
                y -= Spacing;
            }
        }
    }
}
