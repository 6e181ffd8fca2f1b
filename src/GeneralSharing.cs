using System.Collections;
using UnityEngine;
using VoxelBusters.NativePlugins;

/// <summary>
/// Opens the share sheet with a picture of the screen. The screen that hid itself for the picture
/// gets it back through its EndScreenshot when the sheet closes.
/// </summary>
public class GeneralSharing : MonoBehaviour
{
    public enum ShareType
    {
        Code,
        CompletedLevel,
        MyLevel,
        CompletedMinigame
    }

    public string shareCode;
    private ShareType currentShareType;

    private static GeneralSharing instance;
    public static GeneralSharing Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<GeneralSharing>();
            }
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    public void OnMediaSharingClick(ShareType shareType)
    {
        currentShareType = shareType;
        StartCoroutine(ShareScreenshot());
    }

    /// <summary>
    /// The picture is taken once the frame showing the share content has been drawn.
    /// </summary>
    IEnumerator ShareScreenshot()
    {
        yield return new WaitForEndOfFrame();
        ShareSheet shareSheet = new ShareSheet();
        shareSheet.Text = string.Format(Localization.Get("Share" + currentShareType), shareCode);
        shareSheet.AttachScreenShot();
        NPBinding.UI.SetPopoverPointAtLastTouchPosition();
        NPBinding.Sharing.ShowView(shareSheet, FinishedSharing);
    }

    void FinishedSharing(eShareResult result)
    {
        switch (currentShareType)
        {
            case ShareType.CompletedLevel:
                ScreenManager.Instance.screenLevelComplete.EndScreenshot();
                break;
            case ShareType.MyLevel:
                ScreenManager.Instance.screenWorkshop.EndScreenshot();
                break;
            case ShareType.CompletedMinigame:
                ScreenManager.Instance.screenMinigameComplete.EndScreenshot();
                break;
        }
    }
}
