/*
 * Builds the BlockBlastTwo scene in a fixed order. First come the managers and config, then a
 * Prefabs parent holding the tile and effect templates that ReferanceHandler points to. Next are
 * the canvas and board, the GameHandler with its hidden helpers, and the touch, objective and
 * booster handlers, with the panels last before SceneBuilder.Finish. Several GameHandler fields
 * are set by name through SceneBuilder.Inspector rather than directly. Button callbacks go through
 * GameHandler.instance, so the handler is looked up when a button is pressed, not when it is
 * built.
 */
using BlockBlastTwo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The BlockBlastTwo game scene: the managers and game config, the prefabs and effects the game
/// reads, the canvas with the board, the game's handlers, its panels and the start manager.
/// </summary>
public static class BlockBlastTwoScene
{
    public const string Name = "BlockBlastTwo";

    public static void Build()
    {
        SceneBuilder.Managers();
        Camera.main.gameObject.AddComponent<ShockWaveCamera>();
        SceneBuilder.Create<BlockBlastTwoGameConfig>("GameConfig").SetUpConfig();

        // All tile and effect templates hang under this object, so ReferanceHandler and the board
        // point at objects kept apart from the canvas.
        Transform prefabs = SceneBuilder.Create("Prefabs", null, false).transform;
        Tile tile = Sprite("Tile", prefabs, "Tile").AddComponent<Tile>();
        // TileImage is the SpriteRenderer that the Sprite helper has just added to the same
        // object.
        tile.TileImage = tile.GetComponent<SpriteRenderer>();

        ReferanceHandler refs = SceneBuilder.Create<ReferanceHandler>("ReferanceHandler");
        refs.ScoreText = SceneBuilder.Create("ScoreText", prefabs);
        refs.ScoreText.AddComponent<TextMesh>();
        refs.ScoreText.AddComponent<MeshRenderer>();
        refs.TextColor = new[] { Color.yellow, Color.white, Color.cyan };
        refs.ItemExplodePartical = Sprite("ItemExplodePartical", prefabs, "Explode");
        refs.ItemExplodePartical.AddComponent<ParticleSystem>();
        refs.ItemExplodePartical.AddComponent<ExplodeEffect>();
        refs.expBig = Sprite("expBig", prefabs, "ExplodeBig");
        refs.expBig.AddComponent<TimedEffect>();
        refs.HorizontalRocketEffect = Sprite("HorizontalRocketEffect", prefabs, "RocketHorizontal");
        refs.HorizontalRocketEffect.AddComponent<TimedEffect>();
        refs.VerticalRocketEffect = Sprite("VerticalRocketEffect", prefabs, "RocketVertical");
        refs.VerticalRocketEffect.AddComponent<TimedEffect>();
        refs.BoostsNearEffect = SceneBuilder.Create("BoostsNearEffect", prefabs);
        refs.BoostsNearEffect.AddComponent<ParticleSystem>();
        refs.EndGameBoostCreationEffect = Sprite("EndGameBoostCreationEffect", prefabs, "Sparkle");
        refs.EndGameBoostCreationEffect.AddComponent<TimedEffect>();
        refs.EndGameBoostTrailEffect = SceneBuilder.Create("EndGameBoostTrailEffect", prefabs);
        refs.EndGameBoostTrailEffect.AddComponent<CurveLerp>();
        refs.EndGameBoostTrailEffect.AddComponent<TrailRenderer>();

        Transform canvas = SceneBuilder.UI("Canvas", null).transform;
        ((RectTransform)canvas).sizeDelta = new Vector2(Screen.width, Screen.height);
        // The scale is world units per pixel. With an orthographic size of 5 on a 1920-pixel-high
        // screen it is 10/1920, so the screen-sized canvas exactly fills the camera's height.
        canvas.localScale = Vector3.one * (2 * Camera.main.orthographicSize / Screen.height);
        Board board = SceneBuilder.Create<Board>("Board");
        board.BoardParent = (RectTransform)SceneBuilder.UI("BoardParent", canvas).transform;
        board.BoardParent.sizeDelta = new Vector2(1000, 1000);
        board.BoardParent.localPosition = new Vector3(0, -60, 0);
        board.TilePrefab = tile.gameObject;

        GameHandler game = SceneBuilder.Create<GameHandler>("GameHandler");
        GameObject explosion = SceneBuilder.Create<ParticleSystem>("BottomCubesExplosionEffect", canvas, false).gameObject;
        SceneBuilder.Inspector(game, "BottomCubesExplosionEffect", explosion);
        // This button starts hidden by the loop below, and its callback reads GameHandler.instance
        // at the moment it is pressed.
        game.TapToSkipEndGameBoostButton = SceneBuilder.Button("Button - TapToSkip", canvas, () => GameHandler.instance.TapToSkipEndGameBoostOnClick()).gameObject;
        // Hidden builds each tutorial sprite at the scene root and hands it to the named
        // GameHandler field. The loop then switches all three objects off.
        foreach (GameObject hidden in new[] { Hidden(game, "tutorialFinger", "Finger"), Hidden(game, "level1tutorial", "Level1Tutorial"), game.TapToSkipEndGameBoostButton })
        {
            hidden.SetActive(false);
        }
        SceneBuilder.Create<TouchListener>("TouchListener");
        SceneBuilder.Create<LevelObjectives>("LevelObjectives");
        SceneBuilder.Create<BoostsHandler>("BoostsHandler");
        BoostCombineEffect combine = SceneBuilder.Create<BoostCombineEffect>("BoostCombineEffect");
        combine.Flash = Sprite("Flash", combine.transform, "Flash").GetComponent<SpriteRenderer>();
        combine.Flash.gameObject.SetActive(false);

        SceneBuilder.ResultPanels(canvas, "BlockBlast2");
        SceneBuilder.Text("Text - Title", SceneBuilder.Panel<UIStartObjectivesPanel>("UIStartObjectivesPanel", canvas).transform, "Objectives");
        SceneBuilder.Text("Text - Tutorial", SceneBuilder.Panel<TutorialInGamePanel>("TutorialInGamePanel", canvas, "Button - Exit").transform,
            "Tap two or more touching cubes of a colour to clear them.");
        SceneBuilder.Panel<PauseGamePanel>("PauseGamePanel", canvas, "Button - Exit", "Button - Retry", "Button - Map");
        SceneBuilder.Button("Button - Pause", canvas, () => GameHandler.instance.OnClickPause());
        ShopPanels.Build(canvas);
        SceneBuilder.Text("Text - Message", SceneBuilder.UI("BeforeBoostsMessage", canvas, false).AddComponent<BeforeBoostsMessage>().transform, "Bonus!");

        SceneBuilder.Finish();
    }

    /// <summary>
    /// Loads the art from Resources under BlockBlast2/. A name with no asset leaves the renderer
    /// without a sprite, since Resources.Load returns null.
    /// </summary>
    static GameObject Sprite(string name, Transform parent, string art)
    {
        GameObject go = SceneBuilder.Create(name, parent);
        go.AddComponent<SpriteRenderer>().sprite = Resources.Load<UnityEngine.Sprite>("BlockBlast2/" + art);
        return go;
    }

    /// <summary>
    /// A null parent puts the object at the scene root rather than on the canvas. The field
    /// argument is the name of the GameHandler member that SceneBuilder.Inspector fills.
    /// </summary>
    static GameObject Hidden(GameHandler game, string field, string art)
    {
        GameObject go = Sprite(art, null, art);
        SceneBuilder.Inspector(game, field, go);
        return go;
    }
}
