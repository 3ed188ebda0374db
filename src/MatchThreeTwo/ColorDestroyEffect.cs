/*
 * Draws a bolt by stretching one sprite between two points. The bolt object comes from
 * ReferanceHandler's pool and is switched off after Duration. The template object is built once,
 * inactive, on first use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MatchThreeTwo
{
    /// <summary>
    /// A bolt from a colour piece to a piece it strikes, drawn for a moment; the bolts come from
    /// a pool.
    /// </summary>
    public class ColorDestroyEffect : MonoBehaviour
    {
        public const float Duration = 0.3f;
        static GameObject prefab;

        static GameObject Prefab()
        {
            if (prefab == null)
            {
                prefab = new GameObject("LightningEffect");
                // The template stays inactive so it never shows on its own.
                prefab.SetActive(false);
                prefab.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("MatchThree2/Lightning");
                prefab.AddComponent<ColorDestroyEffect>();
            }
            return prefab;
        }

        /// <summary>
        /// Fills the pool before play, so the first bolts cost nothing.
        /// </summary>
        public static void CacheLightningEffect()
        {
            // All 20 bolts are switched on before any is switched off, so each Get is made while
            // the earlier bolts are still active.
            List<GameObject> bolts = new List<GameObject>();
            for (int i = 0; i < 20; i++)
            {
                GameObject bolt = ReferanceHandler.Get(Prefab());
                bolt.SetActive(true);
                bolts.Add(bolt);
            }
            foreach (GameObject bolt in bolts)
            {
                bolt.SetActive(false);
            }
        }

        public static void Show(Vector3 from, Vector3 to)
        {
            GameObject bolt = ReferanceHandler.Get(Prefab());
            bolt.SetActive(true);
            // Centred between the points, turned to the line's angle and stretched to its length:
            // from (0,0) to (0,2) gives a 90-degree turn, an x scale of 2 and a thickness of 0.1.
            bolt.transform.position = (from + to) * 0.5f;
            Vector3 d = to - from;
            bolt.transform.rotation = Quaternion.Euler(0, 0, (float)(System.Math.Atan2(d.y, d.x) * 180 / System.Math.PI));
            bolt.transform.localScale = new Vector3(d.magnitude, 0.1f, 1);
            // The hiding coroutine runs on the bolt itself, not on the caller.
            bolt.GetComponent<ColorDestroyEffect>().StartCoroutine(bolt.GetComponent<ColorDestroyEffect>().HideLater());
        }

        IEnumerator HideLater()
        {
            yield return new WaitForSeconds(Duration);
            gameObject.SetActive(false);
        }
    }
}
