/*
 * Holds three settings for the match-three game: booster type "bt", border type "br" and tile
 * colour multiplier "tcm". SetUpConfig reads them from the game_config text resource. SaveConfig
 * writes them to a per-project file under ProjectsData, named by ProjectSelector's id. LoadConfig
 * copies that file over Assets/Resources/game_config.txt, the file SetUpConfig loads.
 * ReplaceAssetsConfig copies the border PNG selected by BorderType into the game's textures.
 */
using UnityEngine;
using SimpleJSON;
using System.IO;
using System.Globalization;

public class MathThreeTwoGameConfig : BaseGameConfig
{
    public int BoosterType;
	public int BorderType;
    public float TileColorMultiply;
    public override void SetUpConfig()
    {
        TextAsset configText = Resources.Load("game_config") as TextAsset;
        JSONNode jsonData = JSONNode.Parse(configText.text);
        JSONClass configJson = jsonData.AsObject;

        // "bt" is required: an absent or empty value makes int.Parse throw. The other two keys
        // below have defaults.
        BoosterType = int.Parse(configJson["bt"].Value);
		// An absent or empty "br" becomes 1. Any other value must be a whole number.
		BorderType = (configJson["br"].Value == string.Empty ? 1 : int.Parse(configJson["br"].Value));
        // Invariant culture makes "0.8" parse as 0.8 even where the system locale uses a comma
        // decimal separator. An empty value defaults to 1.
        TileColorMultiply = (configJson["tcm"].Value == string.Empty ? 1 : float.Parse(configJson["tcm"].Value, CultureInfo.InvariantCulture));
    }

    public override void ReplaceAssetsConfig()
    {
        // With BorderType 2, copies boards_tiles/2.png under the project root to
        // MatchThree2/Textures/border.png, overwriting it.
        MovePNGFiles(BorderType.ToString(), SaveAndReadFromFile.GetRootProjectPath() + "/boards_tiles/", Application.dataPath + "/MatchThree2/Textures/border");
    }

    public override void SaveConfig()
    {
        JSONClass jsonClass = new JSONClass();
        jsonClass.Add("bt", BoosterType.ToString());
		jsonClass.Add("br", BorderType.ToString());
        // Writing with invariant culture keeps a dot decimal, so SetUpConfig's invariant parse
        // reads the same number back.
        jsonClass.Add("tcm", TileColorMultiply.ToString(CultureInfo.InvariantCulture));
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
        // The project id comes first with no separator, so id 7 gives "7game_config.txt".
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
            // Overwrites the resource file. Failures such as a missing project file are logged and
            // otherwise ignored.
            System.IO.File.Copy(SourceFile, destinationFile, true);
        }
        catch (System.Exception ex)
        {
            Debug.Log(ex.Message);
        }
    }

    private static void WritingToFile(int projectID, string json)
    {
        // Both branches write the same text with WriteAllText, which creates or replaces the file.
        // Only the log message differs, and exceptions are not caught.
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
            // The source is folder + name + ".png" and the destination is path + ".png". Copy
            // errors are logged and turned into a false return.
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
