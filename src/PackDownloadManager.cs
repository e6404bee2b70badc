/*
 * Each DownloadItem call runs ThreadDownloadItem, which takes the picture from the cache when it
 * decodes, or else downloads it while reporting progress. It then stores the picture in the pack
 * data's featured, preview or main slot, refreshes the tile and preview that still show that data,
 * and calls onComplete. A failed download calls onFailed and leaves both the data and the cache
 * untouched. Awake registers the instance in Globals.
 */
using System;
using System.Collections;
using System.IO;
using UnityEngine;

// Fetches puzzle pictures from the server, one coroutine per download, keeping each file in a
// cache under persistentDataPath that mirrors the server's paths.
public class PackDownloadManager : MonoBehaviour
{
    void Awake()
    {
        Globals.ThePackDownloadManager = this;
    }

    public void DownloadItem(string url, PackDataBase pdb, bool isPreview, bool isFeatured, bool isRecommended, bool b2, bool b3, Action<PackDataBase> onComplete, Action onFailed, Action<float> onUpdate)
    {
        // Calls are not merged: two requests for the same url run as two coroutines.
        StartCoroutine(ThreadDownloadItem(url, pdb, isPreview, isFeatured, onComplete, onFailed, onUpdate));
    }

    IEnumerator ThreadDownloadItem(string url, PackDataBase pdb, bool isPreview, bool isFeatured, Action<PackDataBase> onComplete, Action onFailed, Action<float> onUpdate)
    {
        string cachedPath = GetCachedPath(url);
        Texture2D texture = null;

        if (File.Exists(cachedPath))
        {
            // An unreadable file gives null here, so it is deleted and fetched again just like an
            // undecodable one.
            texture = Decode(ReadCachedFile(cachedPath));
            // A cached file that does not decode is dropped and fetched again.
            if (texture == null)
                DeleteCachedFile(cachedPath);
        }

        if (texture == null)
        {
            WWW www = new WWW(Globals.GetHttpsUrl(Globals.SERVER_URL + url));
            while (!www.isDone)
            {
                if (onUpdate != null)
                    onUpdate(www.progress);
                // Progress is reported once per frame until the download is done; a cache hit
                // reports nothing.
                yield return null;
            }
            string error = www.error;
            byte[] bytes = string.IsNullOrEmpty(error) ? www.bytes : null;
            www.Dispose();

            texture = Decode(bytes);
            if (texture == null)
            {
                Globals.Log("Download failed: " + url + " " + (string.IsNullOrEmpty(error) ? "bad picture" : error));
                if (onFailed != null)
                    onFailed();
                yield break;
            }
            if (onUpdate != null)
                onUpdate(1f);
            // Only bytes that decoded are cached, so a later cache hit decodes too.
            WriteCachedFile(cachedPath, bytes);
        }

        // Featured takes precedence: isFeatured fills TextureFeatured whatever isPreview says.
        if (isFeatured)
            pdb.TextureFeatured = texture;
        else if (isPreview)
            pdb.TexturePreview = texture;
        else
            pdb.TextureMain = texture;

        // Main pictures refresh nothing here; onComplete is their only signal.
        if (isPreview)
        {
            // The tile may have been despawned and reused for another pack while this ran.
            PackBase tile = isFeatured ? pdb.ThePackBaseFeatured : pdb.ThePackBase;
            if (tile != null && tile.ThePackDataBase == pdb)
                tile.OnSetTexturePreview();

            if (SceneMain.Instance != null && SceneMain.Instance.ThePacksBehaviour != null && SceneMain.Instance.ThePacksBehaviour.CurrentPackDataItem == pdb)
                SceneMain.Instance.ThePacksBehaviour.SetPreviewTexture();
        }

        if (onComplete != null)
            onComplete(pdb);
    }

    private static Texture2D Decode(byte[] bytes)
    {
        if (bytes == null || bytes.Length == 0)
            return null;
        // Decodes into an RGB24 texture without mipmaps; LoadImage resizes it from the 2x2 start.
        Texture2D texture = new Texture2D(2, 2, TextureFormat.RGB24, false);
        if (!texture.LoadImage(bytes) || !CheckMainTextureSize(texture))
            return null;
        return texture;
    }

    private static byte[] ReadCachedFile(string path)
    {
        try
        {
            return File.ReadAllBytes(path);
        }
        catch (Exception e)
        {
            Globals.Log("Could not read " + path + ": " + e.Message);
            return null;
        }
    }

    private static void WriteCachedFile(string path, byte[] bytes)
    {
        try
        {
            // Creates the mirrored folders, such as puzzles/<pack>/ for the first picture of a
            // pack.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, bytes);
        }
        catch (Exception e)
        {
            Globals.Log("Could not cache " + path + ": " + e.Message);
        }
    }

    public static string GetCachedPath(string url)
    {
        return Path.Combine(Application.persistentDataPath, url);
    }

    /// <summary>
    /// A missing file needs no action; other failures are logged.
    /// </summary>
    public static void DeleteCachedFile(string path)
    {
        try
        {
            if (File.Exists(path))
                File.Delete(path);
        }
        catch (Exception e)
        {
            Globals.Log("Could not delete " + path + ": " + e.Message);
        }
    }

    // Unity turns a picture it cannot decode into an 8x8 texture.
    public static bool CheckMainTextureSize(Texture2D texture)
    {
        // A real 8x8 picture is rejected the same way.
        return texture != null && !(texture.width == 8 && texture.height == 8);
    }
}
