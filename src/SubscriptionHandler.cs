/// <summary>
/// The subscription offer panel the shop opens.
/// </summary>
public class SubscriptionHandler : MenuPanel, IManageStart
{
    public static SubscriptionHandler instance;

    public int Priority()
    {
        return 0;
    }

    public void ManageStart()
    {
        instance = this;
        transform.Find("Button - Exit").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(OnClickClosePanel);
    }
}
