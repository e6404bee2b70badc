/*
 * A pack: a group of puzzles with its shop data, per-pack flags kept in the savegame, a purchase
 * check against the options and removal of its cached pictures.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class PackDataGroup : PackDataBase
{
    public enum GROUP_TYPE
    {
        NONE,
        CUSTOM_PHOTO,
        DAILY,
        PROGRESS,
        SHOP,
        MANAGE
    }

    public GROUP_TYPE GroupType = GROUP_TYPE.NONE;
    public List<PackDataBase> ListChildren = new List<PackDataBase>();
    public bool IsShown = true;
    public bool IsNew = false;
    public bool IsFeatured = false;
    public bool IsRecommended = false;
    public string MarkGroup = "";
    public string SalePercentage = "";
    public bool ShowPrice = true;
    public string Price;
    public string FeatureHeader = "";
    public string CodeID;
    public int NumID;

    /// <summary>
    /// Builds the children at once. For example, id "animals" with 3 children gives items
    /// "animals-001" to "animals-003", each with this group as Parent. From 1000 on, the number
    /// simply grows to four digits.
    /// </summary>
    public PackDataGroup(string id, string codeId, int numId, string price, int numChildren, bool isNew) : base(id)
    {
        CodeID = codeId;
        NumID = numId;
        Price = price;
        IsNew = isNew;
        for (int i = 0; i < numChildren; i++)
        {
            PackDataItem pdi = new PackDataItem(string.Format("{0}-{1:D3}", id, i + 1));
            pdi.Parent = this;
            ListChildren.Add(pdi);
        }
    }

    public bool IsBought
    {
        get
        {
            // Computed on each read. With BoughtPacks "a|b", pack "a" is bought but "ab" is not,
            // because only whole entries match.
            string[] boughtPacks = Globals.TheOptions.BoughtPacks.Split(new char[] { '|' }, System.StringSplitOptions.RemoveEmptyEntries);
            return System.Array.IndexOf(boughtPacks, ID) != -1;
        }
    }

    public override void Load(bool checkIcloud)
    {
        // The current flags serve as defaults and are stored as 1 and 0; any nonzero value reads
        // as true.
        IsShown = Globals.TheSavegame.save.GetInt("g." + ID + ".shown", IsShown ? 1 : 0) != 0;
        IsNew = Globals.TheSavegame.save.GetInt("g." + ID + ".new", IsNew ? 1 : 0) != 0;
    }

    public override void Save()
    {
        Globals.TheSavegame.save.SetInt("g." + ID + ".shown", IsShown ? 1 : 0);
        Globals.TheSavegame.save.SetInt("g." + ID + ".new", IsNew ? 1 : 0);
    }

    // Deletes the pack's downloaded pictures (the download cache lives under puzzles/<ID>).
    public void DeleteFolder()
    {
        string path = Path.Combine(Application.persistentDataPath, "puzzles", ID);
        try
        {
            // Removes the whole tree; a failure is logged rather than thrown.
            if (Directory.Exists(path))
                Directory.Delete(path, true);
        }
        catch (System.Exception e)
        {
            Globals.Log("Could not delete " + path + ": " + e.Message);
        }
    }
}
