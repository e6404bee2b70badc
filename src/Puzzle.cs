using com.norvitia.global;
using UnityEngine;

/// <summary>
/// The puzzle screen: holds the picture, pack and puzzle being played. The play itself is not part
/// of this class.
/// </summary>
public class Puzzle : NorvitiaPanel
{
    public Texture2D TexturePuzzle;
    public PackDataGroup CurrentPackDataGroup;
    public PackDataItem CurrentPackDataItem;

    public Renderer SpritePuzzle;
    public tk2dTextMesh LabelTitle;

    public override Transform GetPanelTransform()
    {
        return SceneMain.Instance.TransformPanelPuzzle;
    }

    public override NorvitiaPanel.PANEL_TYPE GetPanelType()
    {
        return NorvitiaPanel.PANEL_TYPE.MAIN;
    }

    public override bool HasAds()
    {
        return false;
    }

    public override void OnShow()
    {
        if (SpritePuzzle.material != null)
            SpritePuzzle.material.mainTexture = TexturePuzzle;
        SpritePuzzle.gameObject.SetActive(TexturePuzzle != null);

        LabelTitle.text = CurrentPackDataItem != null ? CurrentPackDataItem.ID : "";
        LabelTitle.maxChars = LabelTitle.text.Length;
        LabelTitle.Commit();
    }
}
