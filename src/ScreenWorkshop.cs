/*
 * Runs the workshop screen, which holds a stage editor plus lists of the player's own stages and
 * the top-10 stages, built from NGUI widgets with DOTween fades. Start parks every menu and panel
 * off-screen and then deactivates the object. Show and Hide reactivate it and animate it; the End*
 * callbacks clear ScreenManager.Instance.Animating, which most button handlers check before they
 * act. In the editor, the floor code chosen by ButtonSelectFloor is painted onto grid cells by
 * ButtonFloorWorkshop, which keeps magnetFloors and playersFloors in step with WorkshopManager and
 * rebuilds the blocked-area overlays. Saving, searching and deleting go through server calls or
 * popups that call back into this object by method name.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public partial class ScreenWorkshop : MonoBehaviour, IScreen // Screen where (my levels/top 10 earth) are accessed
{
    /// <summary>
    /// Marker placed 180 units left of the selected floor button. ButtonSelectFloor and Reset both
    /// use the same offset.
    /// </summary>
    public Transform cursorSelectedButton;
    public UISprite spriteBackground;

    // Buttons
    public GameObject buttonsCreateStage;
    public GameObject buttonBack;
    public GameObject buttonBackCreateScreen;
    public GameObject buttonSaveStage;
    public GameObject buttonStopTest;
    public GameObject buttonTestStage;
    public GameObject buttonResize;
    public GameObject buttonRestart;

    // Main Menu Screen
    public GameObject main;
    public Transform contentMain;
    public Transform mainTopMenu;
    public Transform[] buttonsMain;
    public UIButton uibuttonBack;
    public UISprite spriteTitle;
    public UISprite spriteTitleHeight;

    // Create Screen
    public GameObject create;
    public Transform contentCreate;
    public Transform createTopMenu;
    public Transform createTopMenu2;
    public GameObject myLevels;
    public Transform contentMyLevels;
    public Transform myLevelsTopMenu;
    public GameObject top10;
    public Transform contentTop10;
    public Transform top10TopMenu;
    public GameObject search;
    public GameObject random;

    public GameObject resizePopup;
    public UISprite spriteBackgroundMaskResizePopup;
    public Transform contentResizePopup;
    public UILabel labelWidthSize;
    public UILabel labelHeightSize;
    public UIButton buttonIncreaseWidth;
    public UIButton buttonDecreaseWidth;
    public UISprite spriteButtonIncreaseWidth;
    public UISprite spriteButtonDecreaseWidth;
    public UISprite spriteButtonIncreaseWidthBackground;
    public UISprite spriteButtonDecreaseWidthBackground;
    public UIButton buttonIncreaseHeight;
    public UIButton buttonDecreaseHeight;
    public UISprite spriteButtonIncreaseHeight;
    public UISprite spriteButtonDecreaseHeight;
    public UISprite spriteButtonIncreaseHeightBackground;
    public UISprite spriteButtonDecreaseHeightBackground;

    public Transform buttonPlayer;
    public Transform buttonMyLevel;
    public Transform gridMyLevels;
    public UIScrollView scrollViewMyLevels;
    public Transform buttonStageTop10;
    public Transform buttonStageTop10Type2;
    public Transform gridTop10;
    public UIScrollView scrollViewTop10;

    public UIInput inputStageCode;

    /// <summary>
    /// Records which panel is open: main, search or myLevels. ButtonSearch, ButtonCloseSearch and
    /// SaveStageCompleted set it.
    /// </summary>
    public GameObject currentMenu;
    public UIScrollView scrollViewCreate;

    /// <summary>
    /// Becomes true only at the end of Start, after the one-frame wait and the off-screen layout.
    /// </summary>
    public bool started;
    /// <summary>
    /// Gates ButtonRestart and ButtonSaveStage. Start and OpenPopupSaveStage set it true.
    /// </summary>
    public bool canPauseSaveOrRestart;
    /// <summary>
    /// Floor code painted onto cells. Of the codes, only "M", "PN" and "PI" bring up the
    /// blocked-area overlays.
    /// </summary>
    private string selectedFloor = "PN";
    /// <summary>
    /// Has ten slots. AdvanceToNextStageTop10 bounds its index only by top10Stages.Count, so that
    /// list must hold at most ten stages.
    /// </summary>
    private ButtonStageTop10[] buttonsTop10 = new ButtonStageTop10[10];

    public Transform magnetAreaPrefab;
    public Transform playerAreaPrefab;
    public Transform blockedAreas;
    /// <summary>
    /// Cells that now hold a player floor ("PN" or "PI") or a magnet floor ("M"). SetBlockedAreas
    /// reads their originalPosition.
    /// </summary>
    public List<ButtonFloorWorkshop> playersFloors;
    public List<ButtonFloorWorkshop> magnetFloors;

    public bool fromChapterSelect;
    public bool fromMainMenu;

    public ButtonStageTop10 currentButtonTop10;
    private int currentStageTop10 = 0;

    /// <summary>
    /// Editor grid size. The resize buttons disable themselves at 4 and at WorkshopManager.maxSize.
    /// </summary>
    public int currentWidth;
    public int currentHeight;

    private int currentStageMyLevels;
    /// <summary>
    /// Row kept between ButtonDeleteMyLevel and the popup callback ConfirmLevelDelete.
    /// </summary>
    Transform buttonToDelete;

    /// <summary>
    /// Duration in seconds of the resize button background fades.
    /// </summary>
    private float fadeTime = 0.3f;

    /// <summary>
    /// Sets the editor defaults, then waits one frame so scrollViewCreate.ResetPosition runs after
    /// layout. It then moves the top menus up to 100, the create button bar down to -150, the
    /// resize popup content to -470 and the content panels to 500, so they start off-screen for the
    /// slide-in animations.
    /// </summary>
    IEnumerator Start()
    {
        canPauseSaveOrRestart = true;
        currentWidth = 5;
        currentHeight = 5;

        labelWidthSize.text = currentWidth.ToString();
        labelHeightSize.text = currentHeight.ToString();

        // Pools ten instances of the my-level row so list entries can be spawned and recycled
        // rather than created each time.
        buttonMyLevel.CreatePool(10);

        currentMenu = main;
        yield return new WaitForEndOfFrame();
        scrollViewCreate.ResetPosition();

        mainTopMenu.SetLocalPositionY(100f);
        myLevelsTopMenu.SetLocalPositionY(100f);
        top10TopMenu.SetLocalPositionY(100f);
        createTopMenu.SetLocalPositionY(100f);
        createTopMenu2.SetLocalPositionY(100f);

        buttonsCreateStage.transform.SetLocalPositionY(-150f);

        spriteBackgroundMaskResizePopup.alpha = 0f;
        contentResizePopup.SetLocalPositionX(-470f);

        // Main menu buttons
        for(int i = 0; i < buttonsMain.Length; i++)
        {
            buttonsMain[i].SetLocalPositionX(500f);
        }

        // Chapter/custom buttons
        contentMyLevels.SetLocalPositionX(500f);
        contentTop10.SetLocalPositionX(500f);
        contentCreate.SetLocalPositionX(500f);

        // The screen starts hidden; Show reactivates it.
        gameObject.SetActive(false);

        started = true;
    }

    public void Show()
    {
        // Reactivates the object that Start or EndHide left inactive, then starts the open
        // animation.
        gameObject.SetActive(true);
        AnimateOpen();
    }

    public void Hide()
    {
        // Clears the GameManager workshop flag before the hide animation begins.
        GameManager.Instance.workshopMode = false;
        AnimateHide();
    }

    /// <summary>
    /// Closes the innermost open layer first: the search panel, then inside the create panel the
    /// resize popup, then a running test, and otherwise it leaves through ButtonBack. It does
    /// nothing while Animating is set. Example: in the create panel with the resize popup open,
    /// Back confirms the resize instead of leaving.
    /// </summary>
    public void Back()
    {
        if (!ScreenManager.Instance.Animating)
        {
            if (search.activeSelf)
            {
                ButtonCloseSearch();
            }
            else if (create.activeSelf)
            {
                if (resizePopup.activeSelf)
                {
                    ButtonConfirmRezise();
                }
                else
                {
                    if (GameManager.Instance.Playing)
                    {
                        ButtonStopTest();
                    }
                    else
                    {
                        ButtonBack();
                    }
                }
            }
            else
            {
                ButtonBack();
            }
        }
    }

    /// <summary>
    /// Completion callback for the open animation. It turns off the game screen and play, then
    /// clears Animating so the buttons respond again.
    /// </summary>
    void EndShow()
    {
        ScreenManager.Instance.DisableGameScreenAndStopPlaying();
        ScreenManager.Instance.Animating = false;
    }

    /// <summary>
    /// Clears Animating before deactivating the object.
    /// </summary>
    void EndHide()
    {
        ScreenManager.Instance.Animating = false;
        gameObject.SetActive(false);
    }

    void EndAnimation()
    {
        ScreenManager.Instance.Animating = false;
    }

    /// <summary>
    /// Each of these callbacks deactivates one panel after it slides out, then clears Animating.
    /// </summary>
    void EndHideMain()
    {
        main.SetActive(false);
        ScreenManager.Instance.Animating = false;
    }

    void EndHideMyLevels()
    {
        myLevels.SetActive(false);
        ScreenManager.Instance.Animating = false;
    }

    void EndHideTop10()
    {
        top10.SetActive(false);
        ScreenManager.Instance.Animating = false;
    }

    void EndHideCreate()
    {
        create.SetActive(false);
        ScreenManager.Instance.Animating = false;
    }

    public void SetTop10()
    {
        StartCoroutine(SetTop10List());
    }

    public void GoToStore()
    {
        Application.OpenURL(SaveManager.Instance.storeUrl);
    }

    /// <summary>
    /// Moves to the next top-10 stage if there is one. At the last stage it returns false and
    /// leaves the index unchanged. Example: with 10 stages and index 9, the test 10 &lt; 10 fails.
    /// For a stage not yet completed, it hides newObject and shows backgroundCrow on its button.
    /// </summary>
    public bool AdvanceToNextStageTop10()
    {
        bool advance = false;

        if (currentStageTop10 + 1 < SaveManager.Instance.top10Stages.Count)
        {
            currentStageTop10++;
            currentButtonTop10 = buttonsTop10[currentStageTop10];
            if (!currentButtonTop10.stage.Completed)
            {
                currentButtonTop10.newObject.SetActive(false);
                currentButtonTop10.backgroundCrow.SetActive(true);
            }
            advance = true;
        }

        return advance;
    }

    public void ButtonRandom()
    {
        if (!ScreenManager.Instance.Animating)
        {
            // Passes true to LoadRandomStage.
            LoadRandomStage(true);
        }
    }

    public void ButtonSearch()
    {
        if (!ScreenManager.Instance.Animating)
        {
            // Opens the search panel and gives focus to the code input.
            currentMenu = search;
            search.SetActive(true);
            inputStageCode.isSelected = true;
        }
    }

    /// <summary>
    /// A leading '#' marks a promo code: the '#' is stripped and the rest is uppercased. Any other
    /// input is uppercased whole and treated as a stage code. Both are Base36-decoded to a number
    /// string for the server call. Example: "#ab12" sends "AB12" decoded to GetPromocode, while
    /// "ab1" is too short and shows the MinimumCodeSize popup.
    /// </summary>
    public void InputStageCode()
    {
        bool isPromoCode = false;
        string id;
        if (inputStageCode.value.Length > 0 && inputStageCode.value[0] == '#')
        {
            id = inputStageCode.value.ToUpper().Remove(0, 1);
            isPromoCode= true;
        }
        else
        {
            id = inputStageCode.value.ToUpper();
        }

        // A fixed literal turns on the test button in the options screen. Processing then goes on
        // as for any other code.
        if (id == "TESTX")
        {
            ScreenManager.Instance.screenOptions.buttonTest.SetActive(true);
        }

        // Decoding runs before the length check, so short codes are also decoded and printed.
        string decodedId = Base36.Decode(id).ToString();
        print("CODE: " + decodedId);

        if (isPromoCode)
        {
            InternetChecker.Instance.CheckInternetAndExecuteOnServer("GetPromocode", new string[] { decodedId }, true);
        }
        else if (id.Length >= 5)
        {
            InternetChecker.Instance.CheckInternetAndExecuteOnServer("GetStageByID", new string[] { decodedId }, true);
        }
        else
        {
            PopupDalrimex.Instance.ShowPopupOk("MinimumCodeSize");
        }
    }

    public void ButtonCloseSearch()
    {
        // Sets currentMenu back to main while hiding the search panel.
        currentMenu = main;
        search.SetActive(false);
    }

    // WORKSHOP FUNCTIONS

    public void ButtonSelectFloor()
    {
        // Reads UIButton.current, so this method works only as an NGUI click handler.
        Transform button = UIButton.current.transform;
        selectedFloor = button.GetComponent<ButtonSelectFloor>().floorString;
        cursorSelectedButton.localPosition = new Vector2(button.localPosition.x - 180f, button.localPosition.y);

        // Overlay codes rebuild the overlays and show them. Any other code recycles all overlays
        // and hides their container.
        if (selectedFloor == "M" || selectedFloor == "PN" || selectedFloor == "PI")
        {
            SetBlockedAreas();
            blockedAreas.gameObject.SetActive(true);
        }
        else
        {
            foreach (Transform areaMagnet in blockedAreas)
            {
                areaMagnet.Recycle();
            }
            blockedAreas.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Returns every overlay to the pool but leaves the container's active state as it is.
    /// ClearBlockedAreas does the same.
    /// </summary>
    public void RecycleAllBlockedAreas()
    {
        foreach (Transform areaMagnet in blockedAreas)
        {
            areaMagnet.Recycle();
        }
    }

    /// <summary>
    /// Rebuilds the overlays from scratch. With a magnet selected, it marks every magnet cell and
    /// every player cell. With a player floor selected, it marks only the magnet cells. Any other
    /// code just clears them.
    /// </summary>
    void SetBlockedAreas()
    {
        // Clear previous magnet area
        foreach (Transform areaMagnet in blockedAreas)
        {
            areaMagnet.Recycle();
        }

        if (selectedFloor == "M")
        {
            // Set all magnet areas
            for (int i = 0; i < magnetFloors.Count; i++)
            {
                AddMagnetArea(magnetFloors[i].originalPosition);
            }

            // Set all players areas
            for (int i = 0; i < playersFloors.Count; i++)
            {
                AddPlayerArea(playersFloors[i].originalPosition);
            }
        }
        else if (selectedFloor == "PN" || selectedFloor == "PI")
        {
            // Prevent all players on the magnet areas
            for (int i = 0; i < magnetFloors.Count; i++)
            {
                AddPlayerArea(magnetFloors[i].originalPosition);
            }
        }
    }

    void AddMagnetArea(Vector2 position)
    {
        // Spawns the overlay under blockedAreas at the cell's position, then fades its alpha from
        // 0 to 1 over 0.2 s after a 0.1 s delay.
        Transform marea = magnetAreaPrefab.Spawn(blockedAreas, position);
        marea.localScale = Vector3.one;

        UIWidget MAwidget = marea.gameObject.GetComponent<UIWidget>();
        MAwidget.alpha = 0f;
        DOTween.ToAlpha(() => { return MAwidget.color; }, x => { MAwidget.color = x; }, 1f, 0.2f).SetDelay(0.1f);
    }

    void AddPlayerArea(Vector2 position)
    {
        // Same as AddMagnetArea, but uses the player-area prefab.
        Transform parea = playerAreaPrefab.Spawn(blockedAreas, position);
        parea.localScale = Vector3.one;

        UIWidget PAwidget = parea.gameObject.GetComponent<UIWidget>();
        PAwidget.alpha = 0f;
        DOTween.ToAlpha(() => { return PAwidget.color; }, x => { PAwidget.color = x; }, 1f, 0.2f).SetDelay(0.1f);
    }

    /// <summary>
    /// Rebuilds only when the selected code uses overlays. Otherwise it leaves blockedAreas
    /// untouched.
    /// </summary>
    public void ResetMagnetAreas()
    {
        if (selectedFloor == "M" || selectedFloor == "PN" || selectedFloor == "PI")
        {
            SetBlockedAreas();
            blockedAreas.gameObject.SetActive(true);
        }
    }

    public void ClearBlockedAreas()
    {
        foreach (Transform areaMagnet in blockedAreas)
        {
            areaMagnet.Recycle();
        }
    }

    /// <summary>
    /// Painting a different code needs WorkshopManager.CanPutFloor. The old code is saved before
    /// SetFloor, so the counts and lists for the old code are reduced and those for the new code
    /// extended. Clicking with the same code erases the cell to "E". Example: a "M" cell clicked
    /// with "PN" lowers the magnet area, leaves magnetFloors, rebuilds the overlays and joins
    /// playersFloors.
    /// </summary>
    public void ButtonFloorWorkshop()
    {
        ButtonFloorWorkshop button = UIButton.current.GetComponent<ButtonFloorWorkshop>();

        if (button.floorString != selectedFloor)
        {
            if (WorkshopManager.Instance.CanPutFloor(selectedFloor, button))
            {
                string lastFloorString = button.floorString;
                button.SetFloor(selectedFloor);

                if (lastFloorString == "P")
                {
                    WorkshopManager.Instance.qtyPortals--;
                }
                if (lastFloorString == "PN" || lastFloorString == "PI")
                {
                    WorkshopManager.Instance.qtyPlayers--;
                }
                if (lastFloorString == "M")
                {
                    WorkshopManager.Instance.SetMagnetArea(button, -1);
                    magnetFloors.Remove(button);
                    // Rebuilds at once so the removed magnet's overlays disappear.
                    SetBlockedAreas();
                }

                if (lastFloorString == "PN" || lastFloorString == "PI")
                {
                    playersFloors.Remove(button);
                }

                // After SetFloor, button.floorString holds the new code.
                if ((button.floorString == "M"))
                {
                    WorkshopManager.Instance.SetMagnetArea(button, 1);
                    magnetFloors.Add(button);
                    SetBlockedAreas();
                }

                if (button.floorString == "PN" || button.floorString == "PI")
                {
                    playersFloors.Add(button);
                }
            }
        }
        else
        {
            // "E" counts as empty, so clicking an empty cell with "E" selected changes nothing.
            if (button.floorString != "E")
            {
                string lastFloorString = button.floorString;

                // The lists are updated before SetFloor("E") because these checks read the cell's
                // current code.
                if (button.floorString == "M")
                {
                    WorkshopManager.Instance.SetMagnetArea(button, -1);
                    magnetFloors.Remove(button);
                    SetBlockedAreas();
                }

                if (button.floorString == "PN" || button.floorString == "PI")
                {
                    playersFloors.Remove(button);
                }

                button.SetFloor("E");

                if (lastFloorString == "P")
                {
                    WorkshopManager.Instance.qtyPortals--;
                }
                if (lastFloorString == "PN" || lastFloorString == "PI")
                {
                    WorkshopManager.Instance.qtyPlayers--;
                }
            }
        }
    }

    public void ButtonRestart()
    {
        if (canPauseSaveOrRestart)
        {
            // Clears canSaveStage, so ButtonSaveStage shows the completion popup until something
            // sets it again.
            WorkshopManager.Instance.canSaveStage = false;
            GameManager.Instance.Playing = true;
            WorkshopManager.Instance.LoadCurrentStage();
        }
    }

    /// <summary>
    /// If the stage can be saved, a yes/no popup calls SaveStage by name on this object. If not,
    /// play pauses, and closing the message calls EnablePlaying to resume.
    /// </summary>
    public void ButtonSaveStage()
    {
        if (canPauseSaveOrRestart)
        {
            if (WorkshopManager.Instance.canSaveStage)
            {
                PopupDalrimex.Instance.ShowPopupYesNo(gameObject, "ConfirmSave", "SaveStage");
            }
            else
            {
                GameManager.Instance.Playing = false;
                PopupDalrimex.Instance.ShowPopupOk("NeedCompleteStage", null, gameObject, "EnablePlaying");
            }
        }
    }

    /// <summary>
    /// Called by name from the popup in ButtonSaveStage.
    /// </summary>
    void EnablePlaying()
    {
        GameManager.Instance.Playing = true;
    }

    public void OpenPopupSaveStage()
    {
        canPauseSaveOrRestart = true;
        // Choosing "no" calls CancelSave, which stops the test.
        PopupDalrimex.Instance.ShowPopupYesNo(gameObject, "AskSaveAfterComplete", "SaveStage", "CancelSave");
    }

    public void CancelSave()
    {
        ButtonStopTest();
    }

    public void SaveStage()
    {
        // The solution is added to the stage before stringStage is sent, so the upload includes
        // it.
        WorkshopManager.Instance.AddSolutionToStage();
        InternetChecker.Instance.CheckInternetAndExecuteOnServer("SaveStage", new string[] { WorkshopManager.Instance.stringStage }, true);
    }

    /// <summary>
    /// Server callback with the new stage ID. It restores the create controls, hides the game
    /// screen and popup, shows the ID in a success popup and resets the editor. It then closes the
    /// create panel and rebuilds the my-levels list. It unlocks the workshop skin if it is still
    /// locked and triggers the achievement after 3 s.
    /// </summary>
    public void SaveStageCompleted(string stageId)
    {
        currentMenu = myLevels;

        createTopMenu2.SetLocalPositionY(100f);
        buttonTestStage.SetActive(true);
        buttonsCreateStage.SetActive(true);
        ScreenManager.Instance.gameScreenGameObj.SetActive(false);
        spriteBackground.alpha = 1f;
        GameManager.Instance.Playing = false;
        ScreenManager.Instance.Hide(ScreenPopup.Instance);
        PopupDalrimex.Instance.ShowPopupOk("SaveStageSuccess", new string[] { stageId });

        // Reset runs while the create panel is still active, then the panel is closed.
        Reset();
        create.SetActive(false);
        StartCoroutine(SetMyLevels());

        if (!StageManager.Instance.playerSkins[StoreManager.skinCreateWorkshop].unlocked)
        {
            StoreManager.Instance.UnlockAchievementSkin(StoreManager.skinCreateWorkshop);
        }

        SaveManager.Instance.Invoke("AchievementCreateLevel", 3f);
    }

    /// <summary>
    /// The method sets no lower bound itself. Disabling the button when it reaches 4 is what stops
    /// further presses. Example: 5 becomes 4, so the button disables and its background grows to
    /// height 62 while it fades. DescreaseEndFade then restores 54. Any press re-enables the
    /// opposite button if it was off.
    /// </summary>
    public void ButtonDecreaseWidth()
    {
        currentWidth--;
        if (currentWidth <= 4)
        {
            spriteButtonDecreaseWidthBackground.height = 62;
            buttonDecreaseWidth.isEnabled = false;
            spriteButtonDecreaseWidthBackground.DOFade(0f, fadeTime).OnComplete(DescreaseEndFade);
        }

        if (!buttonIncreaseWidth.isEnabled)
        {
            buttonIncreaseWidth.isEnabled = true;
            spriteButtonIncreaseWidthBackground.DOFade(1f, fadeTime);
        }

        labelWidthSize.text = currentWidth.ToString();
    }

    /// <summary>
    /// Mirrors ButtonDecreaseWidth, with WorkshopManager.maxSize as the limit that disables the
    /// button.
    /// </summary>
    public void ButtonIncreaseWidth()
    {
        currentWidth++;
        if (currentWidth >= WorkshopManager.maxSize)
        {
            spriteButtonIncreaseWidthBackground.height = 62;
            buttonIncreaseWidth.isEnabled = false;
            spriteButtonIncreaseWidthBackground.DOFade(0f, fadeTime).OnComplete(IncreaseEndFade);
        }

        if (!buttonDecreaseWidth.isEnabled)
        {
            buttonDecreaseWidth.isEnabled = true;
            spriteButtonDecreaseWidthBackground.DOFade(1f, fadeTime);
        }

        labelWidthSize.text = currentWidth.ToString();
    }

    /// <summary>
    /// Same rules as the width buttons, applied to currentHeight.
    /// </summary>
    public void ButtonDecreaseHeight()
    {
        currentHeight--;
        if (currentHeight <= 4)
        {
            spriteButtonDecreaseHeightBackground.height = 62;
            buttonDecreaseHeight.isEnabled = false;
            spriteButtonDecreaseHeightBackground.DOFade(0f, fadeTime).OnComplete(DescreaseEndFade);
        }

        if (!buttonIncreaseHeight.isEnabled)
        {
            buttonIncreaseHeight.isEnabled = true;
            spriteButtonIncreaseHeightBackground.DOFade(1f, fadeTime);
        }

        labelHeightSize.text = currentHeight.ToString();
    }

    public void ButtonIncreaseHeight()
    {
        currentHeight++;
        if (currentHeight >= WorkshopManager.maxSize)
        {
            spriteButtonIncreaseHeightBackground.height = 62;
            buttonIncreaseHeight.isEnabled = false;
            spriteButtonIncreaseHeightBackground.DOFade(0f, fadeTime).OnComplete(IncreaseEndFade);
        }

        if (!buttonDecreaseHeight.isEnabled)
        {
            buttonDecreaseHeight.isEnabled = true;
            spriteButtonDecreaseHeightBackground.DOFade(1f, fadeTime);
        }

        labelHeightSize.text = currentHeight.ToString();
    }

    void EndHideResize()
    {
        resizePopup.SetActive(false);
    }

    /// <summary>
    /// One callback serves both the width and height fades, so it resets both decrease backgrounds
    /// to 54, including one that was not fading.
    /// </summary>
    void DescreaseEndFade()
    {
        spriteButtonDecreaseWidthBackground.height = 54;
        spriteButtonDecreaseHeightBackground.height = 54;
    }

    void IncreaseEndFade()
    {
        spriteButtonIncreaseWidthBackground.height = 54;
        spriteButtonIncreaseHeightBackground.height = 54;
    }

    /// <summary>
    /// Shows the main panel and deactivates the others with no animation. It leaves currentMenu
    /// unchanged.
    /// </summary>
    public void ResetWorkshopScreen()
    {
        main.SetActive(true);
        myLevels.SetActive(false);
        top10.SetActive(false);
        create.SetActive(false);
        search.SetActive(false);
    }

    /// <summary>
    /// Returns the editor to a 5x5 grid with the normal player floor selected, every resize button
    /// enabled.
    /// </summary>
    public void Reset()
    {
        currentWidth = 5;
        currentHeight = 5;
        // WorkshopManager resets the stage itself. This screen only restores its counters and
        // buttons.
        WorkshopManager.Instance.ResetWorkshopStage();

        // Only buttons that were disabled are re-enabled, and their backgrounds fade back to full
        // alpha.
        if (!buttonIncreaseWidth.isEnabled)
        {
            buttonIncreaseWidth.isEnabled = true;
            spriteButtonIncreaseWidthBackground.DOFade(1f, fadeTime);
        }
        if (!buttonIncreaseHeight.isEnabled)
        {
            buttonIncreaseHeight.isEnabled = true;
            spriteButtonIncreaseHeightBackground.DOFade(1f, fadeTime);
        }
        if (!buttonDecreaseWidth.isEnabled)
        {
            buttonDecreaseWidth.isEnabled = true;
            spriteButtonDecreaseWidthBackground.DOFade(1f, fadeTime);
        }
        if (!buttonDecreaseHeight.isEnabled)
        {
            buttonDecreaseHeight.isEnabled = true;
            spriteButtonDecreaseHeightBackground.DOFade(1f, fadeTime);
        }

        labelWidthSize.text = currentWidth.ToString();
        labelHeightSize.text = currentHeight.ToString();

        selectedFloor = "PN";
        // Puts the cursor on buttonPlayer, the button for the default "PN" code, with the same
        // 180-unit offset.
        cursorSelectedButton.localPosition = new Vector2(buttonPlayer.localPosition.x - 180f, buttonPlayer.localPosition.y);
    }

    public void ButtonShareMyLevel()
    {
        if (!ScreenManager.Instance.Animating)
        {
            // The stage lives on the clicked button's parent row. The screen is hidden while
            // screenshotContent draws the stage for sharing, and EndScreenshot brings it back.
            ButtonMyLevel parentScript = UIButton.current.transform.parent.GetComponent<ButtonMyLevel>();
            gameObject.SetActive(false);
            ScreenManager.Instance.screenshotContent.LoadScreenshotStage(parentScript.stage, GeneralSharing.ShareType.MyLevel);
            GeneralSharing.Instance.shareCode = parentScript.stage.shareCode;
            GeneralSharing.Instance.OnMediaSharingClick(GeneralSharing.ShareType.MyLevel);
        }
    }

    public void EndScreenshot()
    {
        // Undoes ButtonShareMyLevel: removes the screenshot content and shows this screen again.
        ScreenManager.Instance.screenshotContent.DisableQuestionMarks();
        ScreenManager.Instance.screenshotContent.gameObject.SetActive(false);
        gameObject.SetActive(true);
    }

    public void ButtonDeleteMyLevel()
    {
        if (!ScreenManager.Instance.Animating)
        {
            // Saves the row, then the popup calls ConfirmLevelDelete by name if the player agrees.
            buttonToDelete = UIButton.current.transform.parent;
            PopupDalrimex.Instance.ShowPopupYesNo(gameObject, "MessageLevelDelete", "ConfirmLevelDelete");
        }
    }

    void ConfirmLevelDelete()
    {
        // Deletes the stored stage, then rebuilds the list so the row is gone.
        SaveManager.Instance.DeleteMyStage(buttonToDelete.GetComponent<ButtonMyLevel>().stage);
        StartCoroutine(SetMyLevels());
    }

    /// <summary>
    /// Same bound rule as AdvanceToNextStageTop10 but for myStages, and it changes no UI.
    /// </summary>
    public bool AdvanceToNextStageMyLevels()
    {
        bool advance = false;

        if (currentStageMyLevels + 1 < SaveManager.Instance.myStages.Count)
        {
            currentStageMyLevels++;
            advance = true;
        }
        return advance;
    }

    public Stage CurrentStageMyLevels()
    {
        // Indexes myStages directly, so it throws ArgumentOutOfRangeException when the list is
        // empty.
        return SaveManager.Instance.myStages[currentStageMyLevels];
    }

    public Stage CurrentStageTop10()
    {
        return SaveManager.Instance.top10Stages[currentStageTop10];
    }

    public void ButtonClearBoard()
    {
        // Hands the clear to WorkshopManager; this screen's lists and overlays are left as they
        // are.
        WorkshopManager.Instance.ClearBoard();
    }
}
