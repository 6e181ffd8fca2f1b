/*
 * Animates the minigame result panel and its coin and share strips in and out. It pays the prize
 * tiers that the score newly reached, then reveals each of those slots 0.4 s apart. Opening resets
 * receivedPrizeNow. Hiding clears the minigame's newRecord flag before the panel leaves.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public partial class ScreenMinigameComplete
{
    void AnimateOpen()
    {
        receivedPrizeNow = false;
        ScreenManager.Instance.Animating = true;
        spriteBackgroundMask.DOFade(1f, 0.2f);
        earnedCoins.DOLocalMoveX(0f, 0.3f).SetDelay(0.2f);
        shareTransform.DOLocalMoveY(-252f, 0.3f).SetDelay(0.2f);
        content.DOLocalMoveY(0f, 0.3f).SetEase(Ease.OutBack).OnComplete(EndShow);
    }

    void AnimateHide()
    {
        EventManager.Instance.currentMinigame.newRecord = false;
        ScreenManager.Instance.Animating = true;
        spriteBackgroundMask.DOFade(0f, 0.2f);
        earnedCoins.DOLocalMoveX(-480f, 0.2f);
        shareTransform.DOLocalMoveY(-352f, 0.2f);
        content.DOLocalMoveY(380f, 0.2f).SetEase(Ease.InBack).OnComplete(EndHide);
    }

    /// <summary>
    /// Every prize the run's score reached for the first time is paid and saved at once (EndShow
    /// reads receivedPrizeNow right after starting this); then its slot turns to completed. The
    /// last prize is the event's skin, or coins in slot 3 when the skin is already owned.
    /// </summary>
    IEnumerator CheckPrizes()
    {
        Minigame minigame = EventManager.Instance.currentMinigame;
        // skinSlot is the display slot for prize index 2; the payout below also tests it to choose
        // coins over the skin.
        int skinSlot = minigame.skinAlreadyUnlocked ? 3 : 2;
        bool[] reached = new bool[3];
        for (int i = 0; i < 3; i++)
        {
            // A tier already received or not yet reached is skipped; score 150 against prizeScores
            // 100, 200, 300 pays only tier 0.
            if (minigame.prizesReceived[i] || minigame.score < minigame.prizeScores[i])
            {
                continue;
            }
            reached[i] = true;
            receivedPrizeNow = true;
            minigame.prizesReceived[i] = true;
            // Each prize is saved under its own key as soon as it is granted, before any animation
            // runs.
            ES2.Save(true, minigame.PrizeKey(i));
            if (i < 2)
            {
                SaveManager.Instance.Money += EventManager.prizeCoinsValues[i];
            }
            else if (skinSlot == 3)
            {
                // When the skin is already owned, the second tier's coin value is paid in its
                // place.
                SaveManager.Instance.Money += EventManager.prizeCoinsValues[1];
            }
            else
            {
                StoreManager.Instance.UnlockEventSkin(minigame.id);
            }
        }
        for (int i = 0; i < 3; i++)
        {
            if (!reached[i])
            {
                continue;
            }
            // The wait comes before each reveal, so even the first slot turns 0.4 s after this
            // loop starts.
            yield return new WaitForSeconds(0.4f);
            int slot = i == 2 ? skinSlot : i;
            prizesContent[slot].DOScaleX(0f, 0.2f);
            prizesCompleted[slot].gameObject.SetActive(true);
            prizesCompleted[slot].localScale = new Vector3(0f, 1f, 1f);
            prizesCompleted[slot].DOScaleX(1f, 0.2f).SetDelay(0.2f).SetEase(Ease.OutBack);
            SoundManager.PlaySFX("money");
            // Slot 2 is the skin slot, so it gets the sound but no coin burst.
            if (slot != 2)
            {
                particleCoinsBurst.Play();
            }
        }
    }
}
