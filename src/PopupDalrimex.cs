/*
 * Shows a modal popup in one of three layouts (yes/no, OK or rate) and reports the player's choice
 * back by method name. The Show methods store a target GameObject and method names in fields.
 * Later the button handlers hide the popup through ScreenManager and call SendMessage on that
 * target with the stored name. Input is ignored while ScreenManager.Instance.Animating is set, and
 * EndShow and EndHide clear that flag.
 */
using UnityEngine;

public partial class PopupDalrimex : MonoBehaviour, IScreen
{
    public Transform content;
    public Transform popup;
    public UILabel labelMessage;
    public Transform npc;
    public UISprite spriteBackgroundMask;

    public GameObject buttonsYesNo;
    public GameObject buttonOk;
    public GameObject buttonsRate;

    /// <summary>
    /// These names are sent to screenToSendMessage. For methodNo and methodOk an empty name means
    /// no message; methodYes is always sent.
    /// </summary>
    public string methodYes;
    public string methodNo;
    public string methodOk;
    public GameObject screenToSendMessage;

    //***** SINGLETON *****
    static PopupDalrimex instance;

    public static PopupDalrimex Instance
    {
        get
        {
            if ( instance == null )
                instance = GameObject.FindObjectOfType ( typeof( PopupDalrimex ) ) as PopupDalrimex;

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
        startOpen = true;
        content.gameObject.SetActive ( true );
    }

    public void Back ()
    {
        if ( !ScreenManager.Instance.Animating )
        {
            // Back counts as No in the yes/no layout, and as OK in both the OK and the rate
            // layouts.
            if ( buttonsYesNo.activeSelf )
            {
                ButtonNo();
            }
            else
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

    public void ShowPopupYesNo ( GameObject screenToSendMessage, string messageKey, string methodYes, string methodNo = "" )
    {
        buttonsYesNo.SetActive ( true );
        buttonOk.SetActive ( false );
        buttonsRate.SetActive (false);

        this.screenToSendMessage = screenToSendMessage;
        this.methodYes = methodYes;
        // methodNo defaults to empty, so No only closes the popup unless a name is given.
        this.methodNo = methodNo;
        labelMessage.text = Localization.Get ( messageKey );
        ShowPopup ();
    }

    /// <summary>
    /// Later closes the rate popup through ButtonOk, which sends no message.
    /// </summary>
    public void ShowPopupRate(GameObject screenToSendMessage, string messageKey, string methodYes)
    {
        buttonsYesNo.SetActive(false);
        buttonOk.SetActive(false);
        buttonsRate.SetActive(true);

        this.screenToSendMessage = screenToSendMessage;
        this.methodYes = methodYes;
        // Clearing methodOk stops a name left by an earlier OK popup from being sent when this one
        // closes.
        this.methodOk = string.Empty;
        labelMessage.text = Localization.Get(messageKey);
        ShowPopup();
    }

    //use this if you want to send a message back when button ok is pressed
    public void ShowPopupOk ( string messageKey, string[] messageParameters = null, GameObject screenToSendMessage = null, string methodOk = "" )
    {
        messageParameters = messageParameters ?? new string[ 0 ];

        // Without a target, the OK button only closes the popup. The previous screenToSendMessage
        // stays stored, but it gets no message because methodOk is cleared.
        if ( screenToSendMessage )
        {
            this.screenToSendMessage = screenToSendMessage;
            this.methodOk = methodOk;
        }
        else
        {
            this.methodOk = string.Empty;
        }

        buttonsRate.SetActive(false);
        buttonsYesNo.SetActive ( false );
        buttonOk.SetActive ( true );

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
            // Hide is requested before the message, so the receiver runs after the popup has
            // started closing.
            ScreenManager.Instance.Hide ( this );

            if ( methodOk != string.Empty )
            {
                screenToSendMessage.SendMessage ( methodOk );
            }
        }
    }

    public void ButtonNo ()
    {
        if ( !ScreenManager.Instance.Animating )
        {
            ScreenManager.Instance.Hide ( this );

            if ( methodNo != string.Empty )
            {
                screenToSendMessage.SendMessage ( methodNo );
            }
        }
    }

    public void ButtonYes ()
    {
        if ( !ScreenManager.Instance.Animating )
        {
            ScreenManager.Instance.Hide ( this );

            // Unlike No and OK, Yes always sends methodYes, with no empty-name check.
            screenToSendMessage.SendMessage ( methodYes );
        }
    }
}
