/*
 * Static bridge to a Java helper object on Android, fetched once in the static constructor. Every
 * method returns early on other platforms, and the disk-space call returns -1 there. The photo
 * prompts pass 1200 when Globals.Is2x, else 600, together with "custom". The share call forwards
 * its four strings unchanged.
 */
using UnityEngine;

public class NorvitiaAndroidPlugins : MonoBehaviour
{
    static AndroidJavaObject _plugin;

    /// <summary>
    /// Runs before the first use of the class; the Java class handle is disposed by using, while
    /// the object from its static "instance" method stays in _plugin.
    /// </summary>
    static NorvitiaAndroidPlugins()
    {
        if (Application.platform != RuntimePlatform.Android)
            return;
        using (AndroidJavaClass cls_plugin = new AndroidJavaClass("com.norvitia.android.plugins.photohelper.PhotoHelper"))
        {
            _plugin = cls_plugin.CallStatic<AndroidJavaObject>("instance");
        }
    }

    public static void PromptForAlbumPhoto()
    {
        if (Application.platform != RuntimePlatform.Android)
            return;
        _plugin.Call("promptForPictureFromAlbum", Globals.Is2x ? 1200 : 600, "custom");
    }

    public static void PromptForCameraPhoto()
    {
        if (Application.platform != RuntimePlatform.Android)
            return;
        _plugin.Call("promptToTakePhoto", Globals.Is2x ? 1200 : 600, "custom");
    }

    public static long GetFreeDiskSpace()
    {
        // -1 lets callers tell a non-Android platform from a real value.
        if (Application.platform != RuntimePlatform.Android)
            return -1;
        return _plugin.Call<long>("getFreeDiskSpace");
    }

    public static void ShareWithNativeShareIntent(string text, string subject, string chooserText,
        string pathToImage = null)
    {
        if (Application.platform != RuntimePlatform.Android)
            return;
        // pathToImage defaults to null and is passed on as it is.
        _plugin.Call("shareWithNativeShareIntent",
            text,           // The text to send
            subject,        // Email: Subject
            chooserText,    // The "Sharing..."-popup when sharing
            pathToImage);     // Path to an image
    }
}
