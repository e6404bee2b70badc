using com.norvitia.global;
using UnityEngine;

/// <summary>
/// The game menu bar: the puzzles (main list) and shop buttons, lit while their list shows.
/// </summary>
public class GameMenuBehaviour : MonoBehaviour
{
    public tk2dSprite SpriteButtonPuzzles;
    public tk2dSprite SpriteButtonShop;

    public void CheckActiveButton(tk2dSprite button, NorvitiaPanel panel)
    {
        bool active = IsListShowing(button, panel);
        button.color = active ? Color.white : Color.gray;
        // Only one list shows at a time, so the other button goes gray.
        if (active)
        {
            tk2dSprite other = button == SpriteButtonPuzzles ? SpriteButtonShop : SpriteButtonPuzzles;
            other.color = Color.gray;
        }
    }

    private bool IsListShowing(tk2dSprite button, NorvitiaPanel panel)
    {
        PacksBehaviour packs = panel as PacksBehaviour;
        if (packs == null || SceneMain.Instance.CurrentMainPanel != panel)
            return false;
        if (button == SpriteButtonPuzzles)
            return packs.CurrentPackDataGroup == null;
        if (button == SpriteButtonShop)
            return packs.CurrentPackDataGroup == packs.ShopPackDataGroup;
        return false;
    }

    public void ButtonPuzzles()
    {
        PacksBehaviour packs = SceneMain.Instance.ThePacksBehaviour;
        if (SceneMain.Instance.CurrentMainPanel == packs && packs.CurrentPackDataGroup == null)
            return;
        packs.CurrentPackDataGroup = null;
        packs.CurrentPackDataItem = null;
        packs.Activate();
    }

    public void ButtonShop()
    {
        PacksBehaviour packs = SceneMain.Instance.ThePacksBehaviour;
        if (SceneMain.Instance.CurrentMainPanel == packs && packs.CurrentPackDataGroup == packs.ShopPackDataGroup)
            return;
        // The shop opens at the top; the main list's place is kept for the way back.
        float previousScroll = packs.Scrollbar.Value;
        packs.lastScrollPosition = 0;
        packs.ShowList(packs.ShopPackDataGroup);
        packs.lastScrollPosition = previousScroll;
    }
}
