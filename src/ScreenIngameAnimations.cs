using DG.Tweening;
using UnityEngine;

public partial class ScreenIngame
{
    void AnimateOpen()
    {
        ScreenManager.Instance.Animating = true;
        buttonChangeTheme.DOLocalMoveX(0f, 0.3f);
        topMenu.DOLocalMoveY(0f, 0.3f).SetEase(Ease.OutBack).OnComplete(EndShow);
    }

    void AnimateHide()
    {
        ScreenManager.Instance.Animating = true;
        buttonChangeTheme.DOLocalMoveX(30f, 0.2f);
        topMenu.DOLocalMoveY(100f, 0.2f).OnComplete(EndHide);
    }

    /// <summary>
    /// Closes whatever a previous stage left open. A running solution keeps its arrow, because a
    /// restart rewinds it (ResetSolution) before the stage reloads, and the sixth restart keeps the
    /// help offer that its load has just opened (StageManager.LoadStage).
    /// </summary>
    public void ResetScreen()
    {
        popupAskSolutionObjects.gameObject.SetActive(false);
        popupBuySolution.gameObject.SetActive(false);
        if (StageManager.Instance.qtyRestart != 6)
        {
            popupNeedHelp.SetLocalPositionY(-86);
            popupNeedHelp.gameObject.SetActive(false);
            colliderHelpButton.enabled = false;
        }
        likesDislikes.SetLocalPositionY(152);
        if (!GameManager.Instance.solutionActive)
        {
            arrow.gameObject.SetActive(false);
            wrong.gameObject.SetActive(false);
        }
        qtyBack = 0;
        spriteConfirmReturn.alpha = 0f;
    }

    /// <summary>
    /// The tutorial hand slides to the right, fades and starts again until the first swipe right.
    /// </summary>
    void ShowHand()
    {
        handTransform.SetLocalPositionX(-100f);
        spriteTutorialHand.DOFade(1f, 0.2f).SetId("hand");
        handTransform.DOLocalMoveX(100f, 0.6f).SetDelay(0.2f).SetId("hand").OnComplete(HideHand);
    }

    void HideHand()
    {
        spriteTutorialHand.DOFade(0f, 0.2f).SetId("hand").OnComplete(CallShowHand);
    }

    public void KillTutorialHand()
    {
        DOTween.Kill("hand");
        DOTween.Kill("fadeLabel");
        CancelInvoke("ShowHand");
        spriteTutorialHand.alpha = 0f;
        labelTutorial.alpha = 0f;
    }

    /// <summary>
    /// Invoked by name once the server has sent the likes of one of my levels.
    /// </summary>
    void ShowLikesDislikes()
    {
        labelLikes.text = StageManager.Instance.currentStageOriginal.likes.ToString();
        labelDislike.text = StageManager.Instance.currentStageOriginal.dislikes.ToString();
        likesDislikes.DOLocalMoveY(0f, 0.3f).SetEase(Ease.OutBack);
    }

    /// <summary>
    /// Offered after the sixth restart of the same stage; tapping it leads to the solutions.
    /// </summary>
    public void AskForHelp()
    {
        colliderHelpButton.enabled = true;
        popupNeedHelp.gameObject.SetActive(true);
        popupNeedHelp.DOLocalMoveY(0f, 0.3f).SetEase(Ease.OutBack);
    }

    public void ButtonNeedHelp()
    {
        colliderHelpButton.enabled = false;
        popupNeedHelp.DOLocalMoveY(-86f, 0.2f).OnComplete(() => popupNeedHelp.gameObject.SetActive(false));
        ButtonSolution();
    }

    /// <summary>
    /// With solutions left the player is asked to spend one; with none the buy popup opens.
    /// </summary>
    public void ButtonSolution()
    {
        if (ScreenManager.Instance.Animating || GameManager.Instance.solutionActive)
        {
            return;
        }
        if (SaveManager.Instance.Solutions > 0)
        {
            ScreenManager.Instance.Animating = true;
            popupAskSolutionObjects.gameObject.SetActive(true);
            spriteBackgroundMask.alpha = 0f;
            spriteBackgroundMask.DOFade(0.6f, 0.2f);
            npc.DOLocalMove(npcStartPosition, 0.3f).SetEase(Ease.OutBack).OnComplete(EndOpenPopup);
        }
        else
        {
            popupBuySolution.gameObject.SetActive(true);
            solutionsTopMenu.DOLocalMoveY(0f, 0.3f);
            ScreenAnimation.Open(spriteBackgroundMask2, popupBuySolution, EndShowBuySolution);
        }
    }

    public void ButtonUseSolution()
    {
        if (!ScreenManager.Instance.Animating)
        {
            SaveManager.Instance.Solutions--;
            startSolution = true;
            HideAskSolution();
        }
    }

    public void ButtonNoThanks()
    {
        if (!ScreenManager.Instance.Animating)
        {
            HideAskSolution();
        }
    }

    void HideAskSolution()
    {
        ScreenManager.Instance.Animating = true;
        spriteBackgroundMask.DOFade(0f, 0.2f);
        npc.DOLocalMoveY(-100f, 0.2f).OnComplete(EndHidePopup);
    }

    void EndHidePopup()
    {
        ScreenManager.Instance.Animating = false;
        popupAskSolutionObjects.gameObject.SetActive(false);
        if (startSolution)
        {
            startSolution = false;
            StartSolution();
        }
    }

    /// <summary>
    /// The arrow shows the first move; a stage already stepped on restarts first.
    /// </summary>
    void StartSolution()
    {
        indexSolution = -1;
        wrong.gameObject.SetActive(false);
        NextSolution();
        GameManager.Instance.solutionActive = true;
        if (GameManager.Instance.qtyEmptyFloorStepped > 0)
        {
            ButtonRestart();
        }
    }

    public void ButtonBackBuySolution()
    {
        if (!ScreenManager.Instance.Animating)
        {
            solutionsTopMenu.DOLocalMoveY(400f, 0.2f);
            ScreenAnimation.Close(spriteBackgroundMask2, popupBuySolution, EndhideBuySolution);
        }
    }

    /// <summary>
    /// Points the arrow at the next move of the solution, or hides it after the last one.
    /// </summary>
    public void NextSolution()
    {
        indexSolution++;
        string solution = GameManager.Instance.currentStage.solution;
        arrow.gameObject.SetActive(indexSolution < solution.Length);
        if (indexSolution < solution.Length)
        {
            arrow.localEulerAngles = new Vector3(0, 0, "ruld".IndexOf(solution[indexSolution]) * 90);
        }
    }

    /// <summary>
    /// A move off the solution is marked; the hint stops until the stage is restarted.
    /// </summary>
    public void WrongMoveSolution()
    {
        arrow.gameObject.SetActive(false);
        wrong.gameObject.SetActive(true);
        GameManager.Instance.solutionActive = false;
    }
}
