using DG.Tweening;
using UnityEngine;

/// <summary>
/// How popups come and go: the dark mask fades in while the popup grows from nothing, and the
/// other way round. Both hold ScreenManager.Animating until onComplete, which clears it.
/// </summary>
public static class PopupAnimation
{
    public static void Open(UISprite mask, Transform popup, TweenCallback onComplete)
    {
        ScreenManager.Instance.Animating = true;
        mask.alpha = 0f;
        mask.DOFade(0.6f, 0.2f);
        popup.SetScale(0f);
        popup.DOScale(1f, 0.3f).SetEase(Ease.OutBack).OnComplete(onComplete);
    }

    public static void Close(UISprite mask, Transform popup, TweenCallback onComplete)
    {
        ScreenManager.Instance.Animating = true;
        mask.DOFade(0f, 0.2f);
        popup.DOScale(0f, 0.2f).SetEase(Ease.InBack).OnComplete(onComplete);
    }
}
