/*
 * Builds in code the object tree a loaded game scene would contain and records which methods its
 * buttons and inputs call. Build resets the shared handlers and inputs registries and the inactive
 * prefab holder, creates the manager objects, then runs one builder per screen group, in an order
 * where later builders read fields set by earlier ones. Each builder creates objects through Obj,
 * Add and Label, wires clicks and submits through Button, Wire and TextInput, and ends with Fill
 * for the fields it left unset. Commands reads handlers and inputs to tap buttons and submit text,
 * so a button is only reachable by a command if its method is wired here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// What the engine's scene file would hold, built in code: the managers, screens, popups, prefabs and
/// their inspector values, and the buttons and inputs a player can use. References that no job reads
/// are left to Fill, which gives them blank objects as a loaded scene would.
/// </summary>
public static class Scene
{
    /// <summary>
    /// A button's or input's handler: the component and the method its click or submit calls.
    /// </summary>
    public class Handler
    {
        /// <summary>
        /// The component whose method Commands.Call invokes by reflection; the first component
        /// wired under a key stays its target.
        /// </summary>
        public MonoBehaviour target;
        /// <summary>
        /// A parameterless method's name. Button also uses it as the default object name, which
        /// makes Commands.ButtonName name such buttons by their parent.
        /// </summary>
        public string method;
        /// <summary>
        /// Only buttons created through Button are listed. Buttons on prefabs are wired with Wire
        /// alone, so their list stays empty and Tap reaches them only when an object is named.
        /// </summary>
        public List<UIButton> buttons = new List<UIButton>();
    }

    /// <summary>
    /// Keyed "Type.Method", as the tap command names them.
    /// </summary>
    public static Dictionary<string, Handler> handlers = new Dictionary<string, Handler>();
    /// <summary>
    /// Maps each input object to the handler its submit calls; Commands.TypeText finds entries by
    /// handler key or by the component field holding the input.
    /// </summary>
    public static Dictionary<UIInput, Handler> inputs = new Dictionary<UIInput, Handler>();
    /// <summary>
    /// Inactive root that keeps prefabs out of the live scene; every Build makes a new one.
    /// </summary>
    static Transform prefabs;
    static Color white = Color.white;

    /// <summary>
    /// A skin's id is its index in this list, so the list's length sets how many skins BuildPrefabs
    /// makes, with ids from 0 to one less than the count.
    /// </summary>
    static readonly string[] skinNames =
    {
        "Classic", "Sky", "Grass", "Sun", "Cherry", "Grape", "Mint", "Sand", "Stone", "Night",
        "Lemon", "Peach", "Ocean", "Forest", "Rose", "Snow", "Coal", "Cocoa", "Lime", "Berry",
        "Coral", "Steel", "Gold", "Silver", "Ruby", "Jade", "Amber", "Pearl", "Ink", "Cloud",
        "Candy", "Star", "Thumb", "Dice", "Shopper", "Builder", "Crown", "Scholar", "Pumpkin", "Ghost",
        "Bat", "Witch", "Elf", "Reindeer", "Snowman", "Gift", "Bunny", "Jester", "Chick", "Rocket",
        "Spring", "Sword"
    };
    /// <summary>
    /// Eight chapters of four stages, one entry per chapter button built in BuildChapterSelect.
    /// </summary>
    static readonly int[] qtyStageInChapters = { 4, 4, 4, 4, 4, 4, 4, 4 };

    /// <summary>
    /// The parent is set before the active flag, so an object made with active false under an
    /// active parent is itself inactive; a null parent makes a root object.
    /// </summary>
    static GameObject Obj(string name, Transform parent, bool active = true)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.parent = parent;
        }
        go.SetActive(active);
        return go;
    }

    static T Add<T>(string name, Transform parent, bool active = true) where T : Component
    {
        return Obj(name, parent, active).AddComponent<T>();
    }

    /// <summary>
    /// Text defaults to empty, and Commands.Show skips empty labels, so such a label stays out of
    /// the report until the game writes to it.
    /// </summary>
    static UILabel Label(Transform parent, string name, string text = "")
    {
        UILabel label = Add<UILabel>(name, parent);
        label.text = text;
        return label;
    }

    /// <summary>
    /// A button named after the method its click calls.
    /// </summary>
    static UIButton Button(Transform parent, MonoBehaviour target, string method, string name = null)
    {
        // The sprite and the button share one object, named after the method unless a name is
        // given, and the button joins the handler for this target's type and method.
        UIButton button = Add<UISprite>(name ?? method, parent).gameObject.AddComponent<UIButton>();
        Wire(target, method).buttons.Add(button);
        return button;
    }

    static Handler Wire(MonoBehaviour target, string method)
    {
        // The key uses the runtime type name, the same form Commands.Key builds. Example: in
        // BuildLevelComplete, Button with screens.screenChapterSelect and "ButtonWatchVideo"
        // reuses the "ScreenChapterSelect.ButtonWatchVideo" handler made in BuildChapterSelect, so
        // both buttons end up in one list.
        string key = target.GetType().Name + "." + method;
        Handler handler;
        if (!handlers.TryGetValue(key, out handler))
        {
            // Later calls for the same key return this handler unchanged, so its target is the one
            // from the first call.
            handlers[key] = handler = new Handler { target = target, method = method };
        }
        return handler;
    }

    static UIInput TextInput(Transform parent, string name, MonoBehaviour target, string method)
    {
        UIInput input = Add<UIInput>(name, parent);
        // Registering an input again would replace its handler.
        inputs[input] = Wire(target, method);
        return input;
    }

    static Color Shade(Color color, float factor)
    {
        // The three-argument Color constructor sets alpha to 1 whatever the source alpha was.
        // Example: (0.2, 0.5, 0.9) at factor 0.8 gives (0.16, 0.4, 0.72).
        return new Color(color.r * factor, color.g * factor, color.b * factor);
    }

    static T[] Many<T>(int count, Func<int, T> make)
    {
        // ToArray runs make at once for 0 up to count minus 1 in order, so any objects it creates
        // exist, in index order, when Many returns.
        return Enumerable.Range(0, count).Select(make).ToArray();
    }

    /// <summary>
    /// The prefab itself stays out of the scene, under the inactive prefab holder.
    /// </summary>
    static T Prefab<T>(string name) where T : Component
    {
        // Through its holder every prefab is inactive in the hierarchy, so Commands.Active and
        // Commands.Find never see it.
        return Add<T>(name, prefabs);
    }

    /// <summary>
    /// A scroll view (panel) holding a grid; centre, when set, keeps the nearest child in the middle.
    /// </summary>
    static UIGrid Grid(Transform parent, string name, UIGrid.Arrangement arrangement, float cell, bool centre)
    {
        // The view object carries the panel and scroll view and the grid is its child; callers use
        // grid.transform.parent when they need the panel.
        GameObject view = Obj(name + " View", parent);
        view.AddComponent<UIPanel>();
        view.AddComponent<UIScrollView>();
        UIGrid grid = Add<UIGrid>(name, view.transform);
        grid.arrangement = arrangement;
        grid.cellWidth = cell;
        grid.cellHeight = cell;
        // UICenterOnChild goes on the grid itself, the direct parent of the items, where
        // Commands.Center looks for it.
        if (centre)
        {
            grid.gameObject.AddComponent<UICenterOnChild>();
        }
        return grid;
    }

    /// <summary>
    /// As a loaded scene has it: an inspector reference left empty gets a blank child object of its
    /// type, a list or array is empty, a string is empty and a plain class field holds a default
    /// instance. The fields in skip stay null because the game's code fills them.
    /// </summary>
    static void Fill(Component c, params string[] skip)
    {
        // Fields are gathered level by level from the concrete type up to, but not including,
        // MonoBehaviour; DeclaredOnly makes each inherited field appear once, at the type that
        // declares it.
        for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // A field is left alone if it is readonly, private without SerializeField, already
                // non-null, or named in skip. A value-type field boxes to a non-null object and so
                // is never touched.
                if (f.IsInitOnly || (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) || !ReferenceEquals(f.GetValue(c), null) || skip.Contains(f.Name))
                {
                    continue;
                }
                Type type = f.FieldType;
                object value = null;
                if (type == typeof(GameObject))
                {
                    // Blank objects are named after the field and parented to the component's
                    // object, and Obj leaves them active.
                    value = Obj(f.Name, c.transform);
                }
                else if (type == typeof(Transform))
                {
                    value = Obj(f.Name, c.transform).transform;
                }
                else if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
                {
                    // An abstract component type cannot be added, so such a field stays null.
                    value = Obj(f.Name, c.transform).AddComponent(type);
                }
                else if (type == typeof(string))
                {
                    value = string.Empty;
                }
                else if (type.IsArray && type.GetArrayRank() == 1)
                {
                    // Only one-dimensional arrays get an empty array; other ranks stay null.
                    value = Array.CreateInstance(type.GetElementType(), 0);
                }
                else if (type.IsClass && !type.IsAbstract && !typeof(UnityEngine.Object).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
                {
                    // Plain classes with a parameterless constructor, such as lists, get a new
                    // instance; UnityEngine.Object types that are not components stay null.
                    value = Activator.CreateInstance(type);
                }
                if (value != null)
                {
                    f.SetValue(c, value);
                }
            }
        }
    }

    /// <summary>
    /// Builds the whole scene; Engine.LoadScene then wakes it.
    /// </summary>
    public static void Build(bool testMode)
    {
        // New registries and a new prefab holder, so a second Build does not keep handlers
        // pointing at the previous scene's components.
        handlers = new Dictionary<string, Handler>();
        inputs = new Dictionary<UIInput, Handler>();
        prefabs = Obj("Prefabs", null, false).transform;

        // Managers come first because the screen builders below store references into them.
        Transform managers = Obj("Managers", null).transform;
        GameManager gameManager = Add<GameManager>("GameManager", managers);
        gameManager.testMode = testMode;
        StageManager stageManager = Add<StageManager>("StageManager", managers);
        FileReader fileReader = Add<FileReader>("FileReader", managers);
        SaveManager saveManager = Add<SaveManager>("SaveManager", managers);
        saveManager.qtyStageInChapters = qtyStageInChapters;
        PrefabManager prefabManager = Add<PrefabManager>("PrefabManager", managers);
        WorkshopManager workshopManager = Add<WorkshopManager>("WorkshopManager", managers);
        StoreManager storeManager = Add<StoreManager>("StoreManager", managers);
        ServerManager serverManager = Add<ServerManager>("ServerManager", managers);
        EventManager eventManager = Add<EventManager>("EventManager", managers);
        Add<AdsManager>("AdsManager", managers);
        Add<CrossAdsManager>("CrossAdsManager", managers);
        Add<DailyRewardManager>("DailyRewardManager", managers);
        Add<NotificationManager>("NotificationManager", managers);
        Add<InputManager>("InputManager", managers);
        Add<InternetChecker>("InternetChecker", managers);
        Add<GeneralSharing>("GeneralSharing", managers);
        Add<IT_Gesture>("IT_Gesture", managers);
        AudioFiles audioFiles = Add<AudioFiles>("AudioFiles", managers);
        audioFiles.musicMenuLoop = new AudioClip { name = "menu loop" };
        audioFiles.musicGameplayLoop = new AudioClip { name = "gameplay loop" };
        ScreenManager screens = Add<ScreenManager>("ScreenManager", managers);

        // Order matters: BuildPrefabs fills stageManager.playerSkins, read at the end of Build,
        // and workshopManager.buttonFloorWorkshop, which BuildWorkshop gives a UIButton.
        // BuildMainMenu and BuildChapterSelect precede BuildMenus and BuildLevelComplete, which
        // wire buttons to screens.screenMainMenu and screens.screenChapterSelect.
        BuildPrefabs(prefabManager, stageManager, workshopManager);
        BuildGameScreen(screens, gameManager, stageManager);
        BuildMainMenu(screens);
        BuildChapterSelect(screens);
        BuildStageSelect(screens);
        BuildIngame(screens, stageManager);
        BuildLevelComplete(screens);
        BuildWorkshop(screens, workshopManager);
        BuildCustomize(screens, stageManager);
        BuildMenus(screens);
        BuildEvents(screens, eventManager);
        BuildPopups(screens);

        stageManager.currentTheme = StageManager.Themes.Night;
        stageManager.normalBackgroundColor = new Color(0.95f, 0.95f, 0.9f);
        stageManager.nightBackgroundColor = new Color(0.1f, 0.1f, 0.25f);
        // The first skin, id 0 and free, is the starting skin.
        stageManager.currentPlayerSkin = stageManager.playerSkins[0];
        // The managers are filled after every builder has set their fields, so only references
        // still unset get blank objects.
        Fill(stageManager);
        Fill(gameManager);
        Fill(saveManager);
        Fill(workshopManager);
        Fill(fileReader);
        Fill(storeManager);
        Fill(serverManager);
        Fill(screens);
        // currentMinigame and currentMinigameOnServer stay null; Commands.Show treats a null
        // currentMinigame as no game in play.
        Fill(eventManager, "currentMinigame", "currentMinigameOnServer");
    }

    static Player PlayerPrefab(string name, int type)
    {
        // Players are built from a type code; the panel holds an inactive question-mark object and
        // playerSkin stays null for the game to set.
        Player player = Prefab<Player>(name);
        player.type = type;
        player.cachedTransform = player.transform;
        player.panel = Obj("Panel", player.transform).transform;
        Obj("Sprites Question Mark", player.panel, false);
        player.collider = player.gameObject.AddComponent<BoxCollider>();
        Fill(player, "playerSkin");
        return player;
    }

    static Transform Piece<T>(string name) where T : Component
    {
        T piece = Prefab<T>(name);
        // For ThemeSelector pieces the selector that Prefab just added is reused; other pieces get
        // one beside their own component.
        ThemeSelector theme = piece.GetComponent<ThemeSelector>() ?? piece.gameObject.AddComponent<ThemeSelector>();
        // Each piece's selector gets exactly one sprite, on the piece itself, and one atlas child
        // per theme.
        theme.sprites = new UISprite[] { piece.gameObject.AddComponent<UISprite>() };
        theme.normalAtlas = Add<UIAtlas>("Normal Atlas", piece.transform);
        theme.halloweenAtlas = Add<UIAtlas>("Halloween Atlas", piece.transform);
        return piece.transform;
    }

    static void BuildPrefabs(PrefabManager prefabManager, StageManager stageManager, WorkshopManager workshopManager)
    {
        // The two player prefabs differ only in name and type code.
        prefabManager.player = PlayerPrefab("Player", Player.Type.Normal).transform;
        prefabManager.playerInverted = PlayerPrefab("Player Inverted", Player.Type.ReceivedControllerInverted).transform;
        prefabManager.floor = Piece<ThemeSelector>("Floor");
        prefabManager.block = Piece<Block>("Block");
        prefabManager.dirDown = Piece<ThemeSelector>("Arrow Down");
        prefabManager.dirLeft = Piece<ThemeSelector>("Arrow Left");
        prefabManager.dirUp = Piece<ThemeSelector>("Arrow Up");
        prefabManager.dirRight = Piece<ThemeSelector>("Arrow Right");
        prefabManager.axisBarrier = Piece<ThemeSelector>("Barrier");
        prefabManager.magnet = Piece<ThemeSelector>("Magnet");
        prefabManager.portal = Piece<Portal>("Portal");
        // The portal component is read back from the prefab to set its cached transform.
        Portal portal = prefabManager.portal.GetComponent<Portal>();
        portal.cachedTransform = portal.transform;
        SteppedFloor steppedFloor = Prefab<SteppedFloor>("Stepped Floor");
        steppedFloor.cachedTransform = steppedFloor.transform;
        steppedFloor.sprite = steppedFloor.gameObject.AddComponent<UISprite>();
        prefabManager.steppedFloor = steppedFloor.transform;

        // Skin ids are their indexes; a few are won by deeds, by events or in their season.
        int[] deedSkins = { 31, 32, 33, 34, 35, 36, 37, 38, 42, 47, 49, 50, 51 };
        stageManager.playerSkins = new List<PlayerSkin>();
        for (int i = 0; i < skinNames.Length; i++)
        {
            PlayerSkin skin = Prefab<PlayerSkin>("Player Skin - " + skinNames[i]);
            skin.id = i;
            // Skin 0 is free and each other skin costs 200 plus 50 per id: id 1 costs 250, id 51
            // costs 2750.
            skin.price = i == 0 ? 0 : 200 + 50 * i;
            skin.achievementSkin = deedSkins.Contains(i);
            skin.cachedTransform = skin.transform;
            skin.anchorTransform = Obj("Anchor", skin.transform).transform;
            skin.anchorChildTransform = Obj("Anchor Child", skin.anchorTransform).transform;
            Add<UISprite>("Body", skin.anchorChildTransform);
            // Four face objects, named by casting the index to PlayerSkin.FaceExpression; only
            // face 0 starts active.
            skin.faces = Many(4, f => Obj("Face " + (PlayerSkin.FaceExpression)f, skin.anchorChildTransform, f == 0));
            stageManager.playerSkins.Add(skin);
        }

        // The floor button prefab gets its UIButton later, in BuildWorkshop.
        ButtonFloorWorkshop floorButton = Prefab<ButtonFloorWorkshop>("Floor Button");
        floorButton.cachedTransform = floorButton.transform;
        floorButton.gameObject.AddComponent<UISprite>();
        workshopManager.buttonFloorWorkshop = floorButton.transform;
    }

    static void BuildGameScreen(ScreenManager screens, GameManager gameManager, StageManager stageManager)
    {
        // The game screen is a root object of its own, which Commands.Show adds to its label
        // search while it is active.
        GameObject game = Obj("Game Screen", null);
        screens.gameScreenGameObj = game;
        stageManager.spriteBackground = Add<UISprite>("Background", game.transform);
        stageManager.stageParent = Obj("Board", game.transform).transform;
        stageManager.stageParentPosition = Obj("Pieces", stageManager.stageParent).transform;
        gameManager.labelCurrentIndex = Label(game.transform, "Label Coordinates");

        // Loading visuals live on a separate root, with the stage-loading sprite starting fully
        // transparent.
        Transform overlay = Obj("Overlay", null).transform;
        screens.widgetLoading = Add<UIWidget>("Loading", overlay);
        screens.spriteLoadStage = Add<UISprite>("Load Stage", overlay);
        screens.spriteLoadStage.alpha = 0f;
        screens.textureLogo = Obj("Logo", overlay);
        screens.googleAnalytics = Add<GoogleAnalyticsV4>("Analytics", overlay);
    }

    static void BuildMainMenu(ScreenManager screens)
    {
        ScreenMainMenu menu = Add<ScreenMainMenu>("Main Menu", null);
        screens.screenMainMenu = menu;
        menu.content = Obj("Content", menu.transform).transform;
        menu.title = Label(menu.content, "Title", "Slide every floor").transform;
        // The order is play, workshop, customize, events; the event notification below hangs under
        // index 3, the events button.
        menu.buttonsCenter = new Transform[]
        {
            Button(menu.content, menu, "ButtonPlay").transform,
            Button(menu.content, menu, "ButtonWorkshop").transform,
            Button(menu.content, menu, "ButtonCustomize").transform,
            Button(menu.content, menu, "ButtonEvents").transform
        };
        // The notification starts inactive; its tween pulses between normal size and 1.2 times,
        // back and forth.
        menu.eventNotification = Obj("Event Notification", menu.buttonsCenter[3], false);
        menu.tweenScaleEvent = menu.eventNotification.AddComponent<TweenScale>();
        menu.tweenScaleEvent.style = UITweener.Style.PingPong;
        menu.tweenScaleEvent.to = new Vector3(1.2f, 1.2f, 1f);
        menu.parentButtonsDown = Obj("Buttons Down", menu.content).transform;
        menu.buttonDown = new Transform[]
        {
            Button(menu.parentButtonsDown, menu, "ButtonAbout").transform,
            Button(menu.parentButtonsDown, menu, "ButtonOptions").transform,
            Button(menu.parentButtonsDown, menu, "ButtonSocial").transform,
            Button(menu.parentButtonsDown, menu, "ButtonFacebook").transform
        };
        // The two social icons sit under buttonDown[2], the social button.
        menu.spritesSocial = Many(2, i => Obj("Social Icon " + i, menu.buttonDown[2]));
        // The social popup and the cross ad start hidden, so their buttons are not on screen until
        // the game shows them.
        menu.socialPopup = Obj("Social Popup", menu.content, false).transform;
        Button(menu.socialPopup, menu, "ButtonAchievement");
        Button(menu.socialPopup, menu, "ButtonLeaderboard");
        Button(menu.socialPopup, menu, "ButtonCloseSocialPopup");
        menu.popupCrossAd = Obj("Cross Ad", menu.transform, false);
        menu.uiTextureCrossAd = Add<UITexture>("Cross Ad Picture", menu.popupCrossAd.transform);
        Button(menu.popupCrossAd.transform, menu, "ButtonClickAd");
        Button(menu.popupCrossAd.transform, menu, "ButtonCloseAd");
        Fill(menu);
    }

    static void BuildChapterSelect(ScreenManager screens)
    {
        ScreenChapterSelect chapters = Add<ScreenChapterSelect>("Chapter Select", null);
        screens.screenChapterSelect = chapters;
        chapters.content = Obj("Content", chapters.transform).transform;
        chapters.topMenu = Obj("Top Menu", chapters.transform).transform;
        chapters.labelCoins = Label(chapters.topMenu, "Label Coins");
        Button(chapters.topMenu, chapters, "ButtonBack");
        Button(chapters.topMenu, chapters, "ButtonShop");
        // Chapter carousel with 400-unit horizontal cells and centring, the centring starting
        // disabled.
        UIGrid grid = Grid(chapters.content, "Chapters", UIGrid.Arrangement.Horizontal, 400f, true);
        chapters.panelTransform = grid.transform.parent;
        chapters.gridTransform = grid.transform;
        chapters.centerOnChild = grid.GetComponent<UICenterOnChild>();
        chapters.centerOnChild.enabled = false;
        // Colours run from (0.2, 0.5, 0.9) for chapter 1 to (0.9, 0.5, 0.2) for chapter 8; each
        // chapter's two height colours are its colour at 0.8 and 0.6.
        Color[] colors = Many(8, i => new Color(0.2f + 0.1f * i, 0.5f, 0.9f - 0.1f * i));
        chapters.buttonsChapter = Many(8, i =>
        {
            ButtonChapter chapter = Add<ButtonChapter>("Chapter " + (i + 1), grid.transform);
            chapter.chapterIndex = i;
            chapter.labelChapterNumber = Label(chapter.transform, "Label Number");
            chapter.labelChapterName = Label(chapter.transform, "Label Name");
            chapter.priceInfo = Obj("Price", chapter.transform);
            chapter.labelPrice = Label(chapter.priceInfo.transform, "Label Price");
            chapter.stagesInfo = Obj("Stages", chapter.transform);
            chapter.labelStages = Label(chapter.stagesInfo.transform, "Label Stages");
            // All eight chapter sprites are buttons named "ButtonChapter" on one handler, so Show
            // names each by its parent, e.g. "ScreenChapterSelect.ButtonChapter Chapter 3".
            chapter.spriteButton = Button(chapter.transform, chapters, "ButtonChapter").GetComponent<UISprite>();
            chapter.spriteButton.color = colors[i];
            chapter.colorHeight = Shade(colors[i], 0.8f);
            chapter.colorHeightDark = Shade(colors[i], 0.6f);
            Fill(chapter);
            return chapter;
        });
        // The workshop entry is a ninth grid child, after the chapters.
        Transform workshop = Obj("Workshop", grid.transform).transform;
        Button(workshop, chapters, "ButtonWorkshop");
        // Reposition lays the grid out before the scene is loaded.
        grid.Reposition();
        chapters.currentButton = chapters.buttonsChapter[0];
        chapters.labelWatchVideo = Label(chapters.content, "Label Watch Video");
        Button(chapters.content, chapters, "ButtonWatchVideo");
        chapters.originalColorBackground = new Color(0.9f, 0.9f, 0.95f);
        Fill(chapters);
    }

    static void BuildStageSelect(ScreenManager screens)
    {
        ScreenStageSelect stages = Add<ScreenStageSelect>("Stage Select", null);
        screens.screenStageSelect = stages;
        stages.content = Obj("Content", stages.transform).transform;
        stages.topMenu = Obj("Top Menu", stages.transform).transform;
        stages.labelChapterName = Label(stages.topMenu, "Label Chapter");
        Button(stages.topMenu, stages, "ButtonBack");
        stages.grid = Grid(stages.content, "Stages", UIGrid.Arrangement.Horizontal, 150f, false);
        stages.gridTransform = stages.grid.transform;
        stages.grid.sorting = UIGrid.Sorting.Alphabetic;

        // The stage button prefab carries a UIButton that is not listed in any handler;
        // Commands.ButtonName names its copies through their ButtonStage component.
        ButtonStage button = Prefab<ButtonStage>("Stage Button");
        button.gameObject.AddComponent<UISprite>();
        button.button = button.gameObject.AddComponent<UIButton>();
        Wire(stages, "ButtonStage");
        button.labelNumber = Label(button.transform, "Label Number");
        // stage stays null for the game to set on each copy.
        Fill(button, "stage");
        stages.buttonStage = button.transform;
        Fill(stages);
    }

    static void BuildIngame(ScreenManager screens, StageManager stageManager)
    {
        ScreenIngame ingame = Add<ScreenIngame>("Ingame", null);
        screens.screenIngame = ingame;
        Transform top = ingame.topMenu = Obj("Top Menu", ingame.transform).transform;
        ingame.labelStage = Label(top, "Label Stage");
        ingame.labelsCode = Obj("Code", top);
        ingame.labelCode = Label(ingame.labelsCode.transform, "Label Code");
        ingame.buttonBack = Button(top, ingame, "ButtonBack");
        ingame.buttonRestart = Button(top, ingame, "ButtonRestart");
        Button(top, ingame, "ButtonSolution");
        ingame.labelQtySolution = Label(top, "Label Solutions");
        ingame.buttonChangeTheme = Button(ingame.transform, ingame, "ButtonHalloween").transform;
        ingame.labelTutorial = Label(ingame.transform, "Label Tutorial", "Swipe to slide");
        // The tutorial label starts transparent, so Show omits it until its alpha rises.
        ingame.labelTutorial.alpha = 0f;
        // The arrow and wrong-move objects start hidden; Show prints a hint line only while one of
        // them is active.
        ingame.arrow = Obj("Solution Arrow", ingame.transform, false).transform;
        ingame.wrong = Obj("Wrong Move", ingame.transform, false).transform;
        ingame.popupNeedHelp = Obj("Need Help", ingame.transform).transform;
        Label(ingame.popupNeedHelp, "Label Need Help", "Need help?");
        // The help button gets a BoxCollider beside its sprite and button.
        ingame.colliderHelpButton = Button(ingame.popupNeedHelp, ingame, "ButtonNeedHelp").gameObject.AddComponent<BoxCollider>();

        // The ask-solution popup starts hidden: Npc holds the popup with its label and two
        // buttons, and the mask sits beside the Npc.
        ingame.popupAskSolutionObjects = Obj("Ask Solution", ingame.transform, false).transform;
        ingame.npc = Obj("Npc", ingame.popupAskSolutionObjects).transform;
        ingame.popupAskSolution = Obj("Popup", ingame.npc).transform;
        Label(ingame.popupAskSolution, "Label Ask", "Use a solution?");
        Button(ingame.popupAskSolution, ingame, "ButtonUseSolution");
        Button(ingame.popupAskSolution, ingame, "ButtonNoThanks");
        ingame.spriteBackgroundMask = Add<UISprite>("Mask", ingame.popupAskSolutionObjects);

        ingame.popupBuySolution = Obj("Buy Solution", ingame.transform, false).transform;
        ingame.labelsQtys = new UILabel[3];
        ingame.labelsPrices = new UILabel[3];
        for (int i = 0; i < 3; i++)
        {
            // ButtonBuySolution reads the pack number at index 11 of this name.
            Transform pack = Obj("Button Buy " + i, ingame.popupBuySolution).transform;
            ingame.labelsQtys[i] = Label(pack, "Label Quantity");
            ingame.labelsPrices[i] = Label(pack, "Label Price", "Buy");
            // The three pack buttons share one handler and are all named "ButtonBuySolution", so
            // each is tapped by its pack's name, e.g. "ScreenIngame.ButtonBuySolution Button Buy
            // 1".
            Button(pack, ingame, "ButtonBuySolution");
        }
        Button(ingame.popupBuySolution, ingame, "ButtonBackBuySolution");

        // The developer panel starts hidden; its stage input submits to
        // StageManager.InputSelectStage and its two buttons call ScreenManager.
        ingame.devContent = Obj("Developer", ingame.transform, false);
        screens.labelStageId = Label(ingame.devContent.transform, "Label Stage Id");
        TextInput(ingame.devContent.transform, "Input Stage", stageManager, "InputSelectStage");
        Button(ingame.devContent.transform, screens, "ButtonNext");
        Button(ingame.devContent.transform, screens, "ButtonPrevious");
        Button(ingame.transform, ingame, "ButtonDev");

        ingame.nightEinstein = Obj("Night Einstein", ingame.transform, false);
        Fill(ingame);
    }

    static void BuildLevelComplete(ScreenManager screens)
    {
        ScreenLevelComplete complete = Add<ScreenLevelComplete>("Level Complete", null);
        screens.screenLevelComplete = complete;
        Transform content = complete.content = Obj("Content", complete.transform).transform;
        complete.earnedCoins = Obj("Earned Coins", content).transform;
        complete.labelEarnedCoins = Label(complete.earnedCoins, "Label Earned Coins");
        complete.likes = Obj("Likes", content).transform;
        complete.labelLikes = Label(complete.likes, "Label Likes");
        complete.labelDislikes = Label(complete.likes, "Label Dislikes");
        complete.buttonsVote = Obj("Vote", complete.likes);
        Button(complete.buttonsVote.transform, complete, "ButtonLike");
        Button(complete.buttonsVote.transform, complete, "ButtonDislike");
        // The thank-you object starts hidden beside the vote buttons.
        complete.voted = Obj("Voted", complete.likes, false);
        Label(complete.voted.transform, "Label Voted", "Thanks for voting!");
        complete.watchVideo = Obj("Watch Video", complete.transform).transform;
        complete.labelWatchVideo = Label(complete.watchVideo, "Label Watch Video");
        // This button joins the chapter-select screen's handler from BuildChapterSelect rather
        // than a level-complete one.
        Button(complete.watchVideo, screens.screenChapterSelect, "ButtonWatchVideo");
        foreach (string method in new[] { "ButtonNext", "ButtonRestart", "ButtonMenu", "ButtonCustomize", "ButtonShare" })
        {
            Button(content, complete, method);
        }
        // stageToVote stays null for the game to set.
        Fill(complete, "stageToVote");
    }

    static void BuildWorkshop(ScreenManager screens, WorkshopManager workshopManager)
    {
        ScreenWorkshop workshop = Add<ScreenWorkshop>("Workshop", null);
        screens.screenWorkshop = workshop;
        workshop.uibuttonBack = Button(workshop.transform, workshop, "ButtonBack");
        // The back button is kept both as a UIButton and as its object; its default colour is set
        // near the end of this builder.
        workshop.buttonBack = workshop.uibuttonBack.gameObject;

        workshop.main = Obj("Main", workshop.transform);
        workshop.mainTopMenu = Obj("Top Menu", workshop.main.transform).transform;
        workshop.contentMain = Obj("Content", workshop.main.transform).transform;
        // buttonsMain holds My Levels, Top 10, Random, Search and Create in that order.
        workshop.buttonsMain = new[] { "ButtonMyLevels", "ButtonTop10", "ButtonRandom", "ButtonSearch", "ButtonCreate" }
            .Select(m => Button(workshop.contentMain, workshop, m).transform).ToArray();
        // The search overlay starts hidden along with its code input.
        workshop.search = Obj("Search", workshop.transform, false);
        workshop.inputStageCode = TextInput(workshop.search.transform, "Input Code", workshop, "InputStageCode");
        Button(workshop.search.transform, workshop, "ButtonCloseSearch");

        workshop.myLevels = Obj("My Levels", workshop.transform, false);
        workshop.myLevelsTopMenu = Obj("Top Menu", workshop.myLevels.transform).transform;
        workshop.contentMyLevels = Obj("Content", workshop.myLevels.transform).transform;
        UIGrid myGrid = Grid(workshop.contentMyLevels, "My Levels", UIGrid.Arrangement.Vertical, 150f, false);
        myGrid.sorting = UIGrid.Sorting.Alphabetic;
        workshop.gridMyLevels = myGrid.transform;
        workshop.scrollViewMyLevels = myGrid.transform.parent.GetComponent<UIScrollView>();
        ButtonMyLevel myLevel = Prefab<ButtonMyLevel>("My Level");
        myLevel.labelStageName = Label(myLevel.transform, "Label Name");
        myLevel.labelStageShareCode = Label(myLevel.transform, "Label Code");
        foreach (string method in new[] { "ButtonPlayMyLevel", "ButtonShareMyLevel", "ButtonDeleteMyLevel" })
        {
            // The row prefab's three buttons are named after their methods and wired without being
            // listed, so Show names copies by their row, as "ScreenWorkshop.ButtonPlayMyLevel"
            // followed by the row's name.
            Add<UISprite>(method, myLevel.transform).gameObject.AddComponent<UIButton>();
            Wire(workshop, method);
        }
        workshop.buttonMyLevel = myLevel.transform;

        workshop.top10 = Obj("Top 10", workshop.transform, false);
        workshop.top10TopMenu = Obj("Top Menu", workshop.top10.transform).transform;
        workshop.contentTop10 = Obj("Content", workshop.top10.transform).transform;
        UIGrid topGrid = Grid(workshop.contentTop10, "Top 10", UIGrid.Arrangement.Vertical, 150f, false);
        topGrid.sorting = UIGrid.Sorting.Alphabetic;
        workshop.gridTop10 = topGrid.transform;
        workshop.scrollViewTop10 = topGrid.transform.parent.GetComponent<UIScrollView>();
        // Both top-10 prefabs share one handler; the second Wire call inside Top10Prefab reuses
        // it.
        workshop.buttonStageTop10 = Top10Prefab(workshop, "Top 10 Stage");
        workshop.buttonStageTop10Type2 = Top10Prefab(workshop, "Top 10 First Stage");

        workshop.create = Obj("Create", workshop.transform, false);
        workshop.createTopMenu = Obj("Top Menu", workshop.create.transform).transform;
        // The edit bar holds resize, test and clear; the hidden test bar holds stop, save and
        // restart.
        workshop.buttonResize = Button(workshop.createTopMenu, workshop, "ButtonResize").gameObject;
        workshop.buttonTestStage = Button(workshop.createTopMenu, workshop, "ButtonTestStage").gameObject;
        Button(workshop.createTopMenu, workshop, "ButtonClearBoard");
        workshop.createTopMenu2 = Obj("Test Menu", workshop.create.transform, false).transform;
        workshop.buttonStopTest = Button(workshop.createTopMenu2, workshop, "ButtonStopTest").gameObject;
        workshop.buttonSaveStage = Button(workshop.createTopMenu2, workshop, "ButtonSaveStage").gameObject;
        workshop.buttonRestart = Button(workshop.createTopMenu2, workshop, "ButtonRestart").gameObject;
        workshop.contentCreate = Obj("Content", workshop.create.transform).transform;
        // The editor board starts inactive; Commands.Show prints the editor grid only while it is
        // active.
        workshopManager.stageParent = Obj("Editor Board", workshop.contentCreate, false).transform;
        workshopManager.stageParentPosition = Obj("Cells", workshopManager.stageParent).transform;
        workshopManager.backgroundSides = Many(4, i => Obj("Side " + i, workshopManager.stageParent).transform);
        // Blocked areas sit inside the cells object and start hidden.
        workshop.blockedAreas = Obj("Blocked Areas", workshopManager.stageParentPosition, false).transform;
        workshop.magnetAreaPrefab = Prefab<UISprite>("Magnet Area").transform;
        workshop.playerAreaPrefab = Prefab<UISprite>("Player Area").transform;
        workshop.buttonsCreateStage = Obj("Floors", workshop.create.transform);
        // One selector per floor code, each named "Select " plus its code and sharing the
        // ButtonSelectFloor handler; the names are unique, so Show lists them as e.g.
        // "ScreenWorkshop.ButtonSelectFloor Select PN". The "PN" selector is also kept as
        // buttonPlayer.
        foreach (string code in new[] { "PN", "PI", "E", "B", "P", "DD", "DL", "DU", "DR", "BH", "BV", "M" })
        {
            UIButton select = Button(workshop.buttonsCreateStage.transform, workshop, "ButtonSelectFloor", "Select " + code);
            select.gameObject.AddComponent<ButtonSelectFloor>().floorString = code;
            if (code == "PN")
            {
                workshop.buttonPlayer = select.transform;
            }
        }
        // Floor buttons are wired but never listed; ButtonName skips them and Tap reaches them as
        // "ScreenWorkshop.ButtonFloorWorkshop row,column".
        Wire(workshop, "ButtonFloorWorkshop");
        workshopManager.buttonFloorWorkshop.gameObject.AddComponent<UIButton>();

        // The resize popup starts hidden inside the create view.
        workshop.resizePopup = Obj("Resize", workshop.create.transform, false);
        workshop.contentResizePopup = Obj("Content", workshop.resizePopup.transform).transform;
        workshop.spriteBackgroundMaskResizePopup = Add<UISprite>("Mask", workshop.resizePopup.transform);
        workshop.labelWidthSize = Label(workshop.contentResizePopup, "Label Width");
        workshop.labelHeightSize = Label(workshop.contentResizePopup, "Label Height");
        workshop.buttonIncreaseWidth = Button(workshop.contentResizePopup, workshop, "ButtonIncreaseWidth");
        workshop.buttonDecreaseWidth = Button(workshop.contentResizePopup, workshop, "ButtonDecreaseWidth");
        workshop.buttonIncreaseHeight = Button(workshop.contentResizePopup, workshop, "ButtonIncreaseHeight");
        workshop.buttonDecreaseHeight = Button(workshop.contentResizePopup, workshop, "ButtonDecreaseHeight");
        Button(workshop.contentResizePopup, workshop, "ButtonConfirmRezise");
        workshop.uibuttonBack.defaultColor = new Color(0.3f, 0.6f, 0.3f);
        // currentButtonTop10 stays null for the game to set.
        Fill(workshop, "currentButtonTop10");
    }

    static Transform Top10Prefab(ScreenWorkshop workshop, string name)
    {
        ButtonStageTop10 button = Prefab<ButtonStageTop10>(name);
        button.labelStageName = Label(button.transform, "Label Rank");
        button.labelStageShareCode = Label(button.transform, "Label Code");
        button.labelLikes = Label(button.transform, "Label Likes");
        button.labelDislikes = Label(button.transform, "Label Dislikes");
        // The "New!" and "Completed" labels are stored as objects, to be shown or hidden per row.
        button.newObject = Label(button.transform, "New", "New!").gameObject;
        button.crown = Label(button.transform, "Crown", "Completed").gameObject;
        // The play button is named after its method, so Show names copies by their parent row.
        Add<UISprite>("ButtonPlayTop10", button.transform).gameObject.AddComponent<UIButton>();
        Wire(workshop, "ButtonPlayTop10");
        Fill(button, "stage");
        return button.transform;
    }

    static void BuildCustomize(ScreenManager screens, StageManager stageManager)
    {
        ScreenCustomize customize = Add<ScreenCustomize>("Customize", null);
        screens.screenCustomize = customize;
        customize.content = Obj("Content", customize.transform).transform;
        customize.topMenu = Obj("Top Menu", customize.transform).transform;
        customize.labelCoins = Label(customize.topMenu, "Label Coins");
        Button(customize.topMenu, customize, "ButtonBack");
        Button(customize.topMenu, customize, "ButtonShop");
        customize.labelName = Label(customize.content, "Label Name");
        customize.labelDescription = Label(customize.content, "Label Description");
        customize.lockObject = Obj("Lock", customize.content, false);
        customize.bottomSkinsTransform = Obj("Skins", customize.content).transform;
        // Skin carousel with 200-unit horizontal cells and centring.
        customize.grid = Grid(customize.bottomSkinsTransform, "Skins", UIGrid.Arrangement.Horizontal, 200f, true);
        customize.gridTransform = customize.grid.transform;
        customize.centerOn = customize.grid.GetComponent<UICenterOnChild>();
        // Scaling on centre starts disabled, with a modifier of -3.
        customize.scaleOnCenter = customize.grid.gameObject.AddComponent<UIScaleOnCenter>();
        customize.scaleOnCenter.enabled = false;
        customize.scaleOnCenter.modifierVal = -3f;
        // The random skin's button sorts before the price-named ones.
        customize.buttonRandom = Obj("?", customize.gridTransform).transform;
        customize.randomSkin = Add<PlayerSkin>("Random Skin", customize.transform);
        // Id 999 lies outside the list skins' ids, and the random skin starts unlocked.
        customize.randomSkin.id = 999;
        customize.randomSkin.unlocked = true;

        // The skin button prefab has only a hidden lock child and is not filled.
        ButtonSkin skinButton = Prefab<ButtonSkin>("Skin Button");
        Obj("Lock", skinButton.transform, false);
        customize.buttonSkin = skinButton.transform;

        customize.buttons = Obj("Buttons", customize.content).transform;
        customize.buttonSelected = Label(customize.buttons, "Selected", "Selected").gameObject;
        customize.buttonSelect = Button(customize.buttons, customize, "ButtonSelect").gameObject;
        customize.buttonBuy = Button(customize.buttons, customize, "ButtonBuy").gameObject;
        customize.labelPrice = Label(customize.buttonBuy.transform, "Label Price");
        customize.buttonLike = Button(customize.buttons, customize, "ButtonLike").gameObject;
        customize.buttonRate = Button(customize.buttons, customize, "ButtonRate").gameObject;
        // The four action buttons start inactive; the game shows the ones that apply to the
        // centred skin.
        foreach (GameObject button in new[] { customize.buttonSelect, customize.buttonBuy, customize.buttonLike, customize.buttonRate })
        {
            button.SetActive(false);
        }
        // The buy popup starts hidden, with its mask beside the popup.
        customize.contentPopupStylist = Obj("Buy Popup", customize.transform, false).transform;
        customize.popup = Obj("Popup", customize.contentPopupStylist).transform;
        customize.labelPricePopup = Label(customize.popup, "Label Price");
        Button(customize.popup, customize, "ButtonConfirmBuy");
        Button(customize.popup, customize, "ButtonNo");
        customize.spriteBackgroundMask = Add<UISprite>("Mask", customize.contentPopupStylist);
        Fill(customize);
    }

    /// <summary>
    /// About, options, shop and daily rewards.
    /// </summary>
    static void BuildMenus(ScreenManager screens)
    {
        ScreenAbout about = Add<ScreenAbout>("About", null);
        screens.screenAbout = about;
        about.content = Obj("Content", about.transform).transform;
        foreach (string method in new[] { "ButtonBack", "ButtonMusic", "ButtonSound1", "ButtonSound2" })
        {
            Button(about.content, about, method);
        }
        Fill(about);

        ScreenOptions options = Add<ScreenOptions>("Options", null);
        screens.screenOptions = options;
        options.content = Obj("Content", options.transform).transform;
        // Each on/off label pair sits on its button: the "off" label is placed under the "on"
        // label's parent, which is the button.
        options.musicOn = Label(Button(options.content, options, "ButtonMusic").transform, "Music On", "Music: on").gameObject;
        options.musicOff = Label(options.musicOn.transform.parent, "Music Off", "Music: off").gameObject;
        options.soundOn = Label(Button(options.content, options, "ButtonSound").transform, "Sound On", "Sound: on").gameObject;
        options.soundOff = Label(options.soundOn.transform.parent, "Sound Off", "Sound: off").gameObject;
        options.labelLanguage = Label(Button(options.content, options, "ButtonLanguage").transform, "Label Language");
        Button(options.content, options, "ButtonRestore");
        Button(options.content, options, "ButtonBack");
        // This button sits on the options screen but calls ScreenMainMenu.ButtonTest, and it
        // starts inactive.
        options.buttonTest = Button(options.content, screens.screenMainMenu, "ButtonTest").gameObject;
        options.buttonTest.SetActive(false);
        Fill(options);

        ScreenShop shop = Add<ScreenShop>("Shop", null);
        screens.screenShop = shop;
        shop.content = Obj("Content", shop.transform).transform;
        shop.labelCoins = Label(shop.content, "Label Coins");
        shop.labelsQtys = new UILabel[4];
        // Five price labels for four coin packs: index 4 belongs to the remove-ads button.
        shop.labelsPrices = new UILabel[5];
        for (int i = 0; i < 4; i++)
        {
            // ButtonBuyCoins reads the pack number at index 11 of this name.
            Transform pack = Obj("Button Buy " + i, shop.content).transform;
            shop.labelsQtys[i] = Label(pack, "Label Coins");
            shop.labelsPrices[i] = Label(pack, "Label Price", "Buy");
            // The four pack buttons share one handler, so each is tapped by its pack's name, e.g.
            // "ScreenShop.ButtonBuyCoins Button Buy 2".
            Button(pack, shop, "ButtonBuyCoins");
        }
        shop.labelsPrices[4] = Label(Button(shop.content, shop, "ButtonRemoveAds").transform, "Label Price", "Remove ads");
        Button(shop.content, shop, "ButtonBack");
        Fill(shop);

        // The daily rewards screen starts inactive as a whole.
        ScreenDailyRewards rewards = Add<ScreenDailyRewards>("Daily Rewards", null, false);
        screens.screenDailyRewards = rewards;
        rewards.content = Obj("Content", rewards.transform).transform;
        rewards.transformPrizes = Many(5, i => Obj("Prize " + (i + 1), rewards.content).transform);
        rewards.transformPrizesUnlocked = Many(5, i => Label(rewards.content, "Collected " + (i + 1), "Collected").transform);
        rewards.labelsDays = Many(5, i => Label(rewards.transformPrizes[i], "Label Day"));
        // The ten value labels go first under the five prize slots, then under the five collected
        // labels: index 7 sits under transformPrizesUnlocked[2], "Collected 3".
        rewards.labelsRewardValues = Many(10, i => Label(i < 5 ? rewards.transformPrizes[i] : rewards.transformPrizesUnlocked[i - 5], "Label Value"));
        rewards.solutionsTopMenu = Obj("Solutions", rewards.transform).transform;
        rewards.labelSolutions = Label(rewards.solutionsTopMenu, "Label Solutions");
        Button(rewards.content, rewards, "ButtonCollect");
        Button(rewards.content, rewards, "Button2xReward");
        Fill(rewards);
    }

    static void BuildEvents(ScreenManager screens, EventManager eventManager)
    {
        ScreenEvents events = Add<ScreenEvents>("Events", null);
        screens.screenEvents = events;
        events.content = Obj("Content", events.transform).transform;
        events.topMenu = Obj("Top Menu", events.transform).transform;
        Button(events.topMenu, events, "ButtonBack");
        Button(events.topMenu, events, "ButtonLeaderboard");
        // Events carousel with 400-unit cells, alphabetic sorting and centring that starts
        // disabled.
        events.grid = Grid(events.content, "Events", UIGrid.Arrangement.Horizontal, 400f, true);
        events.grid.sorting = UIGrid.Sorting.Alphabetic;
        events.gridTransform = events.grid.transform;
        events.panelTransform = events.grid.transform.parent;
        events.centerOnChild = events.grid.GetComponent<UICenterOnChild>();
        events.centerOnChild.enabled = false;
        events.labelsEventName = new UILabel[3];
        // The name-label array exists before the buttons because each EventButton call writes one
        // of its elements through out.
        events.buttonsEvent = Many(3, i => EventButton(events, events.gridTransform, "Button Event " + (i + 1), out events.labelsEventName[i]));
        UILabel unused;
        // The unavailable-event button is a prefab under the inactive holder, and its name label
        // is not kept.
        events.buttonUnavailableEvent = EventButton(events, prefabs, "Unavailable Event", out unused);
        events.labelHighscore = Label(events.content, "Label Highscore");
        events.labelHighscoreTitle = Label(events.content, "Label Highscore Title", "Best");
        events.colorsHighscore = new[] { new Color(1f, 0.5f, 0f), new Color(0f, 0.6f, 1f), new Color(0.8f, 0f, 0.4f) };
        events.lockTransform = Label(events.content, "Lock", "Locked").transform;
        events.prizesTransform = Obj("Prizes", events.content).transform;
        Prizes(events.prizesTransform, out events.prizesContent, out events.labelsPrizeScores, out events.labelsPrizeCoinsValue);
        // Each "Won" label sits beside its prize content, under that slot's "Prize N" parent.
        events.prizesCompleted = Many(4, i => Label(events.prizesContent[i].parent, "Completed", "Won").gameObject);
        events.screenUnlockEvent = Obj("Unlock Event", events.transform, false);
        events.contentUnlockEvent = Obj("Content", events.screenUnlockEvent.transform).transform;
        events.labelsPriceOneEvent = Label(Button(events.contentUnlockEvent, events, "ButtonUnlockThisEvent").transform, "Label Price", "Unlock this event");
        events.labelsPriceAllEvents = Label(Button(events.contentUnlockEvent, events, "ButtonUnlockAllEvents").transform, "Label Price", "Unlock all events");
        Button(events.contentUnlockEvent, events, "ButtonNotNow");
        events.spritesSocial = Many(2, i => Obj("Social Icon " + i, events.topMenu));
        // The fade sprite is a root of its own and starts fully transparent.
        events.spriteFadeMinigame = Add<UISprite>("Minigame Fade", null);
        events.spriteFadeMinigame.alpha = 0f;
        // centeredObject and currentButton stay null for the game to set.
        Fill(events, "centeredObject", "currentButton");

        ScreenMinigame minigameScreen = Add<ScreenMinigame>("Minigame Screen", null);
        screens.screenMinigame = minigameScreen;
        minigameScreen.topMenu = Obj("Top Menu", minigameScreen.transform).transform;
        minigameScreen.labelScore = Label(minigameScreen.topMenu, "Label Score");
        minigameScreen.buttonBack = Button(minigameScreen.topMenu, minigameScreen, "ButtonBack");
        Fill(minigameScreen);

        ScreenMinigameContinue again = Add<ScreenMinigameContinue>("Minigame Continue", null);
        screens.screenMinigameContinue = again;
        again.content = Obj("Content", again.transform).transform;
        again.labelContinue = Label(again.content, "Label Continue");
        again.labelScore = Label(again.content, "Label Score");
        again.labelBest = Label(again.content, "Label Best");
        again.labelTime = Label(again.content, "Label Time");
        foreach (string method in new[] { "ButtonContinueCoins", "ButtonContinueVideo", "ButtonNoThanks" })
        {
            Button(again.content, again, method);
        }
        Fill(again);

        ScreenMinigameComplete complete = Add<ScreenMinigameComplete>("Minigame Complete", null);
        screens.screenMinigameComplete = complete;
        complete.content = Obj("Content", complete.transform).transform;
        complete.labelScore = Label(complete.content, "Label Score");
        complete.labelBestScore = Label(complete.content, "Label Best");
        complete.newRecordObject = Obj("New Record", complete.content);
        complete.labelNewRecord = Label(complete.newRecordObject.transform, "Label New Record");
        complete.earnedCoins = Obj("Earned Coins", complete.content).transform;
        complete.labelEarnedCoins = Label(complete.earnedCoins, "Label Earned Coins");
        // The complete screen uses the same four-slot prize layout as the events screen.
        Prizes(Obj("Prizes", complete.content).transform, out complete.prizesContent, out complete.labelsPrizeScores, out complete.labelsPrizeCoinsValue);
        complete.prizesCompleted = Many(4, i => Label(complete.prizesContent[i].parent, "Completed", "Won").transform);
        complete.spritesSocial = Many(2, i => Obj("Social Icon " + i, complete.content));
        complete.shareTransform = Obj("Share", complete.content).transform;
        Button(complete.shareTransform, complete, "ButtonShare");
        foreach (string method in new[] { "ButtonRestart", "ButtonMenu", "ButtonCustomize", "ButtonLeaderboard" })
        {
            Button(complete.content, complete, method);
        }
        Fill(complete);

        // Minigames come last; they only need the event manager.
        BuildMinigames(eventManager);
    }

    /// <summary>
    /// ScreenEvents reads the time labels of an event button through this child path.
    /// </summary>
    static Transform EventButton(ScreenEvents events, Transform parent, string name, out UILabel labelName)
    {
        // The chain is event object, then a UIButton object named "Button", then "Button Content"
        // holding the name label and the "Time Remaining" pair.
        Transform button = Obj(name, parent).transform;
        // Every event's UIButton is named "Button", so Show names it by its parent, e.g.
        // "ScreenEvents.ButtonEvent Button Event 2".
        Transform content = Obj("Button Content", Button(button, events, "ButtonEvent", "Button").transform).transform;
        labelName = Label(content, "Label Name");
        Transform time = Obj("Time Remaining", content).transform;
        Label(time, "Label Title");
        Label(time, "Label Time");
        return button;
    }

    /// <summary>
    /// Four prize slots, each under a parent of its own: two coin prizes, the event's skin, and the
    /// coins that replace the skin once it is owned.
    /// </summary>
    static void Prizes(Transform parent, out Transform[] contents, out UILabel[] scores, out UILabel[] coins)
    {
        // Each slot is a content object inside its own "Prize N" parent; only the third, index 2,
        // is the skin slot.
        contents = Many(4, i => Obj(i == 2 ? "Prize Skin" : "Prize Coins", Obj("Prize " + (i + 1), parent).transform).transform);
        // C# does not allow out parameters inside a lambda, so the array is copied to a local for
        // the two Many calls.
        Transform[] slots = contents;
        scores = Many(4, i => Label(slots[i], "Label Score"));
        // Coin labels exist only in the first two slots.
        coins = Many(2, i => Label(slots[i], "Label Coins"));
    }

    static void BuildMinigames(EventManager eventManager)
    {
        Color[] colors = { new Color(1f, 0.6f, 0.2f), new Color(0.2f, 0.6f, 1f), new Color(0.8f, 0.2f, 0.5f) };
        // rise goes from 0 to 1 over time 0 to 1, leaving with slope 2 and arriving flat; hop
        // peaks at 1 at time 0.5 and returns to 0, with slopes 4 and -4 at its ends.
        AnimationCurve rise = new AnimationCurve(new Keyframe(0f, 0f, 0f, 2f), new Keyframe(1f, 1f, 0f, 0f));
        AnimationCurve hop = new AnimationCurve(new Keyframe(0f, 0f, 0f, 4f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f, -4f, 0f));

        // Minigame 1's prize scores are 100, 250 and 400; minigames 2 and 3 use 10, 25 and 40.
        Minigame1 launch = Minigame<Minigame1>(1, colors, new[] { 100, 250, 400 });
        launch.player = Obj("Player", launch.transform).transform;
        launch.flag = Prefab<UISprite>("Flag").transform;
        launch.lanesParent = Obj("Lanes", launch.transform).transform;
        launch.lanes = Many(5, i =>
        {
            // Five lane labels read 10, 50, 100, 50, 10, stacked 80 units apart from y 40: lane 1
            // at 40, lane 5 at 360.
            Transform lane = Label(launch.lanesParent, "Lane " + (i + 1), new[] { "10", "50", "100", "50", "10" }[i]).transform;
            lane.localPosition = new Vector3(0f, 40f + 80f * i, 0f);
            return lane;
        });
        launch.maxDistance = 400;
        launch.multiplierMovementSpeed = 10f;
        launch.incrementLaunchPower = 1f;
        launch.movementCurve = rise;
        launch.labelRemainingAttemps = Label(launch.transform, "Label Attempts");
        launch.labelTutorial = Label(launch.transform, "Label Tutorial");
        launch.spriteCoins = Prefab<UISprite>("Coin 1");
        Fill(launch);
        // Minigame 1 starts active in the scene: its Start hides it after the first frame.
        launch.gameObject.SetActive(true);

        Minigame2 trampoline = Minigame<Minigame2>(2, colors, new[] { 10, 25, 40 });
        trampoline.player = Obj("Player", trampoline.transform).transform;
        trampoline.trampoline = Obj("Trampoline", trampoline.transform).transform;
        trampoline.labelTooEarly = Label(trampoline.transform, "Label Too Early");
        trampoline.labelTutorial = Label(trampoline.transform, "Label Tutorial");
        trampoline.spriteCoins = Prefab<UISprite>("Coin 2");
        trampoline.curveFirstJump = hop;
        trampoline.curve = hop;
        // playerSkin stays null for the game to set.
        Fill(trampoline, "playerSkin");

        Minigame3 enemies = Minigame<Minigame3>(3, colors, new[] { 10, 25, 40 });
        // The player objects are named "Player", the name Commands.Show looks for.
        enemies.player = Obj("Player", enemies.transform).transform;
        enemies.panelEnemies = Obj("Enemies", enemies.transform).transform;
        // The enemy prefab is named "Enemy", so its copies match Show's name prefix for enemies.
        enemies.enemy = Prefab<UISprite>("Enemy").transform;
        enemies.startEnemySpawnInterval = 1.5f;
        enemies.startEnemyMoveInterval = 1f;
        enemies.startEnemyMoveTime = 0.3f;
        enemies.enemyMoveDistance = 50;
        enemies.playerMoveTime = 0.15f;
        enemies.playerMoveDistance = 40;
        enemies.curvePlayerMove = hop;
        enemies.maskTutorial = Obj("Tutorial Mask", enemies.transform, false);
        enemies.labelTutorial = Label(enemies.transform, "Label Tutorial");
        enemies.spriteCoins = Prefab<UISprite>("Coin 3");
        Fill(enemies, "playerSkin");

        eventManager.minigame1 = launch;
        eventManager.minigame2 = trampoline;
        eventManager.minigame3 = enemies;
        // The list is in id order.
        eventManager.minigames = new Minigame[] { launch, trampoline, enemies };
    }

    static T Minigame<T>(int id, Color[] colors, int[] prizeScores) where T : Minigame
    {
        // Each minigame is an inactive root named "Minigame " plus its id; the id picks its
        // colours from colors[id - 1], so ids start at 1.
        T minigame = Add<T>("Minigame " + id, null, false);
        minigame.id = id;
        minigame.prizeScores = prizeScores;
        minigame.colorBackgroundTopMenu = colors[id - 1];
        minigame.colorBackgroundHeightTopMenu = Shade(colors[id - 1], 0.8f);
        minigame.colorPressed = Shade(colors[id - 1], 0.6f);
        // The share picture starts hidden inside its minigame.
        MinigameShare share = Add<MinigameShare>("Share Picture", minigame.transform, false);
        share.labelScore = Label(share.transform, "Label Score");
        share.player = Obj("Player", share.transform).transform;
        minigame.minigameShare = share;
        return minigame;
    }

    static void BuildPopups(ScreenManager screens)
    {
        PopupDalrimex dalrimex = Add<PopupDalrimex>("Popup", null);
        // The popup's content starts hidden; ButtonYes and ButtonOk each get two buttons, one in
        // the main rows and one in the rate row.
        dalrimex.content = Obj("Content", dalrimex.transform, false).transform;
        dalrimex.popup = Obj("Popup", dalrimex.content).transform;
        dalrimex.labelMessage = Label(dalrimex.popup, "Label Message");
        dalrimex.spriteBackgroundMask = Add<UISprite>("Mask", dalrimex.content);
        dalrimex.buttonsYesNo = Obj("Yes No", dalrimex.popup);
        Button(dalrimex.buttonsYesNo.transform, dalrimex, "ButtonYes");
        Button(dalrimex.buttonsYesNo.transform, dalrimex, "ButtonNo");
        dalrimex.buttonOk = Button(dalrimex.popup, dalrimex, "ButtonOk").gameObject;
        dalrimex.buttonsRate = Obj("Rate", dalrimex.popup);
        Button(dalrimex.buttonsRate.transform, dalrimex, "ButtonYes", "Rate");
        // Show names these as "PopupDalrimex.ButtonOk Later", while the first ok button, named
        // after its method, becomes "PopupDalrimex.ButtonOk Popup".
        Button(dalrimex.buttonsRate.transform, dalrimex, "ButtonOk", "Later");
        Fill(dalrimex);

        PopupBankManager bank = Add<PopupBankManager>("Bank Popup", null);
        // The bank popup also starts with its content hidden; buy and no sit in one row, ok and
        // claim directly on the popup.
        bank.content = Obj("Content", bank.transform, false).transform;
        bank.popup = Obj("Popup", bank.content).transform;
        bank.labelMessage = Label(bank.popup, "Label Message");
        bank.spriteBackgroundMask = Add<UISprite>("Mask", bank.content);
        bank.buttonsBuy = Obj("Buy", bank.popup);
        Button(bank.buttonsBuy.transform, bank, "ButtonBuy");
        Button(bank.buttonsBuy.transform, bank, "ButtonNo");
        bank.buttonOk = Button(bank.popup, bank, "ButtonOk").gameObject;
        bank.buttonClaim = Button(bank.popup, bank, "ButtonClaim").gameObject;
        Fill(bank);

        ScreenPopup popup = Add<ScreenPopup>("Loading Popup", null);
        // The loading popup holds both the loading label and the skin-unlocked notice with its ok
        // button.
        popup.content = Obj("Content", popup.transform, false).transform;
        popup.popup = Obj("Popup", popup.content).transform;
        popup.spriteBackgroundMask = Add<UISprite>("Mask", popup.content);
        popup.loading = Label(popup.popup, "Label Loading", "Loading...").gameObject;
        popup.skinNotification = Obj("Skin", popup.popup);
        Label(popup.skinNotification.transform, "Label Unlocked", "New skin unlocked!");
        popup.labelSkinName = Label(popup.skinNotification.transform, "Label Skin Name");
        Button(popup.skinNotification.transform, popup, "ButtonOk");
        Fill(popup);

        // The screenshot content is an inactive root with a board of its own, separate from the
        // game screen's board.
        ScreenshotContent screenshot = Add<ScreenshotContent>("Screenshot", null, false);
        screens.screenshotContent = screenshot;
        screenshot.stageParent = Obj("Board", screenshot.transform).transform;
        screenshot.stageParentPosition = Obj("Pieces", screenshot.stageParent).transform;
        screenshot.code = Obj("Code", screenshot.transform);
        screenshot.labelCode = Label(screenshot.code.transform, "Label Code");
        screenshot.labelStage = Label(screenshot.transform, "Label Stage");
        Fill(screenshot);
    }
}
