public partial class PopupDalrimex
{
    void ShowPopup()
    {
        ScreenManager.Instance.ShowUpon(this);
        ScreenAnimation.Open(spriteBackgroundMask, popup, EndShow);
    }

    public void Hide()
    {
        // Clears startOpen at once; EndHide runs only after the popup has shrunk to zero.
        startOpen = false;
        ScreenAnimation.Close(spriteBackgroundMask, popup, EndHide);
    }
}
