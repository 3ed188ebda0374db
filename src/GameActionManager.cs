using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the map's start-up actions one at a time, each once no panel is in view: a league reward
/// waiting to be shown is one, the top-score panel when a top-score level returns to the map another.
/// The crown progress pops up as the map starts.
/// </summary>
public class GameActionManager : MonoBehaviour
{
    static readonly List<Func<bool>> actions = new List<Func<bool>>();

    bool topScoreLevelLeft;

    void Awake()
    {
        topScoreLevelLeft = Common.GAME_MODE == Common.EGAME_MODE.TOP_SCORE_WEB_EVENT;
        if (topScoreLevelLeft)
        {
            Common.GAME_MODE = Common.EGAME_MODE.NORMAL;
            LevelsMapData.MaxLevelWhenLeft = -1;
        }
    }

    void Start()
    {
        actions.Clear();
        actions.Add(() => EventStarLeague.LastLeagueResult != null && EventStarLeaguePanel.instance.TryShowLastReward(true));
        Next();
        BottomBarPop.instance.Show();
        if (topScoreLevelLeft) actions.Insert(0, () => { FindObjectsOfType<EventTopScoreWebPanel>(true)[0].OnClickOpenPanel(); return true; });
    }

    void Update()
    {
        Next();
    }

    /// <summary>
    /// Runs the next action if no panel is in view; an action that could not run yet stays first.
    /// </summary>
    public static void Next()
    {
        if (actions.Count > 0 && MenuPanel.CurrentlyIn == null && actions[0]())
        {
            actions.RemoveAt(0);
        }
    }
}
