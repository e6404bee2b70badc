// Stand-in for the KxNativeLib native plug-in: only the members the game calls.
using System;
using System.IO;
using UnityEngine;

public static class KxNativeLib
{
    // This device's advertising id: made once, then kept in the data folder.
    public static string GetAdvertisingID()
    {
        string path = Path.Combine(Player.DataPath, "advertising-id.txt");
        if (File.Exists(path))
        {
            string kept = File.ReadAllText(path).Trim();
            if (kept.Length > 0)
                return kept;
        }
        string id = Guid.NewGuid().ToString();
        Directory.CreateDirectory(Player.DataPath);
        File.WriteAllText(path, id);
        return id;
    }
}
