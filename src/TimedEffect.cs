using System.Collections;
using UnityEngine;

/// <summary>
/// An effect that plays for a while once shown, then hides itself back into the pool, or is
/// destroyed when it was instantiated outside the pool.
/// </summary>
public class TimedEffect : MonoBehaviour
{
    public float Duration = 1;

    void OnEnable()
    {
        StartCoroutine(HideLater());
    }

    IEnumerator HideLater()
    {
        yield return new WaitForSeconds(Duration);
        if (ReferanceHandler.IsPooled(gameObject))
        {
            gameObject.SetActive(false);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
