/*
 * Drives an about screen that hides itself after its first frame and is shown again through Show.
 * Showing it also unlocks an achievement skin while that skin is still locked, and the link
 * buttons open external pages.
 */
using UnityEngine;
using System.Collections;

public partial class ScreenAbout : MonoBehaviour, IScreen
{
    public Transform content;
    public Transform topMenu;

    public bool started = false;

    IEnumerator Start ()
    {
        // Waiting for the end of the first frame keeps the screen active for that whole frame
        // before the top menu is moved and the object is deactivated; started then records that
        // this setup is done.
        yield return new WaitForEndOfFrame ();

        topMenu.SetLocalPositionY ( 100 );

        gameObject.SetActive ( false );

        started = true;
    }

    public void Show ()
    {
        // Places the content at 600 on X before the object is activated and AnimateOpen runs.
        content.SetLocalPositionX ( 600 );
        gameObject.SetActive ( true );
        AnimateOpen ();

        // Checking unlocked first stops repeat visits from calling UnlockAchievementSkin again.
        if ( StageManager.Instance.playerSkins [ StoreManager.skinAbout ].unlocked == false )
        {
            StoreManager.Instance.UnlockAchievementSkin ( StoreManager.skinAbout, true );
        }
    }

    public void Hide ()
    {
        AnimateHide ();
    }

    public void Back ()
    {
        if ( !ScreenManager.Instance.Animating )
        {
            ButtonBack ();
        }
    }

    void EndShow ()
    {
        ScreenManager.Instance.Animating = false;
    }

    void EndHide ()
    {
        ScreenManager.Instance.Animating = false;

        gameObject.SetActive ( false );
    }

    public void ButtonBack ()
    {
        if ( !ScreenManager.Instance.Animating )
        {
            ScreenManager.Instance.Hide ( this );
        }
    }

    public void ButtonMusic ()
    {
        Application.OpenURL ( "http://www.musician.example" );
    }

    public void ButtonSound1 ()
    {
        Application.OpenURL ( "http://www.freesound.org/people/sounduser/sounds/165491/" );
    }

    public void ButtonSound2 ()
    {
        Application.OpenURL ( "http://www.creativecommons.org/licenses/by/3.0/" );
    }
}
