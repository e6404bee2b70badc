/*
 * Builds and runs the puzzle-pack browser. It holds the pack catalogue, lays out a scrolling grid
 * of pooled group, item, header and featured tiles, and leads the player from a pack to the
 * game-options screen and then into the loading panel. CreatePacks fills the available and shop
 * lists, the ProcessTextFile methods apply downloaded marks, order, recommendations and custom
 * dailies, and UpdateAvailablePacks moves bought groups into the available list. ShowList is the
 * central rebuild: it refreshes the daily and progress groups, despawns the old tiles and adds new
 * ones, passing contentLength, currentlyAdded and the currentColumn field through every Add
 * method. Choosing a puzzle runs ShowPuzzle, ShowGameOptions and DownloadTextureMain, and then
 * ButtonPlay, StartGame and OnCompleteDownloadPackItem hand the texture and the selection to the
 * puzzle, while LoadTexturePreview caps the number of preview textures held.
 */
using com.norvitia.global;
using PathologicalGames;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A main-type panel with no ads whose transform is the scene's main packs panel; the base class
/// drives OnShow, OnHide and OnHideFinished, and the methods below rebuild or tear down the list at
/// those points.
/// </summary>
public class PacksBehaviour : com.norvitia.global.NorvitiaPanel
{
    /// <summary>
    /// Single item for the player's own photo; SelectedCustomTexture fills its main and preview
    /// textures, and both ShowList (when it opens the custom photo group) and ButtonBack null them
    /// again.
    /// </summary>
    public PackDataItem CustomPackDataItem = new PackDataItem(ID_CUSTOM);
    /// <summary>
    /// Created with an empty ID; UpdateDailyItem gives it today's daily ID, its parent and its
    /// saved state each time ShowList runs, so the same object is reused from day to day.
    /// </summary>
    public PackDataItem DailyPackDataItem = new PackDataItem("");
    public PackDataItem TutorialPackDataItem = new PackDataItem(ID_TUTORIAL);

    /// <summary>
    /// These groups are views rather than catalogue packs: the Update*Group methods and ShowList
    /// set their GroupType, and the shop, manage and progress groups also have their children
    /// rebuilt from the catalogue lists each time the root list is drawn.
    /// </summary>
    public PackDataGroup CustomPhotoPackDataGroup = new PackDataGroup(ID_CUSTOM, CODEID_CUSTOM, -1, "", 0, false);
    public PackDataGroup DailyPackDataGroup = new PackDataGroup(ID_DAILY, CODEID_DAILY, -1, "", 0, false);
    public PackDataGroup ProgressPackDataGroup = new PackDataGroup("progress", CODEID_PROGRESS, -1, "", 0, false);
    public PackDataGroup ShopPackDataGroup = new PackDataGroup("shop", CODEID_SHOP, -1, "", 0, false);
    public PackDataGroup ManagePackDataGroup = new PackDataGroup("manage", CODEID_MANAGE, -1, "", 0, false);
    public PackDataGroup TutorialPackDataGroup = new PackDataGroup(ID_TUTORIAL, CODEID_TUTORIAL, -1, "", 0, false);

    /// <summary>
    /// Sprite names that UpdateGameOptions sets on the three option stars, chosen by Get1stStar,
    /// Get2ndStar and Get3rdStar.
    /// </summary>
    public const string STAR_ON = "star-list-on";
    public const string STAR_OFF = "star-list-off";

    /// <summary>
    /// Tiles are placed one column every twice the width, so a width of 138 gives a 276-unit column
    /// step; the widths are static because ShowList lowers them on web builds and on 3:2 screens,
    /// and the new values then hold for every later layout.
    /// </summary>
    public const float PACK_ITEM_HEIGHT = 276;
    public static float PACK_ITEM_WIDTH = 138;

    public const float PACK_GROUP_HEIGHT = 314;
    public static float PACK_GROUP_WIDTH = 138;

    /// <summary>
    /// Heights added to contentLength after each kind of header, so the next row starts just below
    /// it.
    /// </summary>
    public const float PACK_GROUP_HEADER_HEIGHT = 100;
    public const float PACK_PREMIUM_GROUP_HEADER_HEIGHT = 360;
    public const float PACK_PROGRESS_HEADER_HEIGHT = 90;
    public const float PACK_MANAGE_HEADER_HEIGHT = 84;
    public const float PACK_HEADER_HEIGHT = 42;

    /// <summary>
    /// The featured bar takes this much vertical space, and each featured group inside it is spaced
    /// horizontally by twice PACK_FEATURED_GROUP_WIDTH.
    /// </summary>
    public const float PACK_FEATURED_HEIGHT = 272;
    public const float PACK_FEATURED_GROUP_WIDTH = 330;

    public const float PACK_UPGRADE_HEIGHT = 110;
    public const float PACK_GUI_HEIGHT = 60;
    public const float LIST_OFFSET = 40;

    /// <summary>
    /// Screen width reserved before the columns are counted in ShowList's maxColumn formula;
    /// ShowList changes it to 162 on web and 3:2 screens.
    /// </summary>
    public static float BAR_WIDTH = 180;

    public Transform PrefabPackGroup;
    public Transform PrefabPackItem;
    public Transform PrefabPackGroupHeader;
    public Transform PrefabPackPremiumGroupHeader;
    public Transform PrefabPackHeader;
    public Transform PrefabPackManageHeader;
    public Transform PrefabPackFeatured;
    public Transform PrefabPackFeaturedGroup;
    public Transform PrefabPackProgressHeader;

    public Transform TransformListParent;
    public Transform TransformWaiting;

    /// <summary>
    /// Every pooled transform spawned for the current list; ClearSpawnedItems despawns all of them
    /// and empties the list, so each Add method must register what it spawns here or the tile stays
    /// on screen after a rebuild.
    /// </summary>
    public List<SpawnedItem> SpawnedItems = new List<SpawnedItem>();
    /// <summary>
    /// Shop holds the groups not yet bought, in display order; available holds the playable groups;
    /// featured is filled by ProcessTextFilePacks; recommended is filled by
    /// ProcessTextFileRecommended or by the fallback in UpdateAvailablePacks.
    /// </summary>
    public List<PackDataGroup> ListShopPackData = new List<PackDataGroup>();
    public List<PackDataGroup> ListAvailablePackData = new List<PackDataGroup>();
    public List<PackDataGroup> ListFeaturedPackData = new List<PackDataGroup>();
    public List<PackDataGroup> ListRecommendedPackData = new List<PackDataGroup>();
    /// <summary>
    /// Temporary items for earlier dailies that are still in progress; UpdateProgressGroup drops
    /// their textures and recreates them on every call.
    /// </summary>
    public List<PackDataItem> ListCreatedDailyProgress = new List<PackDataItem>();

    public tk2dUIScrollableArea ScrollableArea;
    public tk2dUIScrollableArea ScrollableAreaFeatured;

    public tk2dUIScrollbar Scrollbar;

    public GameObject GoGameOptions;
    public GameObject GoPacksList;

    public tk2dSprite[] SpriteStars;
    public tk2dUIScrollbar ScrollBarSize;

    public tk2dTextMesh LabelSize;
    public tk2dTextMesh LabelMessage;
    public tk2dTextMesh LabelButtonPlay;
    public tk2dTextMesh LabelDescription;

    public GameObject GoButtonCustomPhoto;
    public GameObject GoButtonCustomCamera;
    public GameObject GoButtonPreviewCustom;

    public GameObject GoSpritePreview;
    public GameObject GoPreviewShadow;

    public GameObject GoLabelAllBought;

    public Material MaterialPreview;
    public Material MaterialPackPreview;
    public Material MaterialPackShadow;

    public ScrollHelperBehavior ScrollHelper;

    public tk2dTextMesh Label2ndStar;
    public tk2dTextMesh Label3rdStar;

    public GameObject GoMenuNewIcon;
    public tk2dTextMesh LabelMenuNewIcon;

    public tk2dUIItem ItemCheckboxRotate;
    public BoxCollider ColliderCheckboxRotate;
    public tk2dUIToggleControl ToggleRotate;

    /// <summary>
    /// Null means the root overview; ShowList may reset a daily group, or an empty progress group,
    /// back to null before drawing.
    /// </summary>
    public PackDataGroup CurrentPackDataGroup;
    public PackDataItem CurrentPackDataItem;

    /// <summary>
    /// Records whether the last custom image came from the camera (true) or from the album, as set
    /// by ButtonCustomCamera and ButtonCustomPhoto.
    /// </summary>
    public bool wasPreviousCamera = false;
    public bool progressEditMode = false;
    /// <summary>
    /// Scroll position saved by ShowPuzzle as a whole percent, e.g. 0.37 is stored as 37; -1 means
    /// there is nothing to restore, and ButtonMenuBack sets it back to -1 after using it.
    /// </summary>
    public int previousScrollbarPosition = -1;
    /// <summary>
    /// Scroll value that ShowList applies after each rebuild; OnHide stores the current value here,
    /// and ClickedPackBase sets it to 0 while it opens a group.
    /// </summary>
    public float lastScrollPosition = 0;
    /// <summary>
    /// Running count that ShowList resets and the Add methods increase; it gives names such as
    /// Item-007 to headers, groups and the featured bar.
    /// </summary>
    public int NumItems = 0;
    private int lastPuzzleSize = -1;
    private int lastPuzzleSet = -1;
    private float lastGameOptionsUpdate = 0;

    /// <summary>
    /// currentColumn is the column the next tile goes into, and maxColumn is the number of columns
    /// that fit, computed in ShowList; the Add methods wrap to a new row when currentColumn reaches
    /// maxColumn.
    /// </summary>
    private int currentColumn = -1;
    private int maxColumn = -1;

    /// <summary>
    /// Makes the first featured bar of the session snap to its first group; every later bar snaps
    /// to a random one.
    /// </summary>
    private bool firstFeatureBarCreation = true;
    /// <summary>
    /// Set once a main texture has been handed to the puzzle; OnCompleteDownloadPackItem ignores
    /// any callback while it is true, and ShowPuzzle clears it for the next choice.
    /// </summary>
    public bool isLoadingGame = false;
    /// <summary>
    /// While true, Update spins the waiting indicator; it is set while the options screen waits for
    /// a preview texture.
    /// </summary>
    private bool rotateWaiting = false;
    /// <summary>
    /// Set by a failed or cancelled main-texture download; StartGame then downloads again before it
    /// starts loading.
    /// </summary>
    private bool downloadFailedTextureMain = false;

    /// <summary>
    /// Position in the puzzle-size array that the slider selects; GetPuzzleSize keeps it within the
    /// array bounds.
    /// </summary>
    private int currentSizeIndex = 0;

    /// <summary>
    /// One entry for each preview texture requested through LoadTexturePreview; once it reaches
    /// NUM_PREVIEW_LOAD, the next request first tries to evict a texture that is off screen.
    /// </summary>
    public List<TexturePreviewLoad> ListLoadedTexturePreview = new List<TexturePreviewLoad>();
    /// <summary>
    /// Cap on preview textures held before eviction is attempted: 30 on low-memory devices, 60
    /// otherwise.
    /// </summary>
    public int NUM_PREVIEW_LOAD
    {
        get
        {
            return Globals.IsLowMemoryDevice() ? 30 : 60;
        }
    }

    /// <summary>
    /// Number of LoadTexturePreview calls between runs of ThreadUnloadResources: 10 on low-memory
    /// devices, 30 otherwise.
    /// </summary>
    public int NUM_UNLOAD_LIMIT
    {
        get
        {
            return Globals.IsLowMemoryDevice() ? 10 : 30;
        }
    }

    private int unloadCounter = 0;

    /// <summary>
    /// Dated custom dailies parsed by ProcessTextFileDaily; when an entry matches today, it
    /// replaces the numbered daily.
    /// </summary>
    public List<DailyCustomItem> ListDailyCustom = new List<DailyCustomItem>();

    /// <summary>
    /// Parallel lists that cache shadow textures by file name for UpdateGameOptions; the same index
    /// in both lists refers to one texture, and ShowGameOptions and StartLoadingGame empty both
    /// lists together.
    /// </summary>
    public List<Texture2D> LoadedShadowTextures = new List<Texture2D>();
    public List<string> LoadedShadowTexturesNames = new List<string>();

    public static string CODE_IDS = "";
    public static string NUM_IDS = "";

    /// <summary>
    /// Reserved IDs: "custom" marks the photo item in the InProgress string, and daily item IDs are
    /// built as "daily-NNN" or "custom-daily-&lt;date key&gt;".
    /// </summary>
    public const string ID_CUSTOM = "custom";
    public const string ID_DAILY = "daily";
    public const string ID_TUTORIAL = "tutorial";

    /// <summary>
    /// Code IDs of the view groups, passed to their constructors next to the catalogue groups' own
    /// codes.
    /// </summary>
    public const string CODEID_CUSTOM = "10";
    public const string CODEID_DAILY = "20";
    public const string CODEID_PROGRESS = "30";
    public const string CODEID_SHOP = "40";
    public const string CODEID_MANAGE = "50";
    public const string CODEID_TUTORIAL = "60";

    /// <summary>
    /// NUM_RATE is the size of the group that AddRatePack adds; NUM_DAILY is the length of the
    /// daily cycle, so daily numbers run from 1 to 998 before they repeat.
    /// </summary>
    public const int NUM_RATE = 12;
    public const int NUM_DAILY = 999;

    /// <summary>
    /// Pieces per side that the size slider can select; the piece count is the square, so index 4
    /// gives 6 × 6 = 36 pieces.
    /// </summary>
    public static int[] PUZZLE_SIZE = { 2, 3, 4, 5, 6, 8, 10, 13, 16, 20 };
    public static int[] PUZZLE_SIZE_PHONE = { 2, 3, 4, 5, 6, 8, 10, 13, 16, 20 };

    /// <summary>
    /// Largest number of groups that AddFeaturedBar places in the bar, however many are featured.
    /// </summary>
    public const int MAX_FEATURES = 6;

    public override Transform GetPanelTransform()
    {
        return SceneMain.Instance.TransformPanelMainPacks;
    }

    public override NorvitiaPanel.PANEL_TYPE GetPanelType()
    {
        return NorvitiaPanel.PANEL_TYPE.MAIN;
    }

    public override bool HasAds()
    {
        return false;
    }

    /// <summary>
    /// Presets the slider to 0.35 on tablets or 0.48 on phones; through GetPuzzleSizeIndex these
    /// give index 3 (5 per side, 25 pieces) or index 4 (6 per side, 36 pieces). Rotation starts
    /// off, and the stars and shadow are drawn at once.
    /// </summary>
    public void Start()
    {
        ScrollBarSize.Value = Globals.IsTablet() ? 0.35f : 0.48f;
        ToggleRotate.IsOn = false;
        lastGameOptionsUpdate = Time.time - 1;
        UpdateGameOptions(true);
    }


