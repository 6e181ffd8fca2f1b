using System.Collections;
using DG.Tweening;
using UnityEngine;

public partial class ScreenWorkshop
{
    void AnimateOpen()
    {
        ScreenManager.Instance.Animating = true;
        MenuIn(currentMenu, EndShow);
    }

    void AnimateHide()
    {
        ScreenManager.Instance.Animating = true;
        MenuOut(currentMenu, EndHide);
    }

    /// <summary>
    /// Slides a menu's top bar down and its content in from the right.
    /// </summary>
    void MenuIn(GameObject menu, TweenCallback onComplete)
    {
        if (menu == main)
        {
            mainTopMenu.DOLocalMoveY(0f, 0.3f);
            for (int i = 0; i < buttonsMain.Length; i++)
            {
                Tweener tween = buttonsMain[i].DOLocalMoveX(0f, 0.3f).SetDelay(0.05f * i).SetEase(Ease.OutBack);
                if (i == buttonsMain.Length - 1)
                {
                    tween.OnComplete(onComplete);
                }
            }
            return;
        }
        if (menu == create)
        {
            buttonsCreateStage.transform.DOLocalMoveY(0f, 0.3f);
        }
        MenuTop(menu).DOLocalMoveY(0f, 0.3f);
        MenuContent(menu).DOLocalMoveX(0f, 0.3f).SetEase(Ease.OutBack).OnComplete(onComplete);
    }

    void MenuOut(GameObject menu, TweenCallback onComplete)
    {
        if (menu == main)
        {
            for (int i = 0; i < buttonsMain.Length; i++)
            {
                buttonsMain[i].DOLocalMoveX(500f, 0.2f);
            }
            mainTopMenu.DOLocalMoveY(100f, 0.2f).OnComplete(onComplete);
            return;
        }
        if (menu == create)
        {
            buttonsCreateStage.transform.DOLocalMoveY(-150f, 0.2f);
        }
        MenuTop(menu).DOLocalMoveY(100f, 0.2f);
        MenuContent(menu).DOLocalMoveX(500f, 0.2f).OnComplete(onComplete);
    }

    Transform MenuTop(GameObject menu)
    {
        if (menu == myLevels)
        {
            return myLevelsTopMenu;
        }
        return menu == top10 ? top10TopMenu : createTopMenu;
    }

    Transform MenuContent(GameObject menu)
    {
        if (menu == myLevels)
        {
            return contentMyLevels;
        }
        return menu == top10 ? contentTop10 : contentCreate;
    }

    /// <summary>
    /// The current menu slides out and is turned off by its end callback while the new one slides in.
    /// </summary>
    void ChangeMenu(GameObject menu)
    {
        ScreenManager.Instance.Animating = true;
        if (currentMenu == main)
        {
            MenuOut(main, EndHideMain);
        }
        else if (currentMenu == myLevels)
        {
            MenuOut(myLevels, EndHideMyLevels);
        }
        else if (currentMenu == top10)
        {
            MenuOut(top10, EndHideTop10);
        }
        else
        {
            MenuOut(create, EndHideCreate);
        }
        ShowMenu(menu);
    }

    void ShowMenu(GameObject menu)
    {
        currentMenu = menu;
        menu.SetActive(true);
        ScreenManager.Instance.Animating = true;
        MenuIn(menu, EndAnimation);
    }

    /// <summary>
    /// From a list or the editor back to the workshop's own menu; from that menu back to the screen
    /// the workshop was opened from.
    /// </summary>
    public void ButtonBack()
    {
        if (ScreenManager.Instance.Animating)
        {
            return;
        }
        if (currentMenu != main)
        {
            if (currentMenu == create)
            {
                if (GameManager.Instance.workshopMode)
                {
                    ButtonStopTest();
                }
                WorkshopManager.Instance.stageParent.gameObject.SetActive(false);
                blockedAreas.gameObject.SetActive(false);
            }
            ChangeMenu(main);
        }
        else if (fromChapterSelect)
        {
            ScreenManager.Instance.Show(ScreenManager.Instance.screenChapterSelect);
        }
        else
        {
            ScreenManager.Instance.Show(ScreenManager.Instance.screenMainMenu);
        }
    }

