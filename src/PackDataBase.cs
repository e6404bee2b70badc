using UnityEngine;

// What packs and puzzles share: the id, the parent group, the tiles showing it and its pictures.
public class PackDataBase
{
    public string ID;
    public PackDataBase Parent;
    public PackBase ThePackBase;
    public PackBase ThePackBaseFeatured;
    public Texture2D TexturePreview;
    public Texture2D TextureFeatured;
    public Texture2D TextureMain;
    public Texture2D TextureRecommended;
    public bool DownloadedTexture = false;

    public PackDataBase(string id)
    {
        ID = id;
    }

    // A path relative to the server: puzzles/<ID>/<ID>[-preview|-featured][-2x].jpg
    public virtual string GetDownloadUrl(bool isPreview, bool isFeatured)
    {
        return GetDownloadUrl(ID, isFeatured ? "-featured" : (isPreview ? "-preview" : ""));
    }

    protected string GetDownloadUrl(string folder, string suffix)
    {
        return "puzzles/" + folder + "/" + ID + suffix + (Globals.Is2x ? "-2x" : "") + ".jpg";
    }

    public virtual void Load(bool checkIcloud)
    {
    }

    public virtual void Save()
    {
    }
}
