using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The message shown between a win and the end-game boosts; it calls back when it has been read.
/// </summary>
public class BeforeBoostsMessage : MonoBehaviour, IManageStart
{
    public static BeforeBoostsMessage instnace;
    public float Duration = 1.5f;

    public int Priority()
    {
        return 0;
    }

    public void ManageStart()
    {
        instnace = this;
    }

    public void Show(Action onDone)
    {
        gameObject.SetActive(true);
        StartCoroutine(ShowC(onDone));
    }

    IEnumerator ShowC(Action onDone)
    {
        yield return new WaitForSeconds(Duration);
        if (onDone != null)
        {
            onDone();
        }
        gameObject.SetActive(false);
    }
}
