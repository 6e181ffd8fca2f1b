/*
 * Slides the top menu and content onto the screen, and off again upwards and to the right.
 */
using UnityEngine;

public partial class ScreenAbout
{
    void AnimateOpen()
    {
        ScreenAnimation.SlideIn(topMenu, content, EndShow);
    }

    void AnimateHide()
    {
        ScreenAnimation.SlideOut(topMenu, 100f, content, new Vector3(600f, 0f, 0f), EndHide);
    }
}
