using System.Collections;
using UnityEngine;

namespace MatchThreeTwo
{
    /// <summary>
    /// The flash where two swapped boosts join, longer when colour pieces take part; it holds the
    /// counter until it ends.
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

        public void StartEffect(CounterByReferance counter, int colorPieces)
        {
            counter.counter++;
            StartCoroutine(Run(counter, 0.4f + 0.2f * colorPieces));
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
