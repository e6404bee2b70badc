/*
 * Checks choosing a photo for the custom puzzle, the free disk space query and the share call,
 * against real files or captured console output. PhotoHelper.PhotosFolder is static, so the
 * explicit Dispose clears it so other tests do not pick photos from this folder, then runs the
 * base cleanup.
 */
using System;
using System.IO;
using System.Linq;
using com.norvitia.android.plugins.photohelper;
using StbImageWriteSharp;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PhotoTests : GameTest, IDisposable
    {
        void IDisposable.Dispose()
        {
            PhotoHelper.PhotosFolder = null;
            Dispose();
        }

        // A picture in the photo folder, taken minutesAgo.
        static void Photo(string folder, string name, int width, int height, int minutesAgo)
        {
            // Writes a blank width x height RGB image, PNG by extension, else JPEG at quality 90,
            // then backdates its write time so the choice of the newest photo can be tested.
            string path = Path.Combine(folder, name);
            using (FileStream stream = File.Create(path))
            {
                byte[] pixels = new byte[width * height * 3];
                if (name.EndsWith(".png"))
                    new ImageWriter().WritePng(pixels, width, height, ColorComponents.RedGreenBlue, stream);
                else
                    new ImageWriter().WriteJpg(pixels, width, height, ColorComponents.RedGreenBlue, stream, 90);
            }
            File.SetLastWriteTimeUtc(path, DateTime.UtcNow.AddMinutes(-minutesAgo));
        }

        [Theory]
        [InlineData(false, 600)]
        [InlineData(true, 1200)]
        public void AlbumThenCameraPutTheNewestPhotoScaledToFitOnThePreview(bool twoX, int fit)
        {
            if (twoX)
            {
                Player.ScreenWidth = 2048;
                Player.ScreenHeight = 1536;
            }
            string photos = Path.Combine(Data, "photos");
            Directory.CreateDirectory(photos);
            PhotoHelper.PhotosFolder = photos;
            Start();
            Tap("Your Photo");
            string before = Game.Screen();
            Tap("Photo");
            // With the folder still empty, Photo changes nothing on screen.
            Assert.Equal(before, Game.Screen());

            // album.png is the newest: its 2:1 picture fits to 600x300, or 1200x600 on the larger
            // screen.
            Photo(photos, "older.jpg", 100, 100, 10);
            Photo(photos, "album.png", 1500, 750, 5);
            Tap("Photo");
            Assert.Contains("Preview picture=" + fit + "x" + fit / 2, Game.Screen());
            // The camera photo, now newest, is 1:5, so it fits as 120x600, or 240x1200.
            Photo(photos, "camera.jpg", 250, 1250, 0);
            Tap("Camera");
            Assert.Contains("Preview picture=" + fit / 5 + "x" + fit, Game.Screen());
            Assert.DoesNotContain("Message", Game.Screen());
        }

        [Fact]
        public void FreeDiskSpaceIsTheDataFoldersDriveOnAndroidOnly()
        {
            Start();
            // /dev/shm is a file system of its own on Linux, so it tells the data folder's drive from the root's.
            string dir = Directory.Exists("/dev/shm") ? "/dev/shm/" + Path.GetFileName(Data) : Data;
            Directory.CreateDirectory(dir);
            Player.DataPath = dir;
            try
            {
                // Picks the drive with the longest name that prefixes dir, the innermost mount
                // holding it; the plugin may differ by up to 50 MB either way.
                DriveInfo drive = DriveInfo.GetDrives().Where(d => (dir + "/").StartsWith(d.Name.TrimEnd('/') + "/")).OrderBy(d => d.Name.Length).Last();
                Assert.InRange(NorvitiaAndroidPlugins.GetFreeDiskSpace(), drive.AvailableFreeSpace - 50000000, drive.AvailableFreeSpace + 50000000);
                // Off Android the call returns -1.
                Player.Platform = RuntimePlatform.WindowsPlayer;
                Assert.Equal(-1, NorvitiaAndroidPlugins.GetFreeDiskSpace());
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void ShareHandsItsFieldsToTheShareSheet()
        {
            Start();
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            // The share goes to the console, so output is captured and restored in finally even if
            // a call throws.
            Console.SetOut(output);
            try
            {
                NorvitiaAndroidPlugins.ShareWithNativeShareIntent("Look at this", "My puzzle", "Share with", "/data/custom.jpg");
                NorvitiaAndroidPlugins.ShareWithNativeShareIntent("Just text", "Hi", "Send");
            }
            finally
            {
                Console.SetOut(console);
            }
            // The three-argument call prints an empty image field; RemoveEmptyEntries drops the
            // empty piece after the last newline.
            Assert.Equal(new[] { "[share] text=Look at this subject=My puzzle chooser=Share with image=/data/custom.jpg", "[share] text=Just text subject=Hi chooser=Send image=" },
                output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries));
        }
    }
}
