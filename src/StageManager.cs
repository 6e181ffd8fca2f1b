/*
 * Builds and themes the puzzle grid on screen. LoadStage copies a Stage into a fresh working
 * Stage, pools out prefabs cell by cell and places them around the center of stageParentPosition.
 * It then applies the active theme through each cell's ThemeSelector and can start the entry
 * animation. Start must run before any load, because it computes the cell pitch that every
 * position depends on. GameManager and ScreenManager share this state: the working stage, its
 * players and the per-cell floor info. Theme switching reuses the same per-cell selectors to swap
 * every piece between the normal look and the other theme, and to tween the background color.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public partial class StageManager : MonoBehaviour
{
    public Color normalBackgroundColor;
    public Color nightBackgroundColor;
    public Color halloweenBackgroundColor;
    public Color christmasBackgroundColor;
    /// <summary>
    /// Filled in Awake from the color that matches currentTheme; for Themes.Normal it keeps
    /// whatever value it already had.
    /// </summary>
    [HideInInspector] public Color otherBackgroundColor;

    public ParticleSystem particleSnow;
    public UISprite spriteBackgroundScreenshot;
    public UISprite spriteBackground;
    /// <summary>
    /// Together these give the cell pitch: 128 + 9 = 137 units between neighbouring cell centers.
    /// </summary>
    private int spaceBetween = 9, spriteSize = 128;
    /// <summary>
    /// currentStageOriginal is the stage passed to LoadStage and is only read from; currentStage is
    /// the working copy whose cell values change during play.
    /// </summary>
    public Stage currentStageOriginal, currentStage;
    public Transform stageParent, stageParentPosition;
    /// <summary>
    /// Portals spawned by the current load, in row-major order; LoadStage pairs the first two with
    /// each other.
    /// </summary>
    private List<Portal> portals;
    public List<Stage> stagesList = new List<Stage>();
    public Transform[] backgroundSides;
    public List<PlayerSkin> playerSkins;
    public PlayerSkin currentPlayerSkin;

    private static StageManager instance;
    public Color floorColor;
    public float particleStartSpeed, particleStartSize;

    public enum Themes {Night, Halloween, Christmas, Normal};
    public Themes currentTheme;
    int startPositionY;
    public int spriteSizeWithSpace;
    /// <summary>
    /// Id handed to the next spawned player; reset to 1 on each load, so players are numbered 1, 2,
    /// … in row-major order.
    /// </summary>
    int indexPlayerId;
    /// <summary>
    /// Counts reloads of the stage that is already current; the help prompt is triggered when it
    /// reaches 6.
    /// </summary>
    public int qtyRestart;

    /// <summary>
    /// Every transform placed by AddChildToStageParent during the current load.
    /// </summary>
    public List<Transform> stagePieces;

    /// <summary>
    /// When true, every themed piece uses its other-theme look and the background uses
    /// otherBackgroundColor; when false, the normal ones.
    /// </summary>
    public bool otherThemeActive;
    bool changing;
    /// <summary>
    /// Lazy singleton: falls back to a scene search when Awake has not yet assigned the field.
    /// </summary>
    public static StageManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof (StageManager)) as StageManager;
            }

            return instance;
        }
    }
		
    void Awake()
    {
        // Only Christmas turns on the snow particles here; ChangeTheme later plays or stops them.
        switch (currentTheme)
        {
            case Themes.Night:
                otherBackgroundColor = nightBackgroundColor;
                break;
            case Themes.Halloween:
                otherBackgroundColor = halloweenBackgroundColor;
                break;
            case Themes.Christmas:
                particleSnow.gameObject.SetActive(true);
                otherBackgroundColor = christmasBackgroundColor;
                break;
            default:
                break;
        }
        particleStartSpeed = 0.15f;
        particleStartSize = 0.15f;
        instance = this;
    }

    void Start()
    {
        // Indexes come from StoreManager's skin constants (31–37), so playerSkins needs at least
        // 38 entries here, and at least 52 for the event skins below. Achievement flags are set
        // before the customize screen is built; prices are zeroed after it.
        playerSkins[StoreManager.skinRandomLevels].achievementSkin = true;
        playerSkins[StoreManager.skinAbout].achievementSkin = true;
        playerSkins[StoreManager.skinBuySkins].achievementSkin = true;
        playerSkins[StoreManager.skinCompletedGame].achievementSkin = true;
        playerSkins[StoreManager.skinCreateWorkshop].achievementSkin = true;
        playerSkins[StoreManager.skinLike].achievementSkin = true;
        playerSkins[StoreManager.skinRate].achievementSkin = true;
        ScreenManager.Instance.screenCustomize.CreateScreen();
        playerSkins[StoreManager.skinRandomLevels].price = 0;
        playerSkins[StoreManager.skinAbout].price = 0;
        playerSkins[StoreManager.skinBuySkins].price = 0;
        playerSkins[StoreManager.skinCompletedGame].price = 0;
        playerSkins[StoreManager.skinCreateWorkshop].price = 0;
        playerSkins[StoreManager.skinLike].price = 0;
        playerSkins[StoreManager.skinRate].price = 0;
        // Event skins cost nothing; they are unlocked through StoreManager.UnlockEventSkin instead
        // of being bought.
        foreach (var item in StoreManager.skinsEvents)
        {
            playerSkins[item].price = 0;
        }
        // 128 + 9 = 137. LoadStage computes every offset from this, so it is zero until Start has
        // run.
        spriteSizeWithSpace = spriteSize + spaceBetween;
    }

    /// <summary>
    /// Alpha is 0, so the load overlay starts fully transparent in the current background color.
    /// </summary>
    public void SetLoadStageSpriteColor()
    {
        if (otherThemeActive)
        {
            ScreenManager.Instance.spriteLoadStage.color = new Color(otherBackgroundColor.r, otherBackgroundColor.g, otherBackgroundColor.b, 0f);
        }
        else
        {
            ScreenManager.Instance.spriteLoadStage.color = new Color(normalBackgroundColor.r, normalBackgroundColor.g, normalBackgroundColor.b, 0f);
        }
    }

    /// <summary>
    /// Rebuilds the whole grid for a stage. Old players are killed and pooled pieces recycled, then
    /// the working stage is loaded. Each cell spawns its prefabs at a position centered on the
    /// parent, the parent is scaled to fit the screen, portals are linked and the theme is applied.
    /// setTitle controls the ingame title update; animate controls whether AnimateStage runs
    /// immediately.
    /// </summary>
    public void LoadStage(Stage stage, bool setTitle = true, bool animate = true)
    {
        GameManager.Instance.checkMove = false;
        if (currentStage != null)
        {
            //destroys all players of last stage to avoid bugs
            for (int i = 0; i < currentStage.players.Count; i++)
            {
                currentStage.players[i].KillPlayer();
            }
            currentStage.players = new List<Player>();
            // A different id is logged as a new screen view; the same id counts as a restart.
            if (currentStage.id != stage.id)
            {
                ScreenManager.Instance.googleAnalytics.LogScreen("Stage-" + stage.id);
            }
			else
			{
				qtyRestart++;
				// Exact comparison, so the prompt fires once, on the sixth counted restart, not on
				// later ones.
				if (qtyRestart == 6)
				{
					ScreenManager.Instance.screenIngame.AskForHelp();
				}
			}
        }
        // Reset before the grid loop, so SetPlayer numbers players from 1 again.
        indexPlayerId = 1;
        RecycleAll();
        stagePieces = new List<Transform>();
        portals = new List<Portal>();
        currentStageOriginal = stage;
        currentStage = new Stage();
        // The working copy gets its dimensions, solution and magnet flag from the source; its cell
        // info is filled in the loop below.
        currentStage.Load(stage.id, stage.width, stage.height, currentStageOriginal, stage.solution, stage.haveMagnet);
        currentStage.players = new List<Player>();
        SaveManager.Instance.SetPlayedStage();
        // Skin value 999 means a random pick from the unlocked skins, drawn again on every load.
        if (SaveManager.Instance.Skin == 999)
        {
            currentPlayerSkin = playerSkins[SaveManager.Instance.unlockedSkins[Random.Range(0, SaveManager.Instance.unlockedSkins.Count)]];
        }
        // Rows first, columns second, matching the [i, j] = [row, column] indexing of the grid
        // loop.
        GameManager.Instance.playerIdInStageFloors = new int[stage.height, stage.width];

        ScreenManager.Instance.labelStageId.text = currentStage.id.ToString();
        if(setTitle)
        {
            ScreenManager.Instance.screenIngame.SetTitle();
        }
        GameManager.Instance.currentStage = currentStage;
        GameManager.Instance.qtyEmptyFloorStepped = 0;
        GameManager.Instance.currentStage.haveMagnet = currentStage.haveMagnet;

        //get the likes / dislikes to check if already voted
        if (GameManager.Instance.currentStageType == GameManager.StageType.My)
        {
            InternetChecker.Instance.CheckInternetAndExecuteOnServer("GetLikesDislikes", new string[] { currentStage.id.ToString() }, false);
        }
        
        Vector2 startPosition = new Vector2();
        int rowStartX;
        // Even widths put the center between two cells, odd widths on a cell. With pitch 137 and
        // integer division, width 4 gives -68 - 137 = -205, so columns sit at -205, -68, 69, 206.
        // Width 5 gives -137 * 2 = -274, so columns sit at -274 … 274.
        if (currentStage.width % 2 == 0)
        {
            startPosition.x = ((-spriteSizeWithSpace) / 2) - (spriteSizeWithSpace * ((currentStage.width / 2) - 1));
            rowStartX = (int)startPosition.x;
        }
        else
        {
            startPosition.x = -spriteSizeWithSpace * (currentStage.width / 2);
            rowStartX = (int)startPosition.x;
        }

        // Same centering vertically, from the top row down. Height 4 gives 68 + 137 = 205, so rows
        // sit at 205, 68, -69, -206; height 3 gives rows at 137, 0, -137.
        if (currentStage.height % 2 == 0)
        {
            startPosition.y = ((spriteSizeWithSpace) / 2) + (spriteSizeWithSpace * ((currentStage.height / 2) - 1));
            startPositionY = (int)startPosition.y;
        }
        else
        {
            startPosition.y = spriteSizeWithSpace * (currentStage.height / 2);
            startPositionY = (int)startPosition.y;
        }

        float scale;

        // Wide or square grids fit by width and are corrected for screen aspect: a 5x5 grid on a
        // 1.77777 screen gives 2.6 / 5 * 1 * 0.9 = 0.468. Tall grids fit by height: 4 wide by 6
        // tall gives 3 / 6 = 0.5.
        if (currentStage.width >= currentStage.height)
        {
            scale = 2.6f / currentStage.width;
            scale *= 1.77777f / ScreenManager.Instance.screenAspect;
            scale *= 0.9f;
        }
        else
        {
            scale = 3f / currentStage.height;
        }
        stageParent.localScale = new Vector3(scale, scale, scale);

        // Restarts from the top row; startPosition.y was set above, but this keeps the row cursor
        // tied to the stored integer value.
        startPosition.y = startPositionY;
        for (int i = 0; i < currentStage.height; i++)
        {
            for (int j = 0; j < currentStage.width; j++)
            {
                // The source value is copied into a fresh StageFloorInfo, so the source stage's
                // cells are not touched.
                string value = currentStageOriginal.stageFloorsInfo[i, j].value;

                currentStage.stageFloorsInfo[i, j] = new StageFloorInfo();
                currentStage.stageFloorsInfo[i, j].value = value;

                currentStage.positions[i, j] = startPosition;
                
                // Player cells and barrier cells are walkable floors too, so they get a
                // stepped-floor marker and a floor tile under whatever else is placed there.
                if (value == "E" || value == "PN" || value == "PI" || value == "BH" || value == "BV")
                {
                    currentStage.steppedFloors[i, j] = SetSteppedFloor(startPosition);
                    Transform floor = PrefabManager.Instance.floor.Spawn();
                    if (otherThemeActive)
                    {
                        floor.GetComponent<ThemeSelector>().ApplyHalloweenTheme();
                    }
                    else
                    {
                        floor.GetComponent<ThemeSelector>().ApplyNormalTheme();
                    }

                    // For barrier cells this selector is replaced below by the barrier's own one,
                    // so theme changes then reach the barrier rather than its floor tile.
                    currentStage.stageFloorsInfo[i, j].themeSelector = floor.GetComponent<ThemeSelector>();
                    AddChildToStageParent (floor, startPosition);
                }

                if (value == "PN")
                {
                    SetPlayer(startPosition, Player.Type.Normal, i, j);
                }
                else if (value == "PI")
                {
                    SetPlayer(startPosition, Player.Type.ReceivedControllerInverted, i, j);
                }
                else if (value == "B")
                {
                    Transform block = PrefabManager.Instance.block.Spawn();
                    currentStage.stageFloorsInfo[i, j].themeSelector = block.GetComponent<ThemeSelector>();
                    AddChildToStageParent(block, startPosition);
                }
                else if (value == "DD")
                {
                    Transform dirDown = PrefabManager.Instance.dirDown.Spawn();
                    currentStage.stageFloorsInfo[i, j].themeSelector = dirDown.GetComponent<ThemeSelector>();
                    AddChildToStageParent(dirDown, startPosition);
                }
                else if (value == "DL")
                {
                    Transform dirLeft = PrefabManager.Instance.dirLeft.Spawn();
                    currentStage.stageFloorsInfo[i, j].themeSelector = dirLeft.GetComponent<ThemeSelector>();
                    AddChildToStageParent(dirLeft, startPosition);
                }
                else if (value == "DU")
                {
                    Transform dirUp = PrefabManager.Instance.dirUp.Spawn();
                    currentStage.stageFloorsInfo[i, j].themeSelector = dirUp.GetComponent<ThemeSelector>();
                    AddChildToStageParent(dirUp, startPosition);
                }
                else if (value == "DR")
                {
                    Transform dirRight = PrefabManager.Instance.dirRight.Spawn();
                    currentStage.stageFloorsInfo[i, j].themeSelector = dirRight.GetComponent<ThemeSelector>();
                    AddChildToStageParent(dirRight, startPosition);
                }
                else if (value == "P")
                {
                    SetPortal(startPosition, i, j);
                }
                else if (value == "BH")
                {
                    Transform barrier = PrefabManager.Instance.axisBarrier.Spawn();
                    // The same barrier prefab serves both orientations: 0 degrees for horizontal
                    // cells, 90 for vertical ones.
                    barrier.localEulerAngles = new Vector3(0, 0, 0);
                    currentStage.stageFloorsInfo[i, j].themeSelector = barrier.GetComponent<ThemeSelector>();
                    AddChildToStageParent(barrier, startPosition);
                }
                else if (value == "BV")
                {
                    Transform barrier = PrefabManager.Instance.axisBarrier.Spawn();
                    barrier.localEulerAngles = new Vector3(0, 0, 90);
                    currentStage.stageFloorsInfo[i, j].themeSelector = barrier.GetComponent<ThemeSelector>();
                    AddChildToStageParent(barrier, startPosition);
                }
                else if (value == "M")
                {
                    Transform magnet = PrefabManager.Instance.magnet.Spawn();
                    currentStage.stageFloorsInfo[i, j].themeSelector = magnet.GetComponent<ThemeSelector>();
                    AddChildToStageParent(magnet, startPosition);
                }

                // The player is tracked through SetPlayerInFloor, so its start cell is stored as
                // plain floor, "E".
                if (value == "PN" || value == "PI")
                {
                    value = "E";
                }

                currentStage.stageFloorsInfo[i, j].value = value;

                startPosition.x = startPosition.x + spriteSizeWithSpace;
            }

            startPosition.x = rowStartX;
            startPosition.y = startPosition.y - spriteSizeWithSpace;
        }
		
        // Linking assumes a stage with portals holds a pair; each portal then points at the other
        // one.
        if (portals.Count > 0)
        {
            portals[0].otherPortal = portals[1];
            portals[1].otherPortal = portals[0];
        }
        // Applies the theme to every piece, including the floors that were themed individually at
        // spawn.
        ChangeTheme();
        if(animate)
        {
            AnimateStage();
        }

        GameManager.Instance.StartIdle();
    }

    /// <summary>
    /// Coroutine for loads behind the load overlay. It loads without animating, waits a frame plus
    /// 0.1 s, fades the overlay out over 0.3 s and starts AnimateStage 0.35 s later. When
    /// openIngame is true, ScreenManager.Animating is held true until OpenScreenIngame runs 0.9 s
    /// later.
    /// </summary>
    public IEnumerator LoadStageDelay(Stage stage, bool openIngame = true)
    {
        if (openIngame)
        {
            ScreenManager.Instance.Animating = true;
        }
        yield return new WaitForSeconds(0.25f);
        Instance.LoadStage(stage, true, false);
        yield return new WaitForEndOfFrame();
        yield return new WaitForSeconds(0.1f);
        ScreenManager.Instance.spriteLoadStage.DOFade(0.0f, 0.3f);
        // Invoke looks methods up by name, so renaming AnimateStage or OpenScreenIngame breaks
        // these calls without a compile error.
        Invoke("AnimateStage", 0.35f);
        ScreenManager.Instance.screenIngame.ResetScreen();
        if (openIngame)
        {
            Invoke("OpenScreenIngame", 0.9f);
        }

    }

    void OpenScreenIngame()
    {
        ScreenManager.Instance.Show(ScreenManager.Instance.screenIngame);
        // Releases the Animating flag set at the start of LoadStageDelay.
        ScreenManager.Instance.Animating = false;
    }
    void RecycleAll()
    {
        PrefabManager.Instance.RecyclePrefabs();
    }
    /// <summary>
    /// type is compared with Player.Type constants as an int. Pooled players may still hold a skin
    /// from an earlier use. A different skin is recycled and the current one is spawned under the
    /// player's panel; the same skin is reused as is.
    /// </summary>
    void SetPlayer(Vector2 pos, int type, int indexVertical, int indexHorizontal)
    {
        Player player;
        if (type == Player.Type.Normal)
        {
            player = PrefabManager.Instance.player.Spawn().GetComponent<Player>();
        }
        else
        {
            player = PrefabManager.Instance.playerInverted.Spawn().GetComponent<Player>();
            // Inverted players scale their particles by the stage scale set earlier in LoadStage.
            player.SetParticleSize(stageParent.localScale.x);
        }
        //set player skin
        Transform playerSkinT = Instance.currentPlayerSkin.cachedTransform;

        if (player.playerSkin != null)
        {
            if (player.playerSkin.id != Instance.currentPlayerSkin.id)
            {
                player.playerSkin.transform.Recycle();
                playerSkinT = Instance.currentPlayerSkin.transform.Spawn(player.panel);
            }
            else
            {
                playerSkinT = player.playerSkin.cachedTransform;
            }
        }
        else
        {
            playerSkinT = Instance.currentPlayerSkin.transform.Spawn(player.panel);
        }

        playerSkinT.localScale = Vector3.one;
        playerSkinT.gameObject.SetActive(true);
        player.playerSkin = playerSkinT.GetComponent<PlayerSkin>();
        player.Initialize(type, indexVertical, indexHorizontal, indexPlayerId);
        AddChildToStageParent(player.cachedTransform, pos);
        currentStage.players.Add(player);
        // The stepped marker was added at zero scale; the start cell shows it at full size at
        // once.
        currentStage.steppedFloors[indexVertical, indexHorizontal].cachedTransform.localScale = Vector3.one;
        currentStage.stageFloorsInfo[indexVertical, indexHorizontal].SetPlayerInFloor(player);
        // Next player on this load gets the following id.
        indexPlayerId++;
    }

    SteppedFloor SetSteppedFloor(Vector2 pos)
    {
        SteppedFloor steppedFloor = PrefabManager.Instance.steppedFloor.Spawn().GetComponent<SteppedFloor>();
        steppedFloor.Initialize(pos);
        AddChildToStageParent(steppedFloor.cachedTransform, pos);
        return steppedFloor;
    }

    /// <summary>
    /// Registers the portal in both the per-cell grid and the list that LoadStage uses to pair
    /// portals.
    /// </summary>
    void SetPortal(Vector2 pos, int indexVertical, int indexHorizontal)
    {
        Portal portal = PrefabManager.Instance.portal.Spawn().GetComponent<Portal>();
        currentStage.stageFloorsInfo[indexVertical, indexHorizontal].themeSelector = portal.GetComponent<ThemeSelector>();
        portal.Initialize(indexVertical, indexHorizontal);
        currentStage.portals[indexVertical, indexHorizontal] = portal;
        portals.Add(portal);
        AddChildToStageParent(portal.cachedTransform, pos);
    }

    void AddChildToStageParent(Transform t, Vector2 pos)
    {
        t.parent = stageParentPosition;
        // Pieces start at zero scale and stay invisible until something scales them up, such as
        // AnimateStage.
        t.localScale = Vector3.zero;
        t.localPosition = pos;
        stagePieces.Add(t);
    }

    /// <summary>
    /// Loads the stage typed into the active input field. Empty input counts as 0. The id is
    /// clamped to 1…stagesList.Count and used 1-based: "0" loads stagesList[0]; "999" with 120
    /// stages loads stagesList[119].
    /// </summary>
    public void InputSelectStage()
    {
        int stageId = 0;
        if (UIInput.current.value != string.Empty)
        {
            stageId = int.Parse(UIInput.current.value);
        }
        if (stageId < 1)
        {
            stageId = 1;
        }
        else if (stageId > stagesList.Count)
        {
            stageId = stagesList.Count;
        }
        LoadStage(stagesList[stageId - 1]);
        ScreenManager.Instance.stageIndex = stageId - 1;
    }

    /// <summary>
    /// Only cells with a ThemeSelector are switched; cells that spawned nothing are skipped.
    /// ApplyHalloweenTheme serves as the other-theme look whatever currentTheme is.
    /// </summary>
    public void ChangeTheme()
    {
        for (int i = 0; i < currentStage.height; i++)
        {
            for (int j = 0; j < currentStage.width; j++)
            {
                if (currentStage.stageFloorsInfo[i, j].themeSelector != null)
                {
                    if (otherThemeActive == false)
                    {
                        currentStage.stageFloorsInfo[i, j].themeSelector.ApplyNormalTheme();
                    }
                    else
                    {
                        currentStage.stageFloorsInfo[i, j].themeSelector.ApplyHalloweenTheme();
                    }
                }
            }
        }
        if (otherThemeActive == false)
        {
            if (currentTheme == Themes.Christmas)
            {
                particleSnow.Clear();
                particleSnow.Stop();
            }
            // Tweens the background to the normal color over 0.15 s instead of setting it at once.
            DOTween.To(() => spriteBackground.color, x => spriteBackground.color = x, normalBackgroundColor, 0.15f);
        }
        else
        {
            if (currentTheme == Themes.Christmas)
            {
                particleSnow.Play();
            }
            DOTween.To(() => spriteBackground.color, x => spriteBackground.color = x, otherBackgroundColor, 0.15f);
        }

        ScreenManager.Instance.screenIngame.MakeThemeChanges();
    }

    /// <summary>
    /// Stops and clears snow only for the Christmas theme; other themes never enabled it.
    /// </summary>
    public void ClearSnowPartile()
    {
        if (currentTheme == Themes.Christmas)
        {
            particleSnow.Clear();
            particleSnow.Stop();
        }
    }

    //changes the background of the stageselect
    public void ChangeBackgroundTheme()
    {
        if (otherThemeActive == false )
        {
            // Set at once, without the tween used by ChangeTheme.
            spriteBackgroundScreenshot.color = normalBackgroundColor;
        }
        else
        {
            spriteBackgroundScreenshot.color = otherBackgroundColor;
        }
    }
}
