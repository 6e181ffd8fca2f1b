using System.Collections;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Music and sound switches, the language, restoring purchases, and the test button that the
/// workshop's search shows after the code TESTX.
/// </summary>
public class ScreenOptions : MonoBehaviour, IScreen
{
    public Transform content;
    public Transform topMenu;
    public GameObject buttonTest;
    public GameObject musicOn;
    public GameObject musicOff;
    public GameObject soundOn;
    public GameObject soundOff;
    public UILabel labelLanguage;
    public bool started;

    /// <summary>
    /// In the order of the "CurrentLanguageIndex" that ScreenManager saves.
    /// </summary>
    private string[] languages = new string[] { "English", "Spanish", "French", "German", "Italian", "Portuguese", "Japanese", "Korean", "ChineseSimplified" };

    IEnumerator Start()
    {
        yield return new WaitForEndOfFrame();
        topMenu.SetLocalPositionY(100f);
        gameObject.SetActive(false);
        started = true;
    }

    public void Show()
    {
        UpdateSwitches();
        content.SetLocalPositionX(600f);
        gameObject.SetActive(true);
        AnimateOpen();
    }

    public void Hide()
    {
        AnimateHide();
    }

    public void Back()
    {
        ButtonBack();
    }

    void AnimateOpen()
    {
        ScreenAnimation.SlideIn(topMenu, content, EndShow);
    }

    void AnimateHide()
    {
        ScreenAnimation.SlideOut(topMenu, 100f, content, new Vector3(600f, 0f, 0f), EndHide);
    }

    void EndShow()
    {
        ScreenManager.Instance.Animating = false;
    }

    void EndHide()
    {
        ScreenManager.Instance.Animating = false;
        gameObject.SetActive(false);
    }

    void UpdateSwitches()
    {
        musicOn.SetActive(SaveManager.Instance.Music);
        musicOff.SetActive(!SaveManager.Instance.Music);
        soundOn.SetActive(SaveManager.Instance.Sound);
        soundOff.SetActive(!SaveManager.Instance.Sound);
        labelLanguage.text = languages[PlayerPrefs.GetInt("CurrentLanguageIndex", 0)];
    }

    public void ButtonBack()
    {
        if (!ScreenManager.Instance.Animating)
        {
            ScreenManager.Instance.Hide(this);
        }
    }

    /// <summary>
    /// With music off the menu loop was never started, so turning it on starts it.
    /// </summary>
    public void ButtonMusic()
    {
        SaveManager.Instance.Music = !SaveManager.Instance.Music;
        if (SaveManager.Instance.Music)
        {
            SoundManager.Play(AudioFiles.Instance.musicMenuLoop, true);
        }
        UpdateSwitches();
    }

    public void ButtonSound()
    {
        SaveManager.Instance.Sound = !SaveManager.Instance.Sound;
        UpdateSwitches();
    }

    /// <summary>
    /// Steps to the next language and keeps it, as ScreenManager reads it at start.
    /// </summary>
    public void ButtonLanguage()
    {
        int index = (PlayerPrefs.GetInt("CurrentLanguageIndex", 0) + 1) % languages.Length;
        Localization.language = languages[index];
        PlayerPrefs.SetString("CurrentLanguage", languages[index]);
        PlayerPrefs.SetInt("CurrentLanguageIndex", index);
        ScreenManager.Instance.ChangeLanguage();
        UpdateSwitches();
    }

    public void ButtonRestore()
    {
        StoreManager.Instance.Restore();
    }
}
