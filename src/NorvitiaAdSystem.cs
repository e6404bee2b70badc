/*
 * Shows interstitial and banner ads through two SDKs: AdMob (via Prime31) and the Supersonic
 * agent, which serves the "ironsource" system. A show request passes online switches, network, OS
 * and a three-minute gap, then walks the comma-separated order in
 * OnlineOptions.interstitialsetup2. Each system shows a cached ad or starts a load, and a failed
 * or uninitialized system hands on to the next entry until the list runs out. The SDK callbacks
 * wired in Setup set the shared cached and loading flags, and they show the ad only while a
 * request is pending and younger than TIME_CHECK seconds. Closing an ad preloads the next one, and
 * resuming after RESUME_AD_TIME minutes asks for another.
 */
using UnityEngine;
using System;
using Prime31;





/// <summary>
/// Expects one instance in the scene; it is found lazily through Instance and kept alive across
/// scene loads.
/// </summary>
public class NorvitiaAdSystem : MonoBehaviour
{
    public const string IRONSOURCE_APP_KEY_GOOGLEPLAY = "YOUR_IRONSOURCE_APP_KEY_GOOGLEPLAY";
    public const string IRONSOURCE_APP_KEY_AMAZON = "YOUR_IRONSOURCE_APP_KEY_AMAZON";
    public const string IRONSOURCE_APP_KEY_IOS = "YOUR_IRONSOURCE_APP_KEY_IOS";
    public const string ADMOB_INTERSTITIAL_ID_GOOGLEPLAY = "YOUR_ADMOB_INTERSTITIAL_ID_GOOGLEPLAY";
    public const string ADMOB_INTERSTITIAL_ID_AMAZON = "YOUR_ADMOB_INTERSTITIAL_ID_AMAZON";
    public const string ADMOB_INTERSTITIAL_ID_IOS = "YOUR_ADMOB_INTERSTITIAL_ID_IOS";
    public const string ADMOB_BANNER_ID_GOOGLEPLAY = "YOUR_ADMOB_BANNER_ID_GOOGLEPLAY";
    public const string ADMOB_BANNER_ID_AMAZON = "YOUR_ADMOB_BANNER_ID_AMAZON";
    public const string ADMOB_BANNER_ID_IOS = "YOUR_ADMOB_BANNER_ID_IOS";
    /// <summary>
    /// Seconds after a request within which a loaded ad is still shown; later arrivals stay cached,
    /// and the request ends.
    /// </summary>
    public const float TIME_CHECK = 7f;
    /// <summary>
    /// Minutes the app must stay paused before a resume asks for an interstitial, compared against
    /// TimeSpan.TotalMinutes.
    /// </summary>
    public const float RESUME_AD_TIME = 5f;

    /// <summary>
    /// Entry names as they appear, lowercased, in OnlineOptions.interstitialsetup2.
    /// </summary>
    public const string AD_SYSTEM_ADMOB = "admob";
    public const string AD_SYSTEM_IRONSOURCE = "ironsource";
    public const string AD_SYSTEM_RANDOM = "random";


    static NorvitiaAdSystem s_Instance = null;
    public static NorvitiaAdSystem Instance
    {
        get
        {
            if (s_Instance == null)
            {
                // Searched only while no instance is cached; if none exists, null is returned and
                // the search repeats on the next access.
                s_Instance = FindObjectOfType(typeof(NorvitiaAdSystem)) as NorvitiaAdSystem;
                if (s_Instance == null)
                {
                    if (Application.isEditor)
                        Debug.Log("Could not locate a NorvitiaAdSystem object. You have to have exactly one NorvitiaAdSystem in the scene.");
                }
            }
            return s_Instance;
        }
    }


    private void Awake()
    {
        // Keeps the object, and with it the SDK event handlers added in Setup, across scene
        // changes.
        DontDestroyOnLoad(gameObject);
    }


