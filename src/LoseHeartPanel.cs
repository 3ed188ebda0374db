/*
 * Shows a slide-in panel whose action button runs a callback supplied by the caller, reached
 * through the static instance set in ManageStart. ShowWitchAction stores the callback, the button
 * label and an optional panel to return to, then slides in. The action button runs the callback
 * unless no lives are left and the fill flag is set; then FillHeartsPanel opens with ActOnClick as
 * its action, so the check runs again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LoseHeartPanel : MenuPanel, IManageStart
{
    public static LoseHeartPanel instance;
    Action action;

	public Text ButtonText;

	#region IManage
	public int Priority()
	{
		return 0;
	}

	public void ManageStart()
	{
		Startt();
	}
	#endregion

	public override string ToString()
	{
		return gameObject.name;
	}
	
	private void Startt()
	{
		instance = this;
		SetReferance();
	}
    bool referance = false;
    /// <summary>
    /// Runs once per panel; the flag stops buttons gaining a second listener on repeat calls.
    /// </summary>
    private void SetReferance()
    {
        if (referance)
            return;
        referance = true;
        Transform[] allChildren = GetComponentsInChildren<Transform>(true);

        foreach (var child in allChildren)
        {
			if (child.name.Equals("Text - Button")   )
			{
				ButtonText = child.GetComponent<Text>();
			}

			if (child.name.Equals("Button - Exit"))        {
                child.GetComponent<Button>().onClick.RemoveAllListeners();
            }            if (child.name.Equals("Button - Exit"))            {                child.GetComponent<Button>().onClick.AddListener(() => OnClickClosePanel());            }            if (child.name.Equals("Button - Act"))        {
                child.GetComponent<Button>().onClick.RemoveAllListeners();
            }            if (child.name.Equals("Button - Act"))            {                child.GetComponent<Button>().onClick.AddListener(() => ActOnClick());            }        }
    }

	public void ShowWitchAction(Action action, string buttonText, MenuPanel panel,bool fill)
	{
		// Links the two panels so that, when this one slides out, MoveInOut shows the given panel
		// again.
		if (panel != null)
		{
			panel.PanelShowMeAfterClose = this;
			ShowAfterClose = panel;
		}

		ButtonText.text = buttonText;
		this.action = action; 
		Show();
        this.fill = fill;
    }

    bool fill = false;

    public void ActOnClick()
    {
        Audio.instance.playSound("Click");
        if (LivesManager.GetLivesLeft()==0 && fill)
        {
            FillHeartsPanel.instance.ShowWithAction(ActOnClick, this);
        }
        else
        {
			action();
		}
	}
}
