using System;
using DG.Tweening;
using UnityEngine;

public partial class ScreenDailyRewards
{
    void AnimateOpen()
    {
        ScreenManager.Instance.Animating = true;
        spriteBackgroundMask.DOFade(0.6f, 0.2f);
        content.DOLocalMoveY(0f, 0.4f).SetEase(Ease.OutBack).OnComplete(EndShow);
    }

    void AnimateHide()
    {
        ScreenManager.Instance.Animating = true;
        spriteBackgroundMask.DOFade(0f, 0.2f);
        content.DOLocalMoveY(520f, 0.2f).SetEase(Ease.InBack).OnComplete(EndHide);
    }

    void EndShow()
    {
        ScreenManager.Instance.Animating = false;
    }

    /// <summary>
    /// Pays the day's reward times multiplier (2 after a rewarded video): coins, or solutions on
    /// day 5. The day is marked collected, the streak moves on, and the notifications for the next
    /// reward and for the last hours before the streak is lost are scheduled.
    /// </summary>
    public void GetReward(int multiplier)
    {
        alreadyCollected = true;
        int day = DailyRewardManager.Instance.currentDay;
        int value = DailyRewardManager.rewardsValue[day - 1] * multiplier;
        if (day == 5)
        {
            SaveManager.Instance.Solutions += value;
            labelSolutions.text = SaveManager.Instance.Solutions.ToString();
            solutionsTopMenu.DOLocalMoveY(0f, 0.3f);
        }
        else
        {
            SaveManager.Instance.Money += value;
            particleCoinsBurst.Play();
            SoundManager.PlaySFX("coins-drop-short");
        }
        transformPrizes[day - 1].DOScale(new Vector3(0f, 1f, 1f), 0.2f);
        transformPrizesUnlocked[day - 1].DOScale(Vector3.one, 0.2f).SetDelay(0.2f);

        DailyRewardManager.Instance.AdvanceDay();
        // The next reward is due 21 hours after this one, and the streak is lost 24 hours later.
        NotificationManager.Instance.Schedule(NotificationManager.NotificationType.Reward, DateTime.Now.AddHours(21));
        NotificationManager.Instance.Schedule(NotificationManager.NotificationType.LastReward, DateTime.Now.AddHours(42));
        Invoke("HideScreen", 1.5f);
    }
}
