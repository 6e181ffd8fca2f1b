/*
 * Adds the bottom skin strip and the buttons to the shared slide in and out, and opens or closes
 * the purchase popup. The popupOpen flag is flipped before the popup's animation starts.
 */
using UnityEngine;
using DG.Tweening;

public partial class ScreenCustomize
{
    void AnimateOpen()
    {
        bottomSkinsTransform.DOLocalMoveY(0f, 0.3f);
        buttons.DOLocalMoveY(0f, 0.3f);
        ScreenAnimation.SlideIn(topMenu, content, EndShow);
    }

    void AnimateHide()
    {
        // The skin strip and the buttons drop below the view in the same 0.2 s as the slide-out.
        bottomSkinsTransform.DOLocalMoveY(-260f, 0.2f);
        buttons.DOLocalMoveY(-150f, 0.2f);
        ScreenAnimation.SlideOut(topMenu, 100f, content, new Vector3(600f, 0f, 0f), EndHide);
    }

    /// <summary>
    /// Asks to confirm buying the centred skin for its price.
    /// </summary>
    void ShowPopup()
    {
        popupOpen = true;
        // The popup's content is activated before scaling starts, so it grows visibly from
        // nothing.
        contentPopupStylist.gameObject.SetActive(true);
        ScreenAnimation.Open(spriteBackgroundMask, popup, EndOpenPopup);
    }

    void HidePopup()
    {
        popupOpen = false;
        ScreenAnimation.Close(spriteBackgroundMask, popup, EndHidePopup);
    }
}
