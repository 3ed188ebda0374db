using System.Collections;
using UnityEngine;

namespace BlockBlastTwo
{
    /// <summary>
    /// The flash where boosts tapped together join, longer when colour bombs take part; it holds
    /// the counter until it ends.
    /// </summary>
    public class BoostCombineEffect : MonoBehaviour
    {
        public static BoostCombineEffect instance;
        public SpriteRenderer Flash;
        Tile tileClicked;

        void Awake()
        {
            instance = this;
        }

        public void SetTileClicked(Tile tile)
        {
            tileClicked = tile;
        }

        public void StartEffect(CounterByReferance counter, int colorDestroyCount)
        {
            counter.counter++;
            StartCoroutine(Run(counter, 0.4f + 0.2f * colorDestroyCount));
        }

        IEnumerator Run(CounterByReferance counter, float duration)
        {
            Flash.transform.position = tileClicked.GetPosition();
            Flash.gameObject.SetActive(true);
            yield return new WaitForSeconds(duration);
            Flash.gameObject.SetActive(false);
            counter.counter--;
        }
    }
}
