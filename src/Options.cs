/*
 * Load fills a fresh Options from options.txt through SaveData, converting each stored string to
 * its field's type. Save writes every field back, so a new public field is persisted with no
 * further code.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

// Player settings kept between runs as name=value lines, one per public field.
public class Options
{
    public bool KulKar = false;
    public bool KulFyr = false;
    public bool DidRate = false;
    public long LastShownFullscreenAd = 0;
    public int PieceSet = 0;
    public int Launches = 0;
    public string InProgress = "";
    public string BoughtPacks = "";
    public string PreviousDaily = "";
    public string LastOpenedPacks = "";
    public string CurrentCustomDailys = "";

    public static string GetPath()
    {
        return Path.Combine(Application.persistentDataPath, "options.txt");
    }

    public static Options Load()
    {
        Options options = new Options();
        Dictionary<string, string> values = SaveData.ReadFile(GetPath());
        foreach (FieldInfo field in typeof(Options).GetFields())
        {
            string value;
            // Fields missing from the file keep their defaults, and a renamed field reads as
            // missing.
            if (!values.TryGetValue(field.Name, out value))
                continue;
            try
            {
                // Booleans round-trip as "True" and "False" and numbers in invariant form. A value
                // that will not convert is logged and the default is kept.
                field.SetValue(options, Convert.ChangeType(value, field.FieldType, CultureInfo.InvariantCulture));
            }
            catch (Exception e)
            {
                Globals.Log("Options: bad value for " + field.Name + ": " + e.Message);
            }
        }
        return options;
    }

    public void Save()
    {
        Dictionary<string, string> values = new Dictionary<string, string>();
        foreach (FieldInfo field in typeof(Options).GetFields())
        {
            // The file is rebuilt from the fields alone, so keys that match no field are dropped.
            values[field.Name] = Convert.ToString(field.GetValue(this), CultureInfo.InvariantCulture) ?? "";
        }
        SaveData.WriteFile(GetPath(), values);
    }
}
