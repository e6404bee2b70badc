using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The header of the progress list. EDIT shows the delete buttons on the tiles and a delete-all
/// button.
/// </summary>
public class PackProgressHeader : MonoBehaviour
{
    [HideInInspector]
    public Transform trans;
    public tk2dTextMesh LabelHeader;
    public tk2dTextMesh LabelButtonEdit;
    public GameObject GoButtonDeleteAll;

    private void Awake()
    {
        trans = transform;
    }

    public void SetEditMode()
    {
        PacksBehaviour packs = SceneMain.Instance.ThePacksBehaviour;
        bool edit = packs.progressEditMode;
        GoButtonDeleteAll.SetActive(edit);
        for (int i = 0; i < packs.SpawnedItems.Count; i++)
        {
            PackItem pi = packs.SpawnedItems[i].packBase as PackItem;
            if (pi != null)
                pi.GoButtonDelete.SetActive(edit);
        }

        LabelButtonEdit.text = Globals.TextManager.GetText(edit ? "DONE" : "EDIT");
        LabelButtonEdit.maxChars = LabelButtonEdit.text.Length;
        LabelButtonEdit.Commit();
    }

    public void ButtonEdit()
    {
        PacksBehaviour packs = SceneMain.Instance.ThePacksBehaviour;
        packs.progressEditMode = !packs.progressEditMode;
        SetEditMode();
    }

    public void ButtonDeleteAll()
    {
        PacksBehaviour packs = SceneMain.Instance.ThePacksBehaviour;
        List<PackDataBase> children = new List<PackDataBase>(packs.ProgressPackDataGroup.ListChildren);
        for (int i = 0; i < children.Count; i++)
        {
            if (children[i] != null)
                packs.ClearPackDataItemSaveProgress(children[i].ID);
        }
        // The emptied progress list falls back to the main list; edit mode ends with it.
        packs.progressEditMode = false;
        packs.ShowList(packs.ProgressPackDataGroup);
    }
}
