using System.IO;
using UnityEngine;

/// <summary>
/// The editor tools' files: the root folder of the projects' data under persistentDataPath, and level
/// files by number ("null" when a level has no file).
/// </summary>
public static class SaveAndReadFromFile
{
    public static string GetRootProjectPath()
    {
        string root = Path.Combine(Application.persistentDataPath, "LevelBuilder") + Path.DirectorySeparatorChar;
        Directory.CreateDirectory(root + "ProjectsData");
        return root;
    }

    public static string ReadFile(int level, string folder, string suffix)
    {
        string file = GetFile(level, folder, suffix);
        return File.Exists(file) ? File.ReadAllText(file) : "null";
    }

    public static void WriteFile(int level, string folder, string suffix, string text)
    {
        Directory.CreateDirectory(folder);
        File.WriteAllText(GetFile(level, folder, suffix), text);
    }

    private static string GetFile(int level, string folder, string suffix)
    {
        return folder + level + suffix + ".txt";
    }
}
