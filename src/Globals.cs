/*
 * Holds game-wide constants and the shared Options, Savegame and text managers, which Load fills
 * and Save writes back, along with screen, platform and clock checks read elsewhere. Load must run
 * before those fields are read, and Save skips any that are still null.
 */
using System;
using UnityEngine;

public static class Globals
{
    public const string GAMENAME = "Jigsaw Puzzle";
    public const string SERVER_URL = "https://content.example/";
    public const bool PUZZLE_SHOW_DESCRIPTIONS = true;

    public static Options TheOptions;
    public static Savegame TheSavegame;
    public static TextManager TextManager;
    public static TextManager TextPuzzleManager;
    public static PackDownloadManager ThePackDownloadManager;

    public static bool Is2x
    {
        get
        {
            // The longer screen side decides: 2048 by 1536 gives true, 1280 by 720 gives false.
            return Mathf.Max(Screen.width, Screen.height) >= 1600;
        }
    }

    // A screen diagonal of 6.5 inches or more counts as a tablet.
    public static bool IsTablet()
    {
        // An unknown or zero dpi gives false instead of dividing by it.
        if (Screen.dpi <= 0)
            return false;
        // For example, 1920 by 1080 at 440 dpi has a diagonal of about 2203 pixels, or 5.0 inches,
        // so it is not a tablet.
        double diagonal = Math.Sqrt((double)Screen.width * Screen.width + (double)Screen.height * Screen.height);
        return diagonal / Screen.dpi >= 6.5;
    }

    public static bool IsLowMemoryDevice()
    {
        return SystemInfo.systemMemorySize < 1024;
    }

    public static bool IsWeb()
    {
        return Application.platform == RuntimePlatform.WebGLPlayer;
    }

    public static bool HasNotCustomPhoto()
    {
        return Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer;
    }

    // UTC, so a clock change for daylight saving does not move the ad cooldown.
    public static long GetDateTimeNowAsMinutes()
    {
        // Returns whole minutes since DateTime.MinValue; the integer division drops the seconds.
        return DateTime.UtcNow.Ticks / TimeSpan.TicksPerMinute;
    }

    public static void Log(string text)
    {
        Debug.Log(text);
    }

    // Android 2.x lacks current TLS, so those devices fetch over plain http.
    public static string GetHttpsUrl(string url)
    {
        // Only the scheme is swapped and the rest of the URL stays as given. Null and non-https
        // URLs come back unchanged.
        if (url != null && url.StartsWith("https://") && SystemInfo.operatingSystem.Contains("Android OS 2."))
            return "http://" + url.Substring("https://".Length);
        return url;
    }

    public static void Load()
    {
        TheOptions = Options.Load();
        TheSavegame = Savegame.Load();
        TextManager = new TextManager("texts/english", true);
        TextPuzzleManager = new TextManager("texts/puzzles", false);
    }

    public static void Save()
    {
        // The null checks let Save run before Load without failing.
        if (TheOptions != null)
            TheOptions.Save();
        if (TheSavegame != null)
            TheSavegame.Save();
    }
}
