// One puzzle. Its save is one int under "s.p.<ID>": bit 3 completed, bits 0-2 the three stars.
public class PackDataItem : PackDataBase
{
    public bool Completed = false;
    public bool[] CompletedStars = new bool[3];

    public PackDataItem(string id) : base(id)
    {
    }

    // puzzles/<parent ID>/<ID>[-preview][-2x].jpg; an item without a parent uses its own ID as folder.
    public override string GetDownloadUrl(bool isPreview, bool isFeatured)
    {
        return GetDownloadUrl(Parent != null ? Parent.ID : ID, isPreview ? "-preview" : "");
    }

    private string GetSaveKey()
    {
        return "s.p." + ID.Replace("/", "-");
    }

    public override void Load(bool checkIcloud)
    {
        Clear();
        if (string.IsNullOrEmpty(ID))
            return;
        ApplySaveInt(Globals.TheSavegame.save.GetInt(GetSaveKey(), 0));
    }

    // An item with nothing earned keeps no key, as an absent key reads as 0.
    public override void Save()
    {
        if (string.IsNullOrEmpty(ID))
            return;
        int value = (Completed ? 8 : 0) | (CompletedStars[0] ? 1 : 0) | (CompletedStars[1] ? 2 : 0) | (CompletedStars[2] ? 4 : 0);
        if (value == 0)
            Globals.TheSavegame.save.DeleteKey(GetSaveKey());
        else
            Globals.TheSavegame.save.SetInt(GetSaveKey(), value);
    }

    // -1 stands for nothing: not completed, no stars.
    public void SetSaveInt(int value)
    {
        ApplySaveInt(value < 0 ? 0 : value);
        Save();
    }

    private void ApplySaveInt(int value)
    {
        Completed = (value & 8) != 0;
        CompletedStars[0] = (value & 1) != 0;
        CompletedStars[1] = (value & 2) != 0;
        CompletedStars[2] = (value & 4) != 0;
    }

    public void Clear()
    {
        Completed = false;
        CompletedStars[0] = false;
        CompletedStars[1] = false;
        CompletedStars[2] = false;
    }

    public void ClearPuzzle()
    {
        Clear();
        TexturePreview = null;
        TextureFeatured = null;
        TextureMain = null;
        TextureRecommended = null;
        DownloadedTexture = false;
    }

    public void ClearSave()
    {
        Globals.TheSavegame.save.DeleteKey(GetSaveKey());
    }
}
