using DG.Tweening;

public partial class ScreenCustomize
{
    void AnimateOpen()
    {
        ScreenManager.Instance.Animating = true;
        topMenu.DOLocalMoveY(0f, 0.3f);
        bottomSkinsTransform.DOLocalMoveY(0f, 0.3f);
        buttons.DOLocalMoveY(0f, 0.3f);
        content.DOLocalMoveX(0f, 0.3f).SetEase(Ease.OutBack).OnComplete(EndShow);
    }

    void AnimateHide()
    {
        ScreenManager.Instance.Animating = true;
        topMenu.DOLocalMoveY(100f, 0.2f);
        bottomSkinsTransform.DOLocalMoveY(-260f, 0.2f);
        buttons.DOLocalMoveY(-150f, 0.2f);
        content.DOLocalMoveX(600f, 0.2f).SetEase(Ease.InBack).OnComplete(EndHide);
    }

    /// <summary>
    /// Asks to confirm buying the centred skin for its price.
    /// </summary>
    void ShowPopup()
    {
        popupOpen = true;
        contentPopupStylist.gameObject.SetActive(true);
        PopupAnimation.Open(spriteBackgroundMask, popup, EndOpenPopup);
    }

    void HidePopup()
    {
        popupOpen = false;
        PopupAnimation.Close(spriteBackgroundMask, popup, EndHidePopup);
    }
}
