// Stand-in for the Android photo helper plug-in (Java class com.norvitia.android.plugins.photohelper.PhotoHelper).
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using StbImageSharp;
using StbImageWriteSharp;

namespace com.norvitia.android.plugins.photohelper
{
    public class PhotoHelper
    {
        // Host setting: the device's photo folder; its newest picture is what the user picks.
        public static string PhotosFolder;
        private static PhotoHelper s_Instance;

        public static PhotoHelper instance()
        {
            if (s_Instance == null)
                s_Instance = new PhotoHelper();
            return s_Instance;
        }

        public void promptForPictureFromAlbum(int maxSize, string name)
        {
            Player.SendMessage("NorvitiaImagePicker", "ImagePicked", PickNewest(maxSize, name));
        }

        public void promptToTakePhoto(int maxSize, string name)
        {
            Player.SendMessage("NorvitiaImagePicker", "ImagePicked", PickNewest(maxSize, name));
        }

        public long getFreeDiskSpace()
        {
            // A folder, not its path root: on Linux the root can be another file system than the folder's.
            return new DriveInfo(Path.GetFullPath(Application.persistentDataPath)).AvailableFreeSpace;
        }

        public void shareWithNativeShareIntent(string text, string subject, string chooserText, string pathToImage)
        {
            Console.Out.WriteLine("[share] text=" + text + " subject=" + subject + " chooser=" + chooserText + " image=" + pathToImage);
        }

        // The written file's path, or "" when there is no picture (the user cancelled).
        private static string PickNewest(int maxSize, string name)
        {
            if (string.IsNullOrEmpty(PhotosFolder) || !Directory.Exists(PhotosFolder))
                return "";
            string[] exts = { ".png", ".jpg", ".jpeg" };
            FileInfo newest = new DirectoryInfo(PhotosFolder).GetFiles()
                .Where(f => exts.Contains(f.Extension.ToLowerInvariant()))
                .OrderByDescending(f => f.LastWriteTimeUtc).ThenBy(f => f.Name, StringComparer.Ordinal)
                .FirstOrDefault();
            if (newest == null)
                return "";
            ImageResult image;
            try
            {
                image = ImageResult.FromMemory(File.ReadAllBytes(newest.FullName), StbImageSharp.ColorComponents.RedGreenBlue);
            }
            catch (Exception)
            {
                return "";
            }
            // Fits maxSize on the longer side, keeps the aspect, never scales up.
            float scale = Math.Min(1f, (float)maxSize / Math.Max(image.Width, image.Height));
            int w = Math.Max(1, (int)Math.Round(image.Width * scale));
            int h = Math.Max(1, (int)Math.Round(image.Height * scale));
            byte[] pixels = BoxScale(image.Data, image.Width, image.Height, w, h);
            string path = Path.Combine(Application.persistentDataPath, name + ".jpg");
            Directory.CreateDirectory(Application.persistentDataPath);
            using (FileStream stream = File.Create(path))
            {
                new ImageWriter().WriteJpg(pixels, w, h, StbImageWriteSharp.ColorComponents.RedGreenBlue, stream, 90);
            }
            return path;
        }

        // Each target pixel is the average of the source pixels it covers (RGB, 3 bytes a pixel).
        private static byte[] BoxScale(byte[] src, int sw, int sh, int dw, int dh)
        {
            if (sw == dw && sh == dh)
                return src;
            byte[] dst = new byte[dw * dh * 3];
            for (int y = 0; y < dh; y++)
            {
                int y0 = (int)((long)y * sh / dh), y1 = Math.Max(y0 + 1, (int)((long)(y + 1) * sh / dh));
                for (int x = 0; x < dw; x++)
                {
                    int x0 = (int)((long)x * sw / dw), x1 = Math.Max(x0 + 1, (int)((long)(x + 1) * sw / dw));
                    int n = (y1 - y0) * (x1 - x0);
                    for (int c = 0; c < 3; c++)
                    {
                        long sum = 0;
                        for (int sy = y0; sy < y1; sy++)
                            for (int sx = x0; sx < x1; sx++)
                                sum += src[(sy * sw + sx) * 3 + c];
                        dst[(y * dw + x) * 3 + c] = (byte)((sum + n / 2) / n);
                    }
                }
            }
            return dst;
        }
    }
}
