/*
 * Builds the map's event UI under the given canvas. This covers the star league and start-up
 * action managers and the league map button with its icon, texts, sync image and three hidden
 * stars. It also builds the league panel, the daily top score panel and a prize panel with three
 * image and text pairs. Chart makes a scroll view and returns its content, and Row fills one
 * template row. Change and Prize add the rank-change arrows and prize slot, both to rows and to
 * the last league's won-prize area. Most component fields are filled by name through
 * SceneBuilder.Inspector.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The events on the map: the star league (its object, map button and panel), the daily top score
/// panel, the prize panel and the start-up actions.
/// </summary>
public static class EventPanels
{
    public static void Build(Transform canvas)
    {
        SceneBuilder.Create<EventStarLeague>("EventStarLeague");
        SceneBuilder.Create<GameActionManager>("GameActionManager");

        // The league component goes on the button's own object, and the click is wired to its
        // OnClick afterwards, so the handler belongs to that same instance.
        EventStarLeagueMapButton leagueButton = SceneBuilder.Button("Button - League", canvas).gameObject.AddComponent<EventStarLeagueMapButton>();
        leagueButton.GetComponent<Button>().onClick.AddListener(leagueButton.OnClick);
        SceneBuilder.Inspector(leagueButton, "IconImage", SceneBuilder.Image("Image - Trophy", leagueButton.transform));
        SceneBuilder.Inspector(leagueButton, "TimeLeftText", SceneBuilder.Text("Text - TimeLeft", leagueButton.transform));
        SceneBuilder.Inspector(leagueButton, "RankText", SceneBuilder.Text("Text - Rank", leagueButton.transform));
        SceneBuilder.Inspector(leagueButton, "Sync", SceneBuilder.Image("Sync", leagueButton.transform, "sync").transform);
        // Three stars, Star1 to Star3, start switched off, and the array handed to StarsCollected
        // keeps that order.
        GameObject[] stars = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            stars[i] = SceneBuilder.Image("Star" + (i + 1), leagueButton.transform, "star").gameObject;
            stars[i].SetActive(false);
        }
        SceneBuilder.Inspector(leagueButton, "StarsCollected", stars);

        LeaguePanel(canvas);
        TopScorePanel(canvas);

        GameObject prize = SceneBuilder.UI("PrizePanel", canvas, false);
        PrizePanel prizePanel = prize.AddComponent<PrizePanel>();
        // Both arrays are sized 3 to match the loop below, which fills index i with Image -
        // Prize(i+1) and Text - Prize(i+1).
        prizePanel.Images = new Image[3];
        prizePanel.Texts = new Text[3];
        for (int i = 0; i < 3; i++)
        {
            prizePanel.Images[i] = SceneBuilder.Image("Image - Prize" + (i + 1), prize.transform);
            prizePanel.Texts[i] = SceneBuilder.Text("Text - Prize" + (i + 1), prize.transform);
        }
        SceneBuilder.Button("Button - ClosePrize", prize.transform);
    }

    static void LeaguePanel(Transform canvas)
    {
        EventStarLeaguePanel panel = SceneBuilder.Panel<EventStarLeaguePanel>("EventStarLeaguePanel", canvas, "Button - Exit");
        Transform t = panel.transform;
        SceneBuilder.Text("Text - EndTime", t);
        SceneBuilder.Text("Text - yourRank", t);
        SceneBuilder.Image("Image-trophy", t);
        SceneBuilder.UI("InputField-name", t).AddComponent<InputField>();
        // One template row, Item, goes into the current league's chart. The last-league area below
        // gets its own chart with the row ItemP.
        Row("Item", Chart(t));

        Transform last = SceneBuilder.UI("LastLeaguePanel", t).transform;
        SceneBuilder.Text("old_yourRankText", last);
        SceneBuilder.Image("Image-old_trophy", last);
        Transform won = SceneBuilder.UI("WonPrizeParent", last).transform;
        // The won-prize area reuses the same rank-change and prize pieces that a chart row has.
        Change(won);
        Prize(won);
        Row("ItemP", Chart(last));

        Transform pop = SceneBuilder.UI("FirstSelectNamePop", t).transform;
        SceneBuilder.UI("InputField-namepop", pop).AddComponent<InputField>();
        SceneBuilder.Button("Button - Done", pop);
    }

    static Transform Chart(Transform parent)
    {
        // The viewport is 1000 by 1200 and the content is its child, so 1000-wide rows scroll
        // inside it. Returning the content lets callers add rows straight into the scrolled area.
        ScrollRect scroll = SceneBuilder.UI("Scroll View", parent).AddComponent<ScrollRect>();
        RectTransform viewport = SceneBuilder.UI("Viewport", scroll.transform).GetComponent<RectTransform>();
        viewport.sizeDelta = new Vector2(1000, 1200);
        scroll.viewport = viewport;
        scroll.content = SceneBuilder.UI("Content", viewport).GetComponent<RectTransform>();
        return scroll.content;
    }

    static void Row(string name, Transform content)
    {
        GameObject row = SceneBuilder.UI(name, content);
        row.GetComponent<RectTransform>().sizeDelta = new Vector2(1000, 120);
        SceneBuilder.Image("image - ItemBack", row.transform, "row");
        SceneBuilder.Image("image - ItemBack2", row.transform, "row_mine");
        SceneBuilder.Text("Text - Rank", row.transform);
        SceneBuilder.Text("Text - pname", row.transform);
        SceneBuilder.Text("Text - stars", row.transform);
        Change(row.transform);
        Prize(row.transform);
    }

    static void Change(Transform parent)
    {
        Transform change = SceneBuilder.UI("LeagueTypeChange", parent).transform;
        SceneBuilder.Image("Image - LeagueTypeChange", change);
        SceneBuilder.Image("Image - ArrowUp", change, "arrow_up");
        SceneBuilder.Image("Image - ArrowDown", change, "arrow_down");
    }

    static void Prize(Transform parent)
    {
        Transform prize = SceneBuilder.UI("PrizeParent", parent).transform;
        SceneBuilder.Text("Text - PrizeText", prize);
        SceneBuilder.Image("Image - Prize", prize);
    }

    static void TopScorePanel(Transform canvas)
    {
        GameObject go = SceneBuilder.UI("EventTopScoreWebPanel", canvas, false);
        EventTopScoreWebPanel panel = go.AddComponent<EventTopScoreWebPanel>();
        SceneBuilder.Inspector(panel, "outOfSyncPanel", SceneBuilder.Text("OutOfSync", go.transform, "Connecting...").gameObject);
        SceneBuilder.Inspector(panel, "Counter", SceneBuilder.Text("Text - Day", go.transform));
        SceneBuilder.Inspector(panel, "darkChest", SceneBuilder.Image("Chest - Dark", go.transform, "chest_dark").gameObject);
        // The open chest and finger start hidden and the chest button starts non-interactable, so
        // at first the dark chest is the only chest shown.
        GameObject animChest = SceneBuilder.Image("Chest - Open", go.transform, "chest").gameObject, finger = SceneBuilder.Image("Finger", go.transform, "finger").gameObject;
        animChest.SetActive(false);
        finger.SetActive(false);
        SceneBuilder.Inspector(panel, "animChest", animChest);
        SceneBuilder.Inspector(panel, "finger", finger);
        Button chest = SceneBuilder.Button("Button - Chest", go.transform);
        chest.interactable = false;
        SceneBuilder.Inspector(panel, "prizeButton", chest);
        SceneBuilder.Button("Button - CloseTopScore", go.transform, panel.OnClickClosePanel);
        // Five holders, Holder1 to Holder5, each carry the two score texts and an
        // EventLevelButton. Its Background and Button are the Image and Button added to that same
        // holder.
        for (int i = 1; i <= 5; i++)
        {
            GameObject holder = SceneBuilder.UI("Holder" + i, go.transform);
            SceneBuilder.Text("TopScore-Text", holder.transform);
            SceneBuilder.Text("Mine-Text", holder.transform);
            EventLevelButton level = holder.AddComponent<EventLevelButton>();
            level.Background = holder.AddComponent<Image>();
            level.Button = holder.AddComponent<Button>();
            level.LevelText = SceneBuilder.Text("Text - Level", holder.transform);
            level.StarsText = SceneBuilder.Text("Text - Stars", holder.transform);
        }
        // The opening button sits on the canvas, outside the panel object, and its click is bound
        // to this panel instance.
        SceneBuilder.Button("Button - TopScore", canvas, panel.OnClickOpenPanel);
    }
}
