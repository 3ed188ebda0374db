using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The how-to-play panel, shown over the first level once, while tutorials may show, with the hand
/// animation playing the move; showed tells the game it is up.
/// </summary>
public class TutorialInGamePanel : MenuPanel, IManageStart
{
    public const int TutorialLevel = 1;
    public static TutorialInGamePanel instance;
    public bool showed;

    public int Priority()
    {
        return 0;
    }

    public void ManageStart()
    {
        instance = this;
        transform.Find("Button - Exit").GetComponent<Button>().onClick.AddListener(OnClickClosePanel);
        int level = ProjectSelector.instance.CurrentGameType == ProjectSelector.GameType.MatchThreeTwo ? MatchThreeTwo.GameHandler.LevelNumber : 0;
        if (level == TutorialLevel && Common.CanShowTutorial() && PlayerPrefs.GetInt(Keys.TutorialSeenType + level) == 0)
        {
            PlayerPrefs.SetInt(Keys.TutorialSeenType + level, 1);
            showed = true;
            Show();
        }
    }

    public override void OnFinishEnter()
    {
        TutorialAnimManager anim = GetComponentInChildren<TutorialAnimManager>();
        if (anim != null)
        {
            anim.RunAnim();
        }
    }
}
