using UnityEngine;

/// <summary>
/// A pointing finger that bobs where it stands while shown and hides itself after a while.
/// </summary>
public class FingerScript : MonoBehaviour
{
    public float ShowSeconds = 4;
    Vector3 rest;
    float shownAt;

    void OnEnable()
    {
        rest = transform.localPosition;
        shownAt = Time.time;
    }

    void Update()
    {
        transform.localPosition = rest + Vector3.up * 15 * Mathf.Sin((Time.time - shownAt) * 6);
        if (Time.time - shownAt > ShowSeconds)
        {
            transform.localPosition = rest;
            gameObject.SetActive(false);
        }
    }
}
