using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class AdTests : GameTest, IDisposable
    {
        readonly TextWriter console = Console.Out;
        readonly StringWriter log = new StringWriter();

        public AdTests() { Console.SetOut(TextWriter.Synchronized(log)); }

        void IDisposable.Dispose() { Console.SetOut(console); Dispose(); }

        int Count(string line) { return Regex.Matches(log.ToString(), Regex.Escape("[ad] " + line)).Count; }

        NorvitiaAdSystem Ads { get { return Game.Scene.Ads; } }

        // Quits and starts again on the same data; set runs after the stand-ins were reset.
        void Launch(Action set = null, string content = null)
        {
            Globals.TheOptions.LastShownFullscreenAd = 0;
            Player.Quit();
            Game.Dispose();
            if (set != null)
                set();
            Start(content);
        }

        // An interstitial on screen pauses the game, so later frames change nothing.
        string Shown()
        {
            Game.Run(3);
            return AdStandIn.Showing;
        }

        // An interstitial request with the cooldown passed and the given waterfall.
        void Ask(string setup)
        {
            OnlineOptions.Process("interstitialsetup2=" + setup);
            Globals.TheOptions.LastShownFullscreenAd = 0;
            Ads.ShowInterstitial();
        }

        static void Saved(bool kulKar, bool kulFyr)
        {
            Globals.TheOptions.KulKar = kulKar;
            Globals.TheOptions.KulFyr = kulFyr;
            Globals.TheOptions.Save();
        }

        [Fact]
        public void StartupAdFromSecondLaunchAdmobThenIronsourceNoneWhenBlocked()
        {
            Start();
            Assert.Null(Shown());
            Launch();
            Assert.Equal("admob", Shown());
            Launch(() => AdStandIn.AdmobFill = false);
            Assert.Equal("ironsource", Shown());
            Action[] blocked = { () => Saved(true, false), () => Saved(false, true), () => Player.Offline = true, null };
            foreach (Action set in blocked)
            {
                Launch(set, set == null ? Content("options.txt", "showad1=0") : null);
                Saved(false, false);
                Assert.Null(Shown());
                Assert.Equal(0, Globals.TheOptions.LastShownFullscreenAd);
            }
        }

        [Fact]
        public void CloseResumesAndPreloadsAnotherWithinThreeMinutesShowsNone()
        {
            Start();
            Launch();
            Assert.Equal("admob", Shown());
            Assert.True(Player.Paused);
            AdStandIn.CloseAd();
            Assert.False(Player.Paused);
            Game.Run(1);
            Assert.Null(AdStandIn.Showing);
            Assert.Equal(2, Count("admob interstitial ready"));
            Globals.TheOptions.LastShownFullscreenAd = Globals.GetDateTimeNowAsMinutes() - 2;
            Ads.ShowInterstitial();
            Game.Run(1);
            Assert.Null(AdStandIn.Showing);
            Globals.TheOptions.LastShownFullscreenAd = Globals.GetDateTimeNowAsMinutes() - 3;
            Ads.ShowInterstitial();
            // The preloaded ad shows at once, without a new request.
            Assert.Equal("admob", AdStandIn.Showing);
            Assert.Equal(2, Count("admob interstitial requested"));
        }

        [Fact]
        public void BannerOnLoadingScreenHiddenOnPacksScreenAndWithShowad3Off()
        {
            Start(Content("options.txt", "showad3=0"));
            Tap("Sample");
            Tap("Item-003"); // the server lacks its picture, so Play keeps the loading screen up while it retries
            Assert.True(Game.Tap("Play"));
            Assert.Same(Game.Scene.Loading, Game.Scene.Main.CurrentMainPanel);
            Assert.False(AdStandIn.BannerVisible);
            Game.Run(1);
            OnlineOptions.showad3 = 1;
            Assert.True(Game.Tap("Play"));
            Assert.True(AdStandIn.BannerVisible);
            // The retry fails: back on the packs screen before the banner arrives, and after it.
            Game.Run(0.1f);
            Assert.Same(Packs, Game.Scene.Main.CurrentMainPanel);
            Assert.False(AdStandIn.BannerVisible);
            Game.Run(1);
            Assert.False(AdStandIn.BannerVisible);
            Assert.Equal(1, Count("admob banner created"));
        }

        [Fact]
        public void ResumeAfterFiveMinutesAsksForAnAd()
        {
            Start(Content("options.txt", "showad2=0"));
            Action<int> away = minutes =>
            {
                Player.Pause();
                Ads.lastSessionTime = DateTime.Now.AddMinutes(-minutes);
                Player.Resume();
            };
            away(6);
            OnlineOptions.showad2 = 1;
            away(4);
            Game.Run(1);
            Assert.Equal(0, Count("admob interstitial requested"));
            away(5);
            Assert.Equal("admob", Shown());
        }

        [Fact]
        public void NextSystemSkipsWhatSupportedTextLacksAndGoesOnAfterFirstOccurrence()
        {
            Start();
            Game.Run(1);
            // A failure goes on after the first occurrence, so the repeat is asked until 7 s pass.
            AdStandIn.AdmobFill = false;
            Ask("admob,admob,ironsource");
            Game.Run(9);
            int requests = Count("admob interstitial requested");
            Assert.True(requests > 10);
            Game.Run(2);
            Assert.Equal(requests, Count("admob interstitial requested"));
            Assert.Equal(0, Count("ironsource interstitial requested"));
            AdStandIn.AdmobFill = true;
            // Not in "admobironsource,random": skipped; entries are lowercased.
            Ask("unity,IronSource,admob");
            Assert.Equal("ironsource", Shown());
            AdStandIn.CloseAd();
            Game.Run(1);
            // In that text, so taken; a name the switch lacks goes to AdMob.
            Ask("source,ironsource");
            Assert.Equal("admob", Shown());
        }

        [Fact]
        public void RandomSlotPicksASupportedEntryAndAFailureGoesOnFromTheSlot()
        {
            Start();
            Game.Run(1);
            AdStandIn.IronsourceFill = false;
            // The pick can only be ironsource; its failure goes on from "random": ironsource again, then the end.
            Ask("random,ironsource");
            Game.Run(3);
            Assert.Equal(2, Count("ironsource interstitial requested"));
            Assert.Equal(0, Count("admob interstitial requested"));
            // Nothing to pick: the empty pick goes to AdMob.
            Ask("random");
            Assert.Equal("admob", Shown());
            // An uninitialized pick goes on from the slot too: the end, not the same pick again.
            Launch(() => Player.Offline = true);
            Player.Offline = false;
            Ask("ironsource,random");
            Assert.Null(Shown());
        }

        [Fact]
        public void SevenSecondRule()
        {
            Start();
            Game.Run(1);
            AdStandIn.AnswerDelay = 7.5f;
            AdStandIn.AdmobFill = false;
            Ask("admob,ironsource");
            Game.Run(9);
            Assert.Equal(1, Count("admob interstitial no fill"));
            Assert.Equal(0, Count("ironsource interstitial requested")); // a late failure ends the attempt
            AdStandIn.AdmobFill = true;
            Ask("admob");
            Game.Run(9);
            Assert.Null(AdStandIn.Showing); // a late ready ends it too
            Assert.Equal(1, Count("admob interstitial ready"));
            AdStandIn.AnswerDelay = 6.5f;
            Ask("ironsource");
            Game.Run(7);
            Assert.Equal("ironsource", AdStandIn.Showing);
        }

        [Fact]
        public void StartupAdWaitsForIronsourceInit()
        {
            Start();
            Launch(() => AdStandIn.AnswerDelay = 1.5f, Content("options.txt", "interstitialsetup2=ironsource,admob"));
            Assert.Equal(0, Globals.TheOptions.LastShownFullscreenAd);
            Assert.Equal("ironsource", Shown());
        }
    }
}
