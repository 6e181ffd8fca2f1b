using System.Collections;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The stages of the chapter chosen on the chapter select screen; currentStage is the index of the
/// stage being played within that chapter.
/// </summary>
public class ScreenStageSelect : MonoBehaviour, IScreen
{
    public Transform content;
    public Transform topMenu;
    public UISprite backgroundSprite;
    public UILabel labelChapterName;
    public Transform buttonStage;
    public Transform gridTransform;
    public UIGrid grid;
    public int currentStage;
    public bool started;

    IEnumerator Start()
    {
        buttonStage.CreatePool(20);
        yield return new WaitForEndOfFrame();
        topMenu.SetLocalPositionY(100f);
        gameObject.SetActive(false);
        started = true;
    }

    public void SetBackground(Color color)
    {
        backgroundSprite.color = color;
    }

    /// <summary>
    /// The buttons are rebuilt on every show, so they show what was unlocked and completed since.
    /// </summary>
    public void Show()
    {
        ButtonChapter chapterButton = ScreenManager.Instance.screenChapterSelect.currentButton;
        labelChapterName.text = chapterButton.labelChapterName.text;
        buttonStage.RecycleAll();
        ChapterStage[] chapterStages = SaveManager.Instance.chapterStagesList[chapterButton.chapterIndex];
        for (int i = 0; i < chapterStages.Length; i++)
        {
            Transform button = buttonStage.Spawn(gridTransform);
            button.localScale = Vector3.one;
            button.name = i.ToString("00");
            button.GetComponent<ButtonStage>().Set(chapterStages[i], chapterButton.colorHeight, chapterButton.colorHeightDark);
        }
        grid.Reposition();
        content.SetLocalPositionY(-770f);
        gameObject.SetActive(true);
        AnimateOpen();
    }

    public void Hide()
    {
        AnimateHide();
    }

    public void Back()
    {
        ButtonBack();
    }

    void AnimateOpen()
    {
        ScreenAnimation.SlideIn(topMenu, content, EndShow);
    }

    void AnimateHide()
    {
        ScreenAnimation.SlideOut(topMenu, 100f, content, new Vector3(0f, -770f, 0f), EndHide);
    }

    void EndShow()
    {
        ScreenManager.Instance.DisableGameScreenAndStopPlaying();
        ScreenManager.Instance.Animating = false;
    }

    void EndHide()
    {
        ScreenManager.Instance.Animating = false;
        gameObject.SetActive(false);
    }

    public void ButtonBack()
    {
        if (!ScreenManager.Instance.Animating)
        {
            ScreenManager.Instance.Show(ScreenManager.Instance.screenChapterSelect);
        }
    }

    /// <summary>
    /// Locked stage buttons are disabled, so only open stages get here.
    /// </summary>
    public void ButtonStage()
    {
        if (!ScreenManager.Instance.Animating)
        {
            currentStage = UIButton.current.GetComponent<ButtonStage>().stageNumber - 1;
            StageManager.Instance.PlayStage(CurrentStage().stage, GameManager.StageType.Normal);
        }
    }

    int ChapterIndex()
    {
        return ScreenManager.Instance.screenChapterSelect.currentButton.chapterIndex;
    }

    public ChapterStage CurrentStage()
    {
        return SaveManager.Instance.chapterStagesList[ChapterIndex()][currentStage];
    }

    /// <summary>
    /// Moves to the next stage of the chapter; false after the chapter's last stage.
    /// </summary>
    public bool AdvanceToNextStage()
    {
        if (currentStage + 1 < SaveManager.Instance.chapterStagesList[ChapterIndex()].Length)
        {
            currentStage++;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Runs after every completed level; only chapter stages open the one after them.
    /// </summary>
    public void UnlockNextStage()
    {
        if (GameManager.Instance.currentStageType == GameManager.StageType.Normal)
        {
            SaveManager.Instance.UnlockStage(ChapterIndex() + 1, currentStage + 2);
        }
    }
}