    public void ButtonMyLevels()
    {
        if (!ScreenManager.Instance.Animating)
        {
            StartCoroutine(SetMyLevels());
        }
    }

    /// <summary>
    /// The list is fetched anew each time; ServerManager fills it and calls SetTop10.
    /// </summary>
    public void ButtonTop10()
    {
        if (!ScreenManager.Instance.Animating)
        {
            SaveManager.Instance.top10Stages.Clear();
            InternetChecker.Instance.CheckInternetAndExecuteOnServer("GetTop10", true);
        }
    }

    /// <summary>
    /// Opens the editor on an empty 5x5 board.
    /// </summary>
    public void ButtonCreate()
    {
        if (!ScreenManager.Instance.Animating)
        {
            Reset();
            createTopMenu.gameObject.SetActive(true);
            createTopMenu2.gameObject.SetActive(false);
            WorkshopManager.Instance.LoadWorkshopStage();
            ClearBlockedAreas();
            ResetMagnetAreas();
            ChangeMenu(create);
        }
    }

    IEnumerator SetMyLevels()
    {
        buttonMyLevel.RecycleAll();
        for (int i = 0; i < SaveManager.Instance.myStages.Count; i++)
        {
            Transform button = buttonMyLevel.Spawn(gridMyLevels);
            button.localScale = Vector3.one;
            button.name = i.ToString("000");
            button.GetComponent<ButtonMyLevel>().Set(i, SaveManager.Instance.myStages[i]);
        }
        gridMyLevels.GetComponent<UIGrid>().Reposition();
        yield return new WaitForEndOfFrame();
        scrollViewMyLevels.ResetPosition();
        OpenList(myLevels);
    }

    IEnumerator SetTop10List()
    {
        ScreenManager.Instance.Hide(ScreenPopup.Instance);
        buttonStageTop10.RecycleAll();
        buttonStageTop10Type2.RecycleAll();
        for (int i = 0; i < SaveManager.Instance.top10Stages.Count; i++)
        {
            // The first place has a button of its own.
            Transform button = (i == 0 ? buttonStageTop10Type2 : buttonStageTop10).Spawn(gridTop10);
            button.localScale = Vector3.one;
            button.name = i.ToString("00");
            buttonsTop10[i] = button.GetComponent<ButtonStageTop10>();
            buttonsTop10[i].Set(i, SaveManager.Instance.top10Stages[i]);
        }
        gridTop10.GetComponent<UIGrid>().Reposition();
        yield return new WaitForEndOfFrame();
        scrollViewTop10.ResetPosition();
        OpenList(top10);
    }

    /// <summary>
    /// A list rebuilt while it is already the current menu (after a delete, or a saved level, which
    /// turns the editor off) only needs to be on screen.
    /// </summary>
    void OpenList(GameObject list)
    {
        if (currentMenu != list)
        {
            ChangeMenu(list);
        }
        else if (!list.activeSelf)
        {
            ShowMenu(list);
        }
    }

    public void ButtonPlayMyLevel()
    {
        if (!ScreenManager.Instance.Animating)
        {
            ButtonMyLevel button = UIButton.current.transform.parent.GetComponent<ButtonMyLevel>();
            currentStageMyLevels = button.index;
            StageManager.Instance.PlayStage(button.stage, GameManager.StageType.My);
        }
    }

    /// <summary>
    /// A stage with cells this version does not know asks for an update instead.
    /// </summary>
    public void ButtonPlayTop10()
    {
        if (ScreenManager.Instance.Animating)
        {
            return;
        }
        ButtonStageTop10 button = UIButton.current.transform.parent.GetComponent<ButtonStageTop10>();
        if (button.stage.isInvalid)
        {
            PopupDalrimex.Instance.ShowPopupYesNo(gameObject, "UpdateYourGame", "GoToStore");
            return;
        }
        currentStageTop10 = button.index;
        currentButtonTop10 = button;
        if (!button.stage.Completed)
        {
            button.newObject.SetActive(false);
            button.backgroundCrow.SetActive(true);
        }
        StageManager.Instance.PlayStage(button.stage, GameManager.StageType.Top10);
    }

