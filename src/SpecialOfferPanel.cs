using UnityEngine.UI;

/// <summary>
/// The starter-bundle offer: buying it buys the shop's first bundle.
/// </summary>
public class SpecialOfferPanel : MenuPanel, IManageStart
{
    public static SpecialOfferPanel instance;

    public int Priority()
    {
        return 0;
    }

    public void ManageStart()
    {
        instance = this;
        transform.Find("Button - Exit").GetComponent<Button>().onClick.AddListener(OnClickClosePanel);
        transform.Find("Button - Buy").GetComponent<Button>().onClick.AddListener(() => IAPPanel.instance.OnClickSpecialOffer(1));
    }
}