    /// <summary>
    /// Restores saved state: every available group and its items, and every shop group, but the
    /// items of a shop group only when that group is bought.
    /// </summary>
    public void Load(bool checkIcloud)
    {
        for (int i = 0; i < ListAvailablePackData.Count; i++)
        {
            PackDataGroup pdg = ListAvailablePackData[i];
            if (pdg != null)
            {
                pdg.Load(checkIcloud);
                LoadGroup(pdg, checkIcloud);
            }
        }
        for (int i = 0; i < ListShopPackData.Count; i++)
        {
            PackDataGroup pdg = ListShopPackData[i];
            if (pdg != null)
            {
                pdg.Load(checkIcloud);
                if (pdg.IsBought)
                {
                    LoadGroup(pdg, checkIcloud);
                }
            }
        }
    }

    /// <summary>
    /// Loads each child item of one group, skipping null entries and child groups.
    /// </summary>
    public void LoadGroup(PackDataGroup pdg, bool checkIcloud)
    {
        if (pdg == null)
            return;
        for (int i = 0; i < pdg.ListChildren.Count; i++)
        {
            PackDataBase pdb = pdg.ListChildren[i];
            if (pdb != null && pdb is PackDataItem)
            {
                (pdb as PackDataItem).Load(checkIcloud);
            }
        }
    }

    /// <summary>
    /// Saves the daily item, every available group with its items, and each shop group at group
    /// level only, so unbought items are not saved here.
    /// </summary>
    public void Save()
    {
        if (DailyPackDataItem != null)
        {
            DailyPackDataItem.Save();
        }

        for (int i = 0; i < ListAvailablePackData.Count; i++)
        {
            PackDataGroup pdg = ListAvailablePackData[i];
            if (pdg != null)
            {
                pdg.Save();
                for (int j = 0; j < pdg.ListChildren.Count; j++)
                {
                    PackDataBase pdb = pdg.ListChildren[j];
                    if (pdb != null && pdb is PackDataItem)
                    {
                        (pdb as PackDataItem).Save();
                    }
                }
            }
        }

        for (int i = 0; i < ListShopPackData.Count; i++)
        {
            PackDataGroup pdg = ListShopPackData[i];
            if (pdg != null)
            {
                pdg.Save();
            }
        }
    }

    /// <summary>
    /// Rebuilds the list for the group that was open when the panel was last hidden, or the root
    /// view when that group is null.
    /// </summary>
    public override void OnShow()
    {
        tk2dUIScrollableArea.ActiveSwipeList = null;
        ShowList(CurrentPackDataGroup);
    }

    private void OnScroll()
    {
        ScrollHelper.FadeInScrollbar(1.5f);
    }

    /// <summary>
    /// Stores the scroll position for the next ShowList, updates the menu buttons, and hides the
    /// back bar and the options screen.
    /// </summary>
    public override void OnHide()
    {
        lastScrollPosition = Scrollbar.Value;
        SceneMain.Instance.TheGameMenuBehaviour.CheckActiveButton(SceneMain.Instance.TheGameMenuBehaviour.SpriteButtonPuzzles, this);
        SceneMain.Instance.TheGameMenuBehaviour.CheckActiveButton(SceneMain.Instance.TheGameMenuBehaviour.SpriteButtonShop, this);
        SceneMain.Instance.TransformPanelBarBackMenu.gameObject.SetActive(false);
        GoGameOptions.SetActive(false);
    }

    /// <summary>
    /// Returns every list tile to the pool once hiding finishes, then frees unused assets.
    /// </summary>
    public override void OnHideFinished()
    {
        base.OnHideFinished();
        ClearSpawnedItems();

        // Stopping by name before starting keeps a single ThreadUnloadResources coroutine running,
        // however often this is reached.
        StopCoroutine("ThreadUnloadResources");
        StartCoroutine("ThreadUnloadResources");

    }

    /// <summary>
    /// Daily number from the days elapsed since a fixed reference day, cycling through NUM_DAILY.
    /// </summary>
    private int GetTodaysDailyItem()
    {
        System.TimeSpan ts = System.DateTime.Now - new System.DateTime(2014, 12, 27);

        // Example: 41 elapsed days gives (41 + 1) % 999 = 42, used as daily-042; 998 days gives
        // 999 % 999 = 0.
        int index = ((int)ts.TotalDays + 1) % NUM_DAILY;
        index = Mathf.Clamp(index, 0, NUM_DAILY);

        // A zero result is replaced by 499, so the value is always between 1 and 998.
        if (index == 0)
            index = 499;

        return index;
    }

    /// <summary>
    /// Looks up a custom daily by its date key; an empty or null argument searches for today's key,
    /// and any other argument is trimmed first. It returns null when nothing matches.
    /// </summary>
    public DailyCustomItem FindDailyCustomItem(string dateString)
    {
        string searchDate = "";
        if (string.IsNullOrEmpty(dateString))
        {
            // Builds today's key as a four-digit year, a two-digit month and a two-digit day, so
            // month 3 becomes 03; keys in ListDailyCustom must use the same form to match.
            searchDate = System.DateTime.Now.Year.ToString().PadLeft(4, '0') + System.DateTime.Now.Month.ToString().PadLeft(2, '0') + System.DateTime.Now.Day.ToString().PadLeft(2, '0');
        }
        else
        {
            searchDate = dateString.Trim();
        }
        

        for (int i = 0; i < ListDailyCustom.Count; i++)
        {
            if (ListDailyCustom[i].Date == searchDate)
                return ListDailyCustom[i];
        }

        return null;

    }

    /// <summary>
    /// Today's daily ID: a dated custom daily takes priority, otherwise the numbered daily padded
    /// to three digits, so daily 7 becomes "daily-007".
    /// </summary>
    private string GetTodaysDailyItemString()
    {
        string ret;

        DailyCustomItem dci = FindDailyCustomItem("");
        if (dci != null)
        {
            ret = "custom-daily-" + dci.Date;
        }
        else
        {
            ret = "daily-" + GetTodaysDailyItem().ToString().PadLeft(3, '0');

        }

        return ret;
    }

    public void UpdateCustomPhotoGroup()
    {
        CustomPhotoPackDataGroup.GroupType = PackDataGroup.GROUP_TYPE.CUSTOM_PHOTO;
    }

    public void UpdateDailyGroup()
    {
        DailyPackDataGroup.GroupType = PackDataGroup.GROUP_TYPE.DAILY;
    }

    /// <summary>
    /// The manage view's children are the available groups themselves, so it shows every group,
    /// including those the player has hidden, and ShowHidePack marks which ones are hidden.
    /// </summary>
    public void UpdateManageGroup()
    {
        ManagePackDataGroup.GroupType = PackDataGroup.GROUP_TYPE.MANAGE;
        ManagePackDataGroup.ListChildren.Clear();
        for (int i = 0; i < ListAvailablePackData.Count; i++)
        {
            ManagePackDataGroup.ListChildren.Add(ListAvailablePackData[i]);
        }
    }

    /// <summary>
    /// Each shop group's Parent is set to the shop view, which ButtonBack follows to return to the
    /// shop after a group was opened from it.
    /// </summary>
    public void UpdateShopGroup()
    {
        ShopPackDataGroup.GroupType = PackDataGroup.GROUP_TYPE.SHOP;
        ShopPackDataGroup.ListChildren.Clear();
        for (int i = 0; i < ListShopPackData.Count; i++)
        {
            ListShopPackData[i].Parent = ShopPackDataGroup;
            ShopPackDataGroup.ListChildren.Add(ListShopPackData[i]);
        }
    }

