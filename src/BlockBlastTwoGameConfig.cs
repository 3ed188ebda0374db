/*
 * Holds one integer setting under the JSON key "cdagi", which picks the colour-arm graphic.
 * SetUpConfig reads it from the game_config text resource. SaveConfig writes it to a per-project
 * file under ProjectsData, named by ProjectSelector's id. LoadConfig copies that per-project file
 * over Assets/Resources/game_config.txt, which is the file SetUpConfig loads. ReplaceAssetsConfig
 * copies the PNG chosen by the number into the game's texture folder.
 */
using UnityEngine;
using SimpleJSON;
using System.IO;

public class BlockBlastTwoGameConfig : BaseGameConfig {
    public int ColorDestroyArmGraphicID;
    public override void SetUpConfig()
    {
        // Resources.Load yields null when no game_config text asset exists, and reading .text on
        // the next line would then throw.
        TextAsset configText = Resources.Load("game_config") as TextAsset;
        JSONNode jsonData = JSONNode.Parse(configText.text);
        JSONClass configJson = jsonData.AsObject;
        // For {"cdagi":"3"} this gives 3. int.Parse throws if the key is absent or its value is
        // empty or not a whole number.
        ColorDestroyArmGraphicID = int.Parse(configJson["cdagi"].Value);
    }

    public override void ReplaceAssetsConfig()
    {
        // With ColorDestroyArmGraphicID 3, this copies color_arm3.png from
        // blockblasttwo/color_destroy_arm under the root to Textures/color_arm.png, replacing the
        // current texture.
        MovePNGFiles("color_arm" + ColorDestroyArmGraphicID, SaveAndReadFromFile.GetRootProjectPath() + "/blockblasttwo/color_destroy_arm/", Application.dataPath + "/BlockBlast2/Textures/color_arm");
    }

    public override void SaveConfig()
    {
        JSONClass jsonClass = new JSONClass();
        // The number is stored as a JSON string, which SetUpConfig turns back into an int with
        // int.Parse.
        jsonClass.Add("cdagi", ColorDestroyArmGraphicID.ToString());

        WritingToFile(ProjectSelector.instance.ProjectId, jsonClass.ToString());
    }

    public override void LoadConfig()
    {
        MoveConfig(ProjectSelector.instance.ProjectId);
    }

    private static string GetPath()
    {
        return SaveAndReadFromFile.GetRootProjectPath() + "ProjectsData/";
    }

    private static string GetFile(int id)
    {
        // The id is prefixed with no separator, so project 12 maps to "12game_config.txt".
        return id + "game_config.txt";
    }

    private static void MoveConfig(int projectId)
    {
        try
        {
            string fileName = "game_config.txt";
            //source  
            string sourcePath = Application.dataPath + "/Resources/";
            string SourceFile = GetPath() + GetFile(projectId);
            //destination         
            string destinationFile = sourcePath + fileName;
            // Overwrites the resource copy. A missing project file or a bad path is only logged,
            // so the old resource stays in place.
            System.IO.File.Copy(SourceFile, destinationFile, true);
        }
        catch (System.Exception ex)
        {
            Debug.Log(ex.Message);
        }
    }

    private static void WritingToFile(int projectID, string json)
    {
        // File.WriteAllText creates or overwrites the file either way, so the branches differ only
        // in their log text. Nothing is caught here, so a missing ProjectsData folder throws to
        // the caller.
        if (File.Exists(GetPath() + GetFile(projectID)))
        {
            System.IO.File.WriteAllText(GetPath() + GetFile(projectID), json);
            Debug.Log("override new file: " + GetFile(projectID));
        }
        else
        {
            Debug.Log("creating new file: " + GetFile(projectID));
            System.IO.File.WriteAllText(GetPath() + GetFile(projectID), json);
        }
    }

    /// <summary>
    /// Appends ".png" to both the source name and the destination path. It returns false and logs
    /// the message when the copy fails.
    /// </summary>
    private static bool MovePNGFiles(string sourceFileName, string sourceFolderPath, string destenationFilePath)
    {
        try
        {
            string fileName = sourceFileName + ".png";
            //source  
            string sourcePath = sourceFolderPath;
            //destination 
            string destinationFile = destenationFilePath + ".png";
            string SourceFile = sourcePath + fileName;
            System.IO.File.Copy(SourceFile, destinationFile, true);
            return true;
        }
        catch (System.Exception ex)
        {
            Debug.Log(ex.Message);
            return false;
        }
    }
}
