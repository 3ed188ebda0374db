/*
 * Builds scenes from code: Create makes a named GameObject under an optional parent, and UI, Text,
 * Button and Image add a RectTransform and one UI component on top of it. Panel and ResultPanels
 * assemble the menu panels from those helpers, and they start inactive. TutorialHand wires the
 * tutorial grid's cells with their phases. Managers adds the camera, the shared manager components
 * and, when no AdsManager instance is set yet, the services object. Finish adds the StartManager
 * object after everything else.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds scene objects in code, as Unity's scene files would hold them: objects, UI children,
/// buttons with their inspector listeners, and the managers every scene holds.
/// </summary>
public static class SceneBuilder
{
    public static GameObject Create(string name, Transform parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        // Passing false keeps the local position, rotation and scale, so the new object sits at
        // its parent's origin instead of keeping its world placement.
        if (parent != null) go.transform.SetParent(parent, false);
        // An inactive object holds its components' Awake until it is activated, so callers passing
        // active false get components that start later.
        go.SetActive(active);
        return go;
    }

    public static T Create<T>(string name, Transform parent = null, bool active = true) where T : Component
    {
        return Create(name, parent, active).AddComponent<T>();
    }

    public static GameObject UI(string name, Transform parent, bool active = true)
    {
        GameObject go = Create(name, parent, active);
        // Adding a RectTransform replaces the plain Transform, which the Text, Image and Button
        // added next need for UI layout.
        go.AddComponent<RectTransform>();
        return go;
    }

    public static Text Text(string name, Transform parent, string text = "")
    {
        Text t = UI(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    public static Button Button(string name, Transform parent, UnityAction onClick = null)
    {
        GameObject go = UI(name, parent);
        go.AddComponent<Image>();
        Button b = go.AddComponent<Button>();
        // With no onClick the button gets no listener; listeners can be added later through the
        // returned Button.
        if (onClick != null) b.onClick.AddListener(onClick);
        return b;
    }

    /// <summary>Sets a serialized field, private ones included, as Unity's inspector does.</summary>
    public static void Inspector(object target, string field, object value)
    {
        // Only instance fields are found, public or not; a wrong name makes GetField return null
        // and SetValue then throws.
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
    }

    public static Sprite Art(string name)
    {
        // Resources.Load gives null when nothing is at the path, so the image shows no sprite.
        return Resources.Load<Sprite>("Art/" + name);
    }

    public static Image Image(string name, Transform parent, string sprite = null)
    {
        Image image = UI(name, parent).AddComponent<Image>();
        image.sprite = sprite == null ? null : Art(sprite);
        return image;
    }

    /// <summary>A menu panel, inactive at load, with its named buttons.</summary>
    public static T Panel<T>(string name, Transform parent, params string[] buttons) where T : MenuPanel
    {
        GameObject go = UI(name, parent, false);
        // The panel is moved to world x -5 while it is still hidden.
        go.transform.position = new Vector3(-5, 0, 0);
        foreach (string b in buttons)
        {
            Button(b, go.transform);
        }
        // The panel component is added last, on an inactive object, so its Awake waits until the
        // panel is shown.
        return go.AddComponent<T>();
    }

    /// <summary>
    /// The panels both games share: the result panel with its texts, stars, crown event line and
    /// fireworks (art from the game's folder), and the no-moves panel, which is returned.
    /// </summary>
    public static NoMovesPanel ResultPanels(Transform canvas, string artFolder)
    {
        GameOverPanel gameOver = Panel<GameOverPanel>("GameOverPanel", canvas, "Button - Map", "Button - Retry");
        foreach (string name in new[] { "Text - Title", "Text - Score", "Text - Moves", "Reward" })
        {
            Text(name, gameOver.transform);
        }
        // The crown text is assigned directly, so PrizesShower's ManageStart can clear it.
        gameOver.gameObject.AddComponent<PrizesShower>().CrownDeltaText = Text("Text - CrownDelta", gameOver.transform);
        for (int i = 1; i <= 3; i++)
        {
            UI("Star" + i, gameOver.transform).AddComponent<Image>();
        }
        // The fireworks start inactive and are shown only when the game turns them on.
        FireworksController fireworks = Create<FireworksController>("Fireworks", gameOver.transform, false);
        fireworks.effectDuration = 0.5f;
        fireworks.Effects = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            fireworks.Effects[i] = Create("Firework" + (i + 1), fireworks.transform);
            // The sprite comes from the game's own folder: an artFolder of "Art" would load
            // "Art/Firework".
            fireworks.Effects[i].AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(artFolder + "/Firework");
        }
        NoMovesPanel noMoves = Panel<NoMovesPanel>("NoMovesPanel", canvas, "Button - Buy", "Button - Exit");
        Text("Text - Price", noMoves.transform);
        Text("Text - Level", noMoves.transform);
        return noMoves;
    }

    /// <summary>
    /// The how-to-play hand: a 3x3 grid of "x,y" cells where the finger drags the blue cube at 2,0
    /// up over the red one, the three reds in the bottom row clear with a tick, and the finger leaves.
    /// </summary>
    public static void TutorialHand(Transform panel)
    {
        Transform holder = UI("Tutorial", panel).transform;
        Image("Finger", holder, "finger");
        TutorialAnimManager grid = Create<TutorialAnimManager>("Grid", holder);
        // Colours are listed row by row: index i is cell x = i % 3, y = i / 3, so the bottom row
        // reads red, red, blue, and red sits at 2,1.
        string[] colours = { "red", "red", "blue", "green", "yellow", "red", "yellow", "green", "yellow" };
        TutorialAnimItem[] cells = new TutorialAnimItem[9];
        for (int i = 0; i < 9; i++)
        {
            int x = i % 3, y = i / 3;
            cells[i] = Image(x + "," + y, grid.transform, colours[i]).gameObject.AddComponent<TutorialAnimItem>();
            // Cells are 150 units apart around the grid's centre: i = 5 gives x 2, y 1 and the
            // local position (150, 0, 0).
            cells[i].transform.localPosition = new Vector3(x - 1, y - 1, 0) * 150;
            cells[i].PhaseID = 2;
        }
        // Cell 2 is the blue cube at 2,0; swapping it up with the red at 2,1 makes the bottom row
        // three reds.
        TutorialAnimItem mover = cells[2];
        mover.PhaseID = 0;
        mover.FingerMove = true;
        mover.MoveUp = true;
        mover.FingerSwipe = true;
        // Cells 0, 1 and 5 are the three reds that end up in the bottom row and clear in phase 1.
        foreach (TutorialAnimItem red in new[] { cells[0], cells[1], cells[5] })
        {
            red.PhaseID = 1;
            red.SetOff = true;
        }
        cells[1].V = true;
        // The tick sits inside the middle red of the cleared row and starts hidden.
        Image("V", cells[1].transform, "tick").gameObject.SetActive(false);
        cells[4].PhaseID = 2;
        // Cell 4 is the centre cell, 1,1; it keeps phase 2 from the loop and adds the finger's
        // exit.
        cells[4].FingerExit = true;
    }

    /// <summary>The camera and the managers every scene holds; StartManager comes last with Finish.</summary>
    public static GameObject Managers()
    {
        GameObject cam = Create("Main Camera");
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -10);
        cam.AddComponent<Camera>();

        GameObject managers = Create("Managers");
        ProjectSelector selector = managers.AddComponent<ProjectSelector>();
        // The game type comes from GameSettings, so it has to be set before this runs.
        selector.CurrentGameType = GameSettings.CurrentGameType;
        selector.ProjectId = 1;
        selector.PackageIdAndroid = "com.puzzle.game";
        selector.AdmobAppID = "ca-app-pub-0000000000000000~0000000000";
        selector.AdmobBanner = "ca-app-pub-0000000000000000/0000000001";
        selector.AdmobInterstital = "ca-app-pub-0000000000000000/0000000002";
        selector.AdmobReward = "ca-app-pub-0000000000000000/0000000003";
        managers.AddComponent<Common>();
        managers.AddComponent<OverRideEvents>();
        managers.AddComponent<Audio>();
        SpritesRef sprites = managers.AddComponent<SpritesRef>();
        sprites.LeagueTrophySprites = new[] { Art("trophy1"), Art("trophy2"), Art("trophy3"), Art("trophy4") };
        sprites.InGameBoostSprits = new[] { Art("missile"), Art("bomb"), Art("disco") };

        // The services object is built only while no AdsManager instance is set.
        if (AdsManager.instance == null)
        {
            GameObject services = Create("Services");
            services.AddComponent<AdsManager>();
            services.AddComponent<AdmobAdsImp>();
            services.AddComponent<ApplovinAdsImp>();
            services.AddComponent<AnalyticsHandler>();
            services.AddComponent<IAPMobile>();
            services.AddComponent<IAPController>();
        }
        return managers;
    }

    public static void Finish()
    {
        Create<StartManager>("StartManager");
    }
}