    /// <summary>
    /// Exact, case-sensitive match; a null array gives false.
    /// </summary>
    public bool FindItemInStrings(string[] list, string item)
    {
        if (list == null)
            return false;

        for (int i = 0; i <= list.GetUpperBound(0); i++)
        {
            if (list[i] == item)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the position of the value, or -1 when it is missing or the array is null;
    /// SetPuzzleSizeIndex uses it to turn a pieces-per-side value into an index.
    /// </summary>
    public int FindItemInInts(int[] list, int item)
    {
        if (list == null)
            return -1;

        for (int i = 0; i <= list.GetUpperBound(0); i++)
        {
            if (list[i] == item)
                return i;
        }

        return -1;
    }

    public PackDataBase FindItemInPackDataBaseList(List<PackDataBase> list, string id)
    {
        if (list == null)
            return null;

        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] != null && list[i].ID == id)
                return list[i];
        }
        return null;
    }

    public PackDataGroup FindItemInPackDataGroupList(List<PackDataGroup> list, string id)
    {
        if (list == null)
            return null;

        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] != null && list[i].ID == id)
                return list[i];
        }
        return null;
    }

    /// <summary>
    /// Searches the shop list before the available list, so an ID present in both is found in the
    /// shop list.
    /// </summary>
    public PackDataGroup FindItemInAnyPackDataGroupList(string id)
    {
        for (int i = 0; i < ListShopPackData.Count; i++)
        {
            if (ListShopPackData[i] != null && ListShopPackData[i].ID == id)
                return ListShopPackData[i];
        }
        for (int i = 0; i < ListAvailablePackData.Count; i++)
        {
            if (ListAvailablePackData[i] != null && ListAvailablePackData[i].ID == id)
                return ListAvailablePackData[i];
        }

        return null;
    }

    public PackDataGroup FindItemInAnyPackDataGroupListCode(string id)
    {
        for (int i = 0; i < ListShopPackData.Count; i++)
        {
            if (ListShopPackData[i] != null && ListShopPackData[i].CodeID == id)
                return ListShopPackData[i];
        }
        for (int i = 0; i < ListAvailablePackData.Count; i++)
        {
            if (ListAvailablePackData[i] != null && ListAvailablePackData[i].CodeID == id)
                return ListAvailablePackData[i];
        }

        return null;
    }

    /// <summary>
    /// Same search order as FindItemInAnyPackDataGroupList, matching the numeric ID instead of the
    /// string ID.
    /// </summary>
    public PackDataGroup FindItemInAnyPackDataGroupListNumCode(int numId)
    {
        for (int i = 0; i < ListShopPackData.Count; i++)
        {
            if (ListShopPackData[i] != null && ListShopPackData[i].NumID == numId)
                return ListShopPackData[i];
        }
        for (int i = 0; i < ListAvailablePackData.Count; i++)
        {
            if (ListAvailablePackData[i] != null && ListAvailablePackData[i].NumID == numId)
                return ListAvailablePackData[i];
        }

        return null;
    }

    /// <summary>
    /// Rebuilds the progress view from the saved InProgress string, which holds IDs each followed
    /// by "|". Order in the view: the custom photo if present, then dailies in string order, then
    /// pack items in catalogue order.
    /// </summary>
    public void UpdateProgressGroup()
    {
        ProgressPackDataGroup.GroupType = PackDataGroup.GROUP_TYPE.PROGRESS;
        ProgressPackDataGroup.ListChildren.Clear();
        // RemoveEmptyEntries drops the empty piece after the final "|", so "custom|daily-042|"
        // gives two IDs.
        string[] inProgress = Globals.TheOptions.InProgress.Split(new string[] { "|" }, System.StringSplitOptions.RemoveEmptyEntries);
        if (FindItemInStrings(inProgress, ID_CUSTOM))
        {
            ProgressPackDataGroup.ListChildren.Add(CustomPackDataItem);
        }

        for (int i = 0; i < ListCreatedDailyProgress.Count;i++)
        {
            PackDataItem pdi = ListCreatedDailyProgress[i];
            if (pdi != null)
            {
                // Temporary daily items from the previous build lose their texture references
                // before the list is cleared, so the textures are not kept alive by them.
                pdi.TextureFeatured = null;
                pdi.TextureMain = null;
                pdi.TexturePreview = null;
                pdi.TextureRecommended = null;
                pdi.DownloadedTexture = false;
            }
        }
        ListCreatedDailyProgress.Clear();

        for (int i = 0; i < inProgress.Length; i++)
        {

            // Today's daily reuses DailyPackDataItem instead of a new item, so progress on it and
            // the root-view daily tile share one object.
            if (inProgress[i] == GetTodaysDailyItemString())
            {
                ProgressPackDataGroup.ListChildren.Add(DailyPackDataItem);
            }
            else if (inProgress[i].Contains("daily-"))
            {
                PackDataItem pdi = new PackDataItem(inProgress[i]);
                pdi.Parent = DailyPackDataGroup;
                pdi.Load(false);
                ListCreatedDailyProgress.Add(pdi);
                ProgressPackDataGroup.ListChildren.Add(pdi);
            }
        }
        // Only items of available groups are checked, so an in-progress item of an unbought shop
        // group never appears here.
        for (int i = 0; i < ListAvailablePackData.Count; i++)
        {
            PackDataGroup pdg = ListAvailablePackData[i];
            if (pdg != null)
            {
                for (int j = 0; j < pdg.ListChildren.Count; j++)
                {
                    PackDataBase pdb = pdg.ListChildren[j];
                    if (pdb != null && pdb is PackDataItem && FindItemInStrings(inProgress, pdb.ID))
                    {
                        ProgressPackDataGroup.ListChildren.Add(pdb as PackDataItem);
                    }
                }

            }

        }


    }

    /// <summary>
    /// Waits for Unity to unload unused assets and then forces a garbage collection; callers stop
    /// it by name before each restart.
    /// </summary>
    IEnumerator ThreadUnloadResources()
    {
        yield return Resources.UnloadUnusedAssets();
        System.GC.Collect();
    }

    /// <summary>
    /// Points the reused daily item at today's ID and reloads its saved state.
    /// </summary>
    public void UpdateDailyItem()
    {
        string dailyString = GetTodaysDailyItemString();
        if (DailyPackDataItem != null)
        {
            DailyPackDataItem.Parent = DailyPackDataGroup;
            DailyPackDataItem.ID = dailyString;
            DailyPackDataItem.Load(false);
        }
    }

    /// <summary>
    /// Rebuilds the whole list for a group, or the root overview for null. It refreshes the daily
    /// and progress data, resets the on-screen controls, computes the column count, despawns the
    /// old tiles, adds headers and tiles while accumulating contentLength, and finally sizes the
    /// scroll area.
    /// </summary>
    public void ShowList(PackDataGroup thePackDataGroup)
    {
        CurrentPackDataGroup = thePackDataGroup;
        string currentDailyString = GetTodaysDailyItemString();
        UpdateDailyItem();

        // When the daily has changed since the last list, the saves for both the previous and the
        // new daily ID are deleted and the shared daily item is cleared, so yesterday's state does
        // not carry over.
        if (Globals.TheOptions.PreviousDaily != currentDailyString)
        {
            ClearPackDataItemSave(Globals.TheOptions.PreviousDaily);
            ClearPackDataItemSave(currentDailyString);
            DailyPackDataItem.Clear();
            DailyPackDataItem.TextureFeatured = null;
            DailyPackDataItem.TextureMain = null;
            DailyPackDataItem.TexturePreview = null;
            DailyPackDataItem.TextureRecommended = null;
        }
        Globals.TheOptions.PreviousDaily = currentDailyString;
        UpdateProgressGroup();

        // An empty progress group has nothing to show, so the root view is drawn instead.
        if (CurrentPackDataGroup != null && CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.PROGRESS)
        {
            if (CurrentPackDataGroup.ListChildren.Count == 0)
            {
                CurrentPackDataGroup = null;
            }
        }
        // Daily is never drawn as a list: when ButtonMenuBack reopens the daily group that
        // ShowPuzzle selected, the player lands on the root view.
        if (CurrentPackDataGroup != null && CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.DAILY)
        {
            CurrentPackDataGroup = null;
        }

        GoButtonPreviewCustom.SetActive(false);
        GoButtonCustomPhoto.SetActive(false);
        GoButtonCustomCamera.SetActive(false);
        GoSpritePreview.SetActive(true);
        GoPreviewShadow.SetActive(true);
        GoGameOptions.SetActive(false);
        GoPacksList.SetActive(true);
        GoLabelAllBought.SetActive(false);

        LabelMessage.gameObject.SetActive(false);
        // The back bar appears inside any group except the shop; the game menu bar appears at the
        // root and in the shop.
        SceneMain.Instance.TransformPanelBarBackMenu.gameObject.SetActive(CurrentPackDataGroup != null && !(CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.SHOP));
        SceneMain.Instance.TransformPanelBarGameMenu.gameObject.SetActive(CurrentPackDataGroup == null || (CurrentPackDataGroup != null && CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.SHOP));
        SceneMain.Instance.OnPanelBarBackClicked = ButtonBack;

        ScrollableArea.StopScrolling();

        StopCoroutine("ThreadUnloadResources");
        StartCoroutine("ThreadUnloadResources");

        if (Globals.IsWeb())
        {
            PACK_GROUP_WIDTH = 153;
            PACK_ITEM_WIDTH = 153;
            BAR_WIDTH = 162;
        }

        // The test is an exact float comparison, so only extents whose ratio works out to exactly
        // 1.5 get the narrower tiles.
        if (SceneMain.Instance.tk2dCameraGame.ScreenExtents.width / SceneMain.Instance.tk2dCameraGame.ScreenExtents.height == 1.5f)
        {
            PACK_GROUP_WIDTH = 133;
            PACK_ITEM_WIDTH = 133;
            BAR_WIDTH = 162;
        }

        // Example: a width of 1024 with BAR_WIDTH 180 and PACK_ITEM_WIDTH 138 gives (1024 - 180) /
        // 276 = 3.05, truncated to 3 columns.
        maxColumn = (int)((SceneMain.Instance.tk2dCameraGame.ScreenExtents.width - BAR_WIDTH) / (PACK_ITEM_WIDTH * 2));

        float contentLength = 0;
        PathologicalGames.SpawnPool pool = PoolManager.Pools["PoolMain"];

        ClearSpawnedItems();

        // The root view uses the daily, shop, custom photo and manage groups, so their types and
        // children are refreshed before drawing.
        if (CurrentPackDataGroup == null)
        {
            UpdateDailyGroup();
            UpdateShopGroup();
            UpdateCustomPhotoGroup();
            UpdateManageGroup();
        }

        if (CurrentPackDataGroup == null)
        {

            SceneMain.Instance.TheGameMenuBehaviour.CheckActiveButton(SceneMain.Instance.TheGameMenuBehaviour.SpriteButtonPuzzles, SceneMain.Instance.ThePacksBehaviour);
            NumItems = 0;
            int currentlyAdded = 0;
            currentColumn = 0;

            // Root order: header, progress group if any, today's daily tile, groups the player has
            // not hidden, the shop group if anything is for sale, the custom photo group where
            // supported, and the manage group last.
            AddPackHeader(Globals.TextManager.GetText("MY COLLECTION"), pool, ref contentLength, ref currentlyAdded, null);
            if (ProgressPackDataGroup.ListChildren.Count > 0)
            {
                AddPackGroup(ProgressPackDataGroup, pool, ref contentLength, ref currentlyAdded);
            }

            // Daily
            AddPackItem(DailyPackDataGroup, DailyPackDataItem, pool, ref contentLength, ref currentlyAdded);

            foreach (PackDataGroup pdg in ListAvailablePackData)
            {
                if (pdg.IsShown)
                    AddPackGroup(pdg, pool, ref contentLength, ref currentlyAdded);
            }
            if (ShopPackDataGroup.ListChildren.Count > 0)
            {
                AddPackGroup(ShopPackDataGroup, pool, ref contentLength, ref currentlyAdded);
            }
            if (!Globals.IsWeb() && !Globals.HasNotCustomPhoto())
            {
                AddPackGroup(CustomPhotoPackDataGroup, pool, ref contentLength, ref currentlyAdded);
            }

            AddPackGroup(ManagePackDataGroup, pool, ref contentLength, ref currentlyAdded);

        }
        else
        {
            // Opening a group clears its new flag and removes a "new" banner, but keeps any other
            // banner.
            if (CurrentPackDataGroup != null && CurrentPackDataGroup.IsNew)
            {
                CurrentPackDataGroup.IsNew = false;
                if (CurrentPackDataGroup.MarkGroup == "new")
                {
                    CurrentPackDataGroup.MarkGroup = "";
                }
                UpdateNewIcon();
            }
            // The custom photo group shows the options screen with photo buttons instead of a
            // list; the camera button is hidden where IsNotCameraSupported is true.
            if (CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.CUSTOM_PHOTO)
            {
                if (CustomPackDataItem != null)
                {
                    CustomPackDataItem.TextureMain = null;
                    CustomPackDataItem.TexturePreview = null;
                    CustomPackDataItem.DownloadedTexture = false;
                }
                GoButtonPreviewCustom.SetActive(true);
                GoButtonCustomPhoto.SetActive(true);
                GoButtonCustomCamera.SetActive(true);
                GoSpritePreview.SetActive(false);
                GoPreviewShadow.SetActive(false);
                if (IsNotCameraSupported())
                {
                    GoButtonCustomCamera.SetActive(false);
                }

                LabelMessage.text = Globals.TextManager.GetText("CHOOSE PHOTO");
                LabelMessage.maxChars = LabelMessage.text.Length;
                LabelMessage.Commit();

                LabelMessage.gameObject.SetActive(true);

                CurrentPackDataItem = CustomPackDataItem;

                ShowGameOptions();
                SceneMain.Instance.OnPanelBarBackClicked = ButtonBack;
            }
            else
            {
                // Moves this group's ID to the end of the recently opened string, so the string
                // runs from oldest to newest.
                Globals.TheOptions.LastOpenedPacks = Globals.TheOptions.LastOpenedPacks.Replace(CurrentPackDataGroup.ID + "|", "");
                Globals.TheOptions.LastOpenedPacks = Globals.TheOptions.LastOpenedPacks + CurrentPackDataGroup.ID + "|";
                string[] lastOpenedPacks = Globals.TheOptions.LastOpenedPacks.Split(new string[] { "|" }, System.StringSplitOptions.RemoveEmptyEntries);
                // Keeps the 21 newest IDs: with 23 IDs the upper bound is 22, so the 2 oldest are
                // removed. For a removed ID that is still a shop group, each item's cached preview
                // and 2x preview are deleted, numbered from 001.
                if (lastOpenedPacks.GetUpperBound(0) > 20)
                {
                    for (int i = 0; i < lastOpenedPacks.GetUpperBound(0) - 20; i++)
                    {
                        Globals.TheOptions.LastOpenedPacks = Globals.TheOptions.LastOpenedPacks.Replace(lastOpenedPacks[i] + "|", "");
                        PackDataGroup pdg = FindItemInPackDataGroupList(ListShopPackData, lastOpenedPacks[i]);
                        if (pdg != null)
                        {
                            Globals.Log("Cleaning " + pdg.ID);
                            for (int j = 0; j < pdg.ListChildren.Count; j++)
                            {
                                PackDownloadManager.DeleteCachedFile(
                                    PackDownloadManager.GetCachedPath(string.Format("puzzles/" + pdg.ID + "/" + pdg.ID + "-{0:D3}-preview.jpg", j + 1)));
                                PackDownloadManager.DeleteCachedFile(
                                    PackDownloadManager.GetCachedPath(string.Format("puzzles/" + pdg.ID + "/" + pdg.ID + "-{0:D3}-preview-2x.jpg", j + 1)));
                            }
                        }
                        
                    }
                }
                // OPENING A PACK GROUP
                PackProgressHeader progressHeader = null;
                // NumItems starts at the child count here, so header names follow on from the item
                // numbers.
                NumItems = CurrentPackDataGroup.ListChildren.Count;
                int currentlyAdded = 0;
                currentColumn = 0;
                contentLength = 0;
                // A plain catalogue group gets a paid header when it is in the shop list (the
                // premium layout for "premium" outside web) and a plain header with a completion
                // percentage otherwise.
                if (CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.NONE)
                {
                    if (ListShopPackData.Contains(CurrentPackDataGroup))
                    {
                        if (!Globals.IsWeb() && CurrentPackDataGroup.ID == "premium")
                        {
                            AddPackPremiumGroupHeader(CurrentPackDataGroup, true, pool, ref contentLength, ref currentlyAdded);
                        }
                        else
                        {
                            AddPackGroupHeader(CurrentPackDataGroup, true, pool, ref contentLength, ref currentlyAdded);
                        }
                    }
                    else
                    {
                        AddPackHeader(Globals.TextManager.GetText("PACK " + CurrentPackDataGroup.ID), pool, ref contentLength, ref currentlyAdded, CurrentPackDataGroup);
                    }
                }
                if (CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.PROGRESS)
                {
                    progressHeader = AddPackProgressHeader(Globals.TextManager.GetText("PACK PROGRESS"), pool, ref contentLength, ref currentlyAdded);
                }
                if (CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.MANAGE)
                {
                    AddPackManageHeader(Globals.TextManager.GetText("HEADER MANAGE"), pool, ref contentLength, ref currentlyAdded);
                }
                // In the shop view, the all-bought label shows when nothing is left to sell; on
                // web the premium header comes first, then the featured bar, and a message warns
                // when there is no internet and no message box is open.
                if (CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.SHOP)
                {
                    if (ListShopPackData.Count == 0)
                    {
                        GoLabelAllBought.SetActive(true);
                    }
                    else
                    {
                        GoLabelAllBought.SetActive(false);
                    }
                    SceneMain.Instance.TheGameMenuBehaviour.CheckActiveButton(SceneMain.Instance.TheGameMenuBehaviour.SpriteButtonShop, SceneMain.Instance.ThePacksBehaviour);
                    if (Globals.IsWeb())
                    {
                        AddPackPremiumGroupHeader(SceneMain.Instance.ThePacksBehaviour.FindItemInAnyPackDataGroupList("premium"), true, pool, ref contentLength, ref currentlyAdded);
                    }
                    AddFeaturedBar(pool, ref contentLength, ref currentlyAdded);

                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        if (SceneMain.Instance.TheMessageBoxBehaviour.CurrentItem == null)
                            SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.TextManager.GetText("message no internet shop"), Globals.TextManager.GetText("OK"));
                    }
                        
                }

                // Child groups marked "hidden" by the packs file are skipped; items are drawn with
                // the current group, which lets AddPackItem show progress percentages in the
                // progress view.
                for (int i = 0; i < CurrentPackDataGroup.ListChildren.Count; i++)
                {
                    PackDataBase pdb = CurrentPackDataGroup.ListChildren[i];
                    if (pdb != null)
                    {
                        if (pdb is PackDataGroup && (pdb as PackDataGroup).MarkGroup != "hidden")
                            AddPackGroup(pdb as PackDataGroup, pool, ref contentLength, ref currentlyAdded);
                        else if (pdb is PackDataItem)
                            AddPackItem(CurrentPackDataGroup, pdb as PackDataItem, pool, ref contentLength, ref currentlyAdded);
                    }

                }
                // Edit mode is applied after the items exist, since the header acts on the tiles
                // that were just added.
                if (progressHeader != null)
                    progressHeader.SetEditMode();
            }

        }

        // 20 extra units of content at the root and in the shop.
        if (CurrentPackDataGroup == null || (CurrentPackDataGroup != null && CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.SHOP))
        {
            contentLength += 20;
        }
        
        // The visible length is half the camera extent height, and the scroll value is restored
        // only after the new content length is set.
        ScrollableArea.ContentLength = contentLength;
        ScrollableArea.VisibleAreaLength = SceneMain.Instance.tk2dCameraGame.ScreenExtents.height / 2;
        ScrollableArea.UpdateScrollbarPosition();
        // Makes one wheel step a fixed 35 units of content: with 3500 units of content the
        // fraction is 0.01.
        Scrollbar.WITHOUT_SCROLLBAR_FIXED_SCROLL_WHEEL_PERCENT = 35 / ScrollableArea.ContentLength;
        Scrollbar.Value = lastScrollPosition;
        ScrollHelper.FadeInScrollbar(1.5f);

        StopCoroutine("ThreadUnloadResources");
        StartCoroutine("ThreadUnloadResources");
    }

    /// <summary>
    /// True only for Android 2.x, where the camera button is hidden.
    /// </summary>
    public bool IsNotCameraSupported()
    {
        if (SystemInfo.operatingSystem.Contains("Android OS 2."))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Detaches each tile's preview texture from its material before the tile returns to the pool,
    /// so a reused tile cannot show an old preview, then empties SpawnedItems.
    /// </summary>
    public void ClearSpawnedItems()
    {
        PathologicalGames.SpawnPool pool = PoolManager.Pools["PoolMain"];
        for (int i = 0; i < SpawnedItems.Count; i++)
        {
            SpawnedItem si = SpawnedItems[i];
            if (si.packBase != null && si.packBase.SpritePreview != null && si.packBase.SpritePreview.material != null)
                si.packBase.SpritePreview.material.mainTexture = null;
            si.packBase = null;
            pool.Despawn(si.trans);
        }
        SpawnedItems.Clear();
    }

    /// <summary>
    /// Adds the horizontally scrolling bar of featured shop groups on its own row and resets the
    /// row counters; with no featured groups it adds nothing, not even height.
    /// </summary>
    public void AddFeaturedBar(PathologicalGames.SpawnPool pool, ref float contentLength, ref int currentlyAdded)
    {
        currentlyAdded = 0;
        currentColumn = 0;
        if (ListFeaturedPackData.Count == 0)
            return;
        Transform transAdd = pool.Spawn(PrefabPackFeatured);
        PackFeatured pf = transAdd.GetComponent<PackFeatured>();
        SpawnedItems.Add(new SpawnedItem(transAdd, null));

        pf.trans.parent = TransformListParent;
        pf.trans.name = "Item-" + NumItems.ToString().PadLeft(3, '0');
        pf.trans.localPosition = new Vector3(0, -contentLength, 0);
        pf.trans.gameObject.SetActive(true);
        NumItems++;

        contentLength += PACK_FEATURED_HEIGHT;

        int numAdded = 0;
        foreach (PackDataGroup pdg in ListFeaturedPackData)
        {
            if (numAdded < MAX_FEATURES)
                AddFeaturedGroup(pf, pdg, pool, ref numAdded);
        }
        // Example: 6 featured groups give 330 × 2 × 6 = 3960 units of content, viewed through the
        // screen width minus 180.
        pf.ScrollableArea.ContentLength = PACK_FEATURED_GROUP_WIDTH * 2 * numAdded;
        pf.ScrollableArea.VisibleAreaLength = SceneMain.Instance.tk2dCameraGame.ScreenExtents.width - 180;
        pf.ScrollableArea.SortChildrenList();
        ScrollableAreaFeatured = pf.ScrollableArea;
        // The first bar of the session snaps to its first group; a later bar snaps to a random
        // one, as Random.Range with ints excludes the upper bound.
        if (pf.ScrollableArea.SortedChildren.Count >= 1)
        {
            if (firstFeatureBarCreation)
            {
                firstFeatureBarCreation = false;
                pf.ScrollableArea.SnapScrollToFirstItem();
            }
            else
            {
                pf.ScrollableArea.SnapScrollToItem(Random.Range(0, pf.ScrollableArea.SortedChildren.Count));
            }
        }
    }

    /// <summary>
    /// Spawns one featured card at position currentlyAdded; the header, price and picture stay
    /// hidden until the group has a featured texture.
    /// </summary>
    public void AddFeaturedGroup(PackFeatured pf, PackDataGroup pdg, PathologicalGames.SpawnPool pool, ref int currentlyAdded)
    {
        Transform transAdd = pool.Spawn(PrefabPackFeaturedGroup);
        PackFeaturedGroup pg = transAdd.GetComponent<PackFeaturedGroup>();
        SpawnedItems.Add(new SpawnedItem(transAdd, pg));
        pdg.ThePackBaseFeatured = pg;
        pg.ThePackDataBase = pdg;
        pg.ResetWaiting();
        // A pooled card keeps its material, so the preview material is assigned only the first
        // time, with a random number in its name.
        if (pg.SpritePreview.material == null || !pg.hasSetMaterial)
        {
            pg.SpritePreview.material = MaterialPreview;
            pg.SpritePreview.material.name = "Material-Preview-" + Random.Range(0, 1000);
            pg.hasSetMaterial = true;
        }
        bool hasTexture = pdg.TextureFeatured != null;

        if (pg.GoDownload != null)
            pg.GoDownload.SetActive(false);

        pg.SpritePreview.material.mainTexture = pdg.TextureFeatured;
        pg.SpritePreview.gameObject.SetActive(hasTexture);

        pg.trans.parent = pf.TransformItems;
        pg.trans.name = "Item-" + currentlyAdded.ToString().PadLeft(3, '0');
        // Cards are placed every 660 units, so the third card (index 2) sits at x = 1320.
        pg.trans.localPosition = new Vector3(currentlyAdded * PACK_FEATURED_GROUP_WIDTH * 2, 0, 0);

        pdg.FeatureHeader = Globals.TextManager.GetText("PACK " + pdg.ID);

        pg.LabelHeader.gameObject.SetActive(hasTexture);
        pg.LabelPrice.gameObject.SetActive(hasTexture);

        pg.OnSetTexturePreview();

        pg.trans.gameObject.SetActive(true);
        currentlyAdded++;
    }

    /// <summary>
    /// Spawns the header of a paid group at the current content offset; when isPaid is set, it
    /// shows a buy button whose text has "#" replaced by the group's price, unless ShowPrice is
    /// off, in which case the text has no price.
    /// </summary>
    public void AddPackGroupHeader(PackDataGroup pdg, bool isPaid, PathologicalGames.SpawnPool pool, ref float contentLength, ref int currentlyAdded)
    {
        currentlyAdded = 0;
        currentColumn = 0;
        Transform transAdd = pool.Spawn(PrefabPackGroupHeader);
        PackGroupHeader pgh = transAdd.GetComponent<PackGroupHeader>();
        SpawnedItems.Add(new SpawnedItem(transAdd, null));

        pgh.ThePackDataGroup = pdg;

        pgh.trans.parent = TransformListParent;
        pgh.trans.name = "Item-" + currentlyAdded.ToString().PadLeft(3, '0');
        pgh.trans.localPosition = new Vector3(0, -contentLength, 0);
        pgh.trans.gameObject.SetActive(true);

        pgh.LabelHeader.text = Globals.TextManager.GetText("PACK " + pdg.ID);
        pgh.LabelHeader.maxChars = pgh.LabelHeader.text.Length;
        pgh.LabelHeader.Commit();
        
        if (isPaid)
        {
            if (pdg.ShowPrice)
            {
                pgh.LabelButtonBuy.text = Globals.TextManager.GetText(Globals.IsWeb() ? "UPGRADE" : "BUTTON BUY PACK").Replace("#", pdg.Price);
            }
            else
            {
                pgh.LabelButtonBuy.text = Globals.TextManager.GetText(Globals.IsWeb() ? "UPGRADE" : "BUY PACK");
            }
            
            pgh.LabelButtonBuy.maxChars = pgh.LabelButtonBuy.text.Length;
            pgh.LabelButtonBuy.Commit();
            pgh.GoButtonBuy.SetActive(true);
        }
        else
        {
            pgh.GoButtonBuy.SetActive(false);
        }

        contentLength += PACK_GROUP_HEADER_HEIGHT;
    }

    /// <summary>
    /// Like AddPackGroupHeader, but with a description and a taller height; the button always shows
    /// the price when isPaid is set.
    /// </summary>
    public void AddPackPremiumGroupHeader(PackDataGroup pdg, bool isPaid, PathologicalGames.SpawnPool pool, ref float contentLength, ref int currentlyAdded)
    {
        currentlyAdded = 0;
        currentColumn = 0;
        Transform transAdd = pool.Spawn(PrefabPackPremiumGroupHeader);
        PackGroupHeader pgh = transAdd.GetComponent<PackGroupHeader>();
        SpawnedItems.Add(new SpawnedItem(transAdd, null));

        pgh.ThePackDataGroup = pdg;

        pgh.trans.parent = TransformListParent;
        pgh.trans.name = "Item-" + currentlyAdded.ToString().PadLeft(3, '0');
        pgh.trans.localPosition = new Vector3(0, -contentLength, 0);
        pgh.trans.gameObject.SetActive(true);

        pgh.LabelHeader.text = Globals.TextManager.GetText("HEADER " + pdg.ID);
        pgh.LabelHeader.maxChars = pgh.LabelHeader.text.Length;
        pgh.LabelHeader.Commit();

        // The description key adds " NO PHOTO" and " WEB" as they apply, e.g. "DESCRIPTION premium
        // NO PHOTO WEB".
        pgh.LabelDescription.text = Globals.TextManager.GetText("DESCRIPTION " + pdg.ID + (Globals.HasNotCustomPhoto() ? " NO PHOTO" : "") + (Globals.IsWeb() ? " WEB" : ""));
        pgh.LabelDescription.maxChars = pgh.LabelDescription.text.Length;
        pgh.LabelDescription.Commit();

        if (isPaid)
        {
            pgh.LabelButtonBuy.text = Globals.TextManager.GetText(Globals.IsWeb() ? "UPGRADE" : "BUTTON BUY PACK").Replace("#", pdg.Price);
            pgh.LabelButtonBuy.maxChars = pgh.LabelButtonBuy.text.Length;
            pgh.LabelButtonBuy.Commit();
            pgh.GoButtonBuy.SetActive(true);
        }
        else
        {
            pgh.GoButtonBuy.SetActive(false);
        }

        contentLength += PACK_PREMIUM_GROUP_HEADER_HEIGHT;
    }

    /// <summary>
    /// Adds the progress view's header with an edit button and a hidden delete-all button, and
    /// returns it so ShowList can apply edit mode after the items exist.
    /// </summary>
    public PackProgressHeader AddPackProgressHeader(string header, PathologicalGames.SpawnPool pool, ref float contentLength, ref int currentlyAdded)
    {
        currentlyAdded = 0;
        currentColumn = 0;

        Transform transAdd = pool.Spawn(PrefabPackProgressHeader);
        PackProgressHeader pph = transAdd.GetComponent<PackProgressHeader>();
        SpawnedItems.Add(new SpawnedItem(transAdd, null));

        pph.trans.parent = TransformListParent;
        pph.trans.name = "Item-" + currentlyAdded.ToString().PadLeft(3, '0');
        pph.trans.localPosition = new Vector3(0, -contentLength, 0);
        pph.trans.gameObject.SetActive(true);

        pph.LabelHeader.text = header;
        pph.LabelHeader.maxChars = pph.LabelHeader.text.Length;
        pph.LabelHeader.Commit();
        pph.LabelButtonEdit.text = Globals.TextManager.GetText("EDIT");
        pph.GoButtonDeleteAll.SetActive(false);

        contentLength += PACK_PROGRESS_HEADER_HEIGHT;

        return pph;
    }

    /// <summary>
    /// Adds a text header; when a group is passed, it also shows the percentage of that group's
    /// stars earned, counting three possible stars per item.
    /// </summary>
    public void AddPackHeader(string text, PathologicalGames.SpawnPool pool, ref float contentLength, ref int currentlyAdded, PackDataGroup pdg)
    {
        currentlyAdded = 0;
        currentColumn = 0;
        Transform transAdd = pool.Spawn(PrefabPackHeader);
        PackHeader ph = transAdd.GetComponent<PackHeader>();
        SpawnedItems.Add(new SpawnedItem(transAdd, null));

        ph.trans.parent = TransformListParent;
        ph.trans.name = "Item-" + NumItems.ToString().PadLeft(3, '0');
        ph.trans.localPosition = new Vector3(0, -contentLength, 0);
        ph.trans.gameObject.SetActive(true);

        ph.LabelHeader.text = text;
        ph.LabelHeader.maxChars = text.Length;
        ph.LabelHeader.Commit();

        string progressText = "";
        if (pdg != null)
        {
            int percentage = 0;
            for (int i = 0; i < pdg.ListChildren.Count; i++)
            {
                if (pdg.ListChildren[i] != null)
                {
                    PackDataItem pdi = pdg.ListChildren[i] as PackDataItem;
                    if (pdi != null)
                    {
                        if (pdi.CompletedStars[0])
                            percentage++;
                        if (pdi.CompletedStars[1])
                            percentage++;
                        if (pdi.CompletedStars[2])
                            percentage++;
                    }

                }
            }
            // The share of earned stars as a percentage. For example, 12 puzzles with 18 of 36
            // stars gives 18 / 36 * 100 = 50, shown as "50%". Below 1 the label stays empty.
            percentage = (int)((float)percentage / (pdg.ListChildren.Count * 3) * 100f);
            if (percentage >= 1)
            {
                progressText = percentage.ToString() + "%";
            }

        }

        ph.LabelProgress.text = progressText;
        ph.LabelProgress.maxChars = progressText.Length;
        ph.LabelProgress.Commit();

        NumItems++;
        contentLength += PACK_HEADER_HEIGHT;
    }

    /// <summary>
    /// Adds the manage view's text header, without a progress label.
    /// </summary>
    public void AddPackManageHeader(string text, PathologicalGames.SpawnPool pool, ref float contentLength, ref int currentlyAdded)
    {
        currentlyAdded = 0;
        currentColumn = 0;
        Transform transAdd = pool.Spawn(PrefabPackManageHeader);
        PackHeader ph = transAdd.GetComponent<PackHeader>();
        SpawnedItems.Add(new SpawnedItem(transAdd, null));

        ph.trans.parent = TransformListParent;
        ph.trans.name = "Item-" + NumItems.ToString().PadLeft(3, '0');
        ph.trans.localPosition = new Vector3(0, -contentLength, 0);
        ph.trans.gameObject.SetActive(true);

        ph.LabelHeader.text = text;
        ph.LabelHeader.maxChars = text.Length;
        ph.LabelHeader.Commit();
        NumItems++;
        contentLength += PACK_MANAGE_HEADER_HEIGHT;
    }

    /// <summary>
    /// Places one puzzle tile in the next column, wrapping to a new row when the columns are full,
    /// and fills its preview, stars, progress text and label.
    /// </summary>
    public void AddPackItem(PackDataGroup pdg, PackDataItem pdi, PathologicalGames.SpawnPool pool, ref float contentLength, ref int currentlyAdded)
    {
        // A wrap adds the height of the tile that starts the new row, so a row advances 276 when
        // an item wraps and 314 when a group wraps.
        if (currentColumn >= maxColumn)
        {
            contentLength += PACK_ITEM_HEIGHT;
            currentColumn = 0;
        }
        Transform transAdd = pool.Spawn(PrefabPackItem);

        // Centres the columns: with 3 columns and a step of 276 the offset is 276, so columns 0, 1
        // and 2 land at x = -276, 0 and 276.
        float deltaX = PACK_ITEM_WIDTH * 2 * currentColumn - (PACK_ITEM_WIDTH * 2 * (maxColumn - 1) / 2);

        PackItem pb = transAdd.GetComponent<PackItem>();
        SpawnedItems.Add(new SpawnedItem(transAdd, pb));

        pdi.ThePackBase = pb;
        pb.ThePackDataBase = pdi;
        pb.ResetWaiting();
        if(pb.SpritePreview.material == null || !pb.hasSetMaterial)
        {
            pb.SpritePreview.material = MaterialPreview;
            pb.SpritePreview.material.name = "Material-Preview-" + Random.Range(0, 1000);
            pb.hasSetMaterial = true;
        }

        pb.SpritePreview.material.mainTexture = pdi.TexturePreview;
        bool hasTexturePreview = pdi.TexturePreview != null;
        pb.SpritePreview.gameObject.SetActive(hasTexturePreview);


        // The star sprite shows only for a completed, non-custom puzzle whose first star is
        // earned; its name encodes the three stars as digits, so the first two stars earned give
        // puzzle-stars-110.
        if (!pdi.Completed || pdi.ID == ID_CUSTOM)
        {
            pb.SpriteStars.gameObject.SetActive(false);
        }
        else
        {
            if (!pdi.CompletedStars[0] && !pdi.CompletedStars[1])
            {
                pb.SpriteStars.gameObject.SetActive(false);
            }
            else if (!pdi.CompletedStars[0] && pdi.CompletedStars[1])
            {
                pb.SpriteStars.gameObject.SetActive(false);
            }
            else
            {
                pb.SpriteStars.SetSprite(string.Format("puzzle-stars-{0}{1}{2}", pdi.CompletedStars[0] ? 1 : 0, pdi.CompletedStars[1] ? 1 : 0, pdi.CompletedStars[2] ? 1 : 0));
                pb.SpriteStars.gameObject.SetActive(true);
            }
        }

        // In the progress view, the percentage comes from the save key "s.s.<id>.progress",
        // default 0, so a stored 45 shows as "45%" in both the text and its shadow.
        if (pdg.GroupType == PackDataGroup.GROUP_TYPE.PROGRESS)
        {
            string prefix = "s.s." + pdi.ID + ".";
            pb.TextProgress.text = Globals.TheSavegame.save.GetInt(prefix + "progress", 0) + "%";
            pb.TextProgress.maxChars = pb.TextProgress.text.Length;
            pb.TextProgress.Commit();
            pb.TextProgressShadow.text = pb.TextProgress.text;
            pb.TextProgressShadow.maxChars = pb.TextProgress.text.Length;
            pb.TextProgressShadow.Commit();
            pb.TextProgress.gameObject.SetActive(true);
        }
        else
        {
            pb.TextProgress.gameObject.SetActive(false);
        }



        if (pb.GoDownload != null)
            pb.GoDownload.SetActive(false);
        pb.GoButtonDelete.SetActive(false);

        pb.trans.parent = TransformListParent;
        pb.trans.name = "Item-" + currentlyAdded.ToString().PadLeft(3, '0');
        pb.trans.localPosition = new Vector3(deltaX, -contentLength, 0);
        pb.trans.gameObject.SetActive(true);

        // The daily tile is labelled "pack daily" everywhere except the progress view; other tiles
        // show their puzzle text only when descriptions are enabled.
        if (pdi == DailyPackDataItem && pdg.GroupType != PackDataGroup.GROUP_TYPE.PROGRESS)
        {
            pb.LabelHeader.text = Globals.TextManager.GetText("pack daily");
            pb.LabelHeader.maxChars = pb.LabelHeader.text.Length;
            pb.LabelHeader.Commit();
            pb.LabelHeader.gameObject.SetActive(true);
        }
        else
        {
            if (Globals.PUZZLE_SHOW_DESCRIPTIONS)
            {
                pb.LabelHeader.text = Globals.TextPuzzleManager.GetText(pdi.ID);
                pb.LabelHeader.maxChars = pb.LabelHeader.text.Length;
                pb.LabelHeader.Commit();
                pb.LabelHeader.gameObject.SetActive(true);
            }
            else
            {
                pb.LabelHeader.gameObject.SetActive(false);
            }
            
        }
        currentlyAdded++;
        currentColumn++;
    }

    /// <summary>
    /// Places one group tile in the grid in the same way as AddPackItem, with a banner for its mark
    /// and the hidden state from ShowHidePack.
    /// </summary>
    public void AddPackGroup(PackDataGroup pdg, PathologicalGames.SpawnPool pool, ref float contentLength, ref int currentlyAdded)
    {
        if (currentColumn >= maxColumn)
        {
            contentLength += PACK_GROUP_HEIGHT;
            currentColumn = 0;
        }

        float deltaX = PACK_ITEM_WIDTH * 2 * currentColumn - (PACK_ITEM_WIDTH * 2 * (maxColumn - 1) / 2);

        Transform transAdd = pool.Spawn(PrefabPackGroup);
        PackGroup pg = transAdd.GetComponent<PackGroup>();
        SpawnedItems.Add(new SpawnedItem(transAdd, pg));
        pdg.ThePackBase = pg;
        pg.ThePackDataBase = pdg;
        pg.ResetWaiting();
        if (pg.SpritePreview.material == null || !pg.hasSetMaterial)
        {
            pg.SpritePreview.material = MaterialPreview;
            pg.SpritePreview.material.name = "Material-Preview-" + Random.Range(0, 1000);
            pg.hasSetMaterial = true;
        }

        if (pg.GoDownload != null)
            pg.GoDownload.SetActive(false);
        pg.SpritePreview.material.mainTexture = pdg.TexturePreview;
        pg.SpritePreview.gameObject.SetActive(pdg.TexturePreview != null);

        pg.trans.parent = TransformListParent;
        pg.trans.name = "Item-" + NumItems.ToString().PadLeft(3, '0');
        pg.trans.localPosition = new Vector3(deltaX, -contentLength, 0);
        pg.trans.gameObject.SetActive(true);

        pg.LabelHeader.text = Globals.TextManager.GetText("PACK " + pdg.ID);
        pg.LabelHeader.maxChars = pg.LabelHeader.text.Length;
        pg.LabelHeader.Commit();

        // A new group without a mark gets "new", which is shown as a banner until the group is
        // opened or played.
        if (pdg.IsNew && string.IsNullOrEmpty(pdg.MarkGroup))
        {
            pdg.MarkGroup = "new";
        }

        // The banner text is the localized mark, with " -<percent>%" added for a sale that has a
        // percentage; each known mark sets a colour, and any other mark leaves the colour as it
        // is.
        if (!string.IsNullOrEmpty(pdg.MarkGroup))
        {
            pg.LabelBanner.text = Globals.TextManager.GetText("group " + pdg.MarkGroup);
            if (pdg.MarkGroup == "sale" && !string.IsNullOrEmpty(pdg.SalePercentage))
            {
                pg.LabelBanner.text = pg.LabelBanner.text + " -" + pdg.SalePercentage + "%";
            }
            pg.LabelBanner.maxChars = pg.LabelBanner.text.Length;
            pg.LabelBanner.Commit();


            if (pdg.MarkGroup == "hot" || pdg.MarkGroup == "popular")
            {
                pg.SpriteBanner.color = Color.red;
            }
            else if (pdg.MarkGroup == "sale")
            {
                pg.SpriteBanner.color = Color.blue;
            }
            else if (pdg.MarkGroup == "new")
            {
                pg.SpriteBanner.color = new Color(0, 215f, 0);
            }
            else if (pdg.MarkGroup == "free")
            {
                pg.SpriteBanner.color = Color.cyan;
            }

            pg.GoBanner.SetActive(true);
        }
        else
        {
            pg.GoBanner.SetActive(false);
        }

        ShowHidePack(pg, pdg);

        NumItems++;
        currentlyAdded++;
        currentColumn++;
    }

    /// <summary>
    /// A hidden group shows the hidden sprite; in the manage view the usual banner is replaced by a
    /// red "hide" banner, shown only on hidden groups.
    /// </summary>
    public void ShowHidePack(PackGroup pg, PackDataGroup pdg)
    {
        pg.GoSpriteHidden.SetActive(!pdg.IsShown);

        if(CurrentPackDataGroup == ManagePackDataGroup)
        {
            pg.GoBanner.SetActive(false);
            if (!pdg.IsShown)
            {
                pg.LabelBanner.text = Globals.TextManager.GetText("hide");
                pg.LabelBanner.maxChars = pg.LabelBanner.text.Length;
                pg.LabelBanner.Commit();
                pg.SpriteBanner.color = Color.red;
                pg.GoBanner.SetActive(true);
            }
        }

    }

    /// <summary>
    /// Routes a tap. A puzzle tile opens only when its parent is an available group or the daily
    /// group, or when it is the custom item with no parent. Featured cards and group tiles open
    /// their group, except in the manage view, where a group tap toggles whether it is shown.
    /// </summary>
    public void ClickedPackBase(PackBase pb)
    {
        if (pb is PackItem)
        {
            if (pb.ThePackDataBase.Parent != null)
            {
                if (pb.ThePackDataBase.Parent is PackDataGroup)
                {
                    PackDataGroup pdg = pb.ThePackDataBase.Parent as PackDataGroup;
                    if (pdg != null && (ListAvailablePackData.Contains(pdg) || pdg == DailyPackDataGroup))
                    {
                        ShowPuzzle(pb.ThePackDataBase as PackDataItem);
                    }
                }
            }
            else if (pb.ThePackDataBase == CustomPackDataItem)
            {
                ShowPuzzle(pb.ThePackDataBase as PackDataItem);
            }

        }
        else if (pb is PackFeaturedGroup)
        {
            // The opened list starts at the top, because ShowList applies a lastScrollPosition of
            // 0; the old value is put back afterwards, so the parent list returns to its earlier
            // position when reopened.
            float previousScroll = Scrollbar.Value;
            lastScrollPosition = 0;
            ShowList(pb.ThePackDataBase as PackDataGroup);
            lastScrollPosition = previousScroll;
        }
        else if (pb is PackGroup)
        {
            PackGroup packGroup = pb as PackGroup;
            PackDataGroup pdg = pb.ThePackDataBase as PackDataGroup;
            if (CurrentPackDataGroup == ManagePackDataGroup)
            {
                pdg.IsShown = !pdg.IsShown;
                ShowHidePack(packGroup, pdg);
            }
            else
            {
                float previousScroll = Scrollbar.Value;
                lastScrollPosition = 0;
                ShowList(pdg);
                lastScrollPosition = previousScroll;
            }
        }

    }

    /// <summary>
    /// Selects a puzzle. From the progress view it downloads and plays straight away; otherwise it
    /// shows the options screen while the main texture downloads. A daily item also switches the
    /// current group to the daily group.
    /// </summary>
    public void ShowPuzzle(PackDataItem pdi)
    {
        isLoadingGame = false;

        CurrentPackDataItem = pdi;

        // Stored as a whole percent, so ButtonMenuBack can restore the position after ShowList
        // resets it.
        previousScrollbarPosition =(int)(Scrollbar.Value * 100f);

        if (CurrentPackDataGroup != null && CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.PROGRESS)
        {
            DownloadTextureMain();
            ButtonPlay();
        }
        else
        {
            if (pdi.Parent == DailyPackDataGroup)
            {
                CurrentPackDataGroup = DailyPackDataGroup;
            }

            ShowGameOptions();
            DownloadTextureMain();
        }
    }

    /// <summary>
    /// Requests the current item's main texture, with progress reported to the loading screen; the
    /// result arrives in OnCompleteDownloadPackItem or OnFailedDownloadTextureMain.
    /// </summary>
    public void DownloadTextureMain()
    {
        downloadFailedTextureMain = false;


        Globals.ThePackDownloadManager.DownloadItem(CurrentPackDataItem.GetDownloadUrl(false, false), CurrentPackDataItem, false, false, false, false, false, OnCompleteDownloadPackItem, OnFailedDownloadTextureMain, SceneMain.Instance.TheLoadingGameBehaviour.UpdateDownloadStatus);
    }

    /// <summary>
    /// Shows the preview and its shadow only when the current item has a preview texture, and stops
    /// the waiting spinner in that case.
    /// </summary>
    public void SetPreviewTexture()
    {
        MaterialPackPreview.mainTexture = null;
        GoSpritePreview.SetActive(false);
        GoPreviewShadow.SetActive(false);

        if (CurrentPackDataItem != null && CurrentPackDataItem.TexturePreview != null)
        {
            MaterialPackPreview.mainTexture = CurrentPackDataItem.TexturePreview;
            GoSpritePreview.SetActive(true);
            GoPreviewShadow.SetActive(true);
            TransformWaiting.gameObject.SetActive(false);
            rotateWaiting = false;
        }
    }

    /// <summary>
    /// Swaps the list for the options screen. It despawns the tiles, empties the shadow cache,
    /// unloads assets, redraws the stars and sizes, and points the back bar at ButtonMenuBack.
    /// </summary>
    public void ShowGameOptions()
    {
        ClearSpawnedItems();

        LoadedShadowTextures.Clear();
        LoadedShadowTexturesNames.Clear();
        StopCoroutine("ThreadUnloadResources");
        StartCoroutine("ThreadUnloadResources");

        SetPreviewTexture();
        UpdateGameOptions(true);

        // The star labels show the piece counts from Get2ndStar: size 10 gives 100 pieces on
        // tablets and size 8 gives 64 on phones.
        Label2ndStar.text = Globals.IsTablet() ? "100+" : "64+";
        Label2ndStar.Commit();

        Label3rdStar.text = (Globals.IsTablet() ? "100+" : "64+") + " &\n" + Globals.TextManager.GetText("ROTATE");
        Label3rdStar.Commit();

        // A "custom-daily-" item takes its description from the matching dated entry, keyed by the
        // text after that prefix; other items use the puzzle text, and an empty description hides
        // the label.
        if (CurrentPackDataGroup != null && CurrentPackDataGroup.GroupType != PackDataGroup.GROUP_TYPE.CUSTOM_PHOTO && CurrentPackDataItem != null)
        {
            string desc = "";
            if (CurrentPackDataItem.ID.StartsWith("custom-daily-"))
            {

                DailyCustomItem dci = FindDailyCustomItem(CurrentPackDataItem.ID.Replace("custom-daily-", ""));
                if (dci != null)
                    desc = dci.Description;
            }
            else
            {
                desc = Globals.TextPuzzleManager.GetText(CurrentPackDataItem.ID);
            }

            if (!string.IsNullOrEmpty(desc))
            {
                LabelDescription.text = desc;
                LabelDescription.maxChars = desc.Length;
                LabelDescription.Commit();
                LabelDescription.gameObject.SetActive(true);
            }
            else
            {
                LabelDescription.gameObject.SetActive(false);
            }

        }
        else
        {
            LabelDescription.gameObject.SetActive(false);
        }

        GoPacksList.SetActive(false);
        GoGameOptions.SetActive(true);

        SceneMain.Instance.TransformPanelBarBackMenu.gameObject.SetActive(true);
        SceneMain.Instance.TransformPanelBarGameMenu.gameObject.SetActive(false);
        SceneMain.Instance.OnPanelBarBackClicked = ButtonMenuBack;

        // With no preview yet, the spinner turns until SetPreviewTexture or
        // OnFailedDownloadTexturePreview stops it.
        if (CurrentPackDataGroup != null && CurrentPackDataGroup.GroupType != PackDataGroup.GROUP_TYPE.CUSTOM_PHOTO)
        {
            if (CurrentPackDataItem.TexturePreview == null)
            {
                GoSpritePreview.SetActive(false);
                GoPreviewShadow.SetActive(false);
                TransformWaiting.gameObject.SetActive(true);
                rotateWaiting = true;
            }
            else
            {
                GoSpritePreview.SetActive(true);
                GoPreviewShadow.SetActive(true);
                TransformWaiting.gameObject.SetActive(false);
                rotateWaiting = false;
            }
        }

        LabelButtonPlay.text = Globals.TextManager.GetText(IsCustomAndNotUpgraded() ? "UPGRADE" : "PLAY PUZZLE");
        LabelButtonPlay.maxChars = LabelButtonPlay.text.Length;
        LabelButtonPlay.Commit();
    }

    /// <summary>
    /// True in the custom photo group while the KulKar option is off; the play button then reads
    /// UPGRADE and opens the premium group.
    /// </summary>
    public bool IsCustomAndNotUpgraded()
    {
        return CurrentPackDataGroup != null && CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.CUSTOM_PHOTO && !Globals.TheOptions.KulKar;
    }

    /// <summary>
    /// Star rules by pieces per side: the first star at 4 or more (16 pieces), the second at 10 on
    /// tablets or 8 on phones, the third when the second is earned and rotation is on.
    /// </summary>
    public bool Get1stStar(int numSize)
    {
        return Globals.IsTablet() ? numSize >= 4 : numSize >= 4;
    }

    public bool Get2ndStar(int numSize)
    {
        return Globals.IsTablet() ? numSize >= 10 : numSize >= 8;
    }

    public bool Get3rdStar(int numSize, bool rotation)
    {
        return Get2ndStar(numSize) && rotation;
    }

    /// <summary>
    /// Refreshes the stars, piece count and shadow preview for the slider's size. Unforced calls
    /// are skipped within 0.05 s of the last refresh, so dragging refreshes at most 20 times a
    /// second; release and toggle calls force a refresh.
    /// </summary>
    private void UpdateGameOptions(bool force)
    {
        if (!force && Time.time - lastGameOptionsUpdate < 0.05f)
            return;

        GetPuzzleSizeIndex();
        SpriteStars[0].SetSprite(Get1stStar(GetPuzzleSize()) ? STAR_ON : STAR_OFF);
        SpriteStars[1].SetSprite(Get2ndStar(GetPuzzleSize()) ? STAR_ON : STAR_OFF);
        SpriteStars[2].SetSprite(Get3rdStar(GetPuzzleSize(), ToggleRotate.IsOn) ? STAR_ON : STAR_OFF);

        LabelSize.text = Globals.TextManager.GetText("NUMBER OF PIECES", ":") + " " + (GetPuzzleSize() * GetPuzzleSize()).ToString();
        LabelSize.maxChars = LabelSize.text.Length;
        LabelSize.Commit();

        lastGameOptionsUpdate = Time.time;

        int currentSize = GetPuzzleSize();
        // The shadow is reloaded only when the size or the piece set has changed since the last
        // refresh.
        if (lastPuzzleSize != currentSize || lastPuzzleSet != Globals.TheOptions.PieceSet)
        {
            lastPuzzleSize = currentSize;
            lastPuzzleSet = Globals.TheOptions.PieceSet;
            Texture2D textureShadow = null;
            // For 6 pieces per side the name is "shadows/<set>-6x6-shadow.png", with "@2x" before
            // ".png" on 2x screens; the set part comes from the scene's piece-set string.
            string previewFilename = "shadows/" + string.Format(SceneMain.Instance.GetPieceSetString(lastPuzzleSet) + "-{0}x{0}-shadow" + (Globals.Is2x ? "@2x" : "") + ".png", currentSize);
            int loadedIndex = LoadedShadowTexturesNames.IndexOf(previewFilename);
            if (loadedIndex != -1)
            {
                textureShadow = LoadedShadowTextures[loadedIndex];
            }
            else
            {
                // The shadow is read as bytes from a TextAsset and decoded with LoadImage, which
                // resizes the 1×1 texture to the image; a missing asset leaves the shadow null.
                TextAsset bindata = Resources.Load(previewFilename, typeof(TextAsset)) as TextAsset;
                if (bindata != null)
                {
                    textureShadow = new Texture2D(1, 1, TextureFormat.RGB24, false);
                    textureShadow.LoadImage(bindata.bytes);
                    textureShadow.Apply(false, true);
                    bindata = null;
                }

                // Low-memory devices skip the cache and unload assets after each change instead;
                // elsewhere the name and the texture are added together, a null one included, to
                // keep both lists aligned.
                if (!Globals.IsLowMemoryDevice())
                {
                    LoadedShadowTexturesNames.Add(previewFilename);
                    LoadedShadowTextures.Add(textureShadow);
                }
                
            }
            MaterialPackShadow.mainTexture = textureShadow;

            if (Globals.IsLowMemoryDevice())
            {
                Resources.UnloadUnusedAssets();
                System.GC.Collect();
            }
                
            
        }
    }


    /// <summary>
    /// Completion callback for the main texture. It checks that an item, its texture, the puzzle
    /// and a valid texture size are present, logging A to D for each failure, and on success moves
    /// the texture to the puzzle.
    /// </summary>
    private void OnCompleteDownloadPackItem(PackDataBase pdb)
    {
        if (isLoadingGame)
            return;

        if (pdb != null && pdb is PackDataItem)
            CurrentPackDataItem = pdb as PackDataItem;

        bool hasErrorDownload = false;

        if (CurrentPackDataItem == null)
        {
            LogFailedDownloadTextureMain("A");
            OnFailedDownloadTextureMain();
            hasErrorDownload = true;
        }

        if (CurrentPackDataItem.TextureMain == null)
        {
            LogFailedDownloadTextureMain("B");
            OnFailedDownloadTextureMain();
            hasErrorDownload = true;
        }

        if (SceneMain.Instance.ThePuzzle == null)
        {
            LogFailedDownloadTextureMain("C");
            OnFailedDownloadTextureMain();
            hasErrorDownload = true;
        }

        if (!PackDownloadManager.CheckMainTextureSize(CurrentPackDataItem.TextureMain))
        {
            LogFailedDownloadTextureMain("D");
            OnFailedDownloadTextureMain();
            hasErrorDownload = true;
        }

        // The puzzle takes over the texture and the item drops its own reference; isLoadingGame
        // then blocks later callbacks, and a loading screen that is already showing is told the
        // download finished.
        if (!hasErrorDownload)
        {
            SceneMain.Instance.ThePuzzle.TexturePuzzle = CurrentPackDataItem.TextureMain;
            CurrentPackDataItem.TextureMain = null;
            CurrentPackDataItem.DownloadedTexture = true;
            Resources.UnloadUnusedAssets();
            System.GC.Collect();

            isLoadingGame = true;

            if (SceneMain.Instance.TheLoadingGameBehaviour.PanelState == com.norvitia.global.NorvitiaPanel.PANEL_STATE.SHOWING)
            {
                SceneMain.Instance.TheLoadingGameBehaviour.DownloadFinished();
            }
        }

    }

    public void LogFailedDownloadTextureMain(string where)
    {
        string message = "Failed Download Texture Main - " + where;
        Globals.Log(message);
    }

    /// <summary>
    /// Uses the chosen photo as both the main texture and the preview, marks it downloaded, and
    /// shows it in place of the "choose photo" message.
    /// </summary>
    public void SelectedCustomTexture(Texture2D texture)
    {
        CustomPackDataItem.TextureMain = texture;
        CustomPackDataItem.TexturePreview = texture;
        CustomPackDataItem.DownloadedTexture = true;

        GoSpritePreview.SetActive(true);
        GoPreviewShadow.SetActive(true);
        LabelMessage.gameObject.SetActive(false);
        SetPreviewTexture();
    }

    /// <summary>
    /// Marks the download as failed and shows the failure message; when the loading screen is up,
    /// this panel is reactivated with the game bar moved back and the options screen redrawn.
    /// </summary>
    public void OnFailedDownloadTextureMain()
    {
        downloadFailedTextureMain = true;
        if (SceneMain.Instance.TheLoadingGameBehaviour.PanelState == com.norvitia.global.NorvitiaPanel.PANEL_STATE.SHOWING)
        {
            Activate();
            SceneMain.Instance.TransformPanelBarGameMenu.SetWithCurrentZ(SceneMain.POSITION_BAR_PANEL_SHOW);
            ShowGameOptions();
        }

        GoSpritePreview.SetActive(false);
        GoPreviewShadow.SetActive(false);
        LabelMessage.text = Globals.TextManager.GetText("FAILED DOWNLOAD PUZZLE");
        LabelMessage.maxChars = LabelMessage.text.Length;
        LabelMessage.Commit();

        LabelMessage.gameObject.SetActive(true);
        TransformWaiting.gameObject.SetActive(false);
        rotateWaiting = false;
    }

    /// <summary>
    /// Marks the download as failed, so the next StartGame downloads again, and returns from the
    /// loading screen to the options screen.
    /// </summary>
    public void CancelDownloadTextureMain()
    {
        downloadFailedTextureMain = true;
        if (SceneMain.Instance.TheLoadingGameBehaviour.PanelState == com.norvitia.global.NorvitiaPanel.PANEL_STATE.SHOWING)
        {
            Activate();
            ShowGameOptions();
        }
    }

    public void OnFailedDownloadTexturePreview()
    {
        TransformWaiting.gameObject.SetActive(false);
        rotateWaiting = false;
    }

    /// <summary>
    /// Play button. Without the upgrade it opens the premium group at the top. For the custom photo
    /// it requires a chosen photo. An item already in progress outside the progress and custom
    /// views asks whether to continue or start new; otherwise the game starts.
    /// </summary>
    public void ButtonPlay()
    {
        if (IsCustomAndNotUpgraded())
        {
            lastScrollPosition = 0;
            ShowList(FindItemInAnyPackDataGroupList("premium"));
            return;
        }

        if (CurrentPackDataGroup != null && CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.CUSTOM_PHOTO)
        {
            if (CurrentPackDataItem == null || (CurrentPackDataItem != null && CurrentPackDataItem.TextureMain == null))
            {
                //Need to choose a photo then...
                SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.TextManager.GetText("message choose photo"), Globals.TextManager.GetText("OK"));
                return;
            }

        }

        // Matching on ID + "|" in the InProgress string limits the check to items that have saved
        // progress.
        if (CurrentPackDataGroup != null && CurrentPackDataGroup.GroupType != PackDataGroup.GROUP_TYPE.PROGRESS && CurrentPackDataGroup.GroupType != PackDataGroup.GROUP_TYPE.CUSTOM_PHOTO && CurrentPackDataItem != null && Globals.TheOptions.InProgress.Contains(CurrentPackDataItem.ID + "|"))
        {
            //Have progress already, ask user if want to keep or start anew
            SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO, Globals.TextManager.GetText("message in progress"), Globals.TextManager.GetText("continue"), Globals.TextManager.GetText("start new"), "", MessageBoxInProgressReply);

        }
        else
        {
            StartGame(); 
        }

        
    }

    /// <summary>
    /// CONFIRM, the continue choice, switches the current group to the progress group before
    /// StartGame passes it to the puzzle; any other reply keeps the pack's own group.
    /// </summary>
    public void MessageBoxInProgressReply(MessageBoxBehaviour.MSGBOX_RESULT result)
    {
        if (result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
            CurrentPackDataGroup = ProgressPackDataGroup;
        StartGame();
    }

    /// <summary>
    /// For the custom photo, the chosen texture goes through the same completion path as a
    /// download. After a failure it downloads again, unless there is no internet outside the custom
    /// view, in which case it shows a message and stops. Otherwise loading starts.
    /// </summary>
    public void StartGame()
    {
        if (CurrentPackDataGroup != null && CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.CUSTOM_PHOTO)
        {
            if (CurrentPackDataItem != null)
                CurrentPackDataItem.SetSaveInt(-1);
            // Cleared as in ShowPuzzle, so that an earlier puzzle's finished download can't keep the
            // photo out.
            isLoadingGame = false;
            OnCompleteDownloadPackItem(CurrentPackDataItem);
        }

        if (downloadFailedTextureMain)
        {
            
            if (Application.internetReachability == NetworkReachability.NotReachable && CurrentPackDataGroup != null  && CurrentPackDataGroup.GroupType != PackDataGroup.GROUP_TYPE.CUSTOM_PHOTO)
            {
                SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.OK, Globals.TextManager.GetText("message no internet puzzle download v2"), Globals.TextManager.GetText("OK"));
                return;
            }
            DownloadTextureMain();
            
        }

        StartLoadingGame();
    }

    /// <summary>
    /// Empties the shadow cache, clears the group's new mark, gives the puzzle the current group
    /// and item, and activates the loading screen.
    /// </summary>
    public void StartLoadingGame()
    {
        LoadedShadowTextures.Clear();
        LoadedShadowTexturesNames.Clear();

        if (CurrentPackDataGroup != null && CurrentPackDataGroup.IsNew)
        {
            CurrentPackDataGroup.IsNew = false;
            if (CurrentPackDataGroup.MarkGroup == "new")
            {
                CurrentPackDataGroup.MarkGroup = "";
            }
            UpdateNewIcon();
        }

        SceneMain.Instance.ThePuzzle.CurrentPackDataGroup = CurrentPackDataGroup;
        SceneMain.Instance.ThePuzzle.CurrentPackDataItem = CurrentPackDataItem;

        SceneMain.Instance.TheLoadingGameBehaviour.Activate();
    }

    /// <summary>
    /// Returns from the options screen to the list of the current group and restores the scroll
    /// position that ShowPuzzle saved.
    /// </summary>
    public void ButtonMenuBack()
    {
        GoPacksList.SetActive(true);
        GoGameOptions.SetActive(false);
        SceneMain.Instance.OnPanelBarBackClicked = ButtonBack;
        ShowList(CurrentPackDataGroup);
        if (previousScrollbarPosition != -1)
        {
            // Dividing by 100f turns the stored int back into the 0..1 scroll value.
            Scrollbar.Value = previousScrollbarPosition / 100f;
            previousScrollbarPosition = -1;
        }
    }

    /// <summary>
    /// Opens the album picker, but only in the custom photo group or with no group open; the
    /// picker's result is expected through SelectedCustomTexture.
    /// </summary>
    public void ButtonCustomPhoto()
    {
        if (CurrentPackDataGroup != null && CurrentPackDataGroup.GroupType != PackDataGroup.GROUP_TYPE.CUSTOM_PHOTO)
            return;
        wasPreviousCamera = false;

        if (SceneMain.Instance.TheNorvitiaImagePicker != null)
            SceneMain.Instance.TheNorvitiaImagePicker.SelectImageAlbum();

    }

    /// <summary>
    /// Resamples source to the target size with bilinear filtering, row by row from the bottom.
    /// </summary>
    private Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
    {
        Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, false);
        Color[] rpixels = result.GetPixels(0);
        // Each factor reduces to 1 / target size, so pixel x is sampled at u = x / targetWidth.
        float incX = (1.0f / source.width) * ((float)source.width / targetWidth);
        float incY = (1.0f / source.height) * ((float)source.height / targetHeight);
        for (int px = 0; px < rpixels.Length; px++)
        {
            // Example for a 4×2 target: pixel 5 is column 1 of row 1, sampled at (0.25, 0.5).
            rpixels[px] = source.GetPixelBilinear(incX * ((float)px % targetWidth), incY * Mathf.Floor(px / targetWidth));
        }
        result.SetPixels(rpixels, 0);
        result.Apply();
        return result;
    }

    /// <summary>
    /// Same rules as ButtonCustomPhoto, but opens the camera picker.
    /// </summary>
    public void ButtonCustomCamera()
    {
        if (CurrentPackDataGroup != null && CurrentPackDataGroup.GroupType != PackDataGroup.GROUP_TYPE.CUSTOM_PHOTO)
            return;
        wasPreviousCamera = true;

        if (SceneMain.Instance.TheNorvitiaImagePicker != null)
            SceneMain.Instance.TheNorvitiaImagePicker.SelectImageCamera();
    }

    /// <summary>
    /// Back routing: custom options go back to the list, other options go to ButtonMenuBack, the
    /// shop returns to the root with its selection cleared, any other group goes back one level,
    /// and the root reactivates the panel.
    /// </summary>
    public void ButtonGoBack()
    {
        if (GoGameOptions.activeInHierarchy && CurrentPackDataGroup != null && CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.CUSTOM_PHOTO)
        {
            ButtonBack();
        }
        else if(GoGameOptions.activeInHierarchy)
        {
            ButtonMenuBack();
        }
        else if (CurrentPackDataGroup != null && CurrentPackDataGroup == ShopPackDataGroup)
        {
            CurrentPackDataGroup = null;
            CurrentPackDataItem = null;
            Activate();
        }
        else if (CurrentPackDataGroup != null)
        {
            ButtonBack();
        }
        else
        {
            Activate();
        }
    }

    /// <summary>
    /// Leaves the current group. Leaving the manage view deletes the folders of hidden groups, the
    /// custom photo's textures are always dropped, and the list opens the parent group, such as the
    /// shop, or else the root.
    /// </summary>
    public void ButtonBack()
    {
        progressEditMode = false;

        SceneMain.Instance.TheBuyBehaviour.StopWaiting();

        if (CurrentPackDataGroup != null && CurrentPackDataGroup == ManagePackDataGroup)
        {
            DeleteHiddenPuzzles();
        }

        if (CustomPackDataItem != null)
        {
            CustomPackDataItem.TextureMain = null;
            CustomPackDataItem.TexturePreview = null;
            CustomPackDataItem.DownloadedTexture = false;
        }


        if (CurrentPackDataGroup != null && CurrentPackDataGroup.Parent != null && CurrentPackDataGroup.Parent is PackDataGroup)
        {
            ShowList(CurrentPackDataGroup.Parent as PackDataGroup);
        }
        else
        {
            ShowList(null);
        }

    }

    /// <summary>
    /// Deletes the downloaded folder of every available group the player has hidden; the group
    /// itself stays in the list.
    /// </summary>
    public void DeleteHiddenPuzzles()
    {
        for (int i = 0; i < ListAvailablePackData.Count; i++)
        {
            PackDataGroup pdg = ListAvailablePackData[i];
            if (pdg != null)
            {
                if (!pdg.IsShown)
                {
                    pdg.DeleteFolder();
                }
            }
        }
    }

    public void OnToggleRotation()
    {
        UpdateGameOptions(true);
    }

    /// <summary>
    /// Slider drags refresh only while this is the main panel, and unforced, so the throttle in
    /// UpdateGameOptions applies.
    /// </summary>
    public void OnScrollSize()
    {
        if (SceneMain.Instance != null && SceneMain.Instance.CurrentMainPanel == this)
            UpdateGameOptions(false);
    }

    public void OnScrollSizeRelease()
    {
        if (SceneMain.Instance != null && SceneMain.Instance.CurrentMainPanel == this)
            UpdateGameOptions(true);
    }

    /// <summary>
    /// Clamps the stored index into the array first: above the end it becomes the last index (20
    /// per side), below 0 it becomes 3 (5 per side).
    /// </summary>
    public int GetPuzzleSize()
    {
        int[] arrayToUse = Globals.IsTablet() ? PUZZLE_SIZE : PUZZLE_SIZE_PHONE;
        if (currentSizeIndex >= arrayToUse.Length)
        {
            currentSizeIndex = arrayToUse.Length - 1;
        }
        if (currentSizeIndex < 0)
        {
            currentSizeIndex = 3;
        }

        return arrayToUse[currentSizeIndex];
    }

    /// <summary>
    /// Maps the 0–1 slider onto the 10 sizes by truncation, so 0.48 gives 4 and a full slider gives
    /// 10, which GetPuzzleSize clamps to 9.
    /// </summary>
    public int GetPuzzleSizeIndex()
    {
        currentSizeIndex = (int)(ScrollBarSize.Value * (Globals.IsTablet() ? PUZZLE_SIZE.Length : PUZZLE_SIZE_PHONE.Length));
        return currentSizeIndex;
    }

    /// <summary>
    /// Takes a pieces-per-side value, so 8 stores index 5 and a value not in the array stores -1;
    /// the next UpdateGameOptions recomputes the index from the slider.
    /// </summary>
    public void SetPuzzleSizeIndex(int index)
    {
        currentSizeIndex = FindItemInInts(Globals.IsTablet() ? PUZZLE_SIZE : PUZZLE_SIZE_PHONE, index);
    }

    /// <summary>
    /// True when pos.y lies within the screen extents widened by 0.75 of a screen height on each
    /// side; with a height of 768 and a centre of 0, that is -960 to 960.
    /// </summary>
    public bool CheckLoadTexturePosition(Vector3 pos)
    {
        return pos.y >= SceneMain.Instance.tk2dCameraGame.ScreenExtents.yMin - SceneMain.Instance.tk2dCameraGame.ScreenExtents.height * 0.75f &&
            pos.y <= SceneMain.Instance.tk2dCameraGame.ScreenExtents.yMax + SceneMain.Instance.tk2dCameraGame.ScreenExtents.height * 0.75f;
    }

    /// <summary>
    /// Returns the preview entry for the given pack data, or null.
    /// </summary>
    public TexturePreviewLoad FindTexturePreviewLoadItem(PackDataBase checkPdb)
    {
        for (int i = 0; i < ListLoadedTexturePreview.Count; i++)
        {
            TexturePreviewLoad tpl = ListLoadedTexturePreview[i];
            if (tpl != null)
            {
                if (tpl.packDataBase != null && tpl.packDataBase == checkPdb)
                    return tpl;
            }
        }
        return null;
    }

    /// <summary>
    /// Hides the tile's preview and detaches its texture, then drops both preview and featured
    /// textures from the data; the caller removes the entry from the list.
    /// </summary>
    public void UnloadTexturePreviewLoad(TexturePreviewLoad theTpl)
    {
        if (theTpl == null)
            return;
        if (theTpl.packDataBase.ThePackBase != null)
        {
            theTpl.packDataBase.ThePackBase.SpritePreview.gameObject.SetActive(false);
            if (theTpl.packDataBase.ThePackBase.SpritePreview.material != null)
                theTpl.packDataBase.ThePackBase.SpritePreview.material.mainTexture = null;
        }

        theTpl.packDataBase.TexturePreview = null;
        theTpl.packDataBase.TextureFeatured = null;
    }

    /// <summary>
    /// Registers a preview download for a tile and starts it. When the list is at its cap, the
    /// first entry whose tile is gone, inactive or too far off screen is evicted; if none
    /// qualifies, the list grows past the cap.
    /// </summary>
    public void LoadTexturePreview(PackDataBase packDataBase, bool isFeatured, System.Action onFailed, System.Action<float> onDownloadUpdate)
    {
        List<TexturePreviewLoad> toRemoveList = new List<TexturePreviewLoad>();
        if (ListLoadedTexturePreview.Count >= NUM_PREVIEW_LOAD)
        {
            for (int i = 0; i < ListLoadedTexturePreview.Count; i++)
            {
                TexturePreviewLoad tpl = ListLoadedTexturePreview[i];
                if (tpl != null)
                {
                    if (tpl.packDataBase != null)
                    {
                        bool shouldUnload = false;
                        if (tpl.packDataBase.ThePackBase != null)
                        {
                            if (!tpl.packDataBase.ThePackBase.gameObject.activeInHierarchy || !CheckLoadTexturePosition(tpl.packDataBase.ThePackBase.trans.position))
                            {
                                shouldUnload = true;
                            }
                        }
                        else
                        {
                            shouldUnload = true;
                        }
                        if (shouldUnload)
                        {
                            UnloadTexturePreviewLoad(tpl);
                            toRemoveList.Add(tpl);
                            // The search stops after one eviction, so a call frees at most one
                            // texture; entries without data found before it are dropped as well.
                            break;
                        }
                    }
                    else
                    {
                        toRemoveList.Add(tpl);
                    }


                }
            }
        }
        for (int i = 0; i < toRemoveList.Count; i++)
        {
            ListLoadedTexturePreview.Remove(toRemoveList[i]);
        }

        // Every NUM_UNLOAD_LIMIT requests, unused assets are unloaded, e.g. on the 30th request on
        // a normal device.
        unloadCounter++;
        if (unloadCounter >= NUM_UNLOAD_LIMIT)
        {
            unloadCounter = 0;
            StopCoroutine("ThreadUnloadResources");
            StartCoroutine("ThreadUnloadResources");
        }
        TexturePreviewLoad tplToAdd = new TexturePreviewLoad();
        tplToAdd.packDataBase = packDataBase;
        ListLoadedTexturePreview.Add(tplToAdd);

        // The waiting state starts on the featured card or on the grid tile, whichever the request
        // is for, before the download begins.
        if (isFeatured)
            packDataBase.ThePackBaseFeatured.StartWaitingForTexture();
        else
            packDataBase.ThePackBase.StartWaitingForTexture();
        Globals.ThePackDownloadManager.DownloadItem(packDataBase.GetDownloadUrl(true, isFeatured), packDataBase, true, isFeatured, false, false, false, null, onFailed, onDownloadUpdate);
        
    }

    /// <summary>
    /// After the player has rated, adds the rate group of NUM_RATE puzzles right after "sample", or
    /// at the end when sample is missing; a group that is not new loads its saved state at once.
    /// </summary>
    public void AddRatePack(bool setIsNew)
    {
        if (Globals.TheOptions.DidRate)
        {
            int sampleIndex = -1;
            PackDataGroup sampleGroup = FindItemInAnyPackDataGroupList("sample");
            if (sampleGroup != null)
            {
                sampleIndex = ListAvailablePackData.IndexOf(sampleGroup);
            }
            
            PackDataGroup pdg = new PackDataGroup("rate", "sm", -1, "FREE", NUM_RATE, setIsNew);
            if (sampleIndex != -1)
            {
                ListAvailablePackData.Insert(sampleIndex + 1, pdg);
            }
            else
            {
                ListAvailablePackData.Add(pdg);
            }
            if (!setIsNew)
            {
                pdg.Load(false);
                LoadGroup(pdg, false);
            }
        }
    }

    /// <summary>
    /// Rebuilds both catalogue lists from fixed tables, in the order they are displayed. Groups in
    /// the first list are playable at once; groups in the shop list are offered for purchase until
    /// UpdateAvailablePacks moves bought ones across.
    /// </summary>
    public void CreatePacks()
    {

        ListAvailablePackData.Clear();
        ListAvailablePackData.Add(new PackDataGroup("sample", "za", -1, "FREE", 12, false));
        ListAvailablePackData.Add(new PackDataGroup("greatnature", "zb", -1, "FREE", 18, false));
        ListAvailablePackData.Add(new PackDataGroup("wildanimals", "zw", -1, "FREE", 18, false));
        ListAvailablePackData.Add(new PackDataGroup("inspiration", "zc", -1, "FREE", 12, false));
        ListAvailablePackData.Add(new PackDataGroup("desert", "zd", -1, "FREE", 12, false));
        ListAvailablePackData.Add(new PackDataGroup("variety", "ze", -1, "FREE", 18, false));
        ListAvailablePackData.Add(new PackDataGroup("urbancity", "zf", -1, "FREE", 12, false));
        ListAvailablePackData.Add(new PackDataGroup("waterfalls", "zv", -1, "FREE", 12, false));
        ListAvailablePackData.Add(new PackDataGroup("statues", "zt", -1, "FREE", 12, false));

        ListAvailablePackData.Add(new PackDataGroup("beautifulnature", "zp", -1, "FREE", 18, true));
        ListAvailablePackData.Add(new PackDataGroup("carnival", "zq", -1, "FREE", 12, true));
        ListAvailablePackData.Add(new PackDataGroup("transportation", "zu", -1, "FREE", 12, true));
        ListAvailablePackData.Add(new PackDataGroup("airballoon", "zg", -1, "FREE", 6, false));
        ListAvailablePackData.Add(new PackDataGroup("lighthouses", "zh", -1, "FREE", 6, false));
        ListAvailablePackData.Add(new PackDataGroup("windmills", "zi", -1, "FREE", 6, false));
        ListAvailablePackData.Add(new PackDataGroup("wildwest", "zj", -1, "FREE", 18, false));
        ListAvailablePackData.Add(new PackDataGroup("flagsafrica", "zk", -1, "FREE", 54, false));
        ListAvailablePackData.Add(new PackDataGroup("flagsamericas", "zl", -1, "FREE", 36, false));
        ListAvailablePackData.Add(new PackDataGroup("flagsasia", "zm", -1, "FREE", 43, false));
        ListAvailablePackData.Add(new PackDataGroup("flagseurope", "zn", -1, "FREE", 49, false));
        ListAvailablePackData.Add(new PackDataGroup("flagsoceania", "zo", -1, "FREE", 14, false));

        ListShopPackData.Clear();
        ListShopPackData.Add(new PackDataGroup("premium", "pm", 1, "$2.99", 42, false));

        ListShopPackData.Add(new PackDataGroup("mist2", "md", 121, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("fruit3", "fg", 120, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("flowers3", "ff", 119, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("tropical2", "ti", 118, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("citylife2", "cg", 117, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("space2", "sj", 116, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("animals3", "am", 115, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("forests", "fe", 114, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("easter2", "es", 113, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("pets2", "pc", 112, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("majestic3", "mc", 111, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("sealife2", "sh", 110, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("babyanimals2", "bn", 109, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("colors3", "cb", 108, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("christmas2", "cc", 107, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("backpacking", "bp", 106, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("vangogh", "vg", 105, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("handcraft", "hk", 104, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("countryside", "cy", 103, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("cruise", "cr", 102, "$2.99", 36, true));
        ListShopPackData.Add(new PackDataGroup("kids3", "ks", 101, "$2.99", 36, true));

        ListShopPackData.Add(new PackDataGroup("thailand", "th", 100, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("scotland", "sd", 99, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("argentina", "ar", 98, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("newzealand", "nz", 97, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("mexico", "me", 96, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("scandinavia", "sv", 95, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("lasvegas", "lv", 94, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("food2", "fc", 93, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("fruit2", "ft", 92, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("summer2", "sc", 91, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("spring2", "sg", 90, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("autumn2", "at", 89, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("sweets2", "ss", 88, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("winter2", "wn", 87, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("paradise", "pr", 86, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("mist", "mi", 85, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("cats2", "ct", 84, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("dogs2", "dg", 83, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("birds2", "bd", 82, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("flowers2", "fw", 81, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("wildlife", "wl", 80, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("norway", "nw", 79, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("travel", "tv", 78, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("jungle", "ju", 77, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("lakes", "lk", 76, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("mountains", "mn", 75, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("india", "id", 74, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("citylife", "cf", 73, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("japan", "jp", 72, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("china", "ci", 71, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("stilllife", "sb", 70, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("famouspaintings2", "fi", 69, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("majestic2", "mt", 68, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("usa3", "ua", 67, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("gardening", "gd", 66, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("brazil", "br", 65, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("animals2", "ai", 64, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("babyanimals", "ba", 63, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("sunsets", "se", 62, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("food", "fd", 61, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("pets", "pe", 60, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("horses", "ho", 59, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("kids2", "kd", 58, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("easter", "ea", 57, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("colors2", "cl", 56, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("safari", "sf", 55, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("technology", "tn", 54, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("sealife", "sl", 53, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("cuteanimals", "cu", 52, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("iceland", "ic", 51, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("sports", "so", 50, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("worldheritagesites", "wh", 49, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("spring", "sr", 48, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("halloween", "hw", 47, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("majestic", "mj", 46, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("adventure", "ad", 45, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("colors", "co", 44, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("cats", "ca", 43, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("dogs", "do", 42, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("sweets", "sw", 41, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("animals", "an", 40, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("famouspaintings", "fp", 39, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("birds", "bi", 38, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("flowers", "fl", 37, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("winter", "wi", 36, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("asia", "as", 35, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("usanorth", "un", 34, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("usasouth", "us", 33, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("tropical", "tp", 32, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("summer", "su", 31, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("farming", "fa", 30, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("alaska", "al", 29, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("autumn", "au", 28, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("vintage", "vt", 27, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("cathedrals", "cd", 26, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("powernature", "pn", 25, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("worldwonders", "wo", 24, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("fruit", "fu", 23, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("kids", "ki", 22, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("beaches", "be", 21, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("sailing", "si", 20, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("ancient", "ac", 19, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("music", "mu", 18, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("space", "sp", 17, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("trains", "tr", 16, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("france", "fr", 15, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("germany", "ge", 14, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("castles", "cs", 13, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("england", "el", 12, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("canada", "cn", 11, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("australia", "aa", 10, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("italy", "it", 9, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("russia", "ru", 8, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("spain", "sn", 7, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("greece", "gr", 6, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("africa", "af", 5, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("antiquities", "aq", 4, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("christmas", "ch", 3, "$2.99", 36, false));
        ListShopPackData.Add(new PackDataGroup("paintings", "pa", 2, "$2.99", 36, false));
    }

    /// <summary>
    /// Deletes the four cached image files (main, preview and their 2x forms) of every daily number
    /// except today's and those still in progress, e.g. puzzles/daily/daily-007.jpg for number 7.
    /// Any exception ends the sweep without a message.
    /// </summary>
    public void CleanDailyPuzzles()
    {
        int dailyIndex = GetTodaysDailyItem();
        try
        {
            for (int i = 0; i < NUM_DAILY; i++)
            {
                if (i + 1 == dailyIndex)
                    continue;

                string inProgressString = "daily-" + (i + 1).ToString().PadLeft(3, '0') + "|";
                if (Globals.TheOptions.InProgress.Contains(inProgressString))
                    continue;

                PackDownloadManager.DeleteCachedFile(PackDownloadManager.GetCachedPath(string.Format("puzzles/daily/daily-{0:D3}.jpg", i + 1)));
                PackDownloadManager.DeleteCachedFile(PackDownloadManager.GetCachedPath(string.Format("puzzles/daily/daily-{0:D3}-preview.jpg", i + 1)));
                PackDownloadManager.DeleteCachedFile(PackDownloadManager.GetCachedPath(string.Format("puzzles/daily/daily-{0:D3}-2x.jpg", i + 1)));
                PackDownloadManager.DeleteCachedFile(PackDownloadManager.GetCachedPath(string.Format("puzzles/daily/daily-{0:D3}-preview-2x.jpg", i + 1)));
            }
        }
        catch (System.Exception)
        {
            
        }
    }

    /// <summary>
    /// Clears the puzzle data and saves of the daily item and of every item in the available
    /// groups; shop items are not touched.
    /// </summary>
    public void ClearPuzzles()
    {
        if (DailyPackDataItem != null)
        {
            DailyPackDataItem.ClearPuzzle();
            DailyPackDataItem.ClearSave();
        }

        for (int i = 0; i < ListAvailablePackData.Count; i++)
        {
            PackDataGroup pdg = ListAvailablePackData[i];
            if (pdg != null)
            {
                for (int j = 0; j < pdg.ListChildren.Count; j++)
                {
                    PackDataBase pdb = pdg.ListChildren[j];
                    if (pdb != null && pdb is PackDataItem)
                    {
                        PackDataItem pdi = pdb as PackDataItem;
                        if (pdi != null)
                        {
                            pdi.ClearPuzzle();
                            pdi.ClearSave();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Applies the packs file, one "id=value" per line for shop groups. Values featured or
    /// featured2 add a group to the featured list; hot or popular, sale, new and hidden set its
    /// mark; a value containing sale2 sets a sale with an optional percentage.
    /// </summary>
    public void ProcessTextFilePacks(string text, bool isStartupCheck)
    {
        if (string.IsNullOrEmpty(text))
            return;
        string[] lines = text.Split(new string[] { "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
        ListFeaturedPackData.Clear();

        // All shop marks are cleared first, so a mark missing from the new file is removed.
        RemoveShopMarkGroup();

        for (int i = 0; i < lines.GetUpperBound(0) + 1; i++)
        {
            string[] line = lines[i].Split(new string[] { "=" }, System.StringSplitOptions.RemoveEmptyEntries);
            if (line.GetUpperBound(0) >= 1)
            {
                PackDataGroup pdg = FindItemInPackDataGroupList(ListShopPackData, line[0]);
                if (pdg != null)
                {
                    // A line whose value is empty, such as "mist=", splits into one part and is
                    // skipped; unknown IDs are ignored.
                    if (line[1].ToLower() == "featured" || line[1].ToLower() == "featured2")
                    {
                        pdg.IsFeatured = true;
                        if (!ListFeaturedPackData.Contains(pdg))
                            ListFeaturedPackData.Add(pdg);
                    }
                    if (line[1].ToLower() == "hot" || line[1].ToLower() == "popular")
                    {
                        pdg.MarkGroup = "hot";
                    }
                    if (line[1].ToLower() == "sale")
                    {
                        pdg.MarkGroup = "sale";
                    }
                    if (line[1].ToLower() == "new")
                    {
                        pdg.MarkGroup = "new";
                    }
                    if (line[1].ToLower() == "hidden")
                    {
                        pdg.MarkGroup = "hidden";
                    }

                    // Example: "sale2,30" gives a sale mark with percentage "30", shown as "-30%".
                    // Outside the startup check, a group getting its first percentage stops
                    // showing its price, and on PC the price becomes $0.99.
                    if (line[1].ToLower().Contains("sale2"))
                    {
                        string[] parts = line[1].Split(new string[] { "," }, System.StringSplitOptions.None);
                        pdg.MarkGroup = "sale";
                        if (parts != null && parts.GetUpperBound(0) >= 1)
                        {
                            if (!isStartupCheck && string.IsNullOrEmpty(pdg.SalePercentage))
                                pdg.ShowPrice = false;
                            pdg.SalePercentage = parts[1];
                        }
                        if (NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.PC)
                            pdg.Price = "$0.99";
                    }
                }
            }
        }

        // A group that keeps a sale percentage but lost its mark stops showing its price.
        RemoveOldShopMarkGroup();
    }

    /// <summary>
    /// Reorders the shop: IDs listed in the file come first, in file order, after trimming and
    /// lowercasing, and unlisted groups follow in their previous order. An order that matches
    /// nothing leaves the list as it was, and the shop view keeps the old order until
    /// UpdateShopGroup runs.
    /// </summary>
    public void ProcessTextFilePackOrder(string text)
    {
        if (string.IsNullOrEmpty(text))
            return;
        string[] lines = text.Split(new string[] { "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
        List<PackDataGroup> tempList = new List<PackDataGroup>();

        List<PackDataGroup> checkDuplicateList = new List<PackDataGroup>(ListShopPackData);


        for (int i = 0; i < lines.GetUpperBound(0) + 1; i++)
        {
            PackDataGroup pdg = FindItemInPackDataGroupList(ListShopPackData, lines[i].Trim().ToLower());
            if (pdg != null)
            {
                tempList.Add(pdg);
                checkDuplicateList.Remove(pdg);
            }
        }


        for (int i = 0; i < checkDuplicateList.Count; i++)
        {
            if (!tempList.Contains(checkDuplicateList[i]))
            {
                tempList.Add(checkDuplicateList[i]);
            }
        }

        if (tempList != null && tempList.Count > 0)
        {


            ListShopPackData = tempList;
        }
    }

    /// <summary>
    /// Reads "id=recommended" lines and recommends the listed shop groups that are not bought, then
    /// has the finished menu prepare its next recommendation.
    /// </summary>
    public void ProcessTextFileRecommended(string text)
    {
        if (string.IsNullOrEmpty(text))
            return;
        string[] lines = text.Split(new string[] { "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
        ListRecommendedPackData.Clear();
        for (int i = 0; i < lines.GetUpperBound(0) + 1; i++)
        {
            string[] line = lines[i].Split(new string[] { "=" }, System.StringSplitOptions.RemoveEmptyEntries);
            if (line.GetUpperBound(0) >= 1)
            {
                PackDataGroup pdg = FindItemInPackDataGroupList(ListShopPackData, line[0]);
                if (pdg != null)
                {
                    if (line[1].ToLower() == "recommended" && !pdg.IsBought)
                    {
                        pdg.IsRecommended = true;
                        ListRecommendedPackData.Add(pdg);
                    }
                }
            }

        }

        // With nothing listed, it draws min(3, shop size) random picks from that many first shop
        // groups; repeated or bought picks are skipped, so fewer than three may result.
        if (ListRecommendedPackData.Count == 0)
        {
            int numToRecommend = Mathf.Max(3, ListRecommendedPackData.Count);
            numToRecommend = Mathf.Clamp(numToRecommend, 0, 3);
            numToRecommend = Mathf.Clamp(numToRecommend, 0, ListShopPackData.Count);
            for (int i = 0; i < numToRecommend; i++)
            {
                PackDataGroup pdg = ListShopPackData[Random.Range(0, numToRecommend)];
                if (!ListRecommendedPackData.Contains(pdg) && !pdg.IsBought)
                    ListRecommendedPackData.Add(pdg);
            }
        }

        SceneMain.Instance.TheFinishedMenuBehaviour.PrepareNextRecommended();
    }

    /// <summary>
    /// Keeps the raw text in the options before parsing "date=description" lines with lowercased,
    /// trimmed date keys; an empty text still replaces the stored text but leaves the parsed list
    /// as it is.
    /// </summary>
    public void ProcessTextFileDaily(string text)
    {
        Globals.TheOptions.CurrentCustomDailys = text;

        if (string.IsNullOrEmpty(text))
            return;
        string[] lines = text.Split(new string[] { "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
        ListDailyCustom.Clear();
        for (int i = 0; i < lines.GetUpperBound(0) + 1; i++)
        {
            string[] line = lines[i].Split(new string[] { "=" }, System.StringSplitOptions.RemoveEmptyEntries);
            if (line.GetUpperBound(0) >= 1)
            {
                ListDailyCustom.Add(new DailyCustomItem(line[0].ToLower().Trim(), line[1].Trim()));
            }

        }
    }

    /// <summary>
    /// Moves bought groups from the shop to the available list, then brings bought packs to the
    /// front in reverse order of the BoughtPacks string, so "a|b|" ends as b, a, followed by the
    /// free packs.
    /// </summary>
    public void UpdateAvailablePacks()
    {
        for (int i = 0; i < ListShopPackData.Count; i++)
        {
            if (ListShopPackData[i].IsBought)
            {
                ListAvailablePackData.Add(ListShopPackData[i]);
            }
        }

        for (int i = 0; i < ListAvailablePackData.Count; i++)
        {
            ListShopPackData.Remove(ListAvailablePackData[i]);
        }

        string[] boughtPacks = Globals.TheOptions.BoughtPacks.Split(new string[] { "|" }, System.StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i <= boughtPacks.GetUpperBound(0); i++)
        {
            PackDataGroup pdg = FindItemInAnyPackDataGroupList(boughtPacks[i]);
            if (pdg != null)
            {
                ListAvailablePackData.Remove(pdg);
                ListAvailablePackData.Insert(0, pdg);
            }
        }

        // Without recommendations, the first three shop groups that are not bought are
        // recommended.
        if (ListRecommendedPackData.Count == 0)
        {
            if (ListShopPackData.Count >= 1 && !ListShopPackData[0].IsBought)
                ListRecommendedPackData.Add(ListShopPackData[0]);
            if (ListShopPackData.Count >= 2 && !ListShopPackData[1].IsBought)
                ListRecommendedPackData.Add(ListShopPackData[1]);
            if (ListShopPackData.Count >= 3 && !ListShopPackData[2].IsBought)
                ListRecommendedPackData.Add(ListShopPackData[2]);
        }

        UpdateShopGroup();
        UpdateNewIcon();
    }

    public void RemoveShopNewMarks()
    {
        for (int i = 0; i < ListShopPackData.Count; i++)
        {
            if (ListShopPackData[i] != null)
                ListShopPackData[i].IsNew = false;
        }
    }

    public void RemoveShopMarkGroup()
    {
        for (int i = 0; i < ListShopPackData.Count; i++)
        {
            if (ListShopPackData[i] != null)
                ListShopPackData[i].MarkGroup = "";
        }
    }

    /// <summary>
    /// Runs after the packs file: a group that has a sale percentage but no mark stops showing its
    /// price.
    /// </summary>
    public void RemoveOldShopMarkGroup()
    {
        for (int i = 0; i < ListShopPackData.Count; i++)
        {
            if (ListShopPackData[i] != null && !string.IsNullOrEmpty(ListShopPackData[i].SalePercentage) && string.IsNullOrEmpty(ListShopPackData[i].MarkGroup))
            {
                ListShopPackData[i].MarkGroup = "";
                ListShopPackData[i].ShowPrice = false;
            }
        }
    }

    /// <summary>
    /// Always hides the menu's new icon, whatever the groups' new flags.
    /// </summary>
    private void UpdateNewIcon()
    {
        GoMenuNewIcon.SetActive(false);
    }

    private void Update()
    {
        if (rotateWaiting && TransformWaiting != null)
        {
            // 360 degrees a second: the waiting spinner turns once per second.
            TransformWaiting.Rotate(-Vector3.forward * 360f * Time.deltaTime);
        }
    }

    /// <summary>
    /// Deletes the "s.p." save key of an ID, with "/" replaced by "-", so "daily-042" removes
    /// "s.p.daily-042".
    /// </summary>
    public void ClearPackDataItemSave(string theID)
    {
        string replacedID = theID.Replace("/", "-");
        Globals.TheSavegame.save.DeleteKey("s.p." + replacedID);
    }

    /// <summary>
    /// Deletes the eight "s.s.&lt;id&gt;." progress keys and removes the ID from InProgress, so the
    /// item leaves the progress view at the next rebuild; an empty ID does nothing.
    /// </summary>
    public void ClearPackDataItemSaveProgress(string theID)
    {
        if (string.IsNullOrEmpty(theID))
            return;
        string prefix = "s.s." + theID + ".";
        Globals.TheSavegame.save.DeleteKey(prefix + "state");
        Globals.TheSavegame.save.DeleteKey(prefix + "time");
        Globals.TheSavegame.save.DeleteKey(prefix + "size");
        Globals.TheSavegame.save.DeleteKey(prefix + "rotation");
        Globals.TheSavegame.save.DeleteKey(prefix + "progress");
        Globals.TheSavegame.save.DeleteKey(prefix + "pieces");
        Globals.TheSavegame.save.DeleteKey(prefix + "connections");
        Globals.TheSavegame.save.DeleteKey(prefix + "pieceset");

        Globals.TheOptions.InProgress = Globals.TheOptions.InProgress.Replace(theID + "|", "");
    }

}
