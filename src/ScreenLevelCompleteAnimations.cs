/*
 * Builds and animates the level complete panel. Show first settles the rewards and progress of a
 * stage finished for the first time. It then fills the coin, video and vote labels, resets the
 * panel to hidden and runs AnimateOpen. EndShow releases Animating and schedules the skin hop.
 * Hide runs the closing animation. ButtonNext leaves through ScreenManager after clearing the
 * restart count and the solution flag.
 */
using DG.Tweening;
using UnityEngine;

public partial class ScreenLevelComplete
{
    /// <summary>
    /// The first completion of a stage pays its coins and counts toward the chapter, the
    /// achievements and the leaderboards; shared stages can then be voted on once.
    /// </summary>
    public void Show()
    {
        Stage stage = StageManager.Instance.currentStageOriginal;
        bool chapterStage = GameManager.Instance.currentStageType == GameManager.StageType.Normal;
        // Completed is read before SetCompleteStage marks the stage, so it tells whether the stage
        // was finished on an earlier run.
        stageAlreadyCompleted = stage.Completed;
        int coins = 0;
        if (!stageAlreadyCompleted)
        {
            // Chapter and workshop stages pay different amounts; a replay leaves coins at 0.
            coins = chapterStage ? StoreManager.coinsNormalLevel : StoreManager.coinsWorkshopLevel;
            SaveManager.Instance.SetCompleteStage(stage.id);
            SaveManager.Instance.Money += coins;
            if (chapterStage)
            {
                // The chapter index comes from the button that chapter select last opened.
                int chapter = ScreenManager.Instance.screenChapterSelect.currentButton.chapterIndex;
                SaveManager.Instance.chaptersQtyStagesCompleted[chapter]++;
                SaveManager.Instance.UpdateChapterStagesCompleted();
                SaveManager.Instance.UpdateLeaderboardChapterStagesCompleted();
                // The float cast avoids integer division: 12 of 40 stages gives 30, not 0.
                SaveManager.Instance.UpdateAchievementChapters(chapter + 1, (float)SaveManager.Instance.chaptersQtyStagesCompleted[chapter] / SaveManager.Instance.qtyStageInChapters[chapter] * 100f);
                // Once the completion skin is unlocked, the check stops before IsGameCompleted is
                // called.
                if (!StageManager.Instance.playerSkins[StoreManager.skinCompletedGame].unlocked && SaveManager.Instance.IsGameCompleted())
                {
                    StoreManager.Instance.UnlockAchievementSkin(StoreManager.skinCompletedGame);
                }
            }
            else
            {
                SaveManager.Instance.UpdateLeaderboardWorkshopStagesCompleted();
            }
            SaveManager.Instance.UpdateAchievementLevels();
        }
        // A stage solved with the hint is saved as such on every completion, first or not.
        if (GameManager.Instance.solutionActive)
        {
            SaveManager.Instance.SaveSolvedStage();
        }
        labelEarnedCoins.text = string.Format(Localization.Get("ReceivedCoins"), coins);
        // The earned coins row shows only when this completion paid something.
        earnedCoins.gameObject.SetActive(coins > 0);
        labelWatchVideo.text = string.Format(Localization.Get("WatchVideoLevelCompleted"), StoreManager.watchVideoReward);

        // Only stages from the top 10, random and search lists show the vote panel.
        bool shared = GameManager.Instance.currentStageType == GameManager.StageType.Top10 || GameManager.Instance.currentStageType == GameManager.StageType.Random || GameManager.Instance.currentStageType == GameManager.StageType.Search;
        likes.gameObject.SetActive(shared);
        qtyLikes = stage.likes;
        qtyDislikes = stage.dislikes;
        labelLikes.text = qtyLikes.ToString();
        labelDislikes.text = qtyDislikes.ToString();
        // The vote buttons and the voted mark always show opposite states.
        clickedLike = stage.Voted;
        buttonsVote.SetActive(!stage.Voted);
        voted.SetActive(stage.Voted);

        // Mask and content start at zero so AnimateOpen fades and scales them up from nothing; the
        // skin is reset so its hop starts level.
        spriteBackgroundMask.alpha = 0f;
        content.SetScale(0f);
        skin.localPosition = skinStartPosition;
        Enable();
        PlayVictorySound();
        AnimateOpen();
    }

    public void Hide()
    {
        AnimateHide();
    }

    void AnimateOpen()
    {
        ScreenManager.Instance.Animating = true;
        spriteBackgroundMask.DOFade(1f, 0.2f);
        watchVideo.DOLocalMoveX(0f, 0.3f).SetDelay(0.3f);
        content.DOScale(1f, 0.3f).SetEase(Ease.OutBack).OnComplete(EndShow);
    }

    void AnimateHide()
    {
        ScreenManager.Instance.Animating = true;
        spriteBackgroundMask.DOFade(0f, 0.2f);
        watchVideo.DOLocalMoveX(-480f, 0.2f);
        content.DOScale(0f, 0.2f).SetEase(Ease.InBack).OnComplete(EndHide);
    }

    void EndShow()
    {
        ScreenManager.Instance.Animating = false;
        // The skin hop follows 0.2 s after the panel settles.
        Invoke("DelayAnimateSkin", 0.2f);
    }

    /// <summary>
    /// The character on the panel hops once.
    /// </summary>
    void AnimateSkin()
    {
        // The hop rises 30 units in 0.15 s and falls back in another 0.15 s, landing exactly at
        // skinStartPosition.y.
        skin.DOLocalMoveY(skinStartPosition.y + 30f, 0.15f).SetEase(Ease.OutQuad).OnComplete(() => skin.DOLocalMoveY(skinStartPosition.y, 0.15f).SetEase(Ease.InQuad));
    }

    public void ButtonNext()
    {
        if (!ScreenManager.Instance.Animating)
        {
            ScreenManager.Instance.Hide(this);
            // These are cleared before DelayNext, so the next stage counts restarts from zero and
            // starts without an active hint.
            StageManager.Instance.qtyRestart = 0;
            GameManager.Instance.solutionActive = false;
            DelayNext();
        }
    }

    /// <summary>
    /// The server counted the vote: the stage and, in the top 10 list, its button show it.
    /// </summary>
    public void VoteSuccess()
    {
        // like holds the direction of the vote just counted; stageToVote gains one of it.
        if (like)
        {
            stageToVote.likes++;
        }
        else
        {
            stageToVote.dislikes++;
        }
        // Only the top 10 list has a button whose counts must be refreshed.
        if (GameManager.Instance.currentStageType == GameManager.StageType.Top10)
        {
            ScreenManager.Instance.screenWorkshop.currentButtonTop10.UpdateLikes();
            ScreenManager.Instance.screenWorkshop.currentButtonTop10.UpdateDislikes();
        }
        buttonsVote.SetActive(false);
        voted.SetActive(true);
    }
}
