using System.Collections;
using UnityEngine;

/// <summary>
/// Praise that pops up over the board after a good move, one of its texts at a time.
/// </summary>
public class CheerText : MonoBehaviour
{
    public string[] Texts = { "Good!", "Great!", "Amazing!" };
    public TextMesh Text;

    public void Show(int index)
    {
        Text.text = Texts[index % Texts.Length];
        Text.gameObject.SetActive(true);
        StopAllCoroutines();
        StartCoroutine(Pop());
    }

    IEnumerator Pop()
    {
        float start = Time.time;
        while (Time.time - start < 1)
        {
            Text.transform.localScale = Vector3.one * Mathf.Min(1, (Time.time - start) * 5);
            yield return null;
        }
        Text.gameObject.SetActive(false);
    }
}
