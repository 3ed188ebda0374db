/*
 * Runs the three bottom-bar boosters, whose counts live in PlayerPrefs under keys from
 * OverRideEvents. OnClickBoost arms or disarms a booster and BottomPanel shows the armed one;
 * UseBoost then spends it on the tapped tile, turns the piece there into the matching boost
 * through CreateBoost, and queues the board logic for that tile through TasksManager. The armed
 * state is cleared as soon as UseBoost begins, so one arming is used at most once.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BlockBlastTwo
{
    /// <summary>
    /// The in-game boosters of the bottom bar (1 missile, 2 bomb, 3 colour bomb), counted in
    /// PlayerPrefs: a click arms one, and the next tapped piece becomes that boost and goes off,
    /// using up the booster but no move.
    /// </summary>
    public class BoostsHandler : MonoBehaviour
    {
        /// <summary>
        /// The values 1 to 3 are used directly as indexes for the buttons and as keys for the
        /// stored counts.
        /// </summary>
        public enum BoostType { NON, MISSLE, BOMB, COLOR_DESTROY }

        public static BoostsHandler instance;

        public BoostType BoostActive { get; private set; }

        void Awake()
        {
            instance = this;
        }

        public void Create()
        {
            BoostActive = BoostType.NON;
            BottomPanel.instance.Refresh();
        }

        public static int GetCount(BoostType type)
        {
            return PlayerPrefs.GetInt(OverRideEvents.instance.GetBoostPKey((int)type));
        }

        public void OnClickBoost(BoostType type)
        {
            // Clicks are ignored while the board is busy or any menu is open.
            if (!GameHandler.instance.CanClick || MenuPanel.CurrentlyIn != null)
            {
                return;
            }
            Audio.instance.playSound("Click");
            // Clicking the armed booster again disarms it, and a booster with no count left never
            // arms.
            BoostActive = BoostActive == type || GetCount(type) <= 0 ? BoostType.NON : type;
            BottomPanel.instance.Refresh();
        }

        public void UseBoost(Tile tile)
        {
            BoostType type = BoostActive;
            BoostActive = BoostType.NON;
            PlayObjectBaseLogic target = tile.GetTouchableObject(true);
            // With nothing touchable, or a jail on the tile, clicks are re-enabled and no booster
            // is spent.
            if (target == null || tile.IsJail())
            {
                GameHandler.instance.CanClick = true;
                BottomPanel.instance.Refresh();
                return;
            }
            // The count is lowered only after the tile is accepted.
            PlayerPrefs.SetInt(OverRideEvents.instance.GetBoostPKey((int)type), GetCount(type) - 1);
            BottomPanel.instance.Refresh();

            CounterByReferance counter = new CounterByReferance();
            // A piece that is already a boost is kept and simply set off; anything else is first
            // replaced by the new boost.
            if (!target.GetIsBoost())
            {
                CreateBoost(tile, type, counter);
            }
            // The logic start is queued with the same counter the creation animation holds, and
            // the tapped tile is passed as the tile that was clicked.
            TasksManager.CreateTask(false, counter).AddAction(() =>
            {
                GameHandler.instance.StartLogic(new List<Tile> { tile }, true);
            });
        }

        public static void CreateBoost(Tile tile, BoostType type, CounterByReferance counter)
        {
            PlayObjectBaseLogic target = tile.GetTouchableObject(true);
            // A missile's direction is chosen at random: vertical when GetRandom(0, 2) returns 1,
            // otherwise horizontal.
            PlayObjectBaseLogic.PlayObjectType main = type == BoostType.BOMB ? PlayObjectBaseLogic.PlayObjectType.BOMB
                : type == BoostType.COLOR_DESTROY ? PlayObjectBaseLogic.PlayObjectType.COLOR_DESTROY
                : RandomManager.GetRandom(0, 2) == 1 ? PlayObjectBaseLogic.PlayObjectType.MISSLE_VERTICAL : PlayObjectBaseLogic.PlayObjectType.MISSLE_HORIZONTAL;
            // The old piece is removed at once and silently, so it scores nothing and counts for
            // no objective.
            target.DestroySelfDisableEffect(true, false);
            // A colour bomb takes the colour of the piece it replaces; the piece is made without
            // UI, and OnShowCreationEffect builds it and plays its appear animation.
            Board.instance.CommonCreateNewPlayObject(tile, main, type == BoostType.COLOR_DESTROY ? target.SubType : PlayObjectBaseLogic.PlayObjectColor.NON, false, true, 0, false).OnShowCreationEffect(counter);
        }
    }
}
