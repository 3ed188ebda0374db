/*
 * Keeps at most one booster armed and refreshes BottomPanel whenever the armed booster or a count
 * changes. UseBoost disarms before anything else. If no touchable piece is on the tile, it
 * re-enables clicking and stops. Otherwise it takes one from the count and turns the piece into
 * the boost unless it already is one. It then queues a task, tied to the creation effect's
 * counter, that starts the board logic from that tile.
 */
using UnityEngine;

namespace MatchThreeTwo
{
    /// <summary>
    /// The in-game boosters of the bottom bar (1 missile, 2 bomb, 3 colour bomb), counted in
    /// PlayerPrefs: a click arms one, and the next tapped piece becomes that boost and goes off,
    /// using up the booster but no move.
    /// </summary>
    public class BoostsHandler : MonoBehaviour
    {
        /// <summary>
        /// The numeric values serve as PlayerPrefs key indexes and as BottomPanel's button numbers
        /// 1 to 3; Non is 0.
        /// </summary>
        public enum BoostType { Non, Missle, Bomb, ColorDestroy }

        public static BoostsHandler instance;

        public BoostType BoostActive { get; private set; }

        void Awake()
        {
            instance = this;
        }

        public void ManagedStart()
        {
            BoostActive = BoostType.Non;
            BottomPanel.instance.Refresh();
        }

        public static int GetCount(BoostType type)
        {
            return PlayerPrefs.GetInt(OverRideEvents.instance.GetBoostPKey((int)type));
        }

        /// <summary>
        /// Arms the booster if any are left, or disarms it when it is armed already.
        /// </summary>
        public void OnClickBoost(BoostType type)
        {
            if (!GameHandler.instance.CanClick || MenuPanel.CurrentlyIn != null)
            {
                return;
            }
            Audio.instance.playSound("Click", 1);
            // Clicking the armed booster again disarms it; a booster with none left never arms.
            BoostActive = BoostActive == type || GetCount(type) <= 0 ? BoostType.Non : type;
            BottomPanel.instance.Refresh();
        }

        public void UseBoost(Tile tile)
        {
            BoostType type = BoostActive;
            BoostActive = BoostType.Non;
            PlayObjectBaseLogic target = tile.GetTouchableObject(true);
            if (target == null)
            {
                GameHandler.instance.CanClick = true;
                BottomPanel.instance.Refresh();
                return;
            }
            PlayerPrefs.SetInt(OverRideEvents.instance.GetBoostPKey((int)type), GetCount(type) - 1);
            BottomPanel.instance.Refresh();

            CounterByReferance counter = new CounterByReferance();
            PlayObjectBaseLogic boost = target;
            if (!target.GetIsBoost())
            {
                boost = CreateBoost(tile, type, counter);
            }
            // Set on an existing boost as well as on a newly created one.
            boost.forceHitOnFinishMatch = true;
            // The task gets the counter that the creation effect holds, and it narrows
            // ChangedTiles to this one tile before the logic starts.
            TasksManager.CreateTask(false, counter).AddAction(() => {
                GameHandler.instance.ChangedTiles.Clear();
                GameHandler.instance.ChangedTiles.Add(tile);
                GameHandler.instance.StartLogic(null, true);
            });
        }

        public static PlayObjectBaseLogic CreateBoost(Tile tile, BoostType type, CounterByReferance counter)
        {
            PlayObjectBaseLogic target = tile.GetTouchableObject(true);
            // The missile direction is a coin flip: GetRandom(0, 2) == 1 gives vertical, any other
            // result gives horizontal.
            PlayObjectBaseLogic.PlayObjectType main = type == BoostType.Bomb ? PlayObjectBaseLogic.PlayObjectType.BOMB
                : type == BoostType.ColorDestroy ? PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY
                : RandomManager.GetRandom(0, 2) == 1 ? PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL : PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL;
            // target is removed first, but its SubType is still read below for the new piece's
            // colour and HitSubType.
            target.DestroySelfDisableEffect(true, false);
            // A colour bomb gets no colour of its own; its HitSubType still records the colour it
            // replaced.
            PlayObjectBaseLogic boost = Board.instance.CommonCreateNewPlayObject(tile, main, type == BoostType.ColorDestroy ? PlayObjectBaseLogic.PlayObjectColor.NON : target.SubType, false, true, 0, false);
            boost.HitSubType = target.SubType;
            boost.OnShowCreationEffect(counter);
            return boost;
        }
    }
}
