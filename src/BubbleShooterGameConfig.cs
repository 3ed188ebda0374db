/*
 * Uses the same per-project config plumbing as the other game configs, but with no settings in the
 * JSON. SetUpConfig parses the game_config resource without reading any key. SaveConfig writes a
 * JSON object with no keys to the per-project file. LoadConfig copies that file over
 * Assets/Resources/game_config.txt. ReplaceAssetsConfig leaves the assets unchanged.
 */
using UnityEngine;
using SimpleJSON;
using System.IO;

public class BubbleShooterGameConfig : BaseGameConfig
{
    public int BoosterType;
    public override void SetUpConfig()
    {
        // The next line throws if no game_config text asset exists, because configText would be
        // null.
        TextAsset configText = Resources.Load("game_config") as TextAsset;
        JSONNode jsonData = JSONNode.Parse(configText.text);
        JSONClass configJson = jsonData.AsObject;
    }

    public override void ReplaceAssetsConfig()
    {
    }

    public override void SaveConfig()
    {
        JSONClass jsonClass = new JSONClass();
        // The file for project 5 is ProjectsData/5game_config.txt, and it receives an object with
        // no keys.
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
        // The id comes before the name with no separator, so id 5 gives "5game_config.txt".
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
            // Copies with overwrite on. Any failure, such as a missing per-project file, is logged
            // and swallowed.
            System.IO.File.Copy(SourceFile, destinationFile, true);
        }
        catch (System.Exception ex)
        {
            Debug.Log(ex.Message);
        }
    }

    private static void WritingToFile(int projectID, string json)
    {
        // WriteAllText creates or replaces the file in both branches; only the log message
        // differs. Exceptions, for example from a missing folder, are not caught.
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
    /// Builds the source as folder + name + ".png" and the destination as path + ".png". It reports
    /// success with true and logs and returns false on any copy error.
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
