// Stand-in for the Prime31 AdMob plug-in: only the members the game calls.
using System;

namespace Prime31
{
    public enum AdMobAndroidAd { phone320x50 }

    public enum AdMobAdPlacement { BottomCenter }

    public static class AdMob
    {
        public static event Action receivedAdEvent;
        public static event Action interstitialReceivedAdEvent;
        public static event Action<string> interstitialFailedToReceiveAdEvent;
        private static bool interstitialReady;

        public static bool isInterstitialReady()
        {
            return interstitialReady;
        }

        public static void displayInterstitial()
        {
            if (!interstitialReady)
            {
                AdStandIn.Print("admob interstitial not ready");
                return;
            }
            interstitialReady = false;
            AdStandIn.Show("admob");
        }

        // The answer to a request, a moment later; fill and network are read when it arrives.
        internal static void AnswerInterstitial()
        {
            if (AdStandIn.AdmobFill && AdStandIn.Online)
            {
                interstitialReady = true;
                AdStandIn.Print("admob interstitial ready");
                if (interstitialReceivedAdEvent != null)
                    interstitialReceivedAdEvent();
            }
            else
            {
                AdStandIn.Print("admob interstitial no fill");
                if (interstitialFailedToReceiveAdEvent != null)
                    interstitialFailedToReceiveAdEvent("No fill");
            }
        }

        internal static void AnswerBanner()
        {
            if (receivedAdEvent != null)
                receivedAdEvent();
        }

        internal static void Reset()
        {
            receivedAdEvent = null;
            interstitialReceivedAdEvent = null;
            interstitialFailedToReceiveAdEvent = null;
            interstitialReady = false;
        }
    }

    public static class AdMobAndroid
    {
        // On a device the SDK starts from the app's manifest.
        public static bool isInitialized
        {
            get { return true; }
        }

        /// <summary>
        /// The ad unit id is ignored here, while the plug-in requests the interstitial for that
        /// unit.
        /// </summary>
        public static void requestInterstitial(string id)
        {
            AdStandIn.Print("admob interstitial requested");
            AdStandIn.Answer(AdMob.AnswerInterstitial);
        }

        /// <summary>
        /// The id, size and placement are ignored here, while the plug-in shows a banner of that
        /// size at that place.
        /// </summary>
        public static void createBanner(string id, AdMobAndroidAd type, AdMobAdPlacement placement)
        {
            AdStandIn.Print("admob banner created");
            AdStandIn.BannerVisible = true;
            AdStandIn.Answer(AdMob.AnswerBanner);
        }

        public static void hideBanner(bool hide)
        {
            AdStandIn.BannerVisible = !hide;
            AdStandIn.Print(hide ? "admob banner hidden" : "admob banner shown");
        }
    }
}
