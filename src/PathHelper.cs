using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Files the game keeps under Application.persistentDataPath (downloaded contents).
/// </summary>
public static class PathHelper
{
    public static string persistentDataWritePath
    {
        get { return Application.persistentDataPath; }
    }

    /// <summary>
    /// The full path of a kept file, or null when there is none.
    /// </summary>
    public static string GetPersistentFile(string relativePath)
    {
        var path = Path.Combine(persistentDataWritePath, relativePath);
        return File.Exists(path) ? path : null;
    }

    public static bool SaveData(string relativePath, byte[] data)
    {
        try
        {
            var path = Path.Combine(persistentDataWritePath, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, data);
            return true;
        }
        catch (Exception e)
        {
            Debug.LogWarning("PathHelper.SaveData failed: " + relativePath + " " + e.Message);
            return false;
        }
    }
}
