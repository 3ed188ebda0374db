/*
 * Runs the star league and the web top-score event against a local GameServer.LeagueServer. The
 * server's clock is the test's `now` field, so shifting `now` by days moves the server's day. The
 * constructor picks a free loopback port, points AnalyticsHandler.DatabaseURL at it, and resets
 * the league's static state, which would otherwise carry over between tests. Replies arrive over
 * real sockets, so WaitFor pumps frames in real time until a condition holds.
 * EventStarLeague.CurrentDataIndex advances with each chart received and is the usual signal that
 * a request has finished.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EventTests : GameTest
{
    DateTime now = DateTime.UtcNow;
    GameServer.LeagueServer server;

    public EventTests()
    {
        // Binding to port 0 lets the system pick a free port, which is read back and released for
        // the server to take.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        AnalyticsHandler.DatabaseURL = "http://127.0.0.1:" + port + "/";
        // The lambda reads `now` on every request, so later changes to the field reach the server.
        server = new GameServer.LeagueServer(AnalyticsHandler.DatabaseURL, () => now);
        EventStarLeague.LastLeagueResult = null;
        EventStarLeague.CurrentDataIndex = 0;
        // These are private statics, so reflection is the only way to zero the unsent stars and
        // set the send delay before each test.
        typeof(EventStarLeague).GetField("notSentDelta", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
        typeof(EventStarLeague).GetField("sendDelay", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 5);
        // Five completed levels on the normal map, so levels up to 6 are open.
        PlayerPrefs.SetInt("mlc", 5);
        // The league polls at most every 30 seconds of play.
        Engine.RunSeconds(31);
    }

    public override void Dispose() { server?.Dispose(); base.Dispose(); }

    static void WaitFor(Func<bool> done)
    {
        Stopwatch watch = Stopwatch.StartNew();
        // Gives up after 10 real seconds, sleeping briefly between frames so socket callbacks can
        // run.
        while (!done() && watch.Elapsed.TotalSeconds < 10) { Engine.Frame(); System.Threading.Thread.Sleep(5); }
        // A failed wait reports the engine's logged errors as its message.
        Assert.True(done(), string.Join("\n", Engine.Errors));
    }

    static string TextOf(string path) => Engine.FindActive(path).GetComponent<Text>().text;

    [Fact]
    public void LeagueShowsRankAndChartAndTakesNewStarsAndNames()
    {
        LoadMap();
        string name = EventStarLeague.GetPlayerName();
        Assert.StartsWith("Player", name);
        WaitFor(() => EventStarLeague.CurrentDataIndex > 0);
        Engine.Frames(2);
        // A lone player ranks first, and the time left on the button is shown in minutes.
        Assert.Equal("Rank 1", TextOf("Button - League/Text - Rank"));
        Assert.EndsWith("m", TextOf("Button - League/Text - TimeLeft"));

        Engine.Click("Button - League");
        Engine.RunSeconds(1);
        Assert.Same(EventStarLeaguePanel.instance, MenuPanel.CurrentlyIn);
        Assert.Equal(name, TextOf("Content/Item(Clone)/Text - pname"));

        EventStarLeague.SendStarDelta(3);
        // The second reply carries the three sent stars as the first player's count.
        WaitFor(() => EventStarLeague.CurrentDataIndex == 2);
        Assert.Equal(3, EventStarLeague.GetChartData().players_data[0].star_count);

        // Ending an edit in the name field renames the player straight away.
        Engine.FindActive("InputField-name").GetComponent<InputField>().EndEdit("Ann");
        Assert.Equal("Ann", EventStarLeague.GetPlayerName());
    }

    [Fact]
    public void AnEarlierDaysPlaceGivesItsPrizeOnceWhenThePanelOpens()
    {
        // Moving the server a day back lets the test end that day later and collect its result.
        now = now.AddDays(-1);
        LoadMap();
        WaitFor(() => EventStarLeague.CurrentDataIndex > 0);
        EventStarLeague.SendStarDelta(4);
        WaitFor(() => EventStarLeague.CurrentDataIndex == 2);

        // Stars won in a level while a result waits are sent from the next map; a result whose day
        // has no chart is not shown.
        EventStarLeague.LastLeagueResult = new LeagueResult { dayID = 1, leagueIndex = 1 };
        EventStarLeague.SendStarDelta(3);
        LoadMap();
        Engine.RunSeconds(1);
        // The waiting result names a day with no chart, so no panel opens. The three stars are
        // still sent and add to the earlier four, making seven.
        Assert.True(MenuPanel.CurrentlyIn == null);
        WaitFor(() => EventStarLeague.CurrentDataIndex == 3);
        Assert.Equal(7, EventStarLeague.GetChartData().players_data[0].star_count);
        Assert.Empty(Engine.Errors);

        now = now.AddDays(1);
        // A zero delta still sends a request, which fetches the new day's data after `now` moves
        // on.
        EventStarLeague.SendStarDelta(0);
        WaitFor(() => EventStarLeague.CurrentDataIndex == 4);
        Engine.RunSeconds(1.5f);

        // The start-up action shows last league's chart; the prize comes once the panel is in.
        Assert.Same(EventStarLeaguePanel.instance, MenuPanel.CurrentlyIn);
        Assert.Equal("You Ranked\n1", TextOf("old_yourRankText"));
        // First place pays 100 "cur" and moves the player up to league 2.
        Assert.Equal(100, PlayerPrefs.GetInt("cur"));
        Assert.Equal(2, EventStarLeague.GetCurrentLeagueIndex());

        Engine.Click("EventStarLeaguePanel/Button - Exit");
        Engine.RunSeconds(1);
        WaitFor(() => EventStarLeague.CurrentDataIndex == 5);
        Engine.Click("Button - League");
        Engine.RunSeconds(1);
        // Reopening the panel finds the result cleared and "cur" still at 100, so the prize was
        // paid only once.
        Assert.Null(EventStarLeague.LastLeagueResult);
        Assert.Equal(100, PlayerPrefs.GetInt("cur"));
    }

    [Fact]
    public void TopScoreShowsTheDayAndItsHoldersAndTheChestPaysOncePerDay()
    {
        now = now.AddDays(-1);
        LoadMap();
        WaitFor(() => EventStarLeague.CurrentDataIndex > 0);
        EventStarLeague.SendStarDelta(2);
        WaitFor(() => EventStarLeague.CurrentDataIndex == 2);
        now = now.AddDays(1);

        Engine.Click("Button - TopScore");
        WaitFor(() => Engine.FindActive("OutOfSync") == null);
        Assert.Equal(Common.EGAME_MODE.TOP_SCORE_WEB_EVENT, Common.GAME_MODE);
        // The day is shown as dd/MM/yyyy in the server's `now`.
        Assert.Equal(now.ToString("dd/MM/yyyy"), TextOf("Text - Day"));
        Assert.Equal("Not\nMine", TextOf("Holder1/Mine-Text"));
        // Day index d is the number of days since the Unix epoch, and that day's levels start at
        // index 5 * d; the first holder shows the first of them.
        int day = (int)(now.Date - DateTime.UnixEpoch).TotalDays;
        Assert.Equal(RandomLevelsNumbers.GetLevelsNumbers(5, day * 5, 1)[0].ToString(), TextOf("Holder1/Text - Level"));

        Button chest = Engine.FindActive("Button - Chest").GetComponent<Button>();
        Assert.True(chest.interactable);
        Engine.Click("Button - Chest");
        Assert.True(PrizePanel.instance.gameObject.activeSelf);
        Assert.True(PlayerPrefs.GetInt("cur") > 0);
        // After paying, the chest stops responding, which limits the payout to once per day.
        Assert.False(chest.interactable);
        Engine.Click("Button - ClosePrize");
        Assert.False(PrizePanel.instance.gameObject.activeSelf);

        // A reply with no winners for yesterday still sets up the holders.
        EventTopScoreWebPanel.NewDataHandle(new[] { "", "[" + string.Join(",", Enumerable.Range(0, 6).Select(i => $"{{\"IDX\":\"{i}\",\"SCORE\":\"{(i == 0 ? day : 7)}\",\"AID\":\"\"}}")) + "]" });
        Assert.Equal("Top Score:\n7", TextOf("Holder1/TopScore-Text"));

        // A holder starts its level, keyed by its slot in the event's progress.
        Engine.Click("Holder2");
        Engine.RunSeconds(1);
        Engine.Click("LoseHeartPanel/Button - Act");
        Engine.Frame();
        // Holder2 maps to level 2 and plays the second level number of the day's list.
        Assert.Equal(2, MatchThreeTwo.GameHandler.LevelNumber);
        Assert.Equal(RandomLevelsNumbers.GetLevelsNumbers(5, day * 5, 1)[1], MatchThreeTwo.GameHandler.FileLevel);
    }

    [Fact]
    public void AMapLoadedAfterATopScoreLevelReopensItsPanelOverNormalProgress()
    {
        Common.GAME_MODE = Common.EGAME_MODE.TOP_SCORE_WEB_EVENT;
        PlayerPrefs.SetInt("mlc_TOP_SCORE_WEB_EVENT", 4);
        // The event map was left at level 4 while normal progress stands at level 5.
        LevelsMapData.MaxLevelWhenLeft = 4;
        LoadMap();
        Engine.RunSeconds(3);
        Assert.True(Engine.FindActive("EventTopScoreWebPanel") != null);
        Assert.Equal(Common.EGAME_MODE.TOP_SCORE_WEB_EVENT, Common.GAME_MODE);
        // Level 6 is open both while the event panel shows and after it closes, so the map keeps
        // normal progress. Closing the panel also returns the mode to NORMAL.
        Assert.True(Engine.FindActive("Level 6").GetComponent<Button>().interactable);

        Engine.Click("Button - CloseTopScore");
        Assert.Equal(Common.EGAME_MODE.NORMAL, Common.GAME_MODE);
        Assert.Null(Engine.FindActive("EventTopScoreWebPanel"));
        Assert.True(Engine.FindActive("Level 6").GetComponent<Button>().interactable);
    }

    [Fact]
    public void ANewDayResetsTopScoreProgress()
    {
        Common.GAME_MODE = Common.EGAME_MODE.TOP_SCORE_WEB_EVENT;
        string prefix = Common.GetCurrentGameModePrefix();
        int today = (int)(now.Date - DateTime.UnixEpoch).TotalDays;
        // The last played day is set to yesterday, so opening top score counts as a new day.
        PlayerPrefs.SetInt("tscoreWEBLASTD", today - 1);
        PlayerPrefs.SetInt("lsta" + prefix + 1, 3);
        LoadMap();

        Engine.Click("Button - TopScore");
        WaitFor(() => PlayerPrefs.GetInt("tscoreWEBLASTD") == today);
        // When the stored day becomes today, the stars kept under the mode's prefix for level 1
        // are removed.
        Assert.False(PlayerPrefs.HasKey("lsta" + prefix + 1));
    }

    [Fact]
    public void WithTheServerDownTheLeagueRetriesAndTopScoreWaits()
    {
        string url = AnalyticsHandler.DatabaseURL;
        // With the server down, the sent stars stay pending, no chart arrives and the chest stays
        // dark and cannot be pressed.
        server.Dispose();
        LoadMap();
        EventStarLeague.SendStarDelta(2);
        Engine.RunSeconds(1);
        Engine.Click("Button - TopScore");
        Engine.RunSeconds(1);
        Assert.Equal(0, EventStarLeague.CurrentDataIndex);
        Assert.True(Engine.FindActive("Chest - Dark") != null);
        Assert.False(Engine.Click("Button - Chest"));

        // A new server on the same URL gets the retried request, which delivers the pending 2
        // stars with no logged errors.
        server = new GameServer.LeagueServer(url, () => now);
        WaitFor(() => EventStarLeague.CurrentDataIndex > 0);
        Assert.Equal(2, EventStarLeague.GetChartData().players_data[0].star_count);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void LeaguePrizesAndMovesFollowPlaceAndLeague()
    {
        LoadMap();
        Assert.Equal("400 Coins", EventStarLeague.GetPrize(4, 1).Name);
        Assert.Equal("50 Coins", EventStarLeague.GetPrize(1, 2).Name);
        Assert.Equal("Wand x4", EventStarLeague.GetPrize(4, 7).Name);
        Assert.Equal("Wand x1", EventStarLeague.GetPrize(1, 10).Name);
        // The prize table stops at 10 in its second argument, which gives null.
        Assert.Null(EventStarLeague.GetPrize(1, 11));

        // GetLeagueIndexChange returns +1, 0 or -1 depending on its two arguments; (4, 1) gives 0
        // and (4, 50) gives -1.
        Assert.Equal(1, EventStarLeague.GetLeagueIndexChange(1, 50));
        Assert.Equal(0, EventStarLeague.GetLeagueIndexChange(1, 90));
        Assert.Equal(-1, EventStarLeague.GetLeagueIndexChange(2, 81));
        Assert.Equal(0, EventStarLeague.GetLeagueIndexChange(4, 1));
        Assert.Equal(-1, EventStarLeague.GetLeagueIndexChange(4, 50));
    }

    [Fact]
    public void PrizeCoinsDependOnWhetherTheShopIsOn()
    {
        LoadMap();
        Assert.Equal(new[] { "5 Coins", "10 Coins", "5 Coins" }, PrizeManager.GetCoins().Select(p => p.Name));
        // Taking the 10 Coins prize with a count of 2 adds 20 "cur".
        PrizeManager.GetCoins()[1].giveOneAction(2);
        Assert.Equal(20, PlayerPrefs.GetInt("cur"));

        // With in-app purchases off, the coin prizes drop to 2, 3 and 5. The third boost prize
        // adds one to the stored count of boost 3.
        AnalyticsHandler.instance.IAPActive = false;
        Assert.Equal(new[] { "2 Coins", "3 Coins", "5 Coins" }, PrizeManager.GetCoins().Select(p => p.Name));
        PrizeManager.GetPlayObjectsBoosts()[2].giveOneAction(1);
        Assert.Equal(1, PlayerPrefs.GetInt(OverRideEvents.instance.GetBoostPKey(3)));
    }
}
