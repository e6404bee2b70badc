/*
 * Reads the server's options text, one name=value per line, into the static ad and interstitial
 * settings that other code reads.
 */
using System.Globalization;

// Settings from the server's options file; the defaults hold until it arrives.
public static class OnlineOptions
{
    public static int showad1 = 1;
    public static int showad2 = 1;
    public static int showad3 = 1;
    public static string interstitialsetup2 = "admob,ironsource";

    public static void Process(string text)
    {
        if (string.IsNullOrEmpty(text))
            return;
        // Names are trimmed and lowercased but values only trimmed, so a trailing \r is dropped.
        // Unknown names are ignored, and a repeated name keeps its last value.
        foreach (string line in text.Split('\n'))
        {
            int separator = line.IndexOf('=');
            // Skips lines with no '=' or an empty name before it.
            if (separator <= 0)
                continue;
            string name = line.Substring(0, separator).Trim().ToLowerInvariant();
            string value = line.Substring(separator + 1).Trim();
            switch (name)
            {
                case "showad1":
                    showad1 = ParseInt(value, showad1);
                    break;
                case "showad2":
                    showad2 = ParseInt(value, showad2);
                    break;
                case "showad3":
                    showad3 = ParseInt(value, showad3);
                    break;
                case "interstitialsetup2":
                    interstitialsetup2 = value;
                    break;
            }
        }
    }

    private static int ParseInt(string value, int current)
    {
        int result;
        // An unparsable value such as "yes" leaves the field at its current value.
        return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : current;
    }
}