    /// <summary>
    /// Plays the next of the fetched random stages, fetching more when none are left.
    /// </summary>
    public void LoadRandomStage(bool showLoading)
    {
        if (SaveManager.Instance.randomStages.Count == 0)
        {
            InternetChecker.Instance.CheckInternetAndExecuteOnServer("GetRandom", showLoading);
            return;
        }
        Stage stage = SaveManager.Instance.randomStages[0];
        SaveManager.Instance.randomStages.RemoveAt(0);
        StageManager.Instance.PlayStage(stage, GameManager.StageType.Random);
    }

    public void LoadSearchStage(Stage stage)
    {
        ButtonCloseSearch();
        StageManager.Instance.PlayStage(stage, GameManager.StageType.Search);
    }

    /// <summary>
    /// Plays the board being edited. Completing it (GameManager.LevelComplete in workshop mode)
    /// records the solution and allows saving.
    /// </summary>
    public void ButtonTestStage()
    {
        if (ScreenManager.Instance.Animating || !WorkshopManager.Instance.CanTest())
        {
            return;
        }
        GameManager.Instance.workshopMode = true;
        WorkshopManager.Instance.canSaveStage = false;
        canPauseSaveOrRestart = true;
        ScreenManager.Instance.EnableGameScreenAndStartPlaying();
        GameManager.Instance.Playing = true;
        spriteBackground.alpha = 0f;
        buttonsCreateStage.SetActive(false);
        buttonTestStage.SetActive(false);
        blockedAreas.gameObject.SetActive(false);
        // The test's own buttons take the place of the editor's.
        createTopMenu.gameObject.SetActive(false);
        createTopMenu2.gameObject.SetActive(true);
        createTopMenu2.DOLocalMoveY(0f, 0.3f);
        WorkshopManager.Instance.CreateStageString();
    }

    /// <summary>
    /// Back to the editor. The test recycled the editor's pieces, so the board is built again.
    /// </summary>
    public void ButtonStopTest()
    {
        GameManager.Instance.workshopMode = false;
        WorkshopManager.Instance.canSaveStage = false;
        ScreenManager.Instance.DisableGameScreenAndStopPlaying();
        spriteBackground.alpha = 1f;
        buttonsCreateStage.SetActive(true);
        buttonTestStage.SetActive(true);
        createTopMenu.gameObject.SetActive(true);
        createTopMenu2.DOLocalMoveY(100f, 0.2f).OnComplete(() => createTopMenu2.gameObject.SetActive(false));
        WorkshopManager.Instance.LoadWorkshopStage();
        ResetMagnetAreas();
    }

    public void ButtonResize()
    {
        if (!ScreenManager.Instance.Animating)
        {
            ScreenManager.Instance.Animating = true;
            resizePopup.SetActive(true);
            spriteBackgroundMaskResizePopup.DOFade(0.6f, 0.2f);
            contentResizePopup.DOLocalMoveX(0f, 0.3f).SetEase(Ease.OutBack).OnComplete(EndAnimation);
        }
    }

    /// <summary>
    /// Closes the resize popup and applies the chosen size when it differs from the board's.
    /// </summary>
    public void ButtonConfirmRezise()
    {
        if (ScreenManager.Instance.Animating)
        {
            return;
        }
        spriteBackgroundMaskResizePopup.DOFade(0f, 0.2f);
        contentResizePopup.DOLocalMoveX(-470f, 0.2f).OnComplete(EndHideResize);
        if (currentWidth != WorkshopManager.Instance.floorsString.GetLength(1) || currentHeight != WorkshopManager.Instance.floorsString.GetLength(0))
        {
            WorkshopManager.Instance.ResizeStage(currentWidth, currentHeight);
        }
    }
}
