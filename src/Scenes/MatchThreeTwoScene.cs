/*
 * Builds the MatchThreeTwo scene. First come the managers and config, then the Prefabs templates
 * and the colours and sprites that ReferanceHandler hands to the game. Next are a screen-sized
 * canvas with the board, the GameHandler and its hidden helpers, and the input, objective and
 * booster handlers, with the panels last. The board also gets an empty-cell image, six ball
 * sprites and two line symbols are loaded, and a ring of ball images is added to the no-moves
 * panel. The Sprite helper here accepts a null art name, for sprite objects left blank.
 */
using MatchThreeTwo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The MatchThreeTwo game scene: the managers and game config, the prefabs and colours the game
/// reads, the canvas with the board, the game's handlers, its panels and the start manager.
/// </summary>
public static class MatchThreeTwoScene
{
    public const string Name = "MatchThreeTwo";

    public static void Build()
    {
        SceneBuilder.Managers();
        Camera.main.gameObject.AddComponent<ShockWaveCamera>();
        SceneBuilder.Create<MathThreeTwoGameConfig>("GameConfig").SetUpConfig();

        Transform prefabs = SceneBuilder.Create("Prefabs", null, false).transform;
        // EmptyImage uses the Border art and becomes the board's EmptyImage further down.
        GameObject emptyImage = Sprite("EmptyImage", prefabs, "Border");
        Tile tile = Sprite("Tile", prefabs, "Tile").AddComponent<Tile>();
        tile.TileImage = tile.GetComponent<SpriteRenderer>();
        // This is a 900 by 900 texture made in code, not loaded from Resources.
        tile.edgeTexture = new Texture2D(900, 900);

        ReferanceHandler refs = SceneBuilder.Create<ReferanceHandler>("ReferanceHandler");
        refs.ScoreText = SceneBuilder.Create("ScoreText", prefabs);
        refs.ScoreText.AddComponent<TextMesh>();
        refs.ScoreText.AddComponent<MeshRenderer>();
        refs.TextColor = new[] { Color.yellow, Color.white, Color.cyan };
        // TileColors holds two blue-grey shades, the first darker than the second.
        refs.TileColors = new[] { new Color(0.2f, 0.3f, 0.5f), new Color(0.3f, 0.4f, 0.6f) };
        refs.BoarderColor = Color.white;
        refs.ItemExplodePartical = Sprite("ItemExplodePartical", prefabs, "Explode");
        refs.ItemExplodePartical.AddComponent<ParticleSystem>();
        refs.ItemExplodePartical.AddComponent<ExplodeEffect>();
        // ExplodeEffect and ItemExplodePartical are one object, so a change to that template shows
        // through both fields.
        refs.ExplodeEffect = refs.ItemExplodePartical;
        refs.BubbleExplode = Sprite("BubbleExplode", prefabs, "Explode");
        // Six slots are filled from Ball0 to Ball5, and Resources.Load leaves a slot null when
        // that file is absent.
        refs.Balls = new UnityEngine.Sprite[6];
        for (int i = 0; i < refs.Balls.Length; i++)
        {
            refs.Balls[i] = Resources.Load<UnityEngine.Sprite>("MatchThree2/Ball" + i);
        }
        refs.TwoBombsEffect = Sprite("TwoBombsEffect", prefabs, "TwoBombs");
        refs.TwoBombsEffect.AddComponent<TimedEffect>();
        refs.RocketEffect = Sprite("RocketEffect", prefabs, "Stripe");
        refs.RocketEffect.AddComponent<StripesEffect>();
        refs.BoostsNearEffect = SceneBuilder.Create("BoostsNearEffect", prefabs);
        refs.BoostsNearEffect.AddComponent<ParticleSystem>();
        refs.EndGameBoostCreationEffect = Sprite("EndGameBoostCreationEffect", prefabs, "Sparkle");
        refs.EndGameBoostCreationEffect.AddComponent<TimedEffect>();
        refs.EndGameBoostTrailEffect = SceneBuilder.Create("EndGameBoostTrailEffect", prefabs);
        refs.EndGameBoostTrailEffect.AddComponent<CurveLerp>();
        refs.EndGameBoostTrailEffect.AddComponent<TrailRenderer>();
        // These add two children with empty renderers under the trail template, since a null art
        // skips the load.
        Sprite("Main - Sprite", refs.EndGameBoostTrailEffect.transform, null);
        Sprite("Front - Sprite", refs.EndGameBoostTrailEffect.transform, null);
        refs.HorizontalItemSymble = Resources.Load<UnityEngine.Sprite>("MatchThree2/HorizontalSymble");
        refs.VeticalItemSymble = Resources.Load<UnityEngine.Sprite>("MatchThree2/VerticalSymble");

        Transform canvas = SceneBuilder.UI("Canvas", null).transform;
        ((RectTransform)canvas).sizeDelta = new Vector2(Screen.width, Screen.height);
        // The scale maps screen pixels to world height: orthographic size 5 on a 1080-pixel screen
        // gives 10/1080, so the canvas spans the camera's full height.
        canvas.localScale = Vector3.one * (2 * Camera.main.orthographicSize / Screen.height);
        Board board = SceneBuilder.Create<Board>("Board");
        board.BoardParent = (RectTransform)SceneBuilder.UI("BoardParent", canvas).transform;
        board.BoardParent.sizeDelta = new Vector2(1000, 1000);
        board.BoardParent.localPosition = new Vector3(0, -60, 0);
        board.EmptyImage = emptyImage;
        board.TilePrefab = tile.gameObject;

        GameHandler game = SceneBuilder.Create<GameHandler>("GameHandler");
        // Both helpers are handed to GameHandler by field name, then switched off in the loop
        // below along with the particles and skip button.
        GameObject shuffleMessage = SceneBuilder.Text("ShuffleMessage", canvas, "Shuffle!").gameObject, tutorialFinger = Sprite("TutorialFinger", null, "Finger");
        SceneBuilder.Inspector(game, "ShuffleMessage", shuffleMessage);
        SceneBuilder.Inspector(game, "tutorialFinger", tutorialFinger);
        game.EndGameItemsParticels = SceneBuilder.Create("EndGameItemsParticels", canvas);
        game.EndGameItemsParticels.AddComponent<ParticleSystem>();
        game.TapToSkipEndGameBoostButton = SceneBuilder.Button("Button - TapToSkip", canvas, () => GameHandler.instance.TapToSkipEndGameBoostOnClick()).gameObject;
        foreach (GameObject hidden in new[] { shuffleMessage, tutorialFinger, game.EndGameItemsParticels, game.TapToSkipEndGameBoostButton })
        {
            hidden.SetActive(false);
        }
        game.cheerText = SceneBuilder.Create<CheerText>("CheerText");
        // The cheer TextMesh lives on a child of CheerText, created with false as its third
        // argument.
        game.cheerText.Text = SceneBuilder.Create("Text - Cheer", game.cheerText.transform, false).AddComponent<TextMesh>();
        SceneBuilder.Create<TouchListener>("TouchListener");
        SceneBuilder.Create<LevelObjectives>("LevelObjectives");
        SceneBuilder.Create<BoostsHandler>("BoostsHandler");
        BoostCombineEffect combine = SceneBuilder.Create<BoostCombineEffect>("BoostCombineEffect");
        combine.Flash = Sprite("Flash", combine.transform, "Flash").GetComponent<SpriteRenderer>();
        combine.Flash.gameObject.SetActive(false);

        // ResultPanels returns the NoMovesPanel it builds, so the ball ring can be added under it.
        NoMovesPanel noMoves = SceneBuilder.ResultPanels(canvas, "MatchThree2");
        Transform balls = SceneBuilder.UI("Balls", noMoves.transform).transform;
        // Each side image, top, right, left and bottom, gets its own child named front.
        foreach (string side in new[] { "top", "right", "left", "bottom" })
        {
            SceneBuilder.Image("front", SceneBuilder.Image(side, balls).transform);
        }
        SceneBuilder.Text("Text - Title", SceneBuilder.Panel<UIStartObjectivesPanel>("UIStartObjectivesPanel", canvas).transform, "Objectives");
        TutorialInGamePanel tutorial = SceneBuilder.Panel<TutorialInGamePanel>("TutorialInGamePanel", canvas, "Button - Exit");
        SceneBuilder.TutorialHand(tutorial.transform);
        SceneBuilder.Text("Text - Tutorial", tutorial.transform,
            "Drag a piece onto a neighbour to swap them: three or more of a colour in a line clear.");
        SceneBuilder.Panel<PauseGamePanel>("PauseGamePanel", canvas, "Button - Exit", "Button - Retry", "Button - Map");
        // Pause goes through PauseGamePanel.instance, which is set in that panel's ManageStart, so
        // the button works only after ManageStart has run.
        SceneBuilder.Button("Button - Pause", canvas, () => PauseGamePanel.instance.OnClickMenu());
        ShopPanels.Build(canvas);
        SceneBuilder.Text("Text - Message", SceneBuilder.UI("BeforeBoostsMessage", canvas, false).AddComponent<BeforeBoostsMessage>().transform, "Bonus!");

        SceneBuilder.Finish();
    }

    /// <summary>
    /// A blank sprite object; art null leaves the sprite empty.
    /// </summary>
    static GameObject Sprite(string name, Transform parent, string art)
    {
        // The renderer is added in every case, and only a non-null art triggers a load from
        // MatchThree2/.
        GameObject go = SceneBuilder.Create(name, parent);
        SpriteRenderer renderer = go.AddComponent<SpriteRenderer>();
        if (art != null)
        {
            renderer.sprite = Resources.Load<UnityEngine.Sprite>("MatchThree2/" + art);
        }
        return go;
    }
}
