// The engine's part: builds in code the scene that Unity would load from the scene file.
using System.Collections.Generic;
using com.norvitia.global;
using PathologicalGames;
using UnityEngine;

namespace PlayerExample
{
    /// <summary>The scene's objects, as the scene file would set them.</summary>
    public class Scene
    {
        /// <summary>
        /// Each field is the same component that SceneBuilder also hands to SceneMain or
        /// PacksBehaviour, so Driver reaches it without a lookup.
        /// </summary>
        public SceneMain Main;
        public PacksBehaviour Packs;
        public NorvitiaAdSystem Ads;
        public NorvitiaExceptionHandler ExceptionHandler;
        public MessageBoxBehaviour MessageBox;
        public LoadingGameBehaviour Loading;
        public Puzzle Puzzle;
        public NorvitiaImagePicker ImagePicker;
        /// <summary>
        /// Order matters for Driver.Tap, which searches from the end. The order is PanelMainPacks,
        /// PanelBarBackMenu, PanelBarGameMenu, PanelLoadingGame, PanelPuzzle, then PanelMessageBox.
        /// </summary>
        public List<Transform> Panels = new List<Transform>();
    }

    /// <summary>
    /// Build creates every object with new GameObject and wires its fields by hand, and the helpers
    /// at the end create the repeated shapes. Tile, GroupHeader and Header place their templates
    /// under the prefabs field, which Build sets before it calls them.
    /// </summary>
    public static class SceneBuilder
    {
        /// <summary>
        /// Parent of all pool templates. Build sets it, and Tile, GroupHeader and Header read it.
        /// </summary>
        static Transform prefabs;

