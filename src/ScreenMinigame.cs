/*
 * Hosts the top bar shown during an event minigame. Show swaps menu music for gameplay music,
 * keeping each track's playback position in AudioFiles, tints the bar and back button with the
 * current minigame's colors, logs the screen and animates in. Hide saves the gameplay position and
 * restores menu music. ButtonBack stops the minigame, fades a mask on the events screen in and
 * out, closes the minigame once the mask is opaque and returns to the events screen.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public partial class ScreenMinigame : MonoBehaviour, IScreen{
	public Transform topMenu;
	public UILabel labelScore;
	public UISprite spriteBackground, spriteBackgroundHeight;
	public UIButton buttonBack;
	public bool started = false;
	
	/// <summary>
	/// Waits for the end of the first frame, then moves the top menu to local y 100, deactivates
	/// the screen and sets started.
	/// </summary>
	IEnumerator Start(){
		yield return new WaitForEndOfFrame();
		topMenu.SetLocalPositionY(100);
		gameObject.SetActive(false);
		started = true;	
	}
	
	public void Show(){
		if (SaveManager.Instance.Music){
			if (SoundManager.GetCurrentAudioSource() != null){
				AudioFiles.Instance.musicMenuTime = SoundManager.GetCurrentAudioSource().time;
			}
			// The crossfade is 2 seconds for the track switch and goes back to 0.05 afterwards.
			SoundManager.SetCrossDuration(2);
			
			// Musica dos minigames :(
			if (EventManager.Instance.currentMinigame.id != 3){
				SoundManager.Play(AudioFiles.Instance.musicGameplayLoop);
				SoundManager.GetCurrentAudioSource().time = AudioFiles.Instance.musicGameplayTime;
				SoundManager.SetCrossDuration(0.05f);
			}else{
				SoundManager.StopMusic();	
			}
		}

		ScreenManager.Instance.googleAnalytics.LogScreen("Minigame-"+EventManager.Instance.currentMinigame.id);
		spriteBackground.color = EventManager.Instance.currentMinigame.colorBackgroundTopMenu;
		spriteBackgroundHeight.color = EventManager.Instance.currentMinigame.colorBackgroundHeightTopMenu;
		buttonBack.defaultColor =  EventManager.Instance.currentMinigame.colorBackgroundHeightTopMenu;
		buttonBack.hover = buttonBack.defaultColor;
		buttonBack.pressed = EventManager.Instance.currentMinigame.colorPressed;
		gameObject.SetActive(true);
		AnimateOpen();
	}
	
	public void Hide(){		
		if (SaveManager.Instance.Music){
			if (SoundManager.GetCurrentAudioSource() != null && EventManager.Instance.currentMinigame.id != 3) {
				AudioFiles.Instance.musicGameplayTime = SoundManager.GetCurrentAudioSource().time;
			}
			SoundManager.SetCrossDuration(2);
			SoundManager.Play(AudioFiles.Instance.musicMenuLoop);
			SoundManager.GetCurrentAudioSource().time = AudioFiles.Instance.musicMenuTime;
			SoundManager.SetCrossDuration(0.05f);
		}
		
		AnimateHide();	
	}
	
	public void Back(){
		ButtonBack();
	}
	
	void EndShow(){
		ScreenManager.Instance.Animating = false;
	}
	
	void EndHide(){
		ScreenManager.Instance.Animating = false;
		gameObject.SetActive(false);
	}
	
	public void ButtonBack(){
		if (ScreenManager.Instance.Animating){
			return;
		}
		EventManager.Instance.currentMinigame.Stop();
		ScreenManager.Instance.Hide(this);
		
		// Timeline from the click: the mask fades to opaque over 0.2 s, then Close runs;
		// ShowScreenEvents fires at 0.2 s; the mask fades out over 0.15 s from 0.3 s, so the
		// screen swap happens behind the mask.
		ScreenManager.Instance.screenEvents.spriteFadeMinigame.DOFade(1f, 0.2f).OnComplete(()=>{
			EventManager.Instance.currentMinigame.Close();
		});
		
		Invoke("ShowScreenEvents", 0.2f);
		ScreenManager.Instance.screenEvents.spriteFadeMinigame.DOFade(0, 0.15f).SetDelay(0.3f);		
		ScreenManager.Instance.googleAnalytics.LogScreen("Menu");
	}
	
	void ShowScreenEvents(){
		ScreenManager.Instance.Show(ScreenManager.Instance.screenEvents);
	}
}
