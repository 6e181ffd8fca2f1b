using DG.Tweening;
using UnityEngine;

/// <summary>
/// How screens and popups come and go. Each holds ScreenManager.Animating until onComplete, which
/// clears it.
/// </summary>
public static class ScreenAnimation
{
    /// <summary>
    /// A popup's dark mask fades in while the popup grows from nothing; Close is the other way round.
    /// </summary>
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

    /// <summary>
    /// A screen's top menu comes down while its content slides to the middle, from where Start or
    /// Show parked it; SlideOut sends both back there.
    /// </summary>
    public static void SlideIn(Transform topMenu, Transform content, TweenCallback onComplete)
    {
        ScreenManager.Instance.Animating = true;
        topMenu.DOLocalMoveY(0f, 0.3f);
        content.DOLocalMove(Vector3.zero, 0.3f).SetEase(Ease.OutBack).OnComplete(onComplete);
    }

    public static void SlideOut(Transform topMenu, float topMenuY, Transform content, Vector3 contentPosition, TweenCallback onComplete)
    {
        ScreenManager.Instance.Animating = true;
        topMenu.DOLocalMoveY(topMenuY, 0.2f);
        content.DOLocalMove(contentPosition, 0.2f).SetEase(Ease.InBack).OnComplete(onComplete);
    }
}
