/*
 * Coordinates the game's UI screens for the scene. Awake picks the localization language, starts
 * DOTween and records the screen aspect. Start then either fades out the loading widget and opens
 * the main menu after a short delay, or, in test mode, goes straight to the in-game screen. Open
 * screens are kept as a stack in openScreens: Show replaces the whole stack, ShowUpon pushes onto
 * it, and each Hide makes the new top element current. Escape presses go to the current screen's
 * Back unless an ad SDK handles them first, and other classes reach the manager through the lazily
 * resolved Instance.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ScreenManager : MonoBehaviour
{
    public UILabel labelStageId;
    public IScreen currentScreen;
    public IScreen lastScreen;
    public List<IScreen> openScreens = new List<IScreen>();
    public ScreenIngame screenIngame;
    public ScreenMainMenu screenMainMenu;
    public ScreenChapterSelect screenChapterSelect;
    public ScreenStageSelect screenStageSelect;
    public ScreenLevelComplete screenLevelComplete;
    public ScreenWorkshop screenWorkshop;
    public ScreenCustomize screenCustomize;
    public ScreenAbout screenAbout;
    public ScreenOptions screenOptions;
    public ScreenShop screenShop;
    public ScreenMinigameContinue screenMinigameContinue;
    public ScreenMinigameComplete screenMinigameComplete;
    public ScreenEvents screenEvents;
    public ScreenMinigame screenMinigame;
    public ScreenDailyRewards screenDailyRewards;
    public ScreenshotContent screenshotContent;

    public GameObject gameScreenGameObj;
    public UIWidget widgetLoading;
    public UISprite spriteLoadStage;
    public GameObject textureLogo;

    public AnimationCurve animationCurveMovement;

    /// <summary>
    /// Counter behind Animating. Every true assignment must be matched by a false one, or Animating
    /// stays true for good.
    /// </summary>
    public int qtyAnimations;
    public float screenAspect;

    public GoogleAnalyticsV4 googleAnalytics;

    /// <summary>
    /// Set in Awake, but the getter below can fill it earlier with FindObjectOfType if another
    /// object asks before this Awake has run.
    /// </summary>
    private static ScreenManager instance;
    public static ScreenManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = GameObject.FindObjectOfType<ScreenManager>();
            }
            return instance;
        }
    }

    public int stageIndex;

    /// <summary>
    /// Works as a counter, not a flag. Setting true twice and then false once leaves qtyAnimations
    /// at 1, so Animating still reads true.
    /// </summary>
    public bool Animating
    {
        get
        {
            return qtyAnimations > 0;
        }
        set
        {
            if (value)
            {
                qtyAnimations++;
            }
            else
            {
                qtyAnimations--;
            }
        }
    }

    /// <summary>
    /// Refreshes localized text that these screens keep, after Localization.language has changed.
    /// The watch-video label is rebuilt by formatting the reward amount into the localized
    /// template.
    /// </summary>
    public void ChangeLanguage()
    {
        screenChapterSelect.labelWatchVideo.text = string.Format(Localization.Get("WatchVideoLevelCompleted"), StoreManager.watchVideoReward);
        screenChapterSelect.UpdateChapterNames();
        screenEvents.UpdateEventNames();
        screenEvents.UpdateLabelsTime();
    }

    void Awake()
    {
        Debug.Log("LANGUAGE:" + Application.systemLanguage);
        if (!GameManager.Instance.testMode)
        {
            widgetLoading.alpha = 1;
        }
        // Default language from the system setting. SystemLanguage.ToString gives the enum name,
        // such as "Korean", which is the same string the switch below matches. Both Chinese
        // variants map to "ChineseSimplified", and any other language falls back to English.
        string lang = "English";
        if (Application.systemLanguage == SystemLanguage.Korean ||
            Application.systemLanguage == SystemLanguage.Spanish ||
            Application.systemLanguage == SystemLanguage.French ||
            Application.systemLanguage == SystemLanguage.German ||
            Application.systemLanguage == SystemLanguage.Italian ||
            Application.systemLanguage == SystemLanguage.Portuguese ||
            Application.systemLanguage == SystemLanguage.Japanese)
        {
            lang = Application.systemLanguage.ToString();
        }
		else if (Application.systemLanguage == SystemLanguage.ChineseSimplified || Application.systemLanguage == SystemLanguage.Chinese)
        {
            lang = "ChineseSimplified";
        }
        else
        {
            lang = "English";
        }
        // A saved "CurrentLanguage" preference wins. The system-derived value is only used when
        // nothing has been saved yet.
        Localization.language = PlayerPrefs.GetString("CurrentLanguage", lang);
        
        // The index follows the order of the cases below. A stored name that matches no case keeps
        // 0, the same as English. The index is rewritten on every Awake.
        int curLanguageIndex = 0;
        switch (Localization.language)
        {
            case "English":
                curLanguageIndex = 0;
                break;
            case "Spanish":
                curLanguageIndex = 1;
                break;
            case "French":
                curLanguageIndex = 2;
                break;
            case "German":
                curLanguageIndex = 3;
                break;
            case "Italian":
                curLanguageIndex = 4;
                break;
            case "Portuguese":
                curLanguageIndex = 5;
                break;
            case "Japanese":
                curLanguageIndex = 6;
                break;
            case "Korean":
                curLanguageIndex = 7;
                break;
            case "ChineseSimplified":
                curLanguageIndex = 8;
                break;
        }
        PlayerPrefs.SetInt("CurrentLanguageIndex", curLanguageIndex);

        // DOTween must be initialized before Start runs its fade tween on widgetLoading.
        DOTween.Init();
        instance = this;
        // The cast avoids integer division. For example, a 1920x1080 portrait screen gives
        // 1920/1080 ≈ 1.78, where plain int division would give 1.
        screenAspect = (float)Screen.height / Screen.width;
    }

    void Start()
    {
        // Normal startup timeline: the cross ad shows at 1s and the menu opens at 1.5s. The
        // loading fade starts at 1s and lasts 1s, and the logo is destroyed when it completes at
        // 2s. So the menu opens while the fade is still running. Invoke finds its methods by
        // string name, so renaming EnableCrossAd or OpenMainMenu would break these calls without a
        // compile error.
        if (!GameManager.Instance.testMode)
        {
            Instance.DisableGameScreenAndStopPlaying();
            DOTween.ToAlpha(() => widgetLoading.color, x => widgetLoading.color = x, 0f, 1f).SetDelay(1f).OnComplete(DestroyLogoTexure);
            Invoke("EnableCrossAd", 1f);
            Invoke("OpenMainMenu", 1.5f);
            googleAnalytics.LogScreen("Menu");
            LoginServices();
        }
        else
        {
            Instance.EnableGameScreenAndStartPlaying();
            Show(screenIngame);
            screenIngame.devContent.SetActive(true);
        }
        // Runs in both normal and test mode.
        StartCoroutine(CheckScreens());
    }

    void EnableCrossAd()
    {
        screenMainMenu.ShowCrossAd();
    }

    void DestroyLogoTexure()
    {
        Destroy(textureLogo);
    }

    void LoginServices()
    {
        // Play Games is activated only on non-Amazon builds. Social sign-in is skipped when the
        // player has declined it before.
        if (!SaveManager.Instance.isAmazonBuild)
        {
            GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = false;
            GooglePlayGames.PlayGamesPlatform.Activate();
        }
        if (SaveManager.Instance.declinedLogin == false)
        {
            screenMainMenu.InitSocialPlatform();
        }
    }

    void OpenMainMenu()
    {
        // Menu music starts only when the Music setting is on. The menu itself opens either way.
        if (SaveManager.Instance.Music)
        {
            SoundManager.Play(AudioFiles.Instance.musicMenuLoop, true);
            SoundManager.SetCrossDuration(0.05f);
        }
        Show(screenMainMenu);
    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // || short-circuits, so AdsManager is not asked when Chartboost already reports the
            // press as handled. In either case the screen's Back is not called.
            if (ChartboostSDK.CBExternal.onBackPressed() || AdsManager.OnBackPressed()) return;
            // currentScreen is null until the first Show, in normal mode the first 1.5 seconds.
            if (currentScreen != null)
            {
                currentScreen.Back();
            }
        }
    }

    public void Show(IScreen screen)
    {
        lastScreen = currentScreen;
        currentScreen = screen;
        currentScreen.Show();
        // The new screen is shown before the old ones are hidden, so both are briefly active in the
        // same frame.
        while (openScreens.Count > 0)
        {
           Hide(openScreens[0]);
        }
        currentScreen = screen;
        openScreens.Add(currentScreen);
    }

    /// <summary>
    /// Keeps the screens below open. Hiding this screen later makes the one beneath it current
    /// again.
    /// </summary>
    public void ShowUpon(IScreen screen)
    {
        lastScreen = currentScreen;
        currentScreen = screen;
        currentScreen.Show();
        openScreens.Add(currentScreen);
    }

    /// <summary>
    /// If this removes the last open screen, currentScreen is left pointing at the screen that was
    /// just hidden.
    /// </summary>
    public void Hide()
    {
        currentScreen.Hide();
        openScreens.Remove(currentScreen);
        if (openScreens.Count > 0)
        {
            currentScreen = openScreens[openScreens.Count - 1];
        }
    }

    /// <summary>
    /// Can remove a screen from the middle of the stack. currentScreen is still reset to the top,
    /// even when the hidden screen was not the current one.
    /// </summary>
    public void Hide(IScreen screen)
    {
        screen.Hide();
        openScreens.Remove(screen);
        if (openScreens.Count > 0)
        {
            currentScreen = openScreens[openScreens.Count - 1];
        }
    }

    /// <summary>
    /// Keeps stageIndex within 0 to Count-1. At the last stage the button does nothing.
    /// </summary>
    public void ButtonNext()
    {
        if (stageIndex < StageManager.Instance.stagesList.Count - 1)
        {
            stageIndex++;
            StageManager.Instance.LoadStage(StageManager.Instance.stagesList[stageIndex], true, true);
        }
    }

    public void ButtonPrevious()
    {
        if (stageIndex > 0)
        {
            stageIndex--;
            StageManager.Instance.LoadStage(StageManager.Instance.stagesList[stageIndex], true, true);
        }
    }
    
    /// <summary>
    /// Converts Money to a string once and writes it to the coin label on all three screens. Call
    /// this after Money changes so the labels stay in step.
    /// </summary>
    public void UpdateCoinLabels()
    {
        string moneyText = SaveManager.Instance.Money.ToString();
        
        ScreenManager.Instance.screenChapterSelect.labelCoins.text = moneyText;
        ScreenManager.Instance.screenCustomize.labelCoins.text = moneyText;
        ScreenManager.Instance.screenShop.labelCoins.text = moneyText;
    }

    /// <summary>
    /// The activeSelf guard means Playing changes only when the object's state actually changes, so
    /// repeated calls do nothing.
    /// </summary>
    public void DisableGameScreenAndStopPlaying()
    {
        if (gameScreenGameObj.activeSelf)
        {
            gameScreenGameObj.SetActive(false);
            GameManager.Instance.Playing = false;
        }
    }

    public void EnableGameScreenAndStartPlaying()
    {
        if (!gameScreenGameObj.activeSelf)
        {
            gameScreenGameObj.SetActive(true);
            GameManager.Instance.Playing = true;
        }
    }

    /// <summary>
    /// Waits until the end of the first frame, then activates any listed screen whose started flag
    /// is still false.
    /// </summary>
    IEnumerator CheckScreens()
    {
        yield return new WaitForEndOfFrame();
        if (!screenIngame.started)
            screenIngame.gameObject.SetActive(true);
        if (!screenChapterSelect.started)
            screenChapterSelect.gameObject.SetActive(true);
        if (!screenStageSelect.started)
            screenStageSelect.gameObject.SetActive(true);
        if (!screenLevelComplete.started)
            screenLevelComplete.gameObject.SetActive(true);
        if (!screenWorkshop.started)
            screenWorkshop.gameObject.SetActive(true);
        if (!screenCustomize.started)
            screenCustomize.gameObject.SetActive(true);
        if (!screenAbout.started)
            screenAbout.gameObject.SetActive(true);
        if (!screenOptions.started)
            screenOptions.gameObject.SetActive(true);
        if (!screenShop.started)
            screenShop.gameObject.SetActive(true);
        if (!screenMinigameComplete.started)
            screenMinigameComplete.gameObject.SetActive(true);
        if (!screenMinigameContinue.started)
            screenMinigameContinue.gameObject.SetActive(true);
        if (!screenEvents.started)
            screenEvents.gameObject.SetActive(true);
        if (!screenMinigame.started)
            screenMinigame.gameObject.SetActive(true);
    }
}
