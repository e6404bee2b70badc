using com.norvitia.global;
using System.Collections;
using UnityEngine;

/// <summary>
/// The start of the game: loads the saved state, builds the packs, shows the packs panel, sets up
/// ads and fetches the server's files. Also the back bar, Escape and saving.
/// </summary>
public class SceneMain : MonoBehaviour
{
    public static SceneMain Instance;

    /// <summary>
    /// Local position of the game menu bar when it is shown.
    /// </summary>
    public static Vector3 POSITION_BAR_PANEL_SHOW = Vector3.zero;

    private static readonly string[] SERVER_FILES = { "options.txt", "packs.txt", "packorder.txt", "recommended.txt", "daily.txt" };

    public Transform TransformPanelMainPacks;
    public Transform TransformPanelBarBackMenu;
    public Transform TransformPanelBarGameMenu;
    public Transform TransformPanelLoadingGame;
    public Transform TransformPanelPuzzle;

    public System.Action OnPanelBarBackClicked;

    public tk2dCamera tk2dCameraGame;

    public PacksBehaviour ThePacksBehaviour;
    public GameMenuBehaviour TheGameMenuBehaviour;
    public MessageBoxBehaviour TheMessageBoxBehaviour;
    public LoadingGameBehaviour TheLoadingGameBehaviour;
    public Puzzle ThePuzzle;
    public NorvitiaImagePicker TheNorvitiaImagePicker;
    public BuyBehaviour TheBuyBehaviour;
    public FinishedMenuBehaviour TheFinishedMenuBehaviour;

    public NorvitiaPanel CurrentMainPanel;

    private void Awake()
    {
        Instance = this;
        // Loaded here rather than in Start, so the other behaviours' Start (PacksBehaviour reads
        // the options and texts) finds them whatever order the Starts run in.
        Globals.Load();
    }

    private void Start()
    {
        bool wasFirstLaunch = Globals.TheOptions.Launches == 0;
        Globals.TheOptions.Launches++;

        PacksBehaviour packs = ThePacksBehaviour;
        packs.ProcessTextFileDaily(Globals.TheOptions.CurrentCustomDailys);
        packs.CreatePacks();
        packs.AddRatePack(false);
        packs.Load(false);
        packs.UpdateAvailablePacks();
        packs.CleanDailyPuzzles();

        packs.Activate();

        NorvitiaAdSystem.Instance.Setup();

        StartCoroutine(ThreadLoadServerFiles(wasFirstLaunch));
    }

    private IEnumerator ThreadLoadServerFiles(bool wasFirstLaunch)
    {
        WWW[] requests = new WWW[SERVER_FILES.Length];
        for (int i = 0; i < SERVER_FILES.Length; i++)
        {
            requests[i] = new WWW(Globals.GetHttpsUrl(Globals.SERVER_URL + SERVER_FILES[i]));
        }

        // A file that fails (offline, missing) stays null, and the game keeps what it has.
        string[] texts = new string[SERVER_FILES.Length];
        for (int i = 0; i < requests.Length; i++)
        {
            yield return requests[i];
            if (string.IsNullOrEmpty(requests[i].error))
                texts[i] = requests[i].text;
            requests[i].Dispose();
        }

        PacksBehaviour packs = ThePacksBehaviour;
        if (texts[0] != null)
            OnlineOptions.Process(texts[0]);
        packs.ProcessTextFilePacks(texts[1], true);
        if (texts[2] != null)
        {
            packs.ProcessTextFilePackOrder(texts[2]);
            packs.UpdateShopGroup();
        }
        packs.ProcessTextFileRecommended(texts[3]);
        if (texts[4] != null)
            packs.ProcessTextFileDaily(texts[4]);

        // Refreshes the list that is showing, at its current scroll position.
        if (CurrentMainPanel == packs && !packs.GoGameOptions.activeSelf)
        {
            float returnScroll = packs.lastScrollPosition;
            packs.lastScrollPosition = packs.Scrollbar.Value;
            packs.ShowList(packs.CurrentPackDataGroup);
            packs.lastScrollPosition = returnScroll;
        }

        if (texts[0] != null)
            NorvitiaAdSystem.Instance.ShowStartupInterstitial(wasFirstLaunch);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && CurrentMainPanel != null && CurrentMainPanel == ThePacksBehaviour)
            ThePacksBehaviour.ButtonGoBack();
    }

    public void ButtonBarBack()
    {
        if (OnPanelBarBackClicked != null)
            OnPanelBarBackClicked();
    }

    public string GetPieceSetString(int set)
    {
        // Only the classic piece set ships, so every set number uses it.
        return "classic";
    }

    private void OnApplicationPause(bool paused)
    {
        if (paused)
            Save();
    }

    private void OnApplicationQuit()
    {
        Save();
    }

    private void Save()
    {
        ThePacksBehaviour.Save();
        Globals.Save();
    }
}
