/*
 * Builds three-item prize lists, two for boosters and one for coins, where each prize pairs a
 * display name and a sprite with an action that grants a given count. Booster names, sprites and
 * storage keys come from OverRideEvents by id 1 to 3, alongside the matching ReferanceHandler
 * sprites. Granting a prize reports an analytics event and adds to an integer in PlayerPrefs; coin
 * prizes also refresh the on-screen currency when Common exists. Callers choose a prize and call
 * giveOneAction with how many to give.
 */
using UnityEngine ;
using System;
using System.Collections.Generic;
using BlockBlastTwo;
using UnityEngine.UI;

/// <summary>
/// Holds no state; each method builds new arrays and lists on every call, so callers can keep or
/// change what they receive.
/// </summary>
internal class PrizeManager
{
    //PLAY OBJECTS BOOSTS

    public static Sprite[] GetNonPlayObjectSprites()
    {
        // Slots 0 to 2 hold boosts 1 to 3; each entry is OverRideEvents' sprite for that id,
        // passed along with the matching ReferanceHandler bottom-bar sprite.
        return new Sprite[]
        {
            OverRideEvents.instance.GetBoostSprite(1,ReferanceHandler.instance.BottonBarBoostSprits[0]),
            OverRideEvents.instance.GetBoostSprite(2,ReferanceHandler.instance.BottonBarBoostSprits[1]),
            OverRideEvents.instance.GetBoostSprite(3,ReferanceHandler.instance.BottonBarBoostSprits[2]),
        };
    }


    public static Sprite[] GetInGamePlayObjectSprites()
    {
        // Same layout as GetNonPlayObjectSprites, but it uses the P lookups and the in-game sprite
        // set.
        return new Sprite[]
        {
            OverRideEvents.instance.GetBoostPSprite(1,ReferanceHandler.instance.InGameBoostSprits[0]),
            OverRideEvents.instance.GetBoostPSprite(2,ReferanceHandler.instance.InGameBoostSprits[1]),
            OverRideEvents.instance.GetBoostPSprite(3,ReferanceHandler.instance.InGameBoostSprits[2]),
        };
    }

    /// <summary>
    /// Each prize takes its sprite at index id minus 1, so ids 1, 2 and 3 map to slots 0, 1 and 2;
    /// the sprite array is rebuilt for every prize.
    /// </summary>
    public static List<SinglePrize> GetNonPlayObjectsBoosts()
    {
        List<SinglePrize> boostitems = new List<SinglePrize>();

        int brush_id = 1;
        SinglePrize b_1 = new SinglePrize();
        b_1.Name = OverRideEvents.instance.GetBoostName(brush_id);
        b_1.BoostSprite = GetNonPlayObjectSprites()[brush_id - 1];
        // The lambda captures brush_id, so the key is looked up anew on every grant; with i = 2
        // the stored count rises by 2, starting from 0 if the key was never set, because
        // PlayerPrefs.GetInt returns 0 for a missing key.
        b_1.giveOneAction = (i) =>
        {

            ServerEventsAnalytics.SendEvent(ServerEventsAnalytics.EVENT_ID.BOOSTER_GAIN, i);
            PlayerPrefs.SetInt(OverRideEvents.instance.GetBoostKey(brush_id), PlayerPrefs.GetInt(OverRideEvents.instance.GetBoostKey(brush_id)) + i);
        };

        int hammer_id = 2;
        SinglePrize h_1 = new SinglePrize();
        h_1.Name = OverRideEvents.instance.GetBoostName(hammer_id);
        h_1.BoostSprite = GetNonPlayObjectSprites()[hammer_id - 1];
        // Same pattern with id 2; only the id passed to OverRideEvents differs.
        h_1.giveOneAction = (i) =>
        {

            ServerEventsAnalytics.SendEvent(ServerEventsAnalytics.EVENT_ID.BOOSTER_GAIN, i);
            PlayerPrefs.SetInt(OverRideEvents.instance.GetBoostKey(hammer_id), PlayerPrefs.GetInt(OverRideEvents.instance.GetBoostKey(hammer_id)) + i);
        };

        int wand_id = 3;
        SinglePrize w_1 = new SinglePrize();
        w_1.Name = OverRideEvents.instance.GetBoostName(wand_id);
        w_1.BoostSprite = GetNonPlayObjectSprites()[wand_id - 1];
        w_1.giveOneAction = (i) =>
        {

            ServerEventsAnalytics.SendEvent(ServerEventsAnalytics.EVENT_ID.BOOSTER_GAIN, i);
            PlayerPrefs.SetInt(OverRideEvents.instance.GetBoostKey(wand_id), PlayerPrefs.GetInt(OverRideEvents.instance.GetBoostKey(wand_id)) + i);
        };


        // List order follows the ids: 1, 2, 3.
        boostitems.Add(b_1);
        boostitems.Add(h_1);
        boostitems.Add(w_1);

        return boostitems;
    }

