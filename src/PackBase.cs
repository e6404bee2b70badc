using UnityEngine;

/// <summary>
/// A tile of the packs list, spawned from the pool. A tap opens it; near the screen without a
/// picture it asks for its preview once.
/// </summary>
public class PackBase : MonoBehaviour
{
    public PackDataBase ThePackDataBase;
    public Renderer SpritePreview;
    public bool hasSetMaterial = false;
    public GameObject GoDownload;
    public tk2dTextMesh LabelHeader;

    [HideInInspector]
    public Transform trans;

    // Set while a preview is asked for, and kept after a failure until ResetWaiting.
    private bool askedPreview = false;

    private void Awake()
    {
        trans = transform;
    }

    public void ResetWaiting()
    {
        askedPreview = false;
        if (GoDownload != null)
            GoDownload.SetActive(false);
    }

    public void StartWaitingForTexture()
    {
        askedPreview = true;
        if (GoDownload != null)
            GoDownload.SetActive(true);
    }

    private Texture2D GetPicture()
    {
        if (ThePackDataBase == null)
            return null;
        return this is PackFeaturedGroup ? ThePackDataBase.TextureFeatured : ThePackDataBase.TexturePreview;
    }

    public virtual void OnSetTexturePreview()
    {
        if (ThePackDataBase == null)
            return;
        Texture2D picture = GetPicture();
        if (SpritePreview.material != null)
            SpritePreview.material.mainTexture = picture;
        SpritePreview.gameObject.SetActive(picture != null);
        if (picture != null)
        {
            // Done: if the picture is unloaded later, the tile may ask again.
            askedPreview = false;
            if (GoDownload != null)
                GoDownload.SetActive(false);
        }
    }

    public void OnClick()
    {
        if (ThePackDataBase == null)
            return;
        SceneMain.Instance.ThePacksBehaviour.ClickedPackBase(this);
    }

    private void Update()
    {
        PackDataBase pdb = ThePackDataBase;
        if (pdb == null || askedPreview || SceneMain.Instance == null)
            return;
        bool isFeatured = this is PackFeaturedGroup;
        // A pooled tile may have moved on to other data; only the tile that shows pdb asks.
        if ((isFeatured ? pdb.ThePackBaseFeatured : pdb.ThePackBase) != this || GetPicture() != null)
            return;

        PacksBehaviour packs = SceneMain.Instance.ThePacksBehaviour;
        if (!packs.CheckLoadTexturePosition(trans.position))
            return;

        askedPreview = true;
        packs.LoadTexturePreview(pdb, isFeatured, () => OnFailedPreview(pdb), null);
    }

    private void OnFailedPreview(PackDataBase pdb)
    {
        if (ThePackDataBase != pdb)
            return;
        if (GoDownload != null)
            GoDownload.SetActive(false);
    }
}
