public partial class PopupBankManager
{
    void ShowPopup()
    {
        ScreenManager.Instance.ShowUpon(this);
        PopupAnimation.Open(spriteBackgroundMask, popup, EndShow);
    }

    public void Hide()
    {
        startOpen = false;
        PopupAnimation.Close(spriteBackgroundMask, popup, EndHide);
    }
}
