/*
 * Shows one piece's sprite and runs its small animations as coroutines. OnCreate must set the
 * logic before Init reads the piece's tile and type. Appear, Pulse and MoveTo raise a shared
 * counter for as long as they run, so other code can wait for them. Every raise is recorded in
 * held and lowered once, either when the animation ends or when the graphic is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MatchThreeTwo
{
    /// <summary>
    /// The graphic of one piece on the board: a sprite named after its type and colour, and its
    /// small animations.
    /// </summary>
    public class PlayObjectBaseUI : MonoBehaviour
    {
        public const int SortingOrder = 10;
        public PlayObjectBaseLogic objectLogic;
        public SpriteRenderer MainSprite;
        /// <summary>
        /// Counters this graphic is currently holding up, one entry per Hold.
        /// </summary>
        readonly List<CounterByReferance> held = new List<CounterByReferance>();

        public void OnCreate(PlayObjectBaseLogic logic)
        {
            objectLogic = logic;
        }

        /// <summary>
        /// Sizes the graphic to a tile and puts it on its tile.
        /// </summary>
        public void Init()
        {
            // At 0.9 of a tile, a small gap is left between pieces.
            transform.localScale = Vector3.one * Board.instance.GetTileSize() * 0.9f;
            transform.localPosition = objectLogic.CurrentTile.GetLocalPositionForPlayObject();
            MainSprite.sortingOrder = SortingOrder;
            SetGraphic();
        }

        public void SetGraphic()
        {
            string name = objectLogic.MainType.ToString();
            // Colourless pieces and pieces that CanBeUsedForShapesMatch rejects use the bare type
            // name; the others append _ and the colour name.
            if (objectLogic.SubType != PlayObjectBaseLogic.PlayObjectColor.NON && objectLogic.CanBeUsedForShapesMatch())
            {
                name += "_" + objectLogic.SubType;
            }
            MainSprite.sprite = Resources.Load<Sprite>("MatchThree2/" + name);
        }

        /// <summary>
        /// A piece being swapped draws over the others.
        /// </summary>
        public void OnSwitch(bool raised)
        {
            MainSprite.sortingOrder = raised ? SortingOrder + 5 : SortingOrder;
        }

        public IEnumerator OnFinishFallDown()
        {
            Vector3 scale = transform.localScale;
            // Squashes the height by up to 15% halfway through, then returns to the starting
            // scale, all in 0.1 seconds.
            yield return Animate(0.1f, t => transform.localScale = new Vector3(scale.x, scale.y * (1 - 0.15f * Mathf.Sin(t * Mathf.PI)), scale.z));
        }

        public IEnumerator Appear(CounterByReferance counter)
        {
            Hold(counter);
            Vector3 scale = transform.localScale;
            // Grows from zero to the scale the piece had when the call began.
            yield return Animate(0.2f, t => transform.localScale = scale * t);
            Release(counter);
        }

        public IEnumerator Pulse(float size, CounterByReferance counter)
        {
            Hold(counter);
            Vector3 scale = transform.localScale;
            // Swells to size times the starting scale and back: with size 1.2, the peak of 1.2
            // times comes at t 0.5.
            yield return Animate(0.2f, t => transform.localScale = scale * (1 + (size - 1) * Mathf.Sin(t * Mathf.PI)));
            Release(counter);
        }

        public IEnumerator MoveTo(Vector3 worldPosition, float duration, CounterByReferance counter)
        {
            Hold(counter);
            Vector3 from = transform.position;
            // The piece keeps its own z, so only x and y move.
            yield return Animate(duration, t => transform.position = Vector3.Lerp(from, new Vector3(worldPosition.x, worldPosition.y, from.z), t));
            Release(counter);
        }

        void Hold(CounterByReferance counter)
        {
            counter.counter++;
            held.Add(counter);
        }

        void Release(CounterByReferance counter)
        {
            // Only a counter this graphic still holds is lowered, so a second release of the same
            // hold does nothing.
            if (held.Remove(counter))
            {
                counter.counter--;
            }
        }

        /// <summary>
        /// A graphic destroyed mid-animation lets go of what waits for it.
        /// </summary>
        void OnDestroy()
        {
            // Works on a copy because Release removes entries from held.
            foreach (CounterByReferance counter in held.ToArray())
            {
                Release(counter);
            }
        }

        IEnumerator Animate(float duration, System.Action<float> step)
        {
            float start = Time.time;
            float t = 0;
            // The step at t 1 always runs, so each animation ends exactly on its final value.
            while (t < 1)
            {
                t = Mathf.Clamp01((Time.time - start) / duration);
                step(t);
                yield return null;
            }
        }

        /// <summary>
        /// Takes the graphic off the board, with the break effect unless noEffect.
        /// </summary>
        public void Remove(bool noEffect)
        {
            // The break effect comes from the pool and is given this piece's sprite.
            if (!noEffect && ReferanceHandler.instance.ItemExplodePartical != null)
            {
                GameObject effect = ReferanceHandler.Get(ReferanceHandler.instance.ItemExplodePartical);
                effect.transform.position = transform.position;
                effect.SetActive(true);
                effect.GetComponent<ExplodeEffect>().ShowEffect(MainSprite.sprite, false);
            }
            // Destroying the object runs OnDestroy, which lowers any counters still held.
            Destroy(gameObject);
        }
    }
}
