/*
 * Runs a coin-bank popup with three button layouts: an offer to buy when coins run short, a plain
 * OK message, and a claim button that pays the video reward. Each ShowPopup method switches one
 * button group on, fills in the localized message and hands off to ShowPopup. The buttons and Back
 * do nothing while ScreenManager.Instance.Animating is set, and EndShow and EndHide clear that
 * shared flag. Closing always goes through ScreenManager.Instance.Hide.
 */
using UnityEngine;

public partial class PopupBankManager : MonoBehaviour, IScreen
{
    public Transform content;
    public Transform popup;
    public UILabel labelMessage;
    public Transform npc;
    public UISprite spriteBackgroundMask;

    public GameObject buttonsBuy;
    public GameObject buttonOk;
    public GameObject buttonClaim;

    /// <summary>
    /// Set on the first claim press and reset by ShowPopupClaim, so one claim popup pays the reward
    /// only once, however often the button is tapped.
    /// </summary>
    private bool claimed;

    public ParticleSystem particleCoinsBurst;

    //***** SINGLETON *****
    static PopupBankManager instance;

    public static PopupBankManager Instance
    {
        get
        {
            // Searches the scene when Awake has not run yet; the result is null if no
            // PopupBankManager exists.
            if ( instance == null )
                instance = GameObject.FindObjectOfType ( typeof( PopupBankManager ) ) as PopupBankManager;

            return instance;
        }
    }

    void Awake ()
    {
        instance = this;
    }
    //***** END OF SINGLETON *****

    bool startOpen = false;

    public void Show ()
    {
        // While this is true, EndHide leaves the content active instead of turning it off.
        startOpen = true;
        content.gameObject.SetActive ( true );
    }

    public void Back ()
    {
        if ( !ScreenManager.Instance.Animating )
        {
            // Back maps to the visible layout. With only the claim button showing, neither branch
            // runs and Back does nothing.
            if ( buttonsBuy.activeSelf )
            {
                ButtonNo();
            }
            else if ( buttonOk.activeSelf )
            {
                ButtonOk();
            }
        }
    }

    void EndHide ()
    {
        ScreenManager.Instance.Animating = false;

        if ( !startOpen )
        {
            content.gameObject.SetActive ( false );
        }
    }

    void EndShow ()
    {
        ScreenManager.Instance.Animating = false;
    }

    public void ShowPopupNoEnoughCoins ( int itemPrice )
    {
        buttonsBuy.SetActive ( true );
        buttonOk.SetActive ( false );
        buttonClaim.SetActive ( false );
        // The number shown is the shortfall. For example, a price of 500 with 320 coins shows 180.
        // Nothing clamps it, so it can be zero or negative.
        labelMessage.text = string.Format ( Localization.Get ( "MessageNoEnoughCoins" ), ( itemPrice - SaveManager.Instance.Money ) );
        ShowPopup ();
    }

    public void ShowPopupOk ( string messageKey, string[] messageParameters = null, GameObject screenToSendMessage = null, string methodOk = "" )
    {
        // A missing parameter list is treated as empty, so the Length test below can choose plain
        // text over string.Format.
        messageParameters = messageParameters ?? new string[ 0 ];

        buttonsBuy.SetActive ( false );
        buttonOk.SetActive ( true );
        buttonClaim.SetActive ( false );

        if ( messageParameters.Length == 0 )
        {
            labelMessage.text = Localization.Get ( messageKey );
        }
        else
        {
            labelMessage.text = string.Format ( Localization.Get ( messageKey ), messageParameters );
        }

        ShowPopup ();
    }

    //this popup has no 'back' button
    public void ShowPopupClaim ( string messageKey, string[] messageParameters = null )
    {
        claimed = false;
        messageParameters = messageParameters ?? new string[0];

        buttonsBuy.SetActive ( false );
        buttonOk.SetActive ( false );
        buttonClaim.SetActive ( true );

        if ( messageParameters.Length == 0 )
        {
            labelMessage.text = Localization.Get ( messageKey );
        }
        else
        {
            labelMessage.text = string.Format ( Localization.Get ( messageKey ), messageParameters );
        }

        ShowPopup ();
    }

    public void ButtonOk ()
    {
        if ( !ScreenManager.Instance.Animating )
        {
            ScreenManager.Instance.Hide ( this );
        }
    }

    public void ButtonNo ()
    {
        if ( !ScreenManager.Instance.Animating )
        {
            ScreenManager.Instance.Hide ( this );
        }
    }

    public void ButtonBuy ()
    {
        if ( !ScreenManager.Instance.Animating )
        {
            ScreenManager.Instance.Hide ( this );
            // Hides this popup first, then opens the shop on top of the current screen.
            ScreenManager.Instance.ShowUpon ( ScreenManager.Instance.screenShop );
        }
    }

    public void ButtonClaim ()
    {
        if ( !ScreenManager.Instance.Animating && !claimed )
        {
            // The money is added at once, but the hide waits 1.35 s, so the coin burst and sound
            // play while the popup is still open.
            claimed = true;
            Invoke ( "HideWithDelay", 1.35f );

            SaveManager.Instance.Money += StoreManager.watchVideoReward;
            SoundManager.PlaySFX ("coins-drop-short");

            particleCoinsBurst.Play ();
        }
    }

    void HideWithDelay()
    {
        ScreenManager.Instance.Hide ( this );
    }
}
