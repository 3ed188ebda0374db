using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The current game mode (the normal map or an event map) and the PlayerPrefs prefix that keeps
/// each mode's progress apart.
/// </summary>
public class Common : MonoBehaviour
{
    public enum EGAME_MODE
    {
        NORMAL,
        HILL_EVENT,
        TREE_EVENT,
        COMPLETE_LEVELS_EVENT,
        COLLECT_STARS_EVENT,
        COLLECT_ITEM_EVENT,
        COMPLETE_LEVELS_CHEST_EVENT,
        COLLET_STARS_CHEST_EVENT,
        START_WITH_BOOSTER,
        TOP_SCORE_WEB_EVENT
    }

    public static Common instance;
    public static EGAME_MODE GAME_MODE = EGAME_MODE.NORMAL;

    public bool HeartsActive = true;
    public Text CoinsText;

    public GAME_TYPE GameType
    {
        get { return GAME_MODE == EGAME_MODE.NORMAL ? GAME_TYPE.NORMAL : GAME_TYPE.EVENT; }
    }

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        RefreshCurrency(0, false);
    }

    public static bool IsHeartsActive()
    {
        return instance != null && instance.HeartsActive;
    }

    /// <summary>
    /// Shows the saved coins; with addToSaved the delta is first added to them.
    /// </summary>
    public void RefreshCurrency(int delta, bool addToSaved)
    {
        if (addToSaved)
        {
            PlayerPrefs.SetInt(Keys.Currency, PlayerPrefs.GetInt(Keys.Currency) + delta);
        }
        if (CoinsText != null)
        {
            CoinsText.text = PlayerPrefs.GetInt(Keys.Currency).ToString();
        }
    }

    public static string GetCurrentGameModePrefix()
    {
        return GetSpecificGameModePrefix(GAME_MODE);
    }

    /// <summary>
    /// "" in NORMAL mode, so the unprefixed keys ("mlc") are the normal map's.
    /// </summary>
    public static string GetSpecificGameModePrefix(EGAME_MODE mode)
    {
        return mode == EGAME_MODE.NORMAL ? "" : "_" + mode.ToString();
    }

    /// <summary>
    /// In-game tutorials show on the normal map only.
    /// </summary>
    public static bool CanShowTutorial()
    {
        return GAME_MODE == EGAME_MODE.NORMAL;
    }
}
