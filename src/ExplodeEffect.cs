using System.Collections;
using UnityEngine;

/// <summary>
/// The burst where a piece breaks, in the piece's sprite; it hides itself when done. Shown
/// silently it only sets itself up, to warm a pool.
/// </summary>
public class ExplodeEffect : MonoBehaviour
{
    public float Duration = 0.5f;

    public void ShowEffect(Sprite sprite, bool silent)
    {
        SpriteRenderer renderer = GetComponent<SpriteRenderer>();
        if (renderer != null && sprite != null)
        {
            renderer.sprite = sprite;
        }
        if (silent)
        {
            return;
        }
        GetComponent<ParticleSystem>().Play(true);
        StartCoroutine(HideLater());
    }

    IEnumerator HideLater()
    {
        yield return new WaitForSeconds(Duration);
        GetComponent<ParticleSystem>().Stop(true);
        gameObject.SetActive(false);
    }
}
