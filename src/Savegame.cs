/*
 * Keeps the savegame as a string dictionary in memory. Load fills it from save.txt, GetInt, SetInt
 * and DeleteKey change only memory, and Save writes the whole dictionary back. SaveData's static
 * reader and writer also serve as the file format for Options.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

public class Savegame
{
    public SaveData save = new SaveData();

    public static string GetPath()
    {
        return Path.Combine(Application.persistentDataPath, "save.txt");
    }

    public static Savegame Load()
    {
        Savegame savegame = new Savegame();
        savegame.save.values = SaveData.ReadFile(GetPath());
        return savegame;
    }

    public void Save()
    {
        SaveData.WriteFile(GetPath(), save.values);
    }
}

// Keyed values of the save, and the escaped name=value file format shared with Options.
public class SaveData
{
    public Dictionary<string, string> values = new Dictionary<string, string>();

    public int GetInt(string key, int defaultValue)
    {
        string value;
        int result;
        // A missing key, or a value that is not an integer such as "x", returns defaultValue.
        if (values.TryGetValue(key, out value) && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
            return result;
        return defaultValue;
    }

    public void SetInt(string key, int value)
    {
        values[key] = value.ToString(CultureInfo.InvariantCulture);
    }

    public void DeleteKey(string key)
    {
        values.Remove(key);
    }

    // Backslash, newline, carriage return and '=' are escaped, so each entry stays on one line and
    // the first '=' always separates name and value.
    public static string Escape(string text)
    {
        // Backslash is escaped first, so the backslashes added for the other characters are not
        // doubled: "a=b" becomes "a\eb".
        return text.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\r", "\\r").Replace("=", "\\e");
    }

    public static string Unescape(string text)
    {
        StringBuilder sb = new StringBuilder(text.Length);
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            // A backslash passes the next character through as it is, unless it is n, r or e, so
            // two backslashes give one. A lone trailing backslash is kept.
            if (c == '\\' && i + 1 < text.Length)
            {
                i++;
                c = text[i];
                sb.Append(c == 'n' ? '\n' : c == 'r' ? '\r' : c == 'e' ? '=' : c);
            }
            else
            {
                sb.Append(c);
            }
        }
        return sb.ToString();
    }

    public static Dictionary<string, string> ReadFile(string path)
    {
        Dictionary<string, string> result = new Dictionary<string, string>();
        try
        {
            if (!File.Exists(path))
                return result;
            foreach (string line in File.ReadAllLines(path))
            {
                int separator = line.IndexOf('=');
                // The line is split at the first '=', which Escape guarantees is the separator.
                // Lines without one, or with an empty name, are skipped, and a repeated name keeps
                // its last value.
                if (separator > 0)
                    result[Unescape(line.Substring(0, separator))] = Unescape(line.Substring(separator + 1));
            }
        }
        catch (Exception e)
        {
            // When the file cannot be read, the result is empty, so callers start from defaults.
            Globals.Log("Could not read " + path + ": " + e.Message);
        }
        return result;
    }

    public static void WriteFile(string path, Dictionary<string, string> values)
    {
        try
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, string> pair in values)
            {
                // Entries are written in the dictionary's order, and a null value is written as
                // empty.
                sb.Append(Escape(pair.Key)).Append('=').Append(Escape(pair.Value ?? "")).Append('\n');
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, sb.ToString());
        }
        catch (Exception e)
        {
            // A failed write is only logged; the in-memory values are unchanged.
            Globals.Log("Could not write " + path + ": " + e.Message);
        }
    }
}
