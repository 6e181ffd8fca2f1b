using UnityEngine;

/// <summary>
/// The loading popup shown while a server request runs (ServerManager hides it), and the popup that
/// announces an unlocked skin.
/// </summary>
public class ScreenPopup : MonoBehaviour, IScreen
{
    public Transform content;
    public Transform popup;
    public UISprite spriteBackgroundMask;
    public GameObject loading;
    public GameObject skinNotification;
    public UILabel labelSkinName;

    private bool showingSkin;
    private bool startOpen;

    private static ScreenPopup instance;
    public static ScreenPopup Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<ScreenPopup>();
            }
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    public void Show()
    {
        startOpen = true;
        content.gameObject.SetActive(true);
        loading.SetActive(!showingSkin);
        skinNotification.SetActive(showingSkin);
        ScreenAnimation.Open(spriteBackgroundMask, popup, EndShow);
    }

    public void Hide()
    {
        startOpen = false;
        showingSkin = false;
        ScreenAnimation.Close(spriteBackgroundMask, popup, EndHide);
    }

    /// <summary>
    /// The loading popup waits for its request; only the skin popup closes.
    /// </summary>
    public void Back()
    {
        if (showingSkin)
        {
            ButtonOk();
        }
    }

    /// <summary>
    /// Skins are unlocked while a screen is being shown (about, level complete...), so the popup
    /// comes on top of it a moment later.
    /// </summary>
    public void ShowPopupSkinNotification(int skin)
    {
        labelSkinName.text = Localization.Get("SkinName" + skin);
        Invoke("ShowSkinNotification", 0.5f);
    }

    void ShowSkinNotification()
    {
        showingSkin = true;
        ScreenManager.Instance.ShowUpon(this);
    }

    public void ButtonOk()
    {
        if (!ScreenManager.Instance.Animating)
        {
            ScreenManager.Instance.Hide(this);
        }
    }

    void EndShow()
    {
        ScreenManager.Instance.Animating = false;
    }

    /// <summary>
    /// A popup opened again while it was closing stays open.
    /// </summary>
    void EndHide()
    {
        ScreenManager.Instance.Animating = false;
        if (!startOpen)
        {
            content.gameObject.SetActive(false);
        }
    }
}