        public static Scene Build()
        {
            Scene scene = new Scene();
            GameObject camera = Go("Camera", null);
            tk2dCamera cam = camera.AddComponent<tk2dCamera>();
            // Service objects sit at the root, outside every panel, so Driver.Screen never prints
            // them.
            scene.ExceptionHandler = Go("NorvitiaExceptionHandler", null).AddComponent<NorvitiaExceptionHandler>();
            scene.Ads = Go("NorvitiaAdSystem", null).AddComponent<NorvitiaAdSystem>();
            Go("NorvitiaAndroidPlugins", null).AddComponent<NorvitiaAndroidPlugins>();
            Go("NorvitiaEtceteraEvents", null).AddComponent<NorvitiaEtceteraEvents>();
            Go("PackDownloadManager", null).AddComponent<PackDownloadManager>();
            scene.ImagePicker = Go("NorvitiaImagePicker", null).AddComponent<NorvitiaImagePicker>();
            GameObject pool = Go("PoolMain", null);
            // The pool's name is set to match its object's name.
            pool.AddComponent<SpawnPool>().poolName = "PoolMain";
            prefabs = Go("Prefabs", null).transform;
            // Inactive, so every template under it is inactive in the hierarchy as well.
            prefabs.gameObject.SetActive(false);

            // The chained assignment stores the one component in both the Scene and SceneMain.
            SceneMain main = scene.Main = Go("SceneMain", null).AddComponent<SceneMain>();
            PacksBehaviour pb = scene.Packs = Go("PacksBehaviour", null).AddComponent<PacksBehaviour>();
            main.tk2dCameraGame = cam;
            main.ThePacksBehaviour = pb;

            // Packs panel: the list and the puzzle options screen.
            Transform panel = main.TransformPanelMainPacks = Panel("PanelMainPacks", scene);
            pb.GoPacksList = Go("PacksList", panel);
            GameObject list = Go("List", pb.GoPacksList.transform);
            // Places the list near the top of the screen: with a screen 1536 pixels high, the list
            // sits at y = 708.
            list.transform.localPosition = new Vector3(0, Screen.height / 2f - 60, 0);
            pb.ScrollableArea = list.AddComponent<tk2dUIScrollableArea>();
            // The content container also serves as the parent transform for the list's rows.
            pb.ScrollableArea.contentContainer = Go("Content", list.transform);
            pb.TransformListParent = pb.ScrollableArea.contentContainer.transform;
            pb.Scrollbar = Go("Scrollbar", pb.GoPacksList.transform).AddComponent<tk2dUIScrollbar>();
            Aim(pb.Scrollbar, pb.gameObject, "OnScroll");
            // One scrollbar serves both the scrollable area and PacksBehaviour, and Driver's
            // scroll command sets this same object.
            pb.ScrollableArea.scrollBar = pb.Scrollbar;
            pb.ScrollHelper = Go("ScrollHelper", panel).AddComponent<ScrollHelperBehavior>();
            pb.ScrollHelper.GoScrollbar = pb.Scrollbar.gameObject;
            pb.GoLabelAllBought = Label("AllBought", pb.GoPacksList.transform, "All packs bought").gameObject;

            GameObject options = pb.GoGameOptions = Go("GameOptions", panel);
            pb.MaterialPreview = new Material("Preview");
            pb.MaterialPackPreview = new Material("PackPreview");
            pb.MaterialPackShadow = new Material("PackShadow");
            pb.GoSpritePreview = Picture("Preview", options.transform, pb.MaterialPackPreview).gameObject;
            pb.GoPreviewShadow = Picture("Shadow", options.transform, pb.MaterialPackShadow).gameObject;
            pb.TransformWaiting = Go("Waiting", options.transform).transform;
            // The waiting marker starts hidden.
            pb.TransformWaiting.gameObject.SetActive(false);
            pb.LabelMessage = Label("Message", options.transform, "");
            pb.LabelDescription = Label("Description", options.transform, "");
            pb.LabelSize = Label("Size", options.transform, "");
            // SizeSlider sends OnScrollSize while it moves and OnScrollSizeRelease on release,
            // both to PacksBehaviour. Driver's slide command finds it by this object name.
            pb.ScrollBarSize = Go("SizeSlider", options.transform).AddComponent<tk2dUIScrollbar>();
            Aim(pb.ScrollBarSize, pb.gameObject, "OnScrollSize");
            pb.ScrollBarSize.SendMessageOnReleaseMethodName = "OnScrollSizeRelease";
            pb.SpriteStars = new tk2dSprite[3];
            for (int i = 0; i < 3; i++)
                pb.SpriteStars[i] = Go("Star" + (i + 1), options.transform).AddComponent<tk2dSprite>();
            pb.Label2ndStar = Label("Star2Label", options.transform, "");
            pb.Label3rdStar = Label("Star3Label", options.transform, "");
            // The toggle, tap item and collider share one object. Driver's toggle command finds it
            // as Rotate, and Screen marks it both on or off and [tap].
            GameObject rotate = Go("Rotate", options.transform);
            pb.ToggleRotate = rotate.AddComponent<tk2dUIToggleControl>();
            pb.ToggleRotate.sendMessageTarget = pb.gameObject;
            pb.ToggleRotate.SendMessageOnToggleMethodName = "OnToggleRotation";
            pb.ItemCheckboxRotate = rotate.AddComponent<tk2dUIItem>();
            pb.ColliderCheckboxRotate = rotate.AddComponent<BoxCollider>();
            // ButtonLabel reads the label that Button just created as the button's first child.
            pb.LabelButtonPlay = ButtonLabel(Button("Play", options.transform, pb.gameObject, "ButtonPlay"));
            pb.GoButtonCustomPhoto = Button("Photo", options.transform, pb.gameObject, "ButtonCustomPhoto").gameObject;
            pb.GoButtonCustomCamera = Button("Camera", options.transform, pb.gameObject, "ButtonCustomCamera").gameObject;
            pb.GoButtonPreviewCustom = Go("PreviewCustom", options.transform);

            // Bars: back bar and game menu.
            main.TransformPanelBarBackMenu = Go("PanelBarBackMenu", null).transform;
            scene.Panels.Add(main.TransformPanelBarBackMenu);
            Button("Back", main.TransformPanelBarBackMenu, main.gameObject, "ButtonBarBack");
            main.TransformPanelBarGameMenu = Go("PanelBarGameMenu", null).transform;
            scene.Panels.Add(main.TransformPanelBarGameMenu);
            GameMenuBehaviour menu = main.TheGameMenuBehaviour = Go("GameMenuBehaviour", null).AddComponent<GameMenuBehaviour>();
            // Each menu button gets a sprite on its own object, which GameMenuBehaviour colors
            // white or gray.
            menu.SpriteButtonPuzzles = Button("Puzzles", main.TransformPanelBarGameMenu, menu.gameObject, "ButtonPuzzles").gameObject.AddComponent<tk2dSprite>();
            menu.SpriteButtonShop = Button("Shop", main.TransformPanelBarGameMenu, menu.gameObject, "ButtonShop").gameObject.AddComponent<tk2dSprite>();
            pb.GoMenuNewIcon = Go("NewIcon", main.TransformPanelBarGameMenu);
            pb.LabelMenuNewIcon = Label("NewIconLabel", pb.GoMenuNewIcon.transform, "");

            // Loading and puzzle panels.
            main.TransformPanelLoadingGame = Panel("PanelLoadingGame", scene);
            // Behaviours sit on their own root objects; only their labels and buttons go inside
            // the panels.
            scene.Loading = main.TheLoadingGameBehaviour = Go("LoadingGameBehaviour", null).AddComponent<LoadingGameBehaviour>();
            scene.Loading.LabelProgress = Label("Progress", main.TransformPanelLoadingGame, "");
            // Cancel sends ButtonCancel to the loading behaviour, not to the panel.
            Button("Cancel", main.TransformPanelLoadingGame, scene.Loading.gameObject, "ButtonCancel");
            main.TransformPanelPuzzle = Panel("PanelPuzzle", scene);
            scene.Puzzle = main.ThePuzzle = Go("Puzzle", null).AddComponent<Puzzle>();
            scene.Puzzle.SpritePuzzle = Picture("Picture", main.TransformPanelPuzzle, new Material("Puzzle"));
            scene.Puzzle.LabelTitle = Label("Title", main.TransformPanelPuzzle, "");

            // Message box.
            MessageBoxBehaviour box = scene.MessageBox = main.TheMessageBoxBehaviour = Go("MessageBoxBehaviour", null).AddComponent<MessageBoxBehaviour>();
            // The message box panel is registered last, so Tap tries it first while it is shown.
            Transform boxPanel = Panel("PanelMessageBox", scene);
            box.GoPanel = boxPanel.gameObject;
            box.LabelText = Label("Text", boxPanel, "");
            box.GoButtonOk = Button("Ok", boxPanel, box.gameObject, "ButtonOk").gameObject;
            box.LabelButtonOk = ButtonLabel(box.GoButtonOk.transform);
            box.GoButtonYes = Button("Yes", boxPanel, box.gameObject, "ButtonYes").gameObject;
            box.LabelButtonYes = ButtonLabel(box.GoButtonYes.transform);
            box.GoButtonNo = Button("No", boxPanel, box.gameObject, "ButtonNo").gameObject;
            box.LabelButtonNo = ButtonLabel(box.GoButtonNo.transform);

            main.TheBuyBehaviour = Go("BuyBehaviour", null).AddComponent<BuyBehaviour>();
            // Not in any panel, so Screen never lists this waiting marker.
            main.TheBuyBehaviour.GoWaiting = Go("BuyWaiting", null);
            main.TheBuyBehaviour.GoWaiting.SetActive(false);
            main.TheFinishedMenuBehaviour = Go("FinishedMenuBehaviour", null).AddComponent<FinishedMenuBehaviour>();
            main.TheNorvitiaImagePicker = scene.ImagePicker;

            // Pool prefabs.
            pb.PrefabPackGroup = Tile<PackGroup>("PackGroup").transform;
            PackGroup group = pb.PrefabPackGroup.GetComponent<PackGroup>();
            group.GoBanner = Go("Banner", group.transform);
            group.SpriteBanner = group.GoBanner.AddComponent<tk2dSprite>();
            group.LabelBanner = Label("BannerLabel", group.GoBanner.transform, "");
            group.GoSpriteHidden = Go("Hidden", group.transform);
            pb.PrefabPackItem = Tile<PackItem>("PackItem").transform;
            PackItem item = pb.PrefabPackItem.GetComponent<PackItem>();
            item.SpriteStars = Go("Stars", item.transform).AddComponent<tk2dSprite>();
            item.TextProgress = Label("Progress", item.transform, "");
            // The shadow label is nested under the progress label, not beside it.
            item.TextProgressShadow = Label("ProgressShadow", item.TextProgress.transform, "");
            item.GoButtonDelete = Button("Delete", item.transform, item.gameObject, "ButtonDelete").gameObject;
            pb.PrefabPackFeaturedGroup = Tile<PackFeaturedGroup>("PackFeaturedGroup").transform;
            PackFeaturedGroup featuredGroup = pb.PrefabPackFeaturedGroup.GetComponent<PackFeaturedGroup>();
            featuredGroup.LabelPrice = Label("Price", featuredGroup.transform, "");
            // Both group headers share one shape, as do both pack headers below.
            pb.PrefabPackGroupHeader = GroupHeader("PackGroupHeader");
            pb.PrefabPackPremiumGroupHeader = GroupHeader("PackPremiumGroupHeader");
            pb.PrefabPackHeader = Header("PackHeader");
            pb.PrefabPackManageHeader = Header("PackManageHeader");
            PackProgressHeader progressHeader = Go("PackProgressHeader", prefabs).AddComponent<PackProgressHeader>();
            progressHeader.LabelHeader = Label("Header", progressHeader.transform, "");
            progressHeader.LabelButtonEdit = ButtonLabel(Button("Edit", progressHeader.transform, progressHeader.gameObject, "ButtonEdit"));
            progressHeader.GoButtonDeleteAll = Button("DeleteAll", progressHeader.transform, progressHeader.gameObject, "ButtonDeleteAll").gameObject;
            pb.PrefabPackProgressHeader = progressHeader.transform;
            PackFeatured featured = Go("PackFeatured", prefabs).AddComponent<PackFeatured>();
            // The featured row scrolls sideways, with its items under the Items container.
            featured.ScrollableArea = featured.gameObject.AddComponent<tk2dUIScrollableArea>();
            featured.ScrollableArea.isHorizontal = true;
            featured.ScrollableArea.contentContainer = Go("Items", featured.transform);
            featured.TransformItems = featured.ScrollableArea.contentContainer.transform;
            pb.PrefabPackFeatured = featured.transform;
            return scene;
        }

