using DG.Tweening;

public partial class ScreenMinigameContinue
{
    void AnimateOpen()
    {
        ScreenManager.Instance.Animating = true;
        spriteBackgroundMask.DOFade(1f, 0.2f);
        content.DOLocalMoveY(0f, 0.3f).SetEase(Ease.OutBack).OnComplete(EndShow);
    }

    /// <summary>
    /// A tap while the screen still opens finishes the opening first, and the countdown that EndShow
    /// starts is stopped with it. When the complete screen follows, the mask stays until this screen
    /// is disabled, so the minigame does not flash between the two.
    /// </summary>
    void AnimateHide()
    {
        DOTween.Kill(content, true);
        CancelInvoke("Countdown");
        DOTween.Kill("Time");
        ScreenManager.Instance.Animating = true;
        if (fadeOutBackground)
        {
            spriteBackgroundMask.DOFade(0f, 0.2f);
        }
        content.DOLocalMoveY(600f, 0.2f).SetEase(Ease.InBack).OnComplete(EndHide);
    }
}
