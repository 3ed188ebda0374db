/*
 * Draws one piece as a sprite parented to the board and runs its animations as coroutines. Each
 * animation goes through Hold, which raises the caller's CounterByReferance while it runs and
 * lowers it when it ends, or in OnDestroy if the object is destroyed first, so waiters on the
 * counter are never left waiting. Animate steps a callback from 0 to 1 by elapsed time. The sprite
 * is looked up by a name built from type, colour and the boost sign.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BlockBlastTwo
{
    /// <summary>
    /// The graphic of one piece on the board: a sprite named after its type, colour and the boost
    /// its group would make, and its small animations.
    /// </summary>
    public class PlayObjectBaseUI : MonoBehaviour
    {
        public const int SortingOrder = 10;
        public PlayObjectBaseLogic objectLogic;
        public SpriteRenderer MainSprite;
        public int MoveDownIndexCounter;
        PlayObjectBaseLogic.PlayObjectType sign;
        readonly List<CounterByReferance> held = new List<CounterByReferance>();

        public void OnCreate(PlayObjectBaseLogic logic)
        {
            objectLogic = logic;
        }

        public void Init()
        {
            // The piece is drawn at 90% of a tile, leaving a gap between neighbours.
            transform.localScale = Vector3.one * Board.instance.GetTileSize() * 0.9f;
            Position(GraphicHelper.GetPositionInBoardLocal(objectLogic.CurrentTile.GetX(), objectLogic.CurrentTile.GetY()));
            MainSprite.sortingOrder = SortingOrder;
            SetGraphic();
        }

        public void Position(Vector3 localPosition)
        {
            transform.localPosition = localPosition;
        }

        public void SetSign(PlayObjectBaseLogic.PlayObjectType boost)
        {
            sign = boost;
            SetGraphic();
        }

        public void SetGraphic()
        {
            string name = objectLogic.MainType.ToString();
            if (objectLogic.SubType != PlayObjectBaseLogic.PlayObjectColor.NON)
            {
                name += "_" + objectLogic.SubType;
            }
            if (sign != PlayObjectBaseLogic.PlayObjectType.NON)
            {
                name += "_" + sign;
            }
            // The name joins the parts with underscores, for example NORMAL_CUBE_RED_BOMB for a
            // red cube whose group would make a bomb.
            MainSprite.sprite = Resources.Load<Sprite>("BlockBlast2/" + name);
        }

        public void OnShowAsHint(bool show)
        {
            // A hinted piece is drawn five orders above the others.
            MainSprite.sortingOrder = show ? SortingOrder + 5 : SortingOrder;
        }

        public IEnumerator FallTo(Vector3 from, Vector3 to, CounterByReferance counter)
        {
            // Only the newest fall moves the piece; an older one still running stops moving it but
            // keeps its counter held until its time ends.
            int index = ++MoveDownIndexCounter;
            // Duration is tiles travelled times MoveDownSpeed, at least 0.05 seconds; 3 tiles at
            // 0.1 take 0.3 seconds, and t squared makes it speed up.
            float duration = Mathf.Max(0.05f, Vector3.Distance(from, to) / Board.instance.GetTileSize() * GameHandler.instance.MoveDownSpeed);
            return Hold(counter, Animate(duration, t =>
            {
                if (index == MoveDownIndexCounter)
                {
                    transform.localPosition = Vector3.Lerp(from, to, t * t);
                }
            }));
        }

        public IEnumerator Appear(CounterByReferance counter)
        {
            Vector3 scale = transform.localScale;
            return Hold(counter, Animate(0.2f, t => transform.localScale = scale * t));
        }

        public IEnumerator Pulse(float size, CounterByReferance counter)
        {
            Vector3 scale = transform.localScale;
            // The sine bump peaks at the given size halfway and returns to the start scale at the
            // end.
            return Hold(counter, Animate(0.2f, t => transform.localScale = scale * (1 + (size - 1) * Mathf.Sin(t * Mathf.PI))));
        }

        public IEnumerator Shake(CounterByReferance counter)
        {
            Vector3 rest = transform.localPosition;
            float width = Board.instance.GetTileSize() * 0.1f;
            // Four half-waves over 0.3 seconds, a tenth of a tile wide, then the piece snaps back
            // to where it started.
            return Hold(counter, Animate(0.3f, t => transform.localPosition = t < 1 ? rest + Vector3.right * width * Mathf.Sin(t * Mathf.PI * 4) : rest));
        }

        public IEnumerator MoveTo(Vector3 worldPosition, float duration, CounterByReferance counter)
        {
            Vector3 from = transform.position;
            // Moves in world space, keeping the piece's own depth.
            return Hold(counter, Animate(duration, t => transform.position = Vector3.Lerp(from, new Vector3(worldPosition.x, worldPosition.y, from.z), t)));
        }

        IEnumerator Hold(CounterByReferance counter, IEnumerator animation)
        {
            counter.counter++;
            held.Add(counter);
            yield return animation;
            held.Remove(counter);
            counter.counter--;
        }

        void OnDestroy()
        {
            // Undoes the counts of animations stopped by destruction, since Unity ends an object's
            // coroutines with it.
            held.ForEach(c => c.counter--);
            held.Clear();
        }

        IEnumerator Animate(float duration, System.Action<float> step)
        {
            float start = Time.time;
            float t = 0;
            while (t < 1)
            {
                // Time-based, so the last step always gets exactly 1 and at least one step runs,
                // even on a slow frame.
                t = Mathf.Clamp01((Time.time - start) / duration);
                step(t);
                yield return null;
            }
        }

        public void Remove(bool noEffect)
        {
            if (!noEffect)
            {
                // Unless suppressed, an explosion effect from the shared pool is shown with this
                // piece's sprite before the graphic is destroyed.
                GameObject effect = ReferanceHandler.Get(ReferanceHandler.instance.ItemExplodePartical);
                effect.transform.position = transform.position;
                effect.SetActive(true);
                effect.GetComponent<ExplodeEffect>().ShowEffect(MainSprite.sprite, false);
            }
            Destroy(gameObject);
        }
    }
}
