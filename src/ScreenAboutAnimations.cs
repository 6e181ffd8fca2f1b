using DG.Tweening;

public partial class ScreenAbout
{
    void AnimateOpen()
    {
        ScreenManager.Instance.Animating = true;
        topMenu.DOLocalMoveY(0f, 0.3f);
        content.DOLocalMoveX(0f, 0.3f).SetEase(Ease.OutBack).OnComplete(EndShow);
    }

    void AnimateHide()
    {
        ScreenManager.Instance.Animating = true;
        topMenu.DOLocalMoveY(100f, 0.2f);
        content.DOLocalMoveX(600f, 0.2f).SetEase(Ease.InBack).OnComplete(EndHide);
    }
}