    /// <summary>
    /// Mirrors GetNonPlayObjectsBoosts but uses the P name, sprite and key lookups, so these grants
    /// are stored under their own keys.
    /// </summary>
    public static List<SinglePrize> GetPlayObjectsBoosts()
    {
        List<SinglePrize> boostitems = new List<SinglePrize>();

        int missle_id = 1;
        SinglePrize m_1 = new SinglePrize();
        m_1.Name = OverRideEvents.instance.GetBoostPName(missle_id);
        m_1.BoostSprite = GetInGamePlayObjectSprites()[missle_id - 1];
        // Reports BOOSTER_GAIN with i, then adds i to the count stored under this boost's P key.
        m_1.giveOneAction = (i) =>
        {

            ServerEventsAnalytics.SendEvent(ServerEventsAnalytics.EVENT_ID.BOOSTER_GAIN, i);
            PlayerPrefs.SetInt(OverRideEvents.instance.GetBoostPKey(missle_id), PlayerPrefs.GetInt(OverRideEvents.instance.GetBoostPKey(missle_id)) + i);
        };

        int bomb_id = 2;
        SinglePrize b_1 = new SinglePrize();
        b_1.Name = OverRideEvents.instance.GetBoostPName(bomb_id);
        b_1.BoostSprite = GetInGamePlayObjectSprites()[bomb_id - 1];
        b_1.giveOneAction = (i) =>
        {

            ServerEventsAnalytics.SendEvent(ServerEventsAnalytics.EVENT_ID.BOOSTER_GAIN, i);
            PlayerPrefs.SetInt(OverRideEvents.instance.GetBoostPKey(bomb_id), PlayerPrefs.GetInt(OverRideEvents.instance.GetBoostPKey(bomb_id)) + i);
        };

        int disco_id = 3;
        SinglePrize d_1 = new SinglePrize();
        d_1.Name = OverRideEvents.instance.GetBoostPName(disco_id);
        d_1.BoostSprite = GetInGamePlayObjectSprites()[disco_id - 1];
        d_1.giveOneAction = (i) =>
        {

            ServerEventsAnalytics.SendEvent(ServerEventsAnalytics.EVENT_ID.BOOSTER_GAIN, i);
            PlayerPrefs.SetInt(OverRideEvents.instance.GetBoostPKey(disco_id), PlayerPrefs.GetInt(OverRideEvents.instance.GetBoostPKey(disco_id)) + i);
        };

        boostitems.Add(m_1);
        boostitems.Add(b_1);
        boostitems.Add(d_1);

        return boostitems;
    }

    //COIN

