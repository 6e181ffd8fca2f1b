using DG.Tweening;
using UnityEngine;

public partial class ScreenChapterSelect
{
    void AnimateOpen()
    {
        ScreenAnimation.SlideIn(topMenu, content, EndShow);
    }

    void AnimateHide()
    {
        centerOnChild.enabled = false;
        ScreenAnimation.SlideOut(topMenu, 200f, content, new Vector3(0f, -770f, 0f), EndHide);
    }

    /// <summary>
    /// A tap on a chapter that is not centred scrolls to it. The centred chapter opens when it is
    /// unlocked, and is bought when the coins are enough; otherwise the bank popup tells how many
    /// are missing.
    /// </summary>
    public void ButtonChapter()
    {
        if (ScreenManager.Instance.Animating)
        {
            return;
        }
        Transform chapter = UIButton.current.transform.parent;
        if (chapter != centeredObject.transform)
        {
            centerOnChild.CenterOn(chapter);
            return;
        }
        currentButton = chapter.GetComponent<ButtonChapter>();
        int price = StoreManager.chapterPrices[currentButton.chapterIndex];
        if (SaveManager.chaptersUnlocked[currentButton.chapterIndex])
        {
            OpenChapter();
        }
        else if (SaveManager.Instance.Money >= price)
        {
            SoundManager.PlaySFX("money");
            SaveManager.Instance.Money -= price;
            SaveManager.Instance.UnlockChapter(currentButton.chapterIndex + 1);
            currentButton.UnlockChapter();
        }
        else
        {
            PopupBankManager.Instance.ShowPopupNoEnoughCoins(price);
        }
    }

    /// <summary>
    /// The chapter is lifted out of the grid and grows over the screen in its colour; then the
    /// stage select screen takes over and the button goes back into the grid.
    /// </summary>
    void OpenChapter()
    {
        ScreenManager.Instance.Animating = true;
        currentButton.transform.parent = panelTransform;
        currentButton.shadow.alpha = 0f;
        Vector3 scale = currentButton.transform.localScale;
        currentButton.transform.DOScale(scale * 1.3f, 0.3f).SetEase(Ease.InBack).OnComplete(() =>
        {
            ChangeBackgroundColor();
            currentButton.transform.localScale = scale;
            EndButtonScale();
        });
    }
}
