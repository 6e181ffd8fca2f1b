/*
 * Brings the top menu down with a bounce on open and lifts it away on hide, holding Animating
 * meanwhile.
 */
using DG.Tweening;

public partial class ScreenMinigame
{
    void AnimateOpen()
    {
        ScreenManager.Instance.Animating = true;
        topMenu.DOLocalMoveY(0f, 0.3f).SetEase(Ease.OutBack).OnComplete(EndShow);
    }

    void AnimateHide()
    {
        ScreenManager.Instance.Animating = true;
        topMenu.DOLocalMoveY(100f, 0.2f).OnComplete(EndHide);
    }
}
