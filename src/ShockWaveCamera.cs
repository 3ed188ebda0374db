/*
 * Jolts the camera by random, fading offsets for Duration seconds after a blast, then returns it
 * to rest.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Shakes the camera it sits on after a blast, harder for a stronger blast.
/// </summary>
public class ShockWaveCamera : MonoBehaviour
{
    public static ShockWaveCamera instance;
    public float Duration = 0.25f;
    Vector3 rest;
    bool shaking;

    void Awake()
    {
        instance = this;
    }

    public void RunEffect(Vector3 position, float strength)
    {
        // Rest is taken only when no shake runs, so a blast mid-shake won't treat an offset
        // position as rest.
        if (!shaking)
        {
            rest = transform.position;
        }
        // Strength 4 gives a 0.2-unit amplitude, fading linearly to zero.
        StartCoroutine(Shake(strength * 0.05f));
    }

    IEnumerator Shake(float amplitude)
    {
        shaking = true;
        float start = Time.time;
        while (Time.time - start < Duration)
        {
            float fade = 1 - (Time.time - start) / Duration;
            transform.position = rest + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0) * amplitude * fade;
            yield return null;
        }
        transform.position = rest;
        shaking = false;
    }
}
