/*
 * Moves the one Coin object straight from one world point to another over Duration seconds with a
 * coin sound. It then hides the coin and runs the refresh callback and then the optional done
 * callback.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Flies a coin from where coins were won to the coin counter, then refreshes the counter.
/// </summary>
public class SpinnigCoinsAnim : MonoBehaviour
{
    public static SpinnigCoinsAnim instance;

    public GameObject Coin;
    public float Duration = 0.8f;

    void Awake()
    {
        instance = this;
    }

    public void Show(int amount, Vector3 from, Vector3 to, Action onRefresh, Action onDone = null)
    {
        StartCoroutine(Fly(from, to, onRefresh, onDone));
    }

    IEnumerator Fly(Vector3 from, Vector3 to, Action onRefresh, Action onDone)
    {
        Audio.instance.playSound("Coins", 0.05f);
        Coin.SetActive(true);
        float start = Time.time;
        float t = 0;
        while (t < 1)
        {
            // Clamping makes the last step land exactly on the target; Time.time is scaled, so a
            // timeScale of 0 holds the coin still.
            t = Mathf.Clamp01((Time.time - start) / Duration);
            Coin.transform.position = Vector3.Lerp(from, to, t);
            yield return null;
        }
        Coin.SetActive(false);
        if (onRefresh != null)
        {
            onRefresh();
        }
        if (onDone != null)
        {
            onDone();
        }
    }
}
