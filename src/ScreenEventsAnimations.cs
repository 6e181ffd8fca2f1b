using DG.Tweening;
using UnityEngine;

public partial class ScreenEvents
{
    void AnimateOpen()
    {
        spriteBackgroundStars.DOFade(1f, 0.3f);
        ScreenAnimation.SlideIn(topMenu, content, EndShow);
    }

    void AnimateHide()
    {
        spriteBackgroundStars.DOFade(0f, 0.2f);
        ScreenAnimation.SlideOut(topMenu, 200f, content, new Vector3(0f, -770f, 0f), EndHide);
    }

    /// <summary>
    /// The centred event shows its best score in its colour and its prizes; the lock shows when it
    /// can be neither played now nor was bought. A placeholder has neither.
    /// </summary>
    void OnCenterOnChild(GameObject centeredObject)
    {
        this.centeredObject = centeredObject;
        bool realEvent = centeredObject.name[14] != '0';
        prizesTransform.gameObject.SetActive(realEvent);
        if (realEvent)
        {
            int id = int.Parse(centeredObject.name[14] + "");
            labelHighscore.color = colorsHighscore[id - 1];
            labelHighscoreTitle.color = colorsHighscore[id - 1];
            labelHighscore.DOFade(1f, 0.2f);
            labelHighscoreTitle.DOFade(1f, 0.2f);
            UpdateHighscore(id);
            UpdatePrizes(id);
            lockTransform.gameObject.SetActive(id != EventManager.Instance.eventsOrder[0] && !EventManager.Instance.eventsPurchased[id - 1]);
        }
        else
        {
            labelHighscore.DOFade(0f, 0.2f);
            labelHighscoreTitle.DOFade(0f, 0.2f);
            lockTransform.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Offers the centred event for sale; its prizes are shown behind the dialog.
    /// </summary>
    public void ButtonUnlockEvent()
    {
        if (ScreenManager.Instance.Animating || centeredObject.name[14] == '0')
        {
            return;
        }
        eventToUnlock = int.Parse(centeredObject.name[14] + "");
        RefreshPrizes();
        screenUnlockEvent.SetActive(true);
        ScreenManager.Instance.Animating = true;
        backgroundSpriteUnlockEvent.alpha = 0f;
        backgroundSpriteUnlockEvent.DOFade(0.6f, 0.2f);
        contentUnlockEvent.SetLocalPositionY(600f);
        contentUnlockEvent.DOLocalMoveY(0f, 0.3f).SetEase(Ease.OutBack).OnComplete(EndShowUnlockEvent);
    }

    public void ButtonNotNow()
    {
        if (!ScreenManager.Instance.Animating)
        {
            HideUnlockEvent();
        }
    }

    /// <summary>
    /// The store answers whenever the purchase ends, perhaps while the dialog is still opening: its
    /// opening is finished first so the Animating count stays paired. The bought event stays centred.
    /// </summary>
    public void RefreshAfterUnlockEvent()
    {
        if (screenUnlockEvent.activeSelf)
        {
            DOTween.Kill(contentUnlockEvent, true);
            HideUnlockEvent();
        }
        SetButtons();
        UpdateLabelsTime();
        if (eventToUnlock > 0)
        {
            centerOnChild.CenterOn(buttonsEvent[eventToUnlock - 1]);
        }
    }

    void HideUnlockEvent()
    {
        ScreenManager.Instance.Animating = true;
        backgroundSpriteUnlockEvent.DOFade(0f, 0.2f);
        contentUnlockEvent.DOLocalMoveY(600f, 0.2f).SetEase(Ease.InBack).OnComplete(EndHideUnlockEvent);
    }

    void EndShowUnlockEvent()
    {
        ScreenManager.Instance.Animating = false;
    }

    void EndHideUnlockEvent()
    {
        ScreenManager.Instance.Animating = false;
        DisableUnlockScreen();
    }
}
