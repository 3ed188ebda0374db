/*
 * Tracks a start-with-booster event whose progress, capped at 3, is stored in PlayerPrefs. IsOpen
 * builds the EventTime on first use and resets progress when the stored id differs from
 * GetEventID. AddProgress adds one step at most once until ResetProgress clears
 * BottomBarPop.AddedCrownProgress.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventStartLevelWithBoost : MonoBehaviour
{
    private static EventTime eventTime = null;

    private const string eventPref = "startBOOST";

    public static bool IsOpen()
    {
        if (eventTime == null)
        {
            eventTime = new EventTime(Common.EGAME_MODE.START_WITH_BOOSTER);
        }

        if (GetEventID() != GetLastStartedID())
        {
            SetLastStartedID();
            ResetProgress();
        }

        return eventTime.GetIsEventOpen();
    }

    public static int GetEventID()
    {
        return 1;
    }
    private static int GetLastStartedID()
    {
        return PlayerPrefs.GetInt("startBOOSTPiS");
    }

    private static void SetLastStartedID()
    {
        PlayerPrefs.SetInt("startBOOSTPiS", GetEventID());
    }

    public static void AddProgress(int levelNumber)
    {
        if (BottomBarPop.AddedCrownProgress || !IsOpen() || Common.instance.GameType != GAME_TYPE.NORMAL)
        {
            return;
        }
        // Fills $1 with the levels still needed. Example: DISTANCE_FROM_FIRST_CROWN 10 and
        // levelNumber 4 give 10 - 5 = 5.
        string prog = LanguageManager.YOU_NEED_MORE.Replace("$1", (LevelsSelector.DISTANCE_FROM_FIRST_CROWN - (levelNumber + 1)).ToString());
        PrizesShower.instance.SetCrowndDelta(prog);
        PlayerPrefs.SetInt("startBOOSTProg", Mathf.Min(3, GetProgress() + 1));
        BottomBarPop.AddedCrownProgress = true;
    }

    public static int GetProgress()
    {
        return PlayerPrefs.GetInt("startBOOSTProg");
    }

    public static void ResetProgress()
    {
        PlayerPrefs.SetInt("startBOOSTProg", 0);
        BottomBarPop.AddedCrownProgress = false;
    }

    public static void OnClickedEventButton()
    {
        CrownPanel.instance.Show();
    }
}