        /// <summary>
        /// With a null parent, the object stays at the scene root.
        /// </summary>
        static GameObject Go(string name, Transform parent)
        {
            GameObject go = new GameObject(name);
            if (parent != null)
                go.transform.parent = parent;
            return go;
        }

        /// <summary>
        /// Every panel starts inactive and is added to scene.Panels in call order.
        /// </summary>
        static Transform Panel(string name, Scene scene)
        {
            Transform t = Go(name, null).transform;
            t.gameObject.SetActive(false);
            scene.Panels.Add(t);
            return t;
        }

        static tk2dTextMesh Label(string name, Transform parent, string text)
        {
            tk2dTextMesh label = Go(name, parent).AddComponent<tk2dTextMesh>();
            label.text = text;
            return label;
        }

        static Renderer Picture(string name, Transform parent, Material material)
        {
            Renderer r = Go(name, parent).AddComponent<MeshRenderer>();
            r.sharedMaterial = material;
            return r;
        }

        static void Aim(tk2dUIScrollbar bar, GameObject target, string method)
        {
            bar.sendMessageTarget = target;
            bar.SendMessageOnScrollMethodName = method;
        }

        /// <summary>
        /// Every button gets a first child named name plus "Label" that reads name. For example,
        /// Button("Ok", ...) makes Ok with a child OkLabel reading Ok, and Tap can match it by
        /// either.
        /// </summary>
        static tk2dUIItem Button(string name, Transform parent, GameObject target, string method)
        {
            tk2dUIItem button = Go(name, parent).AddComponent<tk2dUIItem>();
            button.sendMessageTarget = target;
            button.SendMessageOnClickMethodName = method;
            Label(name + "Label", button.transform, name);
            return button;
        }

