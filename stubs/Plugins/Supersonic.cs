// Stand-in for the Supersonic (ironSource) ad plug-in: only the members the game calls.
using System;

public class Supersonic
{
    private static Supersonic agent;
    private bool initialized;
    private bool interstitialReady;

    public static Supersonic Agent
    {
        get
        {
            if (agent == null)
                agent = new Supersonic();
            return agent;
        }
    }

    internal static void Reset()
    {
        agent = null;
    }

    public void start()
    {
    }

    /// <summary>
    /// The app key and user id are ignored here, while the SDK sends them to its servers; only the
    /// network state decides whether init succeeds.
    /// </summary>
    public void initInterstitial(string appKey, string userId)
    {
        AdStandIn.Print("ironsource init");
        AdStandIn.Answer(() =>
        {
            initialized = AdStandIn.Online;
            AdStandIn.Print(initialized ? "ironsource init success" : "ironsource init failed");
            if (initialized)
                SupersonicEvents.InitSuccess();
            else
                SupersonicEvents.InitFailed(new SupersonicError(508, "Init failed: no internet connection"));
        });
    }

    public void loadInterstitial()
    {
        AdStandIn.Print("ironsource interstitial requested");
        AdStandIn.Answer(() =>
        {
            if (!initialized)
            {
                AdStandIn.Print("ironsource interstitial load failed (not initialized)");
                SupersonicEvents.LoadFailed(new SupersonicError(510, "Interstitial not initialized"));
            }
            else if (AdStandIn.IronsourceFill && AdStandIn.Online)
            {
                interstitialReady = true;
                AdStandIn.Print("ironsource interstitial ready");
                SupersonicEvents.Ready();
            }
            else
            {
                AdStandIn.Print("ironsource interstitial no fill");
                SupersonicEvents.LoadFailed(new SupersonicError(509, "No ads to show"));
            }
        });
    }

    public void showInterstitial()
    {
        if (!interstitialReady)
        {
            AdStandIn.Print("ironsource interstitial not ready");
            AdStandIn.Answer(() => SupersonicEvents.ShowFailed(new SupersonicError(509, "No ads to show")));
            return;
        }
        interstitialReady = false;
        SupersonicEvents.Opened();
        SupersonicEvents.ShowSucceeded();
        AdStandIn.Show("ironsource");
    }

    // The app goes to or comes back from the background; the stand-in has nothing to do.
    public void onPause()
    {
    }

    public void onResume()
    {
    }
}

public static class SupersonicEvents
{
    public static event Action onInterstitialInitSuccessEvent;
    public static event Action<SupersonicError> onInterstitialInitFailedEvent;
    public static event Action onInterstitialReadyEvent;
    public static event Action<SupersonicError> onInterstitialLoadFailedEvent;
    public static event Action onInterstitialShowSuccessEvent;
    public static event Action<SupersonicError> onInterstitialShowFailedEvent;
    /// <summary>
    /// This stub never raises it, while the SDK raises it when the user taps the interstitial.
    /// </summary>
    public static event Action onInterstitialClickEvent;
    public static event Action onInterstitialOpenEvent;
    public static event Action onInterstitialCloseEvent;

    // Only this class may raise its events, so the stand-in raises them through these.
    internal static void InitSuccess() => onInterstitialInitSuccessEvent?.Invoke();
    internal static void InitFailed(SupersonicError e) => onInterstitialInitFailedEvent?.Invoke(e);
    internal static void Ready() => onInterstitialReadyEvent?.Invoke();
    internal static void LoadFailed(SupersonicError e) => onInterstitialLoadFailedEvent?.Invoke(e);
    internal static void Opened() => onInterstitialOpenEvent?.Invoke();
    internal static void ShowSucceeded() => onInterstitialShowSuccessEvent?.Invoke();
    internal static void ShowFailed(SupersonicError e) => onInterstitialShowFailedEvent?.Invoke(e);
    internal static void Closed() => onInterstitialCloseEvent?.Invoke();

    internal static void Reset()
    {
        onInterstitialInitSuccessEvent = null;
        onInterstitialInitFailedEvent = null;
        onInterstitialReadyEvent = null;
        onInterstitialLoadFailedEvent = null;
        onInterstitialShowSuccessEvent = null;
        onInterstitialShowFailedEvent = null;
        onInterstitialClickEvent = null;
        onInterstitialOpenEvent = null;
        onInterstitialCloseEvent = null;
    }
}

public class SupersonicError
{
    public int code;
    public string description;

    public SupersonicError(int code, string description)
    {
        this.code = code;
        this.description = description;
    }

    public override string ToString()
    {
        return code + " : " + description;
    }
}
