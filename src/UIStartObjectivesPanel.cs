using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Shows the level's goal at its start for a moment, then leaves and calls back.
/// </summary>
public class UIStartObjectivesPanel : MenuPanel, IManageStart
{
    public static UIStartObjectivesPanel instance;
    public float ShowSeconds = 1.5f;

    public int Priority()
    {
        return 0;
    }

    public void ManageStart()
    {
        instance = this;
    }

    public void Show(Action onDone)
    {
        Show();
        StartCoroutine(HideLater(onDone));
    }

    IEnumerator HideLater(Action onDone)
    {
        yield return new WaitForSeconds(ShowSeconds);
        Hide();
        if (onDone != null)
        {
            onDone();
        }
    }
}
