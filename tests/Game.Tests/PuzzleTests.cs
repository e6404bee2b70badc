/*
 * Plays through puzzle options, loading, the custom photo, the daily puzzle and the in-progress
 * list, mostly with taps and the screen dump. Seed writes options.txt and save.txt before Start,
 * and NoAds builds a content folder whose options turn the startup ad off. Daily and Date compute
 * the built-in daily id and date keys, so tests can match what the game derives. As in PhotoTests,
 * the explicit Dispose clears the static PhotosFolder.
 */
using System;
using System.IO;
using System.Linq;
using com.norvitia.android.plugins.photohelper;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PuzzleTests : GameTest, IDisposable
    {
        void IDisposable.Dispose()
        {
            PhotoHelper.PhotosFolder = null;
            Dispose();
        }

        // Options and save as the game keeps them, written before the start.
        void Seed(string options, string save = "")
        {
            // Must run before Start, which reads these files; save defaults to empty.
            Directory.CreateDirectory(Data);
            File.WriteAllText(Path.Combine(Data, "options.txt"), options);
            File.WriteAllText(Path.Combine(Data, "save.txt"), save);
        }

        string Stars()
        {
            // One character per star sprite, 1 when it shows STAR_ON; "110" means the first two
            // stars are lit.
            return string.Concat(Packs.SpriteStars.Select(s => s.CurrentSpriteName == PacksBehaviour.STAR_ON ? "1" : "0"));
        }

        void Slide(float value)
        {
            // Sets the size slider and releases it, as at the end of a drag.
            Packs.ScrollBarSize.Value = value;
            Packs.ScrollBarSize.Release();
        }

        // No startup ad: on a second launch it would pause the game.
        string NoAds(params string[] files)
        {
            return Content(new[] { "options.txt", "showad1=0\n" }.Concat(files).ToArray());
        }

        static string Daily(int daysFromToday)
        {
            // Days since 2014-12-27 plus one, wrapped at 999, with 0 replaced by 499: on
            // 2014-12-27 itself this gives daily-001, and 998 days later the remainder is 0,
            // giving daily-499.
            int i = ((DateTime.Today.AddDays(daysFromToday) - new DateTime(2014, 12, 27)).Days + 1) % 999;
            return "daily-" + (i == 0 ? 499 : i).ToString("D3");
        }

        static string Date(int daysFromToday)
        {
            // Today plus an offset as yyyyMMdd, the key format of daily.txt.
            return DateTime.Today.AddDays(daysFromToday).ToString("yyyyMMdd");
        }

        [Fact]
        public void PuzzleOfAFreePackOpensItsOptionsButOneOfAShopPackDoesNot()
        {
            Start();
            Game.Tap("Sample");
            Game.Run(0.01f); // one frame: the tiles ask for their previews
            Game.Tap("A quiet lake at sunrise");
            // While the picture loads, the options show the waiting spinner and no preview; a
            // second later the preview is the 32x24 picture, with 36 pieces and only the first
            // star.
            Assert.True(Packs.TransformWaiting.gameObject.activeSelf);
            Assert.False(Packs.GoSpritePreview.activeSelf);
            Game.Run(1);
            string screen = Game.Screen();
            Assert.DoesNotContain("Waiting", screen);
            Assert.Contains("Preview picture=32x24", screen);
            Assert.Contains("Description \"A quiet lake at sunrise\"", screen);
            Assert.Contains("Size \"Number of pieces: 36\"", screen);
            Assert.Contains("Star3Label \"64+ &\\nRotate\"", screen);
            Assert.Equal("100", Stars());
            Assert.NotNull(Packs.MaterialPackShadow.mainTexture);
            // 0.2 on the slider is 16 pieces, and the 4x4 shadow texture is loaded and put on the
            // shadow material.
            Slide(0.2f);
            Assert.Equal("shadows/classic-4x4-shadow.png", Packs.LoadedShadowTexturesNames.Last());
            Assert.Same(Packs.LoadedShadowTextures.Last(), Packs.MaterialPackShadow.mainTexture);

            Tap("Back");
            Tap("Back");
            Tap("Shop");
            Tap("Space 2");
            // A puzzle in an unbought shop pack opens no options, and the shop pack stays open.
            Tap("Item-001");
            Assert.DoesNotContain("GameOptions", Game.Screen());
            Assert.Equal("space2", Packs.CurrentPackDataGroup.ID);
        }

        [Fact]
        public void PlayContinuesFromProgressReportsNoInternetAndRetriesAFailedDownload()
        {
            // sample-001 is in progress, and sample-002's picture is deleted from the content so
            // it must be downloaded.
            Seed("InProgress=sample-001|\n");
            string content = NoAds();
            string picture = "puzzles/sample/sample-002.jpg";
            File.Delete(Path.Combine(content, picture));
            Start(content);
            Tap("Sample");
            Tap("A quiet lake at sunrise");
            Tap("Play");
            // Playing a started puzzle asks first; Continue opens it under the progress pack
            // group.
            Assert.Contains("You have already started this puzzle", Game.Screen());
            Tap("Continue");
            Assert.Contains("Title \"sample-001\"", Game.Screen());
            Assert.Same(Packs.ProgressPackDataGroup, Game.Scene.Puzzle.CurrentPackDataGroup);

            Restart(content);
            // Offline, a puzzle not yet downloaded reports no internet and shows no loading panel;
            // online with the file still absent, the download fails with a message.
            Player.Offline = true;
            Tap("Sample");
            Tap("Autumn leaves in the forest");
            Tap("Play");
            Assert.Contains("Text \"No internet connection.\\nThe puzzle must be downloaded", Game.Screen());
            Assert.False(Game.Scene.Main.TransformPanelLoadingGame.gameObject.activeSelf);
            Tap("OK");
            Player.Offline = false;
            Tap("Play");
            Assert.Contains("Message \"The puzzle could not be downloaded.", Game.Screen());

            // With the picture restored, Cancel returns to the options; Play then shows 0% before
            // the 64-pixel-wide picture loads and the puzzle opens under sample.
            File.Copy(Path.Combine(SampleContent, picture), Path.Combine(content, picture));
            Game.Tap("Play");
            Game.Tap("Cancel");
            Assert.True(Packs.GoGameOptions.activeInHierarchy);
            Game.Tap("Play");
            Assert.Contains("PanelLoadingGame\n  Progress \"0%\"", Game.Screen());
            Game.Run(1);
            Assert.Contains("Title \"sample-002\"", Game.Screen());
            Assert.Equal("100%", Game.Scene.Loading.LabelProgress.text);
            Assert.Equal(64, Game.Scene.Puzzle.TexturePuzzle.width);
            Assert.Equal("sample", Game.Scene.Puzzle.CurrentPackDataGroup.ID);
        }

        [Fact]
        public void CustomPhotoNeedsKulKarThenAPhotoToPlay()
        {
            // On this Android 2.3.3 device there is no Camera button, and without KulKar Play
            // reads Upgrade and opens the premium pack.
            Player.OperatingSystem = "Android OS 2.3.3 / API-10";
            string content = NoAds();
            Start(content);
            Tap("Your Photo");
            string screen = Game.Screen();
            Assert.Contains("Photo [tap]", screen);
            Assert.DoesNotContain("Camera", screen);
            Assert.Contains("PlayLabel \"Upgrade\"", screen);
            Tap("Play");
            Assert.Equal("premium", Packs.CurrentPackDataGroup.ID);
            Assert.Contains("Header \"Premium\"", Game.Screen());

            Restart(content);
            Globals.TheOptions.KulKar = true; // the upgraded branch
            Tap("Sample");
            Tap("A quiet lake at sunrise"); // its picture comes in while its options show
            Tap("Back");
            Tap("Back");
            Tap("Your Photo");
            // With KulKar set the Camera button appears, and Play without a photo asks for one
            // first.
            Assert.Contains("Camera [tap]", Game.Screen());
            Tap("Play");
            Assert.Contains("Text \"Please choose a photo first.\"", Game.Screen());
            Tap("OK");
            // Picking from the sample puzzles folder gives a preview, and Play starts the custom
            // puzzle on that same texture.
            PhotoHelper.PhotosFolder = SampleContent + "/puzzles/sample";
            Tap("Photo");
            Assert.Contains("Preview picture=", Game.Screen());
            Texture2D photo = Packs.CustomPackDataItem.TextureMain;
            Tap("Play");
            Assert.Contains("Title \"custom\"", Game.Screen());
            Assert.Same(photo, Game.Scene.Puzzle.TexturePuzzle);
        }

        [Fact]
        public void DailyIsTheServersForTodayAndANewDayClearsOldSavesAndFiles()
        {
            // Yesterday's daily is the previous one and has a save; the one from three days ago is
            // still in progress.
            string old = Daily(-1), kept = Daily(-3), today = Daily(0);
            Seed("PreviousDaily=" + old + "\nInProgress=" + kept + "|\n", "s.p." + old + "=15\n");
            Directory.CreateDirectory(Path.Combine(Data, "puzzles/daily"));
            foreach (string daily in new[] { old, kept, today })
                File.WriteAllText(Path.Combine(Data, "puzzles/daily", daily + ".jpg"), "cached");
            // Starting with a custom daily for today removes yesterday's save and cached picture,
            // while the in-progress one and today's stay.
            Start(Content("daily.txt", Date(0) + "=Harbour lights at dawn\n"));
            Assert.Equal("custom-daily-" + Date(0), Packs.DailyPackDataItem.ID);
            Assert.False(Globals.TheSavegame.save.values.ContainsKey("s.p." + old));
            Assert.False(File.Exists(Path.Combine(Data, "puzzles/daily", old + ".jpg")));
            Assert.True(File.Exists(Path.Combine(Data, "puzzles/daily", kept + ".jpg")));
            Assert.True(File.Exists(Path.Combine(Data, "puzzles/daily", today + ".jpg")));
            Tap("Daily Puzzle");
            Assert.Contains("Description \"Harbour lights at dawn\"", Game.Screen());
        }

        [Fact]
        public void InProgressListShowsPercentagesPlaysAtOnceAndDeletes()
        {
            // sample-001 is at 40% with a saved state, sample-002 at 7%.
            Seed("InProgress=sample-002|sample-001|\n", "s.s.sample-001.progress=40\ns.s.sample-001.state=x\ns.s.sample-002.progress=7\n");
            string content = NoAds();
            Start(content);
            Tap("Continue Playing");
            string screen = Game.Screen();
            Assert.Contains("Progress \"40%\"", screen);
            Assert.Contains("Progress \"7%\"", screen);
            // Tapping an in-progress puzzle opens it directly.
            Tap("A quiet lake at sunrise");
            Assert.Contains("Title \"sample-001\"", Game.Screen());

            Restart(content);
            Tap("Continue Playing");
            // Edit shows one Delete per puzzle plus DeleteAll; the first Delete removes sample-001
            // from InProgress along with both its save keys.
            Tap("Edit");
            screen = Game.Screen();
            Assert.Equal(2, screen.Split("Delete [tap]").Length - 1);
            Assert.Contains("DeleteAll [tap]", screen);
            Tap("Delete");
            Assert.Equal("sample-002|", Globals.TheOptions.InProgress);
            Assert.False(Globals.TheSavegame.save.values.ContainsKey("s.s.sample-001.progress"));
            Assert.False(Globals.TheSavegame.save.values.ContainsKey("s.s.sample-001.state"));
            Assert.DoesNotContain("40%", Game.Screen());
            // DeleteAll empties the list and its saves and returns to the main list, where
            // Continue Playing no longer shows.
            Tap("DeleteAll");
            Assert.Equal("", Globals.TheOptions.InProgress);
            Assert.False(Globals.TheSavegame.save.values.ContainsKey("s.s.sample-002.progress"));
            Assert.Null(Packs.CurrentPackDataGroup);
            Assert.DoesNotContain("Continue Playing", Game.Screen());
        }

        [Fact]
        public void ClearPuzzlesDropsEarnedStarsAndSetPuzzleSizeIndexTakesASide()
        {
            // s.p.sample-001=15 is saved, shown as three stars on its tile.
            Seed("", "s.p.sample-001=15\n");
            Start();
            Packs.DailyPackDataItem.SetSaveInt(9);
            Tap("Sample");
            Assert.Contains("sprite=puzzle-stars-111", Game.Screen());
            // ClearPuzzles drops the star saves of pack puzzles and of the daily alike.
            Packs.ClearPuzzles();
            Tap("Back");
            Tap("Sample");
            Assert.DoesNotContain("puzzle-stars", Game.Screen());
            Assert.False(Globals.TheSavegame.save.values.ContainsKey("s.p.sample-001"));
            Assert.False(Globals.TheSavegame.save.values.ContainsKey("s.p." + Packs.DailyPackDataItem.ID));
            Assert.False(Packs.DailyPackDataItem.Completed);

            // SetPuzzleSizeIndex takes a side, so 8 comes back as 8 from GetPuzzleSize.
            Packs.SetPuzzleSizeIndex(8);
            Assert.Equal(8, Packs.GetPuzzleSize());
            Packs.SetPuzzleSizeIndex(7); // not a side in the table: falls back to 5
            Assert.Equal(5, Packs.GetPuzzleSize());
        }

        [Fact]
        public void DailyIndexIsTheBuiltInCycleUntilACustomDailyForTodayIsKept()
        {
            // Only tomorrow has a custom daily, and the other line has no date, so today uses the
            // built-in cycle.
            string content = NoAds("daily.txt", Date(1) + "=Tomorrow\nno date\n");
            Start(content);
            Assert.Equal(Daily(0), Packs.DailyPackDataItem.ID);

            // Spaces around the date and description are trimmed, and the custom daily is then
            // kept across a launch whose daily.txt is gone.
            File.WriteAllText(Path.Combine(content, "daily.txt"), " " + Date(0) + " = Harbour \n");
            Restart(content);
            Assert.Equal("custom-daily-" + Date(0), Packs.DailyPackDataItem.ID);
            File.Delete(Path.Combine(content, "daily.txt"));
            Restart(content);
            Assert.Equal("custom-daily-" + Date(0), Packs.DailyPackDataItem.ID);
            Assert.Equal("Harbour", Packs.FindDailyCustomItem("").Description);
        }

        [Theory]
        [InlineData(false, 36, 0.5f, "64+")]
        [InlineData(true, 25, 0.6f, "100+")]
        public void SizeSliderSetsPiecesWithinTheTableAndStarsFollowTheDeviceLimits(bool tablet, int startPieces, float secondStar, string label)
        {
            // The device sets the start size and the slider point of the second star: 36 pieces
            // and 0.5 on a phone, 25 and 0.6 on a tablet.
            if (tablet)
            {
                Player.ScreenWidth = 2048;
                Player.ScreenHeight = 1536;
                Player.ScreenDpi = 264;
            }
            Start();
            Tap("Sample");
            Tap("A quiet lake at sunrise");
            Assert.Equal("Number of pieces: " + startPieces, Packs.LabelSize.text);
            Assert.Equal(label, Packs.Label2ndStar.text);
            // At 0.1 no star is earned; at 0.2, 16 pieces earn the first.
            Slide(0.1f);
            Assert.Equal("000", Stars());
            Slide(0.2f);
            Assert.Equal("Number of pieces: 16", Packs.LabelSize.text);
            Assert.Equal("100", Stars());
            // The second star needs the slider at secondStar, not 0.05 short of it; the rotate
            // toggle adds the third.
            Slide(secondStar - 0.05f);
            Assert.Equal("100", Stars());
            Slide(secondStar);
            Assert.Equal("110", Stars());
            Packs.ToggleRotate.IsOn = true;
            Assert.Equal("111", Stars());
            // The slider ends map to 400 and 4 pieces.
            Slide(1);
            Assert.Equal("Number of pieces: 400", Packs.LabelSize.text);
            Slide(0);
            Assert.Equal("Number of pieces: 4", Packs.LabelSize.text);
        }
    }
}
