/*
 * Map menu panel, reached through its static instance, that wires its child buttons by GameObject
 * name once when ManageStart runs. Each named button has its code-added listeners cleared, then
 * gets one handler: exit slides the panel out, share opens the device share sheet, and each mute
 * button gets a RegisterToMute component added at runtime, with the music button flagged through
 * isMusic.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapMenuPanel : MenuPanel, IManageStart
{
    public static MapMenuPanel instance;
	#region IManage
	public int Priority()
	{
		return 0;
	}

	public void ManageStart()
	{
        instance = this;
		SetReferance();
	}
	#endregion

    bool referance = false;
    private void SetReferance()
    {
        if (referance)
            return;
        referance = true;
        // Passing true includes inactive children, so buttons in hidden parts of the panel are
        // wired too.
        Transform[] allChildren = GetComponentsInChildren<Transform>(true);
        foreach (var child in allChildren)
        {
            if (child.name.Equals("Button - Exit")) {
                child.GetComponent<Button>().onClick.RemoveAllListeners();
            }            if (child.name.Equals("Button - Exit")) {                child.GetComponent<Button>().onClick.AddListener(() => OnClickClosePanel());            }



			if (child.name.Equals("Button - Share")) {
				child.GetComponent<Button>().onClick.RemoveAllListeners();
			}
			if (child.name.Equals("Button - Share"))
			{
				child.GetComponent<Button>().onClick.AddListener(() => OnClickShare());
			}


			if (child.name.Equals("Button - leaderboard")) {
                child.GetComponent<Button>().onClick.RemoveAllListeners();
            }            if (child.name.Equals("Button - leaderboard")) {                child.GetComponent<Button>().onClick.AddListener(() => OnClickLeaderBoard());            }


			if (child.name.Equals("Button - achievements")) {
				child.GetComponent<Button>().onClick.RemoveAllListeners();
			}
			if (child.name.Equals("Button - achievements"))
			{
				child.GetComponent<Button>().onClick.AddListener(() => OnClickAchivments());
			}

            // The lambdas capture the loop's own child and call GetComponent at click time, so
            // each button drives the RegisterToMute added to itself; the guard above keeps it to
            // one component per button.
            if (child.name.Equals("Button - MuteMusic"))
            {
                child.GetComponent<Button>().onClick.RemoveAllListeners();
            }            if (child.name.Equals("Button - MuteMusic")) {                child.gameObject.AddComponent<RegisterToMute>().isMusic=true;            }            if (child.name.Equals("Button - MuteMusic")) {                child.GetComponent<Button>().onClick.AddListener(() => child.GetComponent<RegisterToMute>().MuteOnClick());            }
            if (child.name.Equals("Button - MuteSound")) {
                child.GetComponent<Button>().onClick.RemoveAllListeners();
            }            if (child.name.Equals("Button - MuteSound")) {                child.gameObject.AddComponent<RegisterToMute>();            }            if (child.name.Equals("Button - MuteSound")) {                child.GetComponent<Button>().onClick.AddListener(() => child.GetComponent<RegisterToMute>().MuteOnClick());            }


        }
    }

	public void OnClickLeaderBoard()
	{
	}

	public void OnClickAchivments()
	{
	}
    public void OnClickShare()
	{
        Share();
	}
	/// <summary>
	/// Static, so it can be called without a panel; the banner is hidden first, then NativeShare
	/// gets a subject and a text ending with the Android package id from ProjectSelector.
	/// </summary>
	public static void Share()
	{
		AdmobAdsImp.instance.HideBanner();
		new NativeShare().SetSubject("New Amazing Game!").SetText("New Game Download Now! https://play.google.com/store/apps/details?id=" + ProjectSelector.instance.PackageIdAndroid).Share();
	}
}
