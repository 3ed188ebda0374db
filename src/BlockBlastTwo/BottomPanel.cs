/*
 * Binds the three booster buttons under the bottom bar to BoostsHandler and shows each one's
 * stored count, highlighting the armed one. Activate must run before Refresh, since it fills the
 * text and image arrays that Refresh writes to. The panel's top edge in world space is also
 * offered for placing things above it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BlockBlastTwo
{
    /// <summary>
    /// The bottom bar: a button for each in-game booster with the count left; the armed one is
    /// lit.
    /// </summary>
    public class BottomPanel : MonoBehaviour
    {
        public static BottomPanel instance;
        readonly Text[] counts = new Text[3];
        readonly Image[] images = new Image[3];

        public void Activate()
        {
            instance = this;
            gameObject.SetActive(true);
            // Button index i maps to booster i + 1, so child "Button - Boost1" arms the missile, 2
            // the bomb and 3 the colour bomb.
            for (int i = 0; i < counts.Length; i++)
            {
                // Declared inside the loop so each listener captures its own booster type.
                BoostsHandler.BoostType type = (BoostsHandler.BoostType)(i + 1);
                Transform button = transform.Find("Button - Boost" + (i + 1));
                button.GetComponent<Button>().onClick.AddListener(() => BoostsHandler.instance.OnClickBoost(type));
                counts[i] = button.Find("Text - Count").GetComponent<Text>();
                images[i] = button.GetComponent<Image>();
            }
        }

        public void Refresh()
        {
            for (int i = 0; i < counts.Length; i++)
            {
                BoostsHandler.BoostType type = (BoostsHandler.BoostType)(i + 1);
                counts[i].text = BoostsHandler.GetCount(type).ToString();
                images[i].color = BoostsHandler.instance.BoostActive == type ? Color.yellow : Color.white;
            }
        }

        public float GetWorldTopY()
        {
            Vector3[] corners = new Vector3[4];
            GetComponent<RectTransform>().GetWorldCorners(corners);
            // GetWorldCorners fills bottom-left, top-left, top-right, bottom-right, so entry 1
            // gives the top edge.
            return corners[1].y;
        }
    }
}
