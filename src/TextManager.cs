using System.Collections.Generic;
using UnityEngine;

// A table of KEY=Text lines from Resources; "\n" in a text stands for a newline.
public class TextManager
{
    private Dictionary<string, string> texts = new Dictionary<string, string>();
    private bool keyWhenMissing;

    public TextManager(string resourcePath, bool keyWhenMissing)
    {
        this.keyWhenMissing = keyWhenMissing;
        TextAsset asset = Resources.Load(resourcePath, typeof(TextAsset)) as TextAsset;
        if (asset == null)
        {
            Globals.Log("Missing text table " + resourcePath);
            return;
        }
        foreach (string line in asset.text.TrimStart('\uFEFF').Split('\n'))
        {
            int separator = line.IndexOf('=');
            if (separator > 0)
                texts[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).TrimEnd('\r').Replace("\\n", "\n");
        }
    }

    // A missing key gives the key itself, or "" for a table made with keyWhenMissing false.
    public string GetText(string key)
    {
        string text;
        if (key != null && texts.TryGetValue(key, out text))
            return text;
        return keyWhenMissing && key != null ? key : "";
    }

    public string GetText(string key, string suffix)
    {
        return GetText(key) + suffix;
    }
}
