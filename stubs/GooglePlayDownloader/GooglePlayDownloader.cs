// Stand-in for Unity's Google Play OBB Downloader plugin (GooglePlayDownloader): the expansion
// file lives in the device storage (Application.persistentDataPath); FetchOBB writes the main
// expansion file there at once, as a finished download would.
using System.IO;
using UnityEngine;

public class GooglePlayDownloader
{
    const string PACKAGE = "com.example.runner";
    const int VERSION_CODE = 1;

    /// <summary>The folder that holds the package's expansion files.</summary>
    public static string GetExpansionFilePath()
    {
        return Path.Combine(Application.persistentDataPath, "Android", "obb", PACKAGE);
    }

    /// <summary>The main expansion file's path, or null while it is missing.</summary>
    public static string GetMainOBBPath(string expansionFilePath)
    {
        if (expansionFilePath == null)
            return null;
        string main = MainFile(expansionFilePath);
        return File.Exists(main) ? main : null;
    }

    public static void FetchOBB()
    {
        string folder = GetExpansionFilePath();
        Directory.CreateDirectory(folder);
        File.WriteAllText(MainFile(folder), "expansion file " + PACKAGE + " version " + VERSION_CODE + "\n");
    }

    static string MainFile(string folder)
    {
        return Path.Combine(folder, "main." + VERSION_CODE + "." + PACKAGE + ".obb");
    }
}
