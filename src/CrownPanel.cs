using UnityEngine.UI;

/// <summary>
/// The crown event's panel: the crowns won so far by first wins in a row.
/// </summary>
public class CrownPanel : MenuPanel, IManageStart
{
    public static CrownPanel instance;

    Text progressText;

    public int Priority()
    {
        return 0;
    }

    public void ManageStart()
    {
        instance = this;
        progressText = transform.Find("Text - Crowns").GetComponent<Text>();
        transform.Find("Button - Exit").GetComponent<Button>().onClick.AddListener(OnClickClosePanel);
    }

    public override void Show()
    {
        progressText.text = UnityEngine.Mathf.Min(3, EventStartLevelWithBoost.GetProgress()) + "/3";
        base.Show();
    }
}
