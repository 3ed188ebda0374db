/*
 * Keeps the player's side of a daily star league. Star gains are posted to the server through
 * AnalyticsHandler, and ParseIncomeData turns the reply into per-day standings, the player's rank,
 * a server clock offset and an end time. Sends that fail or are held back pile up in notSentDelta,
 * and Update resends them with a growing delay. A past day in the reply that includes the player's
 * id becomes a LeagueResult holding a prize and a league move, and further sends wait while that
 * result is set. League level (1 to 4) and player name live in PlayerPrefs; all state is static,
 * and the instance set in Awake serves Update and the error callback.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventStarLeague : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the error callback of SendStarDelta calls OnError through it, so Awake must
    /// have run before a send's error callback fires.
    /// </summary>
    private static EventStarLeague instance;
   
    /// <summary>
    /// Stars whose send failed, or that wait for an unclaimed league result, are added up here and
    /// sent again from Update.
    /// </summary>
    private static int notSentDelta = 0;
    /// <summary>
    /// Seconds Update waits after LastSendTime before resending the stars that are still waiting.
    /// </summary>
    private static int sendDelay = 5;
    private const int minLevelReq = 5;
    /// <summary>
    /// Zero while a request is in flight or after a failed parse, and the map button shows its sync
    /// spinner while it is zero. SendStarDelta moves the value into tempDataIndex, and a good reply
    /// sets it to tempDataIndex + 1, so it counts 1, 2, 3 over successive good replies.
    /// </summary>
    public static int CurrentDataIndex = 0;
    private static int tempDataIndex = 0;
    /// <summary>
    /// Server clock minus local timestamp, taken from the T entry of a reply; GetTimeLeft adds it
    /// to the local time.
    /// </summary>
    private static int LastServerTimeDelta = 0;
    /// <summary>
    /// Server time from the E entry; GetTimeLeft counts down to this value plus one day.
    /// </summary>
    private static int EndServerTime = 0;
    /// <summary>
    /// Day index of the running league, from the C entry. It picks the chart in GetChartData() and
    /// marks every other day in a reply as finished.
    /// </summary>
    private static int currentLeagueDayIndex = 0;

    public static string IdInServer = string.Empty;
    /// <summary>
    /// 1-based place in the current day's chart, or -1 when the id is not in it.
    /// </summary>
    public static int LastRecivedRank = 0;
    /// <summary>
    /// Result of a finished day; while it is not null, SendStarDelta holds stars back.
    /// </summary>
    public static LeagueResult LastLeagueResult;

    private const string league_index_key = "evesl_lik";
    private const string league_player_name_key = "evesl_pn";
    /// <summary>
    /// Holds the last day id passed to ClaimOldLeagueData; ProccesedOldLeagueData builds results
    /// only for later days.
    /// </summary>
    public const string last_league_day_key = "evesl_lldk";
    private static Action<string> aib;

    private void Awake()
    {
        instance = this;

        // A stored name of length zero is replaced by a random one, so later sends carry a
        // non-empty name.
        if(GetPlayerName().Length <= 0)
        {
            SetPlayerName(GetRndomName());
        }
    }

    private static string GetRndomName()
    {
        // Random.Range with ints excludes the upper bound, so the suffix runs from 1000 to 9998.
        return "Player" + UnityEngine.Random.Range(1000, 9999);
    }

    /// <summary>
    /// A reply sets the retry delay back to 5 seconds; each retry then adds 5 seconds more.
    /// </summary>
    private void OnError(int delta)
    {
         // The failed amount returns to the pool that Update resends, so the stars from a failed
         // send are sent again later.
         notSentDelta += delta;
    }

    private void Update()
    {
        // Fires only when stars are waiting and more than sendDelay seconds have passed since the
        // last attempt. Example: after a failed send with sendDelay 5, the resend comes about 5 s
        // later and sendDelay becomes 10.
        if (Time.time - LastSendTime > sendDelay && notSentDelta > 0)
        {
            sendDelay += 5;
            LastSendTime = Time.time;
            int delta = notSentDelta;
            // Cleared before the call because SendStarDelta may add the same stars back, either
            // while a result is pending or through OnError.
            notSentDelta = 0;
            SendStarDelta(delta);
        }
    }

    private static List<LeagueData> leaguesDatas = new List<LeagueData>();
    /// <summary>
    /// Starts at -30 so the first TryRefresh passes its 30-second check at once.
    /// </summary>
    private static float LastSendTime = -30f;
    public static void TryRefresh()
    {
        // Polls with a zero delta at most once per 30 s after the last send attempt, so a reply
        // still reaches ParseIncomeData without adding stars.
        if (Time.time - LastSendTime > 30)
        {
            SendStarDelta(0);
        }
    }



    public static int GetCurrentLeagueIndex()
    {
        // Defaults to league 1 and is clamped to 1..4 even when the stored value is out of range.
        int ind = PlayerPrefs.GetInt(league_index_key, 1);
        if (ind > 4)
        {
            ind = 4;
        }
        if (ind < 1)
        {
            ind = 1;
        }

        return ind;
    }

    public static void ChangeCurrentLeagueIndex(int delta)
    {
        // Example: league 3 with +1 stores 4, league 4 with +1 stays 4, and league 1 with -1 stays
        // 1.
        int ind = GetCurrentLeagueIndex() + delta;
        if (ind > 4)
        {
            ind = 4;
        }
        if (ind < 1)
        {
            ind = 1;
        }

        PlayerPrefs.SetInt(league_index_key, ind);
    }



 

    /// <summary>
    /// Sends nothing until the level requirement is met or while an earlier league result is still
    /// unclaimed (its stars wait with the unsent ones); LastSendTime is set in any case so polling waits.
    /// </summary>
    public static void SendStarDelta(int delta)
    {
        // Set before the checks, so even a blocked call restarts Update's wait and TryRefresh's 30
        // s window.
        LastSendTime = Time.time;
        // Below the level requirement the delta is dropped; only a pending result keeps it for
        // later.
        if (!IsLevelReached()||LastLeagueResult!=null)
        {
            if (LastLeagueResult != null)
            {
                notSentDelta += delta;
            }
            return;
        }
        // The index is parked in tempDataIndex and set to zero, so the UI shows syncing until
        // ParseIncomeData sets it to tempDataIndex + 1; after a failure it stays zero.
        tempDataIndex = CurrentDataIndex;
        CurrentDataIndex = 0;


        string playerName = GetPlayerName();
        int leagueId = GetCurrentLeagueIndex();
        // A reply goes to ParseIncomeData as a raw string; a failure hands this call's delta to
        // OnError on the Awake instance.
        AnalyticsHandler.instance.SendEventStarLeagueDelta(playerName, leagueId.ToString(), delta.ToString(), ParseIncomeData, () => {
            instance.OnError(delta);
        });

    }



    public static bool IsLevelReached()
    {
        // True once the int under key mlc is at least minLevelReq (5); a missing key reads as 0.
        return PlayerPrefs.GetInt("mlc") >= minLevelReq;
    }

    public static string GetPlayerName()
    {
        return PlayerPrefs.GetString(league_player_name_key);
    }
    public static void SetPlayerName(string s)
    {
        // Empty names are ignored, so this method never stores an empty name.
        if (s.Length < 1)
        {
            return;
        }
        PlayerPrefs.SetString(league_player_name_key, s);
    }



   

    /// <summary>
    /// Linear search for the running day's chart; returns null when the last reply had none.
    /// </summary>
    public static LeagueData GetChartData()
    {

        for (int i = 0; i < leaguesDatas.Count; i++)
        {
            if (leaguesDatas[i].dayIndex == currentLeagueDayIndex)
            {
                return leaguesDatas[i];
            }
        }

        return null;
    }


    /// <summary>
    /// Same search for a given day; if a day appears twice, the first match wins.
    /// </summary>
    public static LeagueData GetChartData(int dayID)
    {

        for (int i = 0; i < leaguesDatas.Count; i++)
        {
            if (leaguesDatas[i].dayIndex == dayID)
            {
                return leaguesDatas[i];
            }
        }

        return null;
    }
    public static string GetTimeLeft()
    {
        // Local Unix time shifted to server time by the offset from the last T entry.
        int unixtTime = AnalyticsHandler.GetTimeStamp() +LastServerTimeDelta;
        int endTime = EndServerTime + 24 * 3600;

        int delta = endTime - unixtTime;
        delta = delta < 0 ? 0 : delta;

        // Fraction of a day left; a value above 1 means more than 24 hours remain.
        float cmpTime = (float)delta / (float)(24 * 3600);

        // Example: delta 93784 s gives cmpTime of about 1.09, so the text is "2 days"; delta 7384
        // gives 2 h and 3 m and the text "2h 3m".
        int hours = (delta % (24 * 3600)) / 3600;
        int mins = (delta % 3600) / 60;
        int secs = delta % 60;

        string ret = string.Empty;
        if (cmpTime > 1)
        {
            ret = "2 days";
        }
        else
        {
            ret = hours +"h " + mins + "m";
        }
       
        return ret;
    }
  
    /// <summary>
    /// Places 1 to 3 get coins, 25 per league level, doubled for 2nd place and quadrupled for 1st:
    /// league 4, 1st place gives 400. Places 4 to lastWandPlace get wand boosters. Others get null.
    /// </summary>
    public static SinglePrize GetPrize(int leagueIndex, int position)
    {
        bool topThree = position <= 3;

        // The formula gives 10 for league 1; the cases below set 15, 20 and 25 for leagues 2 to 4.
        int lastWandPlace = 10 + (leagueIndex - 1) * 5;

        if (leagueIndex == 2)
        {
            lastWandPlace = 15;
        }
        if (leagueIndex == 3)
        {
            lastWandPlace = 20;
        }
        if (leagueIndex == 4)
        {
            lastWandPlace = 25;
        }

        // Example: league 2, place 16 is past lastWandPlace 15, so it gets neither coins nor wands
        // and the result is null.
        bool getsWand = position > 3 && position <= lastWandPlace;

        SinglePrize ret = null;

        if (topThree)
        {
            // Example: league 3, place 2 gives 25 * 3 * 2 = 150 coins; place 3 gives 75.
            int coins = 25 * leagueIndex;

            if (position == 2 ) {
                coins *= 2;
            }
            if (position == 1)
            {
                coins *= 4;
            }
            ret = new SinglePrize();
            ret.Name = coins + " Coins";
            ret.BoostSprite = ReferanceHandler.instance.Coin;
            // When the prize is given, the captured coins are added to the int under key cur; the
            // int argument is not used.
            ret.giveOneAction = (int i) =>
            {
                ServerEventsAnalytics.SendEvent(ServerEventsAnalytics.EVENT_ID.COIN_GAIN, coins);
                PlayerPrefs.SetInt("cur", PlayerPrefs.GetInt("cur") + coins);
                if (Common.instance != null)
                {
                    Common.instance.RefreshCurrency(coins, false);
                }
            };
        }
        else if (getsWand)
        {
            int wand_id = 3;

            int amount = 1;

            // The checks below run in order and later ones override earlier ones. Example: league
            // 4, place 12 matches <= 20 and then <= 15 and ends with 3; league 1 always gets 1.
            if (leagueIndex == 2 && position <= 5)
            {
                amount = 2;
            }

            if (leagueIndex == 3 && position <= 15)
            {
                amount = 2;
            }
            if (leagueIndex == 3 && position <= 10)
            {
                amount = 3;
            }
            if (leagueIndex == 3 && position <= 5)
            {
                amount = 4;
            }

            if (leagueIndex == 4 && position <= 20)
            {
                amount = 2;
            }
            if (leagueIndex == 4 && position <= 15)
            {
                amount = 3;
            }
            if (leagueIndex == 4 && position <= 10)
            {
                amount = 4;
            }
            if (leagueIndex == 4 && position <= 5)
            {
                amount = 5;
            }

            ret = new SinglePrize();
            ret.Name = OverRideEvents.instance.GetBoostName(wand_id) + " x" + amount;
            // Wand id 3 selects entry 2 of the non-play booster sprites.
            ret.BoostSprite = PrizeManager.GetNonPlayObjectSprites()[wand_id - 1];
            ret.giveOneAction = (int i) =>
            {
                ServerEventsAnalytics.SendEvent(ServerEventsAnalytics.EVENT_ID.BOOSTER_GAIN, amount);
                // Adds amount to the count under the booster key that OverRideEvents gives for
                // wand id 3.
                PlayerPrefs.SetInt(OverRideEvents.instance.GetBoostKey(wand_id), PlayerPrefs.GetInt(OverRideEvents.instance.GetBoostKey(wand_id)) + amount);
            };

        }
        return ret;
    }

    /// <summary>
    /// Returns +1 for promotion, -1 for relegation and 0 otherwise. Leagues 1, 2 and 3 promote
    /// places up to 50, 35 and 20. Leagues 2, 3 and 4 relegate from places 81, 71 and 50. Example:
    /// league 3, place 71 gives -1.
    /// </summary>
    public static int GetLeagueIndexChange(int leagueIndex, int position)
    {
        if (leagueIndex == 1 && position <= 50)
        {
            return 1;
        }
        if (leagueIndex == 2 && position <= 35)
        {
            return 1;
        }
        if (leagueIndex == 3 && position <= 20)
        {
            return 1;
        }

        if (leagueIndex == 2 && position >= 81 )
        {
            return -1;
        }
        if (leagueIndex == 3 && position >= 71 )
        {
            return -1;
        }
        if (leagueIndex == 4 && position >= 50 )
        {
            return -1;
        }

        return 0;
    }
    public static void ProccesedOldLeagueData(int dayID, int leagueIndex, int position)
    {
        int lastProc = PlayerPrefs.GetInt(last_league_day_key);
        // Only a day later than the last claimed one becomes a result, and only while none is
        // pending. When a reply holds several finished days, the first one in list order wins.
        if (dayID > lastProc && LastLeagueResult == null)
        {
            LastLeagueResult = new LeagueResult();
            LastLeagueResult.dayID = dayID;
            LastLeagueResult.leagueIndex = leagueIndex;
            // The prize uses the league index read at parse time, which is the stored current
            // league.
            LastLeagueResult.prize = GetPrize(leagueIndex, position);
            LastLeagueResult.leagueIndexChange = GetLeagueIndexChange(leagueIndex, position);
        }


        
    }

    /// <summary>
    /// Stores the day id so that later replies skip that day and every earlier one;
    /// LastLeagueResult is left as it is.
    /// </summary>
    public static void ClaimOldLeagueData(int id)
    {
        PlayerPrefs.SetInt(last_league_day_key, id);
    }

    private static void ParseIncomeData(string raw_data)
    {
        // Any reply resets the resend delay, even one that then fails to parse.
        sendDelay = 5;
        try
        {
            // Old standings are cleared first, so an entry missing from this reply leaves its
            // default (empty list, offset 0, day 0, empty id); EndServerTime keeps its earlier
            // value.
            leaguesDatas = new List<LeagueData>();
            LastServerTimeDelta = 0;
            currentLeagueDayIndex = 0;
            IdInServer = string.Empty;

            //id_d1^{json_list}|id_d2^{json_list}

            string[] dayLines = raw_data.Split('|');
            for (int i = 0; i < dayLines.Length; i++)
            {
                string[] idJson = dayLines[i].Split('^');
                // Pieces without exactly one ^ are skipped, such as an empty trailing piece.
                if (idJson.Length != 2)
                {
                    continue;
                }
                string idS = idJson[0];
                string jsonStr = idJson[1];

                if (idS.Equals("T"))
                {
                    // Example: server time 1000100 and local time 1000000 give an offset of +100.
                    LastServerTimeDelta =  int.Parse(jsonStr) - AnalyticsHandler.GetTimeStamp();;
                    continue;
                }

                if (idS.Equals("E"))
                {
                    EndServerTime = int.Parse(jsonStr);
                    continue;
                }
                if (idS.Equals("C"))
                {
                    currentLeagueDayIndex= int.Parse(jsonStr);
                    continue;
                }

                if (idS.Equals("I"))
                {
                    IdInServer = jsonStr;
                    continue;
                }

                // A non-numeric id throws here, and the parse ends in the catch.
                int dayIndex = Int32.Parse(idS);

                JSONArray jsonArray = JSONNode.Parse(jsonStr).AsArray;

                LeagueData leagueData = new LeagueData(dayIndex);

                for (int j = 0; j < jsonArray.Count; j++)
                {
                    string pID = jsonArray[j]["PID"].Value;

                    string playerName = jsonArray[j]["NM"].Value;

                    // COUNT arrives as a string; one bad number aborts the whole reply.
                    int stars = int.Parse(jsonArray[j]["COUNT"].Value);

                    PlayerData _playerData = new PlayerData(pID, playerName, stars);
                    leagueData.players_data.Add(_playerData);
                }

                // sort list by value
                bool swap = true;

                // Bubble sort that moves larger counts toward index 0, so the list ends highest
                // first. The strict > keeps tied players in the order they were received.
                while (swap)
                {
                    swap = false;
                    for (int k = leagueData.players_data.Count - 1; k >= 1; k--)
                    {
                        PlayerData a = leagueData.players_data[k];
                        PlayerData b = leagueData.players_data[k - 1];
                        if (a.star_count > b.star_count)
                        {
                            swap = true;
                            leagueData.players_data[k - 1] = a;
                            leagueData.players_data[k] = b;
                        }
                    }
                }

                leaguesDatas.Add(leagueData);

            }

           

            // check last in list
            LastRecivedRank = -1;

            // If the reply held no chart for the current day, this is null, the loop throws, and
            // the catch leaves CurrentDataIndex at zero.
            LeagueData currenrLeague = GetChartData();
            for (int i = 0; i < currenrLeague.players_data.Count; i++)
            {
                // There is no break, so if the id appears twice the later, lower place is kept.
                if (currenrLeague.players_data[i].player_id.Equals(IdInServer))
                {
                    LastRecivedRank = i + 1;
                }
            }


            // check for winnings

            int leagueIndex = GetCurrentLeagueIndex();

            for (int i = 0; i < leaguesDatas.Count; i++)
            {

                // Every other day in the reply counts as a finished league, and the player's place
                // there (list position + 1) decides the prize and league move.
                if (leaguesDatas[i].dayIndex != currentLeagueDayIndex)
                {
                    LeagueData data = leaguesDatas[i];

                    for (int j = 0; j < data.players_data.Count; j++)
                    {
                        if (data.players_data[j].player_id.Equals(IdInServer))
                        {
                            ProccesedOldLeagueData(data.dayIndex, leagueIndex, j + 1);
                        }
                    }
                }

            }

            // Reached only when the whole reply parsed, which marks the data as fresh for the map
            // button.
            CurrentDataIndex = tempDataIndex + 1;
        }
        catch
        {
            // The standings keep whatever was filled in before the failure.
            CurrentDataIndex = 0;
        }

    }

  
}
/// <summary>
/// Standings for one league day; ParseIncomeData fills players_data and sorts it by star count,
/// highest first.
/// </summary>
public class LeagueData
{
    public int dayIndex;
    public List<PlayerData> players_data = new List<PlayerData>();


    public LeagueData(int dayIndex)
    {
        this.dayIndex = dayIndex;


    }
}

/// <summary>
/// One row of a day's chart as received: server id, display name and star count.
/// </summary>
public class PlayerData
{
    public string player_id;
    public string player_name;
    public int star_count;


    public PlayerData(string player_id, string player_name, int star_count)
    {
        this.player_id = player_id;
        this.player_name = player_name;
        this.star_count = star_count;

    }
}
/// <summary>
/// Outcome of a finished day, built by ProccesedOldLeagueData. prize is null when the place earns
/// nothing, and leagueIndexChange is -1, 0 or +1.
/// </summary>
public class LeagueResult
{
    public int dayID;
    public int leagueIndex;
    public SinglePrize prize;
    public int leagueIndexChange;
}
