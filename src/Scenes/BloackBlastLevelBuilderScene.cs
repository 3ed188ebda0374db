/*
 * Lays out the level builder scene. The managers, grid and config come first. Then a canvas holds
 * the LevelBuilderHandler with its colours, moves and level input fields, plus three buttons that
 * drive a RandomLevelGenerator.
 */
using BubbleShooter;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level builder scene: the managers, the hex grid, the builder's input fields, the random level
/// generator with its buttons, and the bubble shooter's config.
/// </summary>
public static class BloackBlastLevelBuilderScene
{
    public const string Name = "BloackBlastLevelBuilder";

    public static void Build()
    {
        SceneBuilder.Managers();
        SceneBuilder.Create<LevelBuilderGrid>("LevelBuilderGrid");
        SceneBuilder.Create<BubbleShooterGameConfig>("GameConfig");

        Transform canvas = SceneBuilder.UI("Canvas", null).transform;
        LevelBuilderHandler handler = SceneBuilder.Create<LevelBuilderHandler>("LevelBuilderHandler", canvas);
        handler.ColorsInputField = SceneBuilder.UI("InputField - Colors", handler.transform).AddComponent<InputField>();
        handler.MovesInputField = SceneBuilder.UI("InputField - Moves", handler.transform).AddComponent<InputField>();
        handler.LevelInputField = SceneBuilder.UI("InputField - Level", handler.transform).AddComponent<InputField>();
        // The level field starts at "1", so a level number is already present before anything is
        // typed.
        handler.LevelInputField.text = "1";

        // The generator must exist before its buttons, because each button is handed a delegate
        // bound to this instance.
        RandomLevelGenerator generator = SceneBuilder.Create<RandomLevelGenerator>("RandomLevelGenerator");
        SceneBuilder.Button("Button - Random", canvas, generator.CreateRandomLevel);
        SceneBuilder.Button("Button - Next", canvas, generator.LoadNext);
        SceneBuilder.Button("Button - SaveAndNext", canvas, generator.SaveAndNext);

        SceneBuilder.Finish();
    }
}
