/*
 * Builds the map scene. A ReferanceHandler on the managers object is filled with map art, and the
 * saved camera position is restored if there is one. Then come a fixed 1080 by 1920 canvas, the
 * level path with one button per level file, and the menu, shop, crown and event panels. Last are
 * the corner buttons that a MapUIPositioner lays out. Buttons that open panels are bound to panel
 * objects made earlier in Build, while the coin and special offer buttons reach IAPPanel.instance
 * only when pressed.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The map scene: the managers, the canvas with the event map buttons, the menu panels and the buttons that open them, and the start manager.
/// </summary>
public static class MapScene
{
    public static void Build()
    {
        GameObject managers = SceneBuilder.Managers();
        ReferanceHandler references = managers.AddComponent<ReferanceHandler>();
        references.Coin = SceneBuilder.Art("coin");
        references.EventLevelButtonActive = SceneBuilder.Art("event_level");
        references.BottonBarBoostSprits = new[] { SceneBuilder.Art("brush"), SceneBuilder.Art("hammer"), SceneBuilder.Art("wand") };
        // The in-game boost sprites are copied from the SpritesRef already on the managers object,
        // not loaded here.
        references.InGameBoostSprits = managers.GetComponent<SpritesRef>().InGameBoostSprits;
        // With no stored position, the camera keeps the place it already has.
        if (LevelsMapData.MapCameraPosition.HasValue)
        {
            Camera.main.transform.position = LevelsMapData.MapCameraPosition.Value;
        }

        Transform canvas = SceneBuilder.UI("Canvas", null).transform;
        canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(1080, 1920);
        // A scale of 10/1920 world units per canvas unit makes the 1920-high canvas 10 units tall.
        canvas.localScale = Vector3.one * (10f / 1920);
        EventTreeMapButton tree = SceneBuilder.Create<EventTreeMapButton>("EventTreeMapButton", canvas);
        SceneBuilder.Button("Button - Tree", tree.transform, tree.OnClick);
        SceneBuilder.Button("Button - Hill", tree.transform, tree.OnClickHill);

        SceneBuilder.Create<MapDrag>("Map");
        Levels();
        SceneBuilder.Create<RateUsPanel>("RateUsPanel");

        MapMenuPanel mapMenu = SceneBuilder.Panel<MapMenuPanel>("MapMenuPanel", canvas,
            "Button - Exit", "Button - Share", "Button - leaderboard", "Button - achievements", "Button - MuteMusic", "Button - MuteSound");
        ExitGamePanel exitMenu = SceneBuilder.Panel<ExitGamePanel>("ExitGamePanel", canvas,
            "Button - Exit", "Button - MoreGames", "Button - ExitGame", "Button - RateUs");
        ShopPanels.Build(canvas);
        Crowns(canvas);
        EventPanels.Build(canvas);
        managers.GetComponent<Common>().CoinsText = SceneBuilder.Text("Text - Coins", canvas);

        MapUIPositioner positioner = SceneBuilder.Create<MapUIPositioner>("MapUIPositioner", canvas);
        // The IAP panel opens only when IAPPanel.CanShow() returns true at click time.
        Button coins = SceneBuilder.Button("Button - Coins", canvas, () => { if (IAPPanel.CanShow()) IAPPanel.instance.Show(); });
        Button offer = SceneBuilder.Button("Button - SpecialOffer", canvas);
        // The listener captures offer, so the special offer handler is given this button's own
        // object.
        offer.onClick.AddListener(() => IAPPanel.instance.OnClickSpecialOfferShow(offer.gameObject));
        positioner.SpecialOfferButton = offer.gameObject;
        // The order is settings, coins, special offer, then exit menu. The same offer object is
        // also set as SpecialOfferButton.
        positioner.Buttons = new[]
        {
            SceneBuilder.Button("Button - Settings", canvas, mapMenu.Show).transform,
            coins.transform,
            offer.transform,
            SceneBuilder.Button("Button - ExitMenu", canvas, exitMenu.Show).transform
        };

        SceneBuilder.Finish();
    }

    /// <summary>A button for each level file of the build's game, and the avatar, on the level path.</summary>
    static void Levels()
    {
        Transform levels = SceneBuilder.Create("Levels").transform;
        // Level files are probed as Levels/<game type>/1, /2 and onward, and the loop stops at the
        // first number with no file. Levels must therefore be numbered without gaps, and a missing
        // level 1 produces no buttons.
        for (int n = 1; Resources.Load<TextAsset>("Levels/" + GameSettings.CurrentGameType + "/" + n) != null; n++)
        {
            GameObject go = SceneBuilder.UI("Level " + n, levels);
            go.AddComponent<Image>();
            go.AddComponent<Button>();
            LevelButton level = go.AddComponent<LevelButton>();
            level.LevelNumber = n;
            level.Label = SceneBuilder.Text("Text - Level", go.transform);
            level.Stars = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                level.Stars[i] = SceneBuilder.Image("Star" + (i + 1), go.transform, "star").gameObject;
            }
        }
        levels.gameObject.AddComponent<MapPositioner>();

        LevelAvatar avatar = SceneBuilder.Create<LevelAvatar>("LevelAvatar", levels);
        avatar.UpDownParent = SceneBuilder.Create("UpDown", avatar.transform).transform;
        avatar.UpDownParent.gameObject.AddComponent<SpriteRenderer>().sprite = SceneBuilder.Art("avatar");
        SceneBuilder.Create<ParticleSystem>("Nova", avatar.transform);
    }

    /// <summary>The crown event: its bottom-bar popup, its panel and the map button that opens it.</summary>
    static void Crowns(Transform canvas)
    {
        Transform pop = SceneBuilder.UI("BottomBarPop", canvas, false).transform;
        pop.gameObject.AddComponent<BottomBarPop>();
        Transform crowns = SceneBuilder.UI("CrownParent", pop).transform;
        foreach (string c in new[] { "A", "B", "C" })
        {
            SceneBuilder.Image("CrownIcon" + c, crowns, "crown");
            Transform boosts = SceneBuilder.Image("CrownBoost" + c, crowns, "crown_boost").transform;
            // IndexOf gives A 0, B 1 and C 2, so crowns A, B and C get one, two and three ingame
            // images under their boost icon.
            for (int i = 1; i <= "ABC".IndexOf(c) + 1; i++)
            {
                SceneBuilder.Image("ingame" + i, boosts);
            }
        }
        // The Filled type lets the bar's fillAmount show only part of it.
        SceneBuilder.Image("CrownBar_fill", crowns, "bar").type = Image.Type.Filled;

        CrownPanel panel = SceneBuilder.Panel<CrownPanel>("CrownPanel", canvas, "Button - Exit");
        SceneBuilder.Text("Text - Crowns", panel.transform);
        SceneBuilder.Button("Button - Crown", canvas, EventStartLevelWithBoost.OnClickedEventButton);
    }
}
