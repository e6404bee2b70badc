/*
 * Drives the pack screens through the game test harness and checks what the pack lists, tiles,
 * banners and preview loading do. Each test starts the game, sometimes on a prepared content
 * folder, then taps, presses back, scrolls or feeds server text files to Packs, and inspects both
 * its lists and the screen text dump. Restart keeps saved options, so a test can set
 * Globals.TheOptions and see the effect on the next launch. Game.Dispose followed by Start lets a
 * test change device settings such as screen size or memory first.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PacksTests : GameTest
    {
        /// <summary>
        /// Finds a pack by id through Packs.FindItemInAnyPackDataGroupList; Job1 relies on it
        /// returning null for rate before any list holds that pack.
        /// </summary>
        PackDataGroup Pack(string id) { return Packs.FindItemInAnyPackDataGroupList(id); }
        /// <summary>
        /// The i-th puzzle of a pack, counting from 0; the cast throws if that child is not a
        /// PackDataItem.
        /// </summary>
        PackDataItem Item(string id, int i) { return (PackDataItem)Pack(id).ListChildren[i]; }
        string[] Ids(System.Collections.Generic.IEnumerable<PackDataGroup> list) { return list.Select(p => p.ID).ToArray(); }
        /// <summary>
        /// Components of type T on the spawned tiles, in spawn order; tiles without one are
        /// dropped, so an index into the result need not match SpawnedItems.
        /// </summary>
        T[] Spawned<T>() where T : Component { return Packs.SpawnedItems.Select(s => s.trans.GetComponent<T>()).Where(t => t != null).ToArray(); }
        /// <summary>
        /// Presses Escape and runs one second of game time so the back handling has settled before
        /// the next assertion.
        /// </summary>
        void Back() { Player.PressKey(KeyCode.Escape); Game.Run(1); }
        /// <summary>
        /// Only alters Player settings, so it must come before Start to affect layout; in Job2 it
        /// turns three tile columns into six.
        /// </summary>
        static void Tablet() { Player.ScreenWidth = 2048; Player.ScreenHeight = 1536; Player.ScreenDpi = 264; }

        /// <summary>
        /// Asserts that each text appears quoted in the screen dump, each found after the start of
        /// the one before.
        /// </summary>
        static void InOrder(string screen, params string[] texts)
        {
            // Starting at -1 makes the first search begin at 0, and next > at rejects a missing
            // text since IndexOf returns -1; for texts A then B, the search for B begins one past
            // A's index, so B placed before A fails.
            int at = -1;
            foreach (string t in texts)
            {
                int next = screen.IndexOf("\"" + t + "\"", at + 1, StringComparison.Ordinal);
                Assert.True(next > at, t + " missing or out of order");
                at = next;
            }
        }

        // A content copy whose flagsafrica pack has preview pictures, all but the given numbers.
        string FlagsContent(params int[] missing)
        {
            // Copies the sample preview and its -2x twin for each of the 54 flag puzzles, as
            // flagsafrica-001-preview.jpg up to flagsafrica-054-preview-2x.jpg; src.Replace turns
            // the source into sample-001-preview-2x.jpg for the second size.
            string dir = Content();
            string src = Path.Combine(dir, "puzzles", "sample", "sample-001-preview.jpg");
            Directory.CreateDirectory(Path.Combine(dir, "puzzles", "flagsafrica"));
            for (int i = 1; i <= 54; i++)
            {
                foreach (string size in new[] { "", "-2x" })
                {
                    // A number in missing gets neither size, so that puzzle has no preview file;
                    // Job6 passes 2 to get one such tile.
                    if (!missing.Contains(i))
                        File.Copy(src.Replace(".jpg", size + ".jpg"), Path.Combine(dir, "puzzles", "flagsafrica", string.Format("flagsafrica-{0:D3}-preview{1}.jpg", i, size)));
                }
            }
            return dir;
        }

        [Fact]
        public void Job1_StartPutsFreePacksInCollectionShopPacksInShopRateAfterSampleAndLoadsStars()
        {
            // Fresh start: 21 packs in My Collection with sample first, 121 in the shop including
            // premium, and no rate pack yet.
            Start();
            Assert.Equal(21, Packs.ListAvailablePackData.Count);
            Assert.Equal(new[] { "sample", "greatnature" }, Ids(Packs.ListAvailablePackData.Take(2)));
            Assert.Equal(121, Packs.ShopPackDataGroup.ListChildren.Count);
            Assert.Contains(Pack("premium"), Packs.ShopPackDataGroup.ListChildren);
            Assert.Null(Pack("rate"));

            // Once DidRate is set and the first sample puzzle is saved as completed, the next
            // launch puts rate right after sample, and its Thank You tile shows between Sample and
            // Great Nature.
            Globals.TheOptions.DidRate = true;
            Item("sample", 0).SetSaveInt(8 | 1 | 2); // completed with the first two stars, as the puzzle saves it
            Restart();
            Assert.Equal(new[] { "sample", "rate", "greatnature" }, Ids(Packs.ListAvailablePackData.Take(3)));
            InOrder(Game.Screen(), "Sample", "Thank You", "Great Nature");
            // Read back after the restart, the saved int gives Completed and the first two of
            // three stars.
            PackDataItem first = Item("sample", 0);
            Assert.True(first.Completed);
            Assert.Equal(new[] { true, true, false }, first.CompletedStars);
        }

        [Fact]
        public void Job2_MainListInOrderInColumnsByScreenWidthWithBanners()
        {
            Start();
            // Setting InProgress makes Continue Playing appear once the back key draws the main
            // list again.
            Globals.TheOptions.InProgress = "sample-002|";
            Back(); // the back key on the main list shows it again
            InOrder(Game.Screen(), "My Collection", "Continue Playing", "Daily Puzzle", "Sample", "Beautiful Nature", "NEW", "Flags of Oceania", "Shop", "Your Photo", "Manage Packs");
            PackBase[] tiles = Spawned<PackBase>();
            // On the default phone screen tiles sit in three columns at x -276, 0 and 276; tiles 0
            // and 2 share a row, and tile 3 starts a lower one.
            Assert.Equal(new[] { -276f, 0f, 276f }, tiles.Select(t => t.trans.localPosition.x).Distinct().OrderBy(x => x));
            Assert.Equal(tiles[0].trans.localPosition.y, tiles[2].trans.localPosition.y);
            Assert.True(tiles[3].trans.localPosition.y < tiles[2].trans.localPosition.y);

            Tap("Shop");
            PackGroup sale = (PackGroup)Pack("citylife2").ThePackBase, hot = (PackGroup)Pack("tropical2").ThePackBase;
            // Shop banners follow each pack's mark: a sale shows its percentage on blue, hot is
            // red, and new reads NEW.
            Assert.Equal("SALE -30%", sale.LabelBanner.text);
            Assert.Equal(Color.blue, sale.SpriteBanner.color);
            Assert.Equal("HOT", hot.LabelBanner.text);
            Assert.Equal(Color.red, hot.SpriteBanner.color);
            Assert.True(sale.GoBanner.activeSelf && hot.GoBanner.activeSelf);
            Assert.Equal("NEW", ((PackGroup)Pack("space2").ThePackBase).LabelBanner.text);

            // Dispose ends the game so Tablet can change the screen before a fresh Start; the
            // wider screen then holds six tile columns.
            Game.Dispose();
            Tablet();
            Start();
            Assert.Equal(6, Spawned<PackBase>().Select(t => t.trans.localPosition.x).Distinct().Count());
        }

        [Fact]
        public void Job3_PacksOpenWithTheirHeadersShopHasFeaturedBarAllBoughtAndOfflineMessage()
        {
            // Seven packs are marked featured, more than the six featured tiles the shop spawns.
            Start(Content("packs.txt", "mist2=featured\nfruit3=featured\nflowers3=featured\ntropical2=featured\ncitylife2=featured\nspace2=featured\nanimals3=featured\n"));
            // Opening a pack scrolls it to the top, and going back restores the main list's 0.5
            // position.
            Packs.Scrollbar.Value = 0.5f;
            Tap("Sample");
            string screen = Game.Screen();
            Assert.Contains("Header \"Sample\"", screen);
            Assert.Contains("Back [tap]", screen);
            // The sample pack holds 12 puzzles, one PackItem tile each.
            Assert.Equal(12, Spawned<PackItem>().Length);
            Assert.Equal(0, Packs.Scrollbar.Value);
            Tap("Back");
            // A null CurrentPackDataGroup stands for the main list.
            Assert.Null(Packs.CurrentPackDataGroup);
            Assert.Equal(0.5f, Packs.Scrollbar.Value);

            Tap("Shop");
            Assert.Equal(7, Packs.ListFeaturedPackData.Count);
            Assert.Equal(6, Spawned<PackFeaturedGroup>().Length);
            // An unbought shop pack shows its price on the buy label, and back returns to the
            // shop, not to the main list.
            Tap("City Life 2");
            Assert.Contains("BuyLabel \"Buy for $2.99\"", Game.Screen());
            Tap("Back");
            Assert.Same(Packs.ShopPackDataGroup, Packs.CurrentPackDataGroup);
            Tap("Premium");
            Assert.Contains("Description \"Unlock every pack", Game.Screen());
            // Premium's first item sits just below the premium header, at minus its height.
            Assert.Equal(-PacksBehaviour.PACK_PREMIUM_GROUP_HEADER_HEIGHT, Spawned<PackItem>()[0].trans.localPosition.y);

            // Going back while offline brings up the no-internet message, which Ok dismisses.
            Player.Offline = true;
            Tap("Back");
            Assert.Contains("Text \"No internet connection.", Game.Screen());
            Tap("Ok");
            Player.Offline = false;

            // Marking every shop pack as bought and relaunching leaves the shop with only the All
            // packs bought text.
            Globals.TheOptions.BoughtPacks = string.Join("|", Ids(Packs.ListShopPackData));
            Restart();
            Tap("Shop");
            Assert.Contains("AllBought \"All packs bought\"", Game.Screen());
        }

        [Fact]
        public void Job4_ManageHidesAPackDeletesItsFilesOnLeavingAndKeepsItHidden()
        {
            Start();
            // The sample folder in the data path exists from the start because the tile's preview
            // is cached there.
            string files = Path.Combine(Data, "puzzles", "sample");
            Assert.True(Directory.Exists(files)); // the tile's preview is cached there
            Tap("Manage Packs");
            // In Manage Packs a tap toggles hiding: Sample ends hidden, while Great Nature, tapped
            // twice, ends shown again.
            Tap("Sample");
            Tap("Great Nature");
            Tap("Great Nature");
            PackGroup tile = (PackGroup)Pack("sample").ThePackBase;
            // A hidden pack gets a red HIDDEN banner and the hidden sprite; a shown one has
            // neither.
            Assert.Equal("HIDDEN", tile.LabelBanner.text);
            Assert.Equal(Color.red, tile.SpriteBanner.color);
            Assert.True(tile.GoBanner.activeSelf && tile.GoSpriteHidden.activeSelf);
            PackGroup shown = (PackGroup)Pack("greatnature").ThePackBase;
            Assert.False(shown.GoBanner.activeSelf || shown.GoSpriteHidden.activeSelf);
            // The files stay while Manage Packs is open and are deleted only on leaving it.
            Assert.True(Directory.Exists(files));

            Tap("Back");
            Assert.False(Directory.Exists(files));
            Assert.DoesNotContain("\"Sample\"", Game.Screen());
            Assert.Contains("\"Great Nature\"", Game.Screen());
            // The hidden state is saved, so after a relaunch the pack is still not shown.
            Restart();
            Assert.False(Pack("sample").IsShown);
            Assert.DoesNotContain("\"Sample\"", Game.Screen());
        }

        [Fact]
        public void Job5_ServerFilesReachThePacksAndEmptyFilesChangeNothing()
        {
            // daily.txt keys its entries by date in yyyyMMdd form.
            string today = DateTime.Now.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            // Each file names nosuch, an id with no pack, to check that unknown ids change
            // nothing.
            Start(Content("packs.txt", "fruit3=hot\nnosuch=sale\ncats=sale2,25\ndogs=featured\n",
                "packorder.txt", "cats\nnosuch\ndogs\n",
                "recommended.txt", "dogs=recommended\nnosuch=recommended\n",
                "daily.txt", today + "=Harbour lights\n"));
            int shopCount = Packs.ListShopPackData.Count;
            // cats=sale2,25 sets a percentage of 25, and two shop packs end up with a mark.
            Assert.Equal("25", Pack("cats").SalePercentage);
            Assert.Equal("hot", Pack("fruit3").MarkGroup);
            Assert.Equal(2, Packs.ListShopPackData.Count(p => p.MarkGroup != ""));
            Assert.Equal(new[] { "dogs" }, Ids(Packs.ListFeaturedPackData));
            Assert.Equal(new[] { "dogs" }, Ids(Packs.ListRecommendedPackData));
            // The second spawned tile is a PackItem holding today's custom daily.
            Assert.Equal("custom-daily-" + today, ((PackItem)Packs.SpawnedItems[1].packBase).ThePackDataBase.ID);
            Tap("Shop");
            // packorder.txt puts cats then dogs ahead of the rest, with Premium and Mist 2
            // following.
            InOrder(Game.Screen(), "Cats", "Dogs", "Premium", "Mist 2");

            // Empty server files leave the shop count alone, bring back the order premium, mist2,
            // fruit3, and clear featured packs and marks.
            Restart(Content("packs.txt", "", "packorder.txt", "", "daily.txt", ""));
            Assert.Equal(shopCount, Packs.ListShopPackData.Count);
            Assert.Equal(new[] { "premium", "mist2", "fruit3" }, Ids(Packs.ListShopPackData.Take(3)));
            Assert.Empty(Packs.ListFeaturedPackData);
            Assert.Equal("", Pack("fruit3").MarkGroup);
            Assert.Equal("custom-daily-" + today, Packs.DailyPackDataItem.ID); // kept from the last launch
        }

        [Fact]
        public void Job6_NearTilesDownloadPreviewsWithSpinnerFarOnesWaitForScrollMissingStopsSpinner()
        {
            // Every flag puzzle but number 2 gets a preview file.
            Start(FlagsContent(2));
            PackBase sampleTile = Pack("sample").ThePackBase;
            Assert.True(sampleTile.SpritePreview.gameObject.activeSelf);
            // The sample tile on the main list already shows its 32-pixel-wide preview.
            Assert.Equal(32, sampleTile.SpritePreview.material.mainTexture.width);

            Assert.True(Game.Tap("Flags of Africa"));
            // One frame after opening the pack, near tiles are loading and show the download
            // spinner, while the far last tile has no load item queued.
            Player.Frame();
            PackDataItem first = Item("flagsafrica", 0), missing = Item("flagsafrica", 1), last = Item("flagsafrica", 53);
            Assert.True(first.ThePackBase.GoDownload.activeSelf);
            Assert.Null(Packs.FindTexturePreviewLoadItem(last));
            // A second later the first preview is on its sprite and its spinner is off; puzzle 2,
            // whose file is missing, loses its spinner and shows no preview, and the last tile is
            // still not loaded.
            Game.Run(1);
            Assert.False(first.ThePackBase.GoDownload.activeSelf);
            Assert.True(first.ThePackBase.SpritePreview.gameObject.activeSelf);
            Assert.Same(first.TexturePreview, first.ThePackBase.SpritePreview.material.mainTexture);
            Assert.False(missing.ThePackBase.GoDownload.activeSelf);
            Assert.False(missing.ThePackBase.SpritePreview.gameObject.activeSelf);
            Assert.Null(last.TexturePreview);
            Assert.Null(Packs.FindTexturePreviewLoadItem(last));

            // Scrolling to the bottom brings the last tile near the screen, so its preview loads.
            Packs.Scrollbar.Value = 1;
            Game.Run(1);
            Assert.True(last.ThePackBase.SpritePreview.gameObject.activeSelf);
            Assert.NotNull(last.TexturePreview);
        }

        [Fact]
        public void Job7_BackKeyLeavesOptionsThenShopThenOpenedPackThenStaysOnMainList()
        {
            // Back steps from a pack opened in the shop to the shop, then from the shop to the
            // main list.
            Start();
            Tap("Shop");
            Tap("City Life 2");
            Back();
            Assert.Same(Packs.ShopPackDataGroup, Packs.CurrentPackDataGroup);
            Back();
            Assert.Null(Packs.CurrentPackDataGroup);

            Tap("Sample");
            // Tapping a puzzle opens its options panel; back closes only the panel, keeping the
            // pack and its header.
            Tap("A quiet lake at sunrise");
            Assert.True(Packs.GoGameOptions.activeSelf);
            Back();
            Assert.False(Packs.GoGameOptions.activeSelf);
            Assert.Equal("sample", Packs.CurrentPackDataGroup.ID);
            Assert.Contains("Header \"Sample\"", Game.Screen());
            Back();
            Assert.Null(Packs.CurrentPackDataGroup);

            // Your Photo opens the options panel from the main list, so back returns straight
            // there, and a further back stays on the main list.
            Tap("Your Photo");
            Assert.True(Packs.GoGameOptions.activeSelf);
            Back();
            Assert.Null(Packs.CurrentPackDataGroup);
            Back();
            Assert.Null(Packs.CurrentPackDataGroup);
            Assert.Contains("Header \"My Collection\"", Game.Screen());
        }

        [Fact]
        public void PacksFileMarks_Sale2HidesPriceOnlyAfterStartOnANewSale()
        {
            Start(); // sample packs.txt: tropical2=hot, citylife2=sale2,30, ...
            PackDataGroup citylife = Pack("citylife2"), space = Pack("space2");
            Assert.Equal("30", citylife.SalePercentage);
            Assert.True(citylife.ShowPrice); // a sale at startup keeps the price

            // A mid-run packs file, passed with false: citylife2, already on sale, keeps its price
            // at 40%, while space2, starting a sale, hides its price.
            Packs.ProcessTextFilePacks("citylife2=sale2,40\nspace2=sale2,20\nmist2=popular\nmist2=featured\nmist2=featured2\nsample=hot\n", false);
            Assert.Equal("40", citylife.SalePercentage);
            Assert.True(citylife.ShowPrice);
            Assert.Equal("sale", space.MarkGroup);
            Assert.Equal("20", space.SalePercentage);
            Assert.False(space.ShowPrice);
            // mist2, listed as popular, featured and featured2, ends with the hot mark and as the
            // only featured pack; tropical2, absent from this file, loses its mark, and the hot
            // line for sample leaves sample unmarked.
            Assert.Equal("hot", Pack("mist2").MarkGroup);
            Assert.Equal(new[] { "mist2" }, Ids(Packs.ListFeaturedPackData));
            Assert.Equal("", Pack("tropical2").MarkGroup);
            Assert.Equal("", Pack("sample").MarkGroup);

            // A file without citylife2 clears its mark, and flowers3=hidden takes that pack out of
            // the shop.
            Packs.ProcessTextFilePacks("space2=hot\nflowers3=hidden\n", false);
            Assert.Equal("", citylife.MarkGroup);
            Assert.False(citylife.ShowPrice); // still holds its percentage, so the price stays hidden
            Tap("Shop");
            Assert.DoesNotContain("\"Flowers 3\"", Game.Screen());
            // With the price hidden, the buy label reads Buy Pack instead of an amount.
            Tap("City Life 2");
            Assert.Contains("BuyLabel \"Buy Pack\"", Game.Screen());
        }

        [Fact]
        public void PackOrderFile_NamedPacksFirstTrimmedAndLowerCasedOthersKeepTheirOrder()
        {
            Start(); // sample packorder.txt: premium, space2, citylife2
            string[] before = Ids(Packs.ListShopPackData);
            // Names are trimmed and lower-cased, so " Cats \r\n" matches cats and MIST2 matches
            // mist2; nosuch is skipped, the named packs move to the front, and the rest keep their
            // order.
            Packs.ProcessTextFilePackOrder(" Cats \r\nMIST2\nnosuch\n");
            string[] expected = new[] { "cats", "mist2" }.Concat(before.Where(id => id != "cats" && id != "mist2")).ToArray();
            Assert.Equal(expected, Ids(Packs.ListShopPackData));
            // A file naming only unknown packs leaves the order as it was.
            Packs.ProcessTextFilePackOrder("nosuch\n");
            Assert.Equal(expected, Ids(Packs.ListShopPackData));
        }

        [Fact]
        public void BoughtPacksMoveToTheFrontLastListedFirstAndRecommendedFallsBack()
        {
            string content = Content("recommended.txt", "");
            Start(content);
            // After the relaunch the bought ids lead My Collection, last listed first: cats,
            // sample, mist2, with nosuch skipped.
            Globals.TheOptions.BoughtPacks = "mist2|sample|nosuch|cats|";
            Restart(content);
            Assert.Equal(new[] { "cats", "sample", "mist2", "greatnature" }, Ids(Packs.ListAvailablePackData.Take(4)));
            // 23 is the usual 21 plus the two bought shop packs; sample was already a free pack.
            Assert.Equal(23, Packs.ListAvailablePackData.Count);
            // Bought packs leave the shop.
            Assert.Null(Packs.FindItemInPackDataGroupList(Packs.ListShopPackData, "mist2"));
            Assert.DoesNotContain(Pack("cats"), Packs.ShopPackDataGroup.ListChildren);
            // An empty recommended.txt keeps the start's pick: the first three shop packs not bought.
            Assert.Equal(new[] { "premium", "fruit3", "flowers3" }, Ids(Packs.ListRecommendedPackData));

            // A file naming no shop pack picks at random among the first three of the shop.
            string[] firstThree = Ids(Packs.ListShopPackData.Take(3));
            var picked = new System.Collections.Generic.HashSet<string>();
            // A file naming no shop pack, plus fruit3 with another mark, falls back to a random
            // pick: over 30 runs each pick has one to three distinct packs, its first is the
            // finished menu's next recommendation, and together they cover exactly the first three
            // shop packs.
            for (int i = 0; i < 30; i++)
            {
                Packs.ProcessTextFileRecommended("nosuch=recommended\nfruit3=other\n");
                string[] ids = Ids(Packs.ListRecommendedPackData);
                Assert.InRange(ids.Length, 1, 3);
                Assert.Equal(ids.Length, ids.Distinct().Count());
                Assert.Same(Packs.ListRecommendedPackData[0], Game.Scene.Main.TheFinishedMenuBehaviour.NextRecommended);
                picked.UnionWith(ids);
            }
            Assert.Equal(firstThree.OrderBy(s => s), picked.OrderBy(s => s));
        }

        [Fact]
        public void OpeningAPackTrimsLastOpenedTo21AndDeletesDroppedShopPacksPreviews()
        {
            Start();
            // x1| to x19| plus cats and wildanimals make 21 entries.
            string older = string.Concat(Enumerable.Range(1, 19).Select(i => "x" + i + "|"));
            Globals.TheOptions.LastOpenedPacks = "cats|wildanimals|" + older;
            // cats' previews should go when cats drops out; its puzzle picture and wildanimals'
            // preview should stay.
            string[] kept = { "cats/cats-001.jpg", "wildanimals/wildanimals-001-preview.jpg" };
            string[] deleted = { "cats/cats-001-preview.jpg", "cats/cats-036-preview-2x.jpg" };
            foreach (string f in kept.Concat(deleted))
            {
                string path = Path.Combine(Data, "puzzles", f);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, "x");
            }
            Tap("Sample");
            // Opening sample appends it and drops the oldest, cats, keeping 21 entries; opening
            // greatnature then drops wildanimals.
            Assert.Equal("wildanimals|" + older + "sample|", Globals.TheOptions.LastOpenedPacks);
            Tap("Back");
            Tap("Great Nature");
            Assert.Equal(older + "sample|greatnature|", Globals.TheOptions.LastOpenedPacks);
            Assert.All(kept, f => Assert.True(File.Exists(Path.Combine(Data, "puzzles", f)), f));
            Assert.All(deleted, f => Assert.False(File.Exists(Path.Combine(Data, "puzzles", f)), f));
        }

        [Fact]
        public void PackHeaderShowsTheShareOfStarsRoundedDownAndNothingBelowOnePercent()
        {
            Start();
            // As with 8 | 1 | 2 in Job1, 8 | 7 is a completion with three stars and 8 | 3 one with
            // two.
            Item("sample", 0).SetSaveInt(8 | 7);
            Item("sample", 1).SetSaveInt(8 | 3);
            Item("flagsafrica", 0).SetSaveInt(8 | 1);
            Tap("Sample");
            Assert.Equal("13%", Spawned<PackHeader>()[0].LabelProgress.text); // 5 of 36 stars: 13.9
            Tap("Back");
            // Flags of Africa has 54 puzzles, 162 stars in all; one star is about 0.6%, so the
            // label is empty.
            Tap("Flags of Africa");
            Assert.Equal("", Spawned<PackHeader>()[0].LabelProgress.text); // 1 of 162 stars
        }

        [Fact]
        public void PastTheCapEachNewPreviewLetsGoOneOffScreenPreviewOnly()
        {
            Player.SystemMemorySize = 512; // a low-memory device keeps at most 30
            string content = FlagsContent();
            Start(content);
            Tap("Flags of Africa");
            // Scrolling to the bottom in four steps loads previews along the way; past the cap of
            // 30 each new one frees an off-screen preview, so the count stays 30 and the first
            // tile's texture and load item are gone.
            foreach (float v in new[] { 0.25f, 0.5f, 0.75f, 1f })
            {
                Packs.Scrollbar.Value = v;
                Game.Run(1);
            }
            Assert.Equal(30, Packs.NUM_PREVIEW_LOAD);
            Assert.Equal(Packs.NUM_PREVIEW_LOAD, Packs.ListLoadedTexturePreview.Count);
            PackDataItem first = Item("flagsafrica", 0), last = Item("flagsafrica", 53);
            Assert.Null(first.TexturePreview);
            Assert.Null(Packs.FindTexturePreviewLoadItem(first));
            Assert.False(first.ThePackBase.SpritePreview.gameObject.activeSelf);
            Assert.NotNull(last.TexturePreview);
            Assert.True(last.ThePackBase.SpritePreview.gameObject.activeSelf);

            // On a tablet every flag tile is near the screen: none is let go, the list grows past the cap.
            Game.Dispose();
            Player.SystemMemorySize = 512;
            Tablet();
            Start(content);
            Tap("Flags of Africa");
            // All 54 flag previews stay loaded, so the list grows past the cap.
            Assert.True(Packs.ListLoadedTexturePreview.Count > 54);
            Assert.All(Pack("flagsafrica").ListChildren, p => Assert.NotNull(p.TexturePreview));
        }
    }
}