    /// <summary>
    /// Set by ShowBannerAd only once AdMob is initialized, and used to ignore repeated show calls.
    /// </summary>
    public bool isShowingBannerAd = false;
    /// <summary>
    /// The first banner show creates the banner; later shows only unhide it.
    /// </summary>
    private bool createdBannerAd = false;
    /// <summary>
    /// Checked when AdMob reports a received banner, which is hidden if this is false.
    /// </summary>
    private bool canShowBannerAd = false;
    /// <summary>
    /// True while a request wants the ad displayed; preloads leave it false, so their callbacks
    /// only cache the ad.
    /// </summary>
    private bool showInterstitialAfterLoad = false;
    /// <summary>
    /// The order entry being served, which may be "random"; failover continues from this entry
    /// rather than from the system actually called.
    /// </summary>
    private string lastAdSystem;

    /// <summary>
    /// Time.time of the current request, measured against TIME_CHECK; load callbacks reset it to 0.
    /// </summary>
    private float timeRequestedInterstitial = 0f;
    /// <summary>
    /// Shared by both SDKs, so while one load is in flight neither system starts another.
    /// </summary>
    private bool isLoadingInterstitial = false;
    private bool isShowingInterstitial = false;

    /// <summary>
    /// Stamped on pause; the resume branch measures the time away from it.
    /// </summary>
    public DateTime lastSessionTime = DateTime.Now;

    /// <summary>
    /// Startup request held until the Supersonic interstitial init reports success or failure.
    /// </summary>
    private bool queuedStartupInterstitial = false;
    /// <summary>
    /// Set by either init callback; the next flag is set only on success.
    /// </summary>
    private bool ironsourceHasRunInit = false;
    private bool ironsourceInterstitialInit = false;

    private bool ironsourceCachedInterstitial = false;
    private bool admobCachedInterstitial = false;


