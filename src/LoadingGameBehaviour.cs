using com.norvitia.global;
using UnityEngine;

/// <summary>
/// Shows the download progress of the puzzle's picture, and hands over to the puzzle once it is in.
/// </summary>
public class LoadingGameBehaviour : NorvitiaPanel
{
    public tk2dTextMesh LabelProgress;

    public override Transform GetPanelTransform()
    {
        return SceneMain.Instance.TransformPanelLoadingGame;
    }

    public override NorvitiaPanel.PANEL_TYPE GetPanelType()
    {
        return NorvitiaPanel.PANEL_TYPE.MAIN;
    }

    public override bool HasAds()
    {
        return true;
    }

    public override void OnShow()
    {
        UpdateDownloadStatus(0);
        // The picture may already be in (a cached file, a custom photo).
        if (SceneMain.Instance.ThePacksBehaviour.isLoadingGame)
            DownloadFinished();
    }

    public void UpdateDownloadStatus(float progress)
    {
        LabelProgress.text = Mathf.FloorToInt(Mathf.Clamp01(progress) * 100) + "%";
        LabelProgress.maxChars = LabelProgress.text.Length;
        LabelProgress.Commit();
    }

    public void DownloadFinished()
    {
        SceneMain.Instance.ThePuzzle.Activate();
    }

    // The loading screen's cancel button: back to the puzzle's options, and a later Play downloads again.
    public void ButtonCancel()
    {
        SceneMain.Instance.ThePacksBehaviour.CancelDownloadTextureMain();
    }
}
