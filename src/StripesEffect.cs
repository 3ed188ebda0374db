using System.Collections;
using UnityEngine;

/// <summary>
/// A missile's stripe across the board along a row or a column, fading from one colour to
/// another; it holds the counter while it runs.
/// </summary>
public class StripesEffect : MonoBehaviour
{
    public float Duration = 0.3f;

    public void RunEffect(Vector3 position, bool vertical, CounterByReferance counter, Color from, Color to)
    {
        gameObject.SetActive(true);
        transform.position = position;
        transform.rotation = Quaternion.Euler(0, 0, vertical ? 90 : 0);
        counter.counter++;
        StartCoroutine(Run(counter, from, to));
    }

    IEnumerator Run(CounterByReferance counter, Color from, Color to)
    {
        SpriteRenderer stripe = GetComponent<SpriteRenderer>();
        float start = Time.time;
        float t = 0;
        while (t < 1)
        {
            t = Mathf.Clamp01((Time.time - start) / Duration);
            stripe.color = Color.Lerp(from, to, t);
            transform.localScale = new Vector3(20 * t, 1, 1);
            yield return null;
        }
        counter.counter--;
        gameObject.SetActive(false);
    }
}
