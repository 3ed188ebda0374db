using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the map's start-up actions one at a time, each once no panel is in view: a league reward
/// waiting to be shown is one. The crown progress pops up as the map starts.
/// </summary>
public class GameActionManager : MonoBehaviour
{
    static readonly List<Func<bool>> actions = new List<Func<bool>>();

    void Start()
    {
        actions.Clear();
        actions.Add(() => EventStarLeague.LastLeagueResult != null && EventStarLeaguePanel.instance.TryShowLastReward(true));
        Next();
        BottomBarPop.instance.Show();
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
