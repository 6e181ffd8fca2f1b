/*
 * Moves the title, the bottom buttons and the centre buttons in and out, and toggles a small
 * social popup. Each transition sets Animating at its start. It is released through EndShow or
 * EndHide, which hang on one chosen tween.
 */
using DG.Tweening;
using UnityEngine;

public partial class ScreenMainMenu
{
    void AnimateOpen()
    {
        ScreenManager.Instance.Animating = true;
        title.DOLocalMoveY(0f, 0.4f).SetEase(Ease.OutBack);
        for (int j = 0; j < buttonDown.Length; j++)
        {
            buttonDown[j].DOLocalMoveY(0f, 0.3f).SetDelay(0.05f * j);
        }
        for (int i = 0; i < buttonsCenter.Length; i++)
        {
            Tweener tween = buttonsCenter[i].DOLocalMoveX(0f, 0.3f).SetDelay(0.1f * i).SetEase(Ease.OutBack);
            // Only the last centre button carries EndShow; with four buttons it starts 0.3 s late
            // and ends at 0.6 s, after the 0.4 s title.
            if (i == buttonsCenter.Length - 1)
            {
                tween.OnComplete(EndShow);
            }
        }
    }

    void AnimateHide()
    {
        ScreenManager.Instance.Animating = true;
        for (int j = 0; j < buttonDown.Length; j++)
        {
            buttonDown[j].DOLocalMoveY(-400f, 0.2f);
        }
        for (int i = 0; i < buttonsCenter.Length; i++)
        {
            buttonsCenter[i].DOLocalMoveX(-440f, 0.2f);
        }
        // On hide every tween takes 0.2 s, so EndHide on the title fires as they all end.
        title.DOLocalMoveY(500f, 0.2f).OnComplete(EndHide);
    }

    void OpenSocialPopup()
    {
        socialPopupOpen = true;
        spritesSocial[0].SetActive(true);
        spritesSocial[1].SetActive(false);
        socialPopup.gameObject.SetActive(true);
        socialPopup.SetScale(0f);
        socialPopup.DOScale(1f, 0.2f).SetEase(Ease.OutBack);
    }

    void CloseSocialPopup()
    {
        // The flag makes a second close do nothing; the popup shrinks and deactivates once.
        if (socialPopupOpen)
        {
            socialPopupOpen = false;
            spritesSocial[0].SetActive(false);
            spritesSocial[1].SetActive(true);
            socialPopup.DOScale(0f, 0.15f).OnComplete(() => socialPopup.gameObject.SetActive(false));
        }
    }
}