        /// <summary>
        /// Child 0 is the label that Button created, as long as nothing was parented to the button
        /// before it.
        /// </summary>
        static tk2dTextMesh ButtonLabel(Component button)
        {
            return button.transform.GetChild(0).GetComponent<tk2dTextMesh>();
        }

        /// <summary>
        /// The click item sends OnClick to the tile's own object.
        /// </summary>
        static T Tile<T>(string name) where T : PackBase
        {
            T tile = Go(name, prefabs).AddComponent<T>();
            tk2dUIItem click = tile.gameObject.AddComponent<tk2dUIItem>();
            click.sendMessageTarget = tile.gameObject;
            click.SendMessageOnClickMethodName = "OnClick";
            tile.SpritePreview = Go("Picture", tile.transform).AddComponent<MeshRenderer>();
            tile.GoDownload = Go("Spinner", tile.transform);
            tile.LabelHeader = Label("Label", tile.transform, "");
            return tile;
        }

        static Transform GroupHeader(string name)
        {
            PackGroupHeader h = Go(name, prefabs).AddComponent<PackGroupHeader>();
            h.LabelHeader = Label("Header", h.transform, "");
            h.LabelDescription = Label("Description", h.transform, "");
            h.GoButtonBuy = Go("Buy", h.transform);
            h.LabelButtonBuy = Label("BuyLabel", h.GoButtonBuy.transform, "");
            return h.transform;
        }

        static Transform Header(string name)
        {
            PackHeader h = Go(name, prefabs).AddComponent<PackHeader>();
            h.LabelHeader = Label("Header", h.transform, "");
            h.LabelProgress = Label("Progress", h.transform, "");
            return h.transform;
        }
    }
}
