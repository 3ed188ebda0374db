using System.IO;
using UnityEngine;

/// <summary>
/// Paths of the project's own files outside the build's data folder.
/// </summary>
public static class SaveAndReadFromFile
{
    /// <summary>
    /// The project folder: the parent of the data folder, with a closing slash.
    /// </summary>
    public static string GetRootProjectPath()
    {
        return Path.GetDirectoryName(Application.dataPath) + "/";
    }
}
