using UnityEngine;

/// <summary>
/// Asks the photo plug-in for a picture. The plug-in answers by sending ImagePicked to the object
/// named "NorvitiaImagePicker" with the picture's path, or an empty path when cancelled.
/// </summary>
public class NorvitiaImagePicker : MonoBehaviour
{
    public void SelectImageAlbum()
    {
        NorvitiaAndroidPlugins.PromptForAlbumPhoto();
    }

    public void SelectImageCamera()
    {
        NorvitiaAndroidPlugins.PromptForCameraPhoto();
    }

    public void ImagePicked(string path)
    {
        if (string.IsNullOrEmpty(path))
            return;

        byte[] bytes;
        try
        {
            bytes = System.IO.File.ReadAllBytes(path);
        }
        catch (System.Exception ex)
        {
            Globals.Log("ImagePicked: cannot read " + path + ": " + ex.Message);
            return;
        }

        Texture2D texture = new Texture2D(2, 2);
        if (!texture.LoadImage(bytes))
        {
            Globals.Log("ImagePicked: not a picture " + path);
            return;
        }
        SceneMain.Instance.ThePacksBehaviour.SelectedCustomTexture(texture);
    }
}
