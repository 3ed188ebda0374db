using System;
using UnityEngine;

/// <summary>
/// Flies its object along a bent path to a target in a set time, then calls back; the bend is
/// picked between bendMultiplyN and bendMultiplyP times the distance. It moves only while
/// active, so it may be started before it is shown.
/// </summary>
public class CurveLerp : MonoBehaviour
{
    public float bendMultiplyP = 1;
    public float bendMultiplyN = -1;
    public float duration = 1;

    Vector3 from;
    Vector3 control;
    Vector3 target;
    float startTime;
    bool keepActive;
    Action onArrive;

    public void Show(Vector3 target, bool keepActive, Action onArrive)
    {
        this.target = target;
        this.keepActive = keepActive;
        this.onArrive = onArrive;
        from = transform.position;
        Vector3 middle = (from + target) * 0.5f;
        Vector3 across = new Vector3(from.y - target.y, target.x - from.x, 0);
        control = middle + across * UnityEngine.Random.Range(bendMultiplyN, bendMultiplyP);
        startTime = Time.time;
    }

    void Update()
    {
        if (onArrive == null)
        {
            return;
        }
        float t = Mathf.Clamp01((Time.time - startTime) / duration);
        transform.position = Vector3.Lerp(Vector3.Lerp(from, control, t), Vector3.Lerp(control, target, t), t);
        if (t < 1)
        {
            return;
        }
        Action arrived = onArrive;
        onArrive = null;
        arrived();
        if (!keepActive)
        {
            gameObject.SetActive(false);
        }
    }
}
