/*
 * Checks how game config components read, save and apply the shared game_config.txt under the
 * Resources folder. The file's shipped text is read when each test instance is built and written
 * back in Dispose, so a test's saves never reach the next one. Saved runs SaveConfig, then
 * LoadConfig, and returns the file's text, which ties the written keys to what loading accepts.
 * Each config type is added on its own new object through Add, after LoadBuilder has opened the
 * builder scene and cached the project root path.
 */
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

public class ConfigTests : GameTest
{
    static readonly string Config = Path.Combine(Application.dataPath, "Resources", "game_config.txt");
    /// <summary>
    /// Read per test instance, before any test writes the file, so Dispose restores the text as
    /// shipped.
    /// </summary>
    readonly string shipped = File.ReadAllText(Config);
    string root;

    public override void Dispose()
    {
        File.WriteAllText(Config, shipped);
        base.Dispose();
    }

    void LoadBuilder()
    {
        Engine.LoadScene("BloackBlastLevelBuilder");
        Engine.Frame();
        root = SaveAndReadFromFile.GetRootProjectPath();
    }

    /// <summary>
    /// Each config lands on a new object named after its type.
    /// </summary>
    static T Add<T>() where T : BaseGameConfig => new GameObject(typeof(T).Name).AddComponent<T>();

    static string Saved(BaseGameConfig config)
    {
        config.SaveConfig();
        config.LoadConfig();
        return File.ReadAllText(Config);
    }

    [Fact]
    public void SetUpConfigReadsTheShippedKeys()
    {
        LoadBuilder();
        BaseGameConfig.instance.SetUpConfig();
        MathThreeTwoGameConfig match = Add<MathThreeTwoGameConfig>();
        match.BoosterType = 5;
        match.BorderType = 5;
        // The 5s set just before must be replaced by the shipped values 1, 1, 0.9 and 1, which
        // proves SetUpConfig reads the file rather than keeping field values.
        match.SetUpConfig();
        BlockBlastTwoGameConfig blast = Add<BlockBlastTwoGameConfig>();
        blast.ColorDestroyArmGraphicID = 5;
        blast.SetUpConfig();

        Assert.Equal(1, match.BoosterType);
        Assert.Equal(1, match.BorderType);
        Assert.Equal(0.9f, match.TileColorMultiply);
        Assert.Equal(1, blast.ColorDestroyArmGraphicID);
    }

    [Fact]
    public void SaveWritesTheProjectsConfigAndLoadCopiesItForTheGameScene()
    {
        LoadBuilder();
        Assert.Equal("{}", Saved(BaseGameConfig.instance));
        // The base config's save is also written as the project copy under ProjectsData.
        Assert.Equal("{}", File.ReadAllText(root + "ProjectsData/1game_config.txt"));

        MathThreeTwoGameConfig match = Add<MathThreeTwoGameConfig>();
        match.BoosterType = 2;
        match.BorderType = 3;
        match.TileColorMultiply = 0.75f;
        // Saved on a machine that writes decimal commas, read on one that writes points.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        // Even under a culture that writes 0,75, the value must be saved as "0.75", with each
        // setting stored as a string under its short key.
        Assert.Equal("{\"bt\":\"2\",\"br\":\"3\",\"tcm\":\"0.75\"}", Saved(match));
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // Loading the MatchThreeTwo scene makes BaseGameConfig.instance a MathThreeTwoGameConfig
        // that reads 0.75 back under the invariant culture.
        Engine.LoadScene(MatchThreeTwoScene.Name);
        Engine.Frame();
        Assert.Equal(0.75f, ((MathThreeTwoGameConfig)BaseGameConfig.instance).TileColorMultiply);

        BlockBlastTwoGameConfig blast = Add<BlockBlastTwoGameConfig>();
        blast.ColorDestroyArmGraphicID = 4;
        Assert.Equal("{\"cdagi\":\"4\"}", Saved(blast));
    }

    [Fact]
    public void ReplaceAssetsCopiesTheChosenTexture()
    {
        LoadBuilder();
        MathThreeTwoGameConfig match = Add<MathThreeTwoGameConfig>();
        match.BorderType = 3;
        Directory.CreateDirectory(root + "boards_tiles");
        File.WriteAllText(root + "boards_tiles/3.png", "border 3");
        BlockBlastTwoGameConfig blast = Add<BlockBlastTwoGameConfig>();
        blast.ColorDestroyArmGraphicID = 2;
        Directory.CreateDirectory(root + "blockblasttwo/color_destroy_arm");
        File.WriteAllText(root + "blockblasttwo/color_destroy_arm/color_arm2.png", "arm 2");

        // Each config copies the texture picked by its field: BorderType 3 selects
        // boards_tiles/3.png and ColorDestroyArmGraphicID 2 selects color_arm2.png. The copies
        // overwrite the fixed texture names the game uses.
        match.ReplaceAssetsConfig();
        blast.ReplaceAssetsConfig();

        Assert.Equal("border 3", File.ReadAllText(Application.dataPath + "/MatchThree2/Textures/border.png"));
        Assert.Equal("arm 2", File.ReadAllText(Application.dataPath + "/BlockBlast2/Textures/color_arm.png"));
    }
}
