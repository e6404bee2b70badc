// Stand-in for the ad networks' servers and screens: host settings and controls for the AdMob and Supersonic stand-ins.
using System;
using UnityEngine;

public static class AdStandIn
{
    public static bool AdmobFill = true;
    public static bool IronsourceFill = true;
    // Game seconds before a network answers (through Player.Schedule).
    public static float AnswerDelay = 0.5f;
    // The network whose interstitial is on screen: null, "admob" or "ironsource".
    public static string Showing;
    public static bool BannerVisible;

    // The user closes the interstitial on screen.
    public static void CloseAd()
    {
        if (Showing == null)
            return;
        string network = Showing;
        Showing = null;
        Print(network + " interstitial closed");
        Player.Resume();
        if (network == "ironsource")
            SupersonicEvents.Closed();
    }

    public static void Reset()
    {
        AdmobFill = true;
        IronsourceFill = true;
        AnswerDelay = 0.5f;
        Showing = null;
        BannerVisible = false;
        Prime31.AdMob.Reset();
        Supersonic.Reset();
        SupersonicEvents.Reset();
    }

    internal static void Print(string text)
    {
        Console.Out.WriteLine("[ad] " + text);
    }

    internal static void Answer(Action action)
    {
        Player.Schedule(AnswerDelay, action);
    }

    internal static bool Online
    {
        get { return Application.internetReachability != NetworkReachability.NotReachable; }
    }

    internal static void Show(string network)
    {
        Showing = network;
        Print(network + " interstitial shown");
        Player.Pause();
    }
}
