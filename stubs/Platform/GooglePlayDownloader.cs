// Stands in for the Google Play expansion-file (OBB) downloader plugin: the expansion folder comes from the environment variable GAME_OBB; nothing is downloaded.
using System;
using System.IO;

public static class GooglePlayDownloader
{
    /// <summary>The expansion-file folder (GAME_OBB), or null when it is not set (no external storage).</summary>
    public static string GetExpansionFilePath()
    {
        string path = Environment.GetEnvironmentVariable("GAME_OBB");
        return string.IsNullOrEmpty(path) ? null : path;
    }

    /// <summary>The main expansion file (main*.obb) in the folder, or null when there is none.</summary>
    public static string GetMainOBBPath(string expansionFilePath)
    {
        if (string.IsNullOrEmpty(expansionFilePath) || !Directory.Exists(expansionFilePath))
        {
            return null;
        }

        string[] files = Directory.GetFiles(expansionFilePath, "main*.obb");
        if (files.Length == 0)
        {
            return null;
        }
        Array.Sort(files, StringComparer.Ordinal);
        return files[0];
    }

    /// <summary>Would start the store's download; there is no store here, so nothing arrives.</summary>
    public static void FetchOBB()
    {
    }
}