    public static List<SinglePrize> GetCoins()
    {
        List<SinglePrize> boostitems = new List<SinglePrize>();


        // The amounts depend on IsIAPActive at call time: 5, 10 and 5 when it is true, and 2, 3
        // and 5 otherwise; since the list is rebuilt on every call, a change in that state shows
        // up on the next call.
        if (AnalyticsHandler.instance.IsIAPActive())
        {
            SinglePrize b_1 = new SinglePrize();
            b_1.Name = "5 Coins";
            b_1.BoostSprite = ReferanceHandler.instance.Coin;
            // i is how many of this prize are given: i = 3 reports 15 coins, adds 15 to the "cur"
            // key, and passes 15 to RefreshCurrency.
            b_1.giveOneAction = (i) =>
            {

                ServerEventsAnalytics.SendEvent(ServerEventsAnalytics.EVENT_ID.COIN_GAIN, i * 5);
                PlayerPrefs.SetInt("cur", PlayerPrefs.GetInt("cur") + i * 5);
                // The stored balance is written first, so the coins are kept even when no Common
                // instance exists to refresh the display.
                if (Common.instance != null)
                {
                    Common.instance.RefreshCurrency(i * 5, false);
                }

            };

            SinglePrize h_1 = new SinglePrize();
            // The richest prize in this branch: each unit of i grants 10.
            h_1.Name = "10 Coins";
            h_1.BoostSprite = ReferanceHandler.instance.Coin;
            h_1.giveOneAction = (i) =>
            {

                ServerEventsAnalytics.SendEvent(ServerEventsAnalytics.EVENT_ID.COIN_GAIN, i * 10);
                PlayerPrefs.SetInt("cur", PlayerPrefs.GetInt("cur") + i * 10);
                if (Common.instance != null)
                {
                    Common.instance.RefreshCurrency(i * 10, false);
                }

            };

            SinglePrize w_1 = new SinglePrize();
            w_1.Name = "5 Coins";
            w_1.BoostSprite = ReferanceHandler.instance.Coin;
            w_1.giveOneAction = (i) =>
            {

                ServerEventsAnalytics.SendEvent(ServerEventsAnalytics.EVENT_ID.COIN_GAIN, i * 5);
                PlayerPrefs.SetInt("cur", PlayerPrefs.GetInt("cur") + i * 5);
                if (Common.instance != null)
                {
                    Common.instance.RefreshCurrency(i * 5, false);
                }

            };


            boostitems.Add(b_1);
            boostitems.Add(h_1);
            boostitems.Add(w_1);
        }
        else
        {
            // Same structure with smaller amounts; only the multiplier and the name change.
            SinglePrize b_1 = new SinglePrize();
            b_1.Name = "2 Coins";
            b_1.BoostSprite = ReferanceHandler.instance.Coin;
            b_1.giveOneAction = (i) =>
            {

                ServerEventsAnalytics.SendEvent(ServerEventsAnalytics.EVENT_ID.COIN_GAIN, i * 2);
                PlayerPrefs.SetInt("cur", PlayerPrefs.GetInt("cur") + i * 2);
                if (Common.instance != null)
                {
                    Common.instance.RefreshCurrency(i * 2, false);
                }

            };

            SinglePrize h_1 = new SinglePrize();
            h_1.Name = "3 Coins";
            h_1.BoostSprite = ReferanceHandler.instance.Coin;
            h_1.giveOneAction = (i) =>
            {

                ServerEventsAnalytics.SendEvent(ServerEventsAnalytics.EVENT_ID.COIN_GAIN, i * 3);
                PlayerPrefs.SetInt("cur", PlayerPrefs.GetInt("cur") + i * 3);
                if (Common.instance != null)
                {
                    Common.instance.RefreshCurrency(i * 3, false);
                }

            };

            SinglePrize w_1 = new SinglePrize();
            w_1.Name = "5 Coins";
            w_1.BoostSprite = ReferanceHandler.instance.Coin;
            w_1.giveOneAction = (i) =>
            {

                ServerEventsAnalytics.SendEvent(ServerEventsAnalytics.EVENT_ID.COIN_GAIN, i * 5);
                PlayerPrefs.SetInt("cur", PlayerPrefs.GetInt("cur") + i * 5);
                if (Common.instance != null)
                {
                    Common.instance.RefreshCurrency(i * 5, false);
                }

            };


            boostitems.Add(b_1);
            boostitems.Add(h_1);
            boostitems.Add(w_1);
        }


        return boostitems;
    }
}



/// <summary>
/// Plain data holder filled by PrizeManager; giveOneAction takes the count to grant, and each
/// action scales it by its own amount.
/// </summary>
public class SinglePrize
{
    public string Name;
    public Sprite BoostSprite;
    public Action<int> giveOneAction;
}
