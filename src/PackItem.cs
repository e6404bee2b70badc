using UnityEngine;

/// <summary>
/// A puzzle tile. Its delete button (shown in the progress list's edit mode) drops the puzzle's
/// saved progress.
/// </summary>
public class PackItem : PackBase
{
    public tk2dSprite SpriteStars;
    public tk2dTextMesh TextProgress;
    public tk2dTextMesh TextProgressShadow;
    public GameObject GoButtonDelete;

    public void ButtonDelete()
    {
        if (ThePackDataBase == null)
            return;
        PacksBehaviour packs = SceneMain.Instance.ThePacksBehaviour;
        packs.ClearPackDataItemSaveProgress(ThePackDataBase.ID);

        // The list is rebuilt at its current scroll position.
        float returnScroll = packs.lastScrollPosition;
        packs.lastScrollPosition = packs.Scrollbar.Value;
        packs.ShowList(packs.ProgressPackDataGroup);
        packs.lastScrollPosition = returnScroll;
    }
}