    /// <summary>
    /// Does nothing in the editor, and it adds the handlers again on every call, so it belongs once
    /// per run; any exception is swallowed, leaving later subscriptions undone.
    /// </summary>
    public void Setup()
    {
        if (Application.isEditor)
            return;

        try
        {
            // Any platform other than Amazon or iOS keeps the GooglePlay key.
            string ironsourceKey = IRONSOURCE_APP_KEY_GOOGLEPLAY;
            if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay)
                ironsourceKey = IRONSOURCE_APP_KEY_GOOGLEPLAY;
            if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Amazon)
                ironsourceKey = IRONSOURCE_APP_KEY_AMAZON;
            if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.iOS)
                ironsourceKey = IRONSOURCE_APP_KEY_IOS;

            // The agent is started before the interstitial init that the success and failure
            // callbacks below report on.
            Supersonic.Agent.start();
            Supersonic.Agent.initInterstitial(ironsourceKey, KxNativeLib.GetAdvertisingID());
            SupersonicEvents.onInterstitialInitSuccessEvent += eventIronsourceInterstitialInitSuccessEvent;
            SupersonicEvents.onInterstitialInitFailedEvent += eventIronsourceInterstitialInitFailEvent;
            SupersonicEvents.onInterstitialReadyEvent += eventIronsourceInterstitialReadyEvent;
            SupersonicEvents.onInterstitialLoadFailedEvent += eventIronsourceInterstitialLoadFailedEvent;
            SupersonicEvents.onInterstitialShowSuccessEvent += eventIronsourceInterstitialShowSuccessEvent;
            SupersonicEvents.onInterstitialShowFailedEvent += eventIronsourceInterstitialShowFailEvent;
            SupersonicEvents.onInterstitialClickEvent += eventIronsourceInterstitialAdClickedEvent;
            SupersonicEvents.onInterstitialOpenEvent += eventIronsourceInterstitialAdOpenedEvent;
            SupersonicEvents.onInterstitialCloseEvent += eventIronsourceInterstitialAdClosedEvent;

            AdMob.receivedAdEvent += eventAdmobReceivedBannerAd;
            AdMob.interstitialReceivedAdEvent += eventAdmobReceivedInterstitialAd;
            AdMob.interstitialFailedToReceiveAdEvent += eventAdmobFailedToReceiveInterstitialAd;
        }
        catch (System.Exception ex)
        {

        }
    }


    private bool IsNotSupported()
    {
        // Matches Android 2.x by the OS string; every show, preload and banner path returns early
        // for it.
        if (SystemInfo.operatingSystem.Contains("Android OS 2."))
            return true;
        return false;
    }


    /// <summary>
    /// Available systems:
    /// admob, ironsource
    /// </summary>
    /// <returns>Systems that are supported, lowercase and trimmed.</returns>
    private string GetSupportedSystems()
    {
        // The result is "admobironsource,random", and callers test entries with string.Contains, a
        // substring check, so "admob", "ironsource" and "random" each pass.
        string ret = string.Empty;
        ret += AD_SYSTEM_ADMOB;
        ret += AD_SYSTEM_IRONSOURCE;
        ret += "," + AD_SYSTEM_RANDOM;
        return ret.Trim().ToLower();
    }


    /// <summary>
    /// Checks if the current system exists in the current interstitialsetup2
    /// option and returns the next system it will try.
    /// </summary>
    private string GetNextAdSystem(string current)
    {
        string supportedSystems = GetSupportedSystems();
        // Empty entries are dropped, but entries are not trimmed one by one.
        string[] interstitialSystems = OnlineOptions.interstitialsetup2.Trim().ToLower().Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);
        // With no current entry, the first supported entry wins. Otherwise the first supported
        // entry after the first occurrence of current wins. For "ironsource,admob": "" gives
        // ironsource, "ironsource" gives admob, and "admob" gives empty. A current that is not in
        // the list also gives empty.
        if (string.IsNullOrEmpty(current))
        {
            foreach (string s in interstitialSystems)
            {
                if (supportedSystems.Contains(s))
                    return s;
            }
        }
        else
        {
            bool enabled = false;
            foreach (string s in interstitialSystems)
            {
                if (enabled)
                {
                    if (supportedSystems.Contains(s))
                        return s;
                }
                else if (s == current)
                    enabled = true;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Tries to guess a random system - because it might not be supported,
    /// try multiple times
    /// </summary>
    private string GetRandomAdSystem()
    {
        string supportedSystems = GetSupportedSystems();
        string[] interstitialSystems = OnlineOptions.interstitialsetup2.Trim().ToLower().Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);
        // Up to 30 uniform draws. GetUpperBound(0)+1 equals the length, and Random.Range with int
        // bounds excludes the upper one. A "random" draw is retried, and if all 30 draws miss, the
        // result is empty.
        for (int i = 0; i < 30; i++)
        {
            string rand = interstitialSystems[UnityEngine.Random.Range(0, interstitialSystems.GetUpperBound(0) + 1)];
            if (supportedSystems.Contains(rand) && rand != AD_SYSTEM_RANDOM)
                return rand;
        }
        return string.Empty;
    }


    /// <summary>
    /// Calls the next supported system after the current, ends the
    /// interstitial if none found.
    /// </summary>
    private void CallNextAdSystem(string current)
    {
        string next = GetNextAdSystem(current);
        // Order exhausted: the request ends.
        if (string.IsNullOrEmpty(next))
        {
            AfterInterstitial();
            return;
        }
        else
        {
            lastAdSystem = next;
            // lastAdSystem keeps the entry name, while whereToCall becomes the concrete system
            // drawn for a "random" entry.
            string whereToCall = next;
            if (whereToCall == AD_SYSTEM_RANDOM)
                whereToCall = GetRandomAdSystem();
            try
            {
                switch (whereToCall)
                {
                    // Any unmatched name, including an empty draw from GetRandomAdSystem, is sent
                    // to AdMob.
                    default:
                    case AD_SYSTEM_ADMOB:
                        ShowInterstitialAdmob(false);
                        break;
                    case AD_SYSTEM_IRONSOURCE:
                        ShowInterstitialIronsource(false);
                        break;
                }
            }
            catch (System.Exception ex)
            {
                // A throwing SDK ends the request and is reported to the crash log instead of
                // trying further systems.
                AfterInterstitial();
                NorvitiaExceptionHandler.Instance.CrashLog("Interstitial Ad Exception", ex.ToString(), string.Empty);
            }
        }
    }


    public void AfterInterstitial()
    {
        // Once cleared, later load callbacks keep their ad cached without showing it.
        showInterstitialAfterLoad = false;
    }


    public void ShowStartupInterstitial(bool wasFirstLaunch)
    {
        if (Globals.TheOptions.KulKar || Globals.TheOptions.KulFyr || IsNotSupported() || Application.internetReachability == NetworkReachability.NotReachable)
        {
            AfterInterstitial();
            return;
        }
        // Never shown on the first launch, and only when showad1 is 1.
        if (!wasFirstLaunch && OnlineOptions.showad1 == 1)
        {
            // If ironsource heads the order and its init has not reported yet, the request waits
            // in queuedStartupInterstitial, and an init callback later replays it through
            // ShowInterstitial.
            if (GetNextAdSystem(string.Empty) == AD_SYSTEM_IRONSOURCE && !ironsourceHasRunInit)
            {
                queuedStartupInterstitial = true;
                AfterInterstitial();
            }
            else
                ShowInterstitial();
        }
        else
            AfterInterstitial();
    }


    public void ShowInterstitial()
    {
        if (OnlineOptions.showad1 != 1)
        {
            AfterInterstitial();
            return;
        }

        if (IsNotSupported() || Application.internetReachability == NetworkReachability.NotReachable || (Globals.TheOptions != null && (Globals.TheOptions.KulKar || Globals.TheOptions.KulFyr)))
        {
            AfterInterstitial();
            return;
        }

        // Enforces at least three minutes between requests: last stamp 1000, now 1002 gives 2 and
        // skips; at 1003 the request goes ahead.
        if (Globals.TheOptions != null && Globals.GetDateTimeNowAsMinutes() - Globals.TheOptions.LastShownFullscreenAd < 3)
        {
            AfterInterstitial();
            return;
        }

        showInterstitialAfterLoad = true;

        // The stamp is taken when the request is made, before any ad loads, so a request that
        // shows nothing still starts the three-minute wait.
        if (Globals.TheOptions != null)
            Globals.TheOptions.LastShownFullscreenAd = Globals.GetDateTimeNowAsMinutes(); 

        timeRequestedInterstitial = Time.time;
        CallNextAdSystem(string.Empty);
    }


    /// <summary>
    /// Unlike ShowInterstitial, this skips the showad1 switch and the three-minute gap, and only
    /// fills the cache.
    /// </summary>
    private void PreloadInterstitial()
    {
        if (Globals.TheOptions != null && (Globals.TheOptions.KulKar || Globals.TheOptions.KulFyr))
            return;
        if (IsNotSupported() || Application.internetReachability == NetworkReachability.NotReachable)
            return;
        Debug.Log("PreloadInterstitial");
        showInterstitialAfterLoad = false;
        timeRequestedInterstitial = Time.time;
        CallNextAdSystem(string.Empty);
    }


    public void ShowInterstitialIronsource(bool forceShow = false)
    {
        if (!ironsourceInterstitialInit)
        {
            // From a random slot it goes on from the slot, as a failed load does; from its own name
            // the slot would pick it again without end.
            CallNextAdSystem(lastAdSystem == AD_SYSTEM_RANDOM ? AD_SYSTEM_RANDOM : AD_SYSTEM_IRONSOURCE);
            return;
        }

        // forceShow turns a preload into a display request with a fresh timer.
        if (forceShow)
        {
            showInterstitialAfterLoad = true;
            timeRequestedInterstitial = Time.time;
        }

        try
        {
            // A cached ad is shown if wanted, and nothing loading and nothing cached starts a
            // load. In any other case nothing happens: a load in flight, on either SDK, shows its
            // ad from the ready callback if a request is pending.
            if (ironsourceCachedInterstitial && showInterstitialAfterLoad)
                ShowLoadedInterstitialIronsource();
            else if (!isLoadingInterstitial && !ironsourceCachedInterstitial)
                LoadInterstitialIronsource();
        }
        catch (System.Exception ex)
        {
        }
    }


    public void ShowInterstitialAdmob(bool forceShow = false)
    {
        // Same fallback as ironsource when the AdMob plugin is not initialized.
        if (!AdMobAndroid.isInitialized)
        {
            CallNextAdSystem(lastAdSystem == AD_SYSTEM_RANDOM ? AD_SYSTEM_RANDOM : AD_SYSTEM_ADMOB);
            return;
        }

        if (forceShow)
        {
            showInterstitialAfterLoad = true;
            timeRequestedInterstitial = Time.time;
        }

        if (admobCachedInterstitial && showInterstitialAfterLoad)
            ShowLoadedInterstitialAdmob();
        else if (!isLoadingInterstitial  && !admobCachedInterstitial)
            LoadInterstitialAdmob();
    }


    private void ShowLoadedInterstitialIronsource()
    {
        // Flags are cleared before the SDK call, so callbacks fired during the show see no pending
        // request and no cached ad.
        isShowingInterstitial = true;
        showInterstitialAfterLoad = false;
        isLoadingInterstitial = false;
        ironsourceCachedInterstitial = false;
        try
        {
            Supersonic.Agent.showInterstitial();
        }
        catch (System.Exception ex)
        {

        }
    }


    private void ShowLoadedInterstitialAdmob()
    {
        isShowingInterstitial = true;
        showInterstitialAfterLoad = false;
        isLoadingInterstitial = false;
        admobCachedInterstitial = false;
        try
        {
            // If AdMob reports no ready ad, nothing is displayed, but the flags are still reset as
            // above.
            if (AdMob.isInterstitialReady())
                AdMob.displayInterstitial();
        }
        catch (System.Exception ex)
        {

        }
    }


    private void LoadInterstitialIronsource()
    {
        try
        {
            isLoadingInterstitial = true;
            Supersonic.Agent.loadInterstitial();
        }
        catch (System.Exception ex)
        {
            isLoadingInterstitial = false;
        }
    }


    private void LoadInterstitialAdmob()
    {
        isLoadingInterstitial = true;
        // A request is made only for GooglePlay and Amazon, each with its own interstitial ID.
        if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.GooglePlay)
            AdMobAndroid.requestInterstitial(ADMOB_INTERSTITIAL_ID_GOOGLEPLAY);
        else if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Amazon)
            AdMobAndroid.requestInterstitial(ADMOB_INTERSTITIAL_ID_AMAZON);
    }


    private void ClosedInterstitial()
    {
        isShowingInterstitial = false;
        showInterstitialAfterLoad = false;
        AfterInterstitial();
        // Starts loading the next ad right away so a later request can show it from the cache.
        PreloadInterstitial();
    }


    void OnApplicationPause(bool paused)
    {
        if (Application.isEditor)
            return;
        if (paused)
        {
            // Pause stamps the time and pauses the agent.
            lastSessionTime = System.DateTime.Now;
            try
            { 
                Supersonic.Agent.onPause();
            }
            catch (System.Exception ex)
            { 

            }
        }
        else
        {
            try
            {
                Supersonic.Agent.onResume();
            }
            catch (System.Exception ex)
            {

            }
            // Either this or the close callback runs ClosedInterstitial; whichever comes first
            // clears isShowingInterstitial, so the other skips.
            if (isShowingInterstitial)
                ClosedInterstitial();
            System.TimeSpan lastTimeSpan = System.DateTime.Now.Subtract(lastSessionTime);
            // Paused at 12:00 and resumed at 12:06 gives 6 ≥ 5, so with showad2 at 1
            // ShowInterstitial runs, and it still applies its own checks, including the
            // three-minute gap.
            if (lastTimeSpan.TotalMinutes >= RESUME_AD_TIME && OnlineOptions.showad2 == 1)
            {
                ShowInterstitial();
            }
        }
    }


    private void FailedLoadInterstitial(string fromAdSystem)
    {
        float timeSpent = Time.time - timeRequestedInterstitial;
        isLoadingInterstitial = false;
        // A failed preload only clears the loading flag.
        if (showInterstitialAfterLoad)
        {
            // Order "admob,ironsource": AdMob fails 2 s after the request, so ironsource is tried;
            // a failure at 8 s ends the request.
            if (timeSpent < TIME_CHECK)
            {
                if (lastAdSystem == AD_SYSTEM_RANDOM)
                    CallNextAdSystem(AD_SYSTEM_RANDOM);
                else
                    CallNextAdSystem(fromAdSystem);
                return;
            }
            else
                AfterInterstitial();
        }
    }


    public void ShowBannerAd(bool setCanShowBannerAd = true, bool forceShow = false)
    {
        // Returns early when unsupported, already showing, switched off by KulKar or KulFyr unless
        // forceShow, offline, or when showad3 is not 1.
        if (IsNotSupported())
            return;
        if (isShowingBannerAd)
            return;
        if (Globals.TheOptions.KulKar || Globals.TheOptions.KulFyr)
        {
            if (!forceShow)
                return;
        }

        if (Application.internetReachability == NetworkReachability.NotReachable)
            return;

        if (OnlineOptions.showad3 != 1)
            return;

        if (AdMobAndroid.isInitialized)
        {
            if (!createdBannerAd)
            {
                // Amazon uses its own banner ID; every other platform uses the GooglePlay one.
                string adId = ADMOB_BANNER_ID_GOOGLEPLAY;
                if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Amazon)
                    adId = ADMOB_BANNER_ID_AMAZON;
                try
                {
                    AdMobAndroid.createBanner(adId, AdMobAndroidAd.phone320x50, AdMobAdPlacement.BottomCenter);
                }
                catch (System.Exception ex)
                {

                }
                // Set even when creation throws, so later calls only unhide.
                createdBannerAd = true;
            }
            else
            {
                try
                {
                    AdMobAndroid.hideBanner(false);
                }
                catch (System.Exception ex)
                {

                }
            }
        }
        // Before the SDK is up nothing is shown, so a later call tries again.
        isShowingBannerAd = AdMobAndroid.isInitialized;
        // With false, a banner may appear now but is hidden as soon as AdMob reports a received
        // banner.
        canShowBannerAd = setCanShowBannerAd;
    }


    public void HideBannerAd()
    {
        // Cleared before the early return, so a banner that arrives later is still hidden.
        canShowBannerAd = false;
        if (!isShowingBannerAd)
            return;
        try
        {
            AdMobAndroid.hideBanner(true);
        }
        catch (System.Exception ex)
        {

        }
        isShowingBannerAd = false;
    }


    #region Ironsource Ad Callbacks
    void eventIronsourceInterstitialInitSuccessEvent()
    {
        Debug.Log("eventIronsourceInterstitialInitSuccessEvent");
        ironsourceHasRunInit = true;
        ironsourceInterstitialInit = true;
        // The ad is loaded only when ironsource heads the order and nothing else is loading. A
        // queued startup request is replayed through ShowInterstitial, which checks everything
        // again; otherwise the ad is only preloaded.
        if (GetNextAdSystem(string.Empty) == AD_SYSTEM_IRONSOURCE && !isLoadingInterstitial)
        {
            if (queuedStartupInterstitial)
            {
                queuedStartupInterstitial = false;
                ShowInterstitial();
            }
            else
                LoadInterstitialIronsource();
        }
    }

    void eventIronsourceInterstitialInitFailEvent(SupersonicError error)
    {
        Debug.Log("eventIronsourceInterstitialInitFailEvent: " + error);
        ironsourceHasRunInit = true;
        ironsourceInterstitialInit = false;
        // A queued startup ad is asked for once init has failed: the uninitialized ironSource then
        // passes it on to the next system.
        if (queuedStartupInterstitial)
        {
            queuedStartupInterstitial = false;
            ShowInterstitial();
        }
    }

    void eventIronsourceInterstitialReadyEvent()
    {
        Debug.Log("eventIronsourceInterstitialReadyEvent");
        float timeSpent = Time.time - timeRequestedInterstitial;
        ironsourceCachedInterstitial = true;
        // Shown only if a request is pending and younger than TIME_CHECK; otherwise the ad stays
        // cached for the next request.
        if (showInterstitialAfterLoad)
        {
            if (timeSpent < TIME_CHECK)
                ShowLoadedInterstitialIronsource();
            else
                AfterInterstitial();
        }
        isLoadingInterstitial = false;
        timeRequestedInterstitial = 0;
    }

    void eventIronsourceInterstitialLoadFailedEvent(SupersonicError error)
    {
        float timeSpent = Time.time - timeRequestedInterstitial;
        Debug.Log("eventIronsourceInterstitialLoadFailedEvent: " + timeSpent + ", " + error);
        // Clears the cache and hands off to the shared failover with "ironsource" as the failed
        // system.
        ironsourceCachedInterstitial = false;
        FailedLoadInterstitial(AD_SYSTEM_IRONSOURCE);
    }

    void eventIronsourceInterstitialShowSuccessEvent()
    {
        Debug.Log("eventIronsourceInterstitialShowSuccessEvent");
    }

    void eventIronsourceInterstitialShowFailEvent(SupersonicError error)
    {
        Debug.Log("eventIronsourceInterstitialShowFailEvent: " + error);
        // ShowLoadedInterstitialIronsource has already cleared the pending flag, so unless a new
        // request came in, the failover only clears the loading state.
        ironsourceCachedInterstitial = false;
        FailedLoadInterstitial(AD_SYSTEM_IRONSOURCE);
    }

    void eventIronsourceInterstitialAdClickedEvent()
    {
        Debug.Log("eventIronsourceInterstitialAdClickedEvent");
    }

    void eventIronsourceInterstitialAdOpenedEvent()
    {
        Debug.Log("eventIronsourceInterstitialAdOpenedEvent");
    }

    void eventIronsourceInterstitialAdClosedEvent()
    {
        Debug.Log("eventIronsourceInterstitialAdClosedEvent");
        // Runs only if this class started the show.
        if (isShowingInterstitial)
            ClosedInterstitial();
    }
    #endregion

    #region Admob Ad Callbacks
    private void eventAdmobReceivedBannerAd()
    {
        Debug.Log("eventAdmobReceivedBannerAd");
        // Hides a banner that HideBannerAd, or ShowBannerAd called with false, disallowed.
        if (!canShowBannerAd)
            HideBannerAd();
    }


    private void eventAdmobReceivedInterstitialAd()
    {
        float timeSpent = Time.time - timeRequestedInterstitial;
        Debug.Log("eventAdmobReceivedInterstitialAd: " + timeSpent);
        admobCachedInterstitial = true;
        if (showInterstitialAfterLoad)
        {
            // Besides the timer, AdMob must also report the interstitial ready before it is shown.
            if (AdMob.isInterstitialReady() && timeSpent < TIME_CHECK)
                ShowLoadedInterstitialAdmob();
            else
                AfterInterstitial();
        }
        isLoadingInterstitial = false;
        timeRequestedInterstitial = 0;
    }


    private void eventAdmobFailedToReceiveInterstitialAd(string error)
    {
        float timeSpent = Time.time - timeRequestedInterstitial;
        Debug.Log("eventAdmobFailedToReceiveInterstitialAd: " + timeSpent + ", " + error);
        // Same failover as ironsource, with "admob" as the failed system.
        admobCachedInterstitial = false;
        FailedLoadInterstitial(AD_SYSTEM_ADMOB);
    }
    #endregion


}
