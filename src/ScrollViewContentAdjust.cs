/*
 * Sizes a scroll view's content to the summed heights of its active rows and sets how far it is
 * scrolled vertically.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fits a scroll view's content to its active rows and scrolls it to a given fraction.
/// </summary>
public class ScrollViewContentAdjust : MonoBehaviour
{
    ScrollRect Scroll
    {
        // Looks among its own children first, inactive ones included, then up its parents, and
        // gives null if neither has a ScrollRect.
        get { return GetComponentInChildren<ScrollRect>(true) ?? GetComponentInParent<ScrollRect>(); }
    }

    public void Refresh()
    {
        ScrollRect scroll = Scroll;
        if (scroll == null || scroll.content == null)
        {
            return;
        }
        float height = 0;
        foreach (Transform row in scroll.content)
        {
            RectTransform rect = row as RectTransform;
            if (rect != null && row.gameObject.activeSelf)
            {
                height += rect.sizeDelta.y;
            }
        }
        // Only the height changes: six active 200-high rows give 1200, and inactive rows add
        // nothing.
        scroll.content.sizeDelta = new Vector2(scroll.content.sizeDelta.x, height);
    }

    public void SetScrollPrecent(float precent)
    {
        ScrollRect scroll = Scroll;
        if (scroll != null)
        {
            scroll.verticalNormalizedPosition = precent;
        }
    }
}
