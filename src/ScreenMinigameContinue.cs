/*
 * Offers to continue a minigame run within a five-second countdown. EndShow starts a
 * once-per-second Countdown and a linear tween tagged Time that empties the timer sprite's fill.
 * Every button cancels both first. The video path hands the Continue reward to AdsManager, and the
 * coin path pays 100 and resumes the run. NoThanks, or the countdown reaching zero, hides this
 * screen and overlays the results screen.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public partial class ScreenMinigameContinue : MonoBehaviour, IScreen {
	public Transform content;
	public UISprite spriteBackgroundMask;
	public UILabel labelContinue, labelScore, labelBest, labelTime;
	public UISprite spriteTime;
	int timeToSkip = 5;
	public bool fadeOutBackground = false;
	public bool started = false;
	
	IEnumerator Start(){
		yield return new WaitForEndOfFrame();
		gameObject.SetActive(false);
		started = true;
	}	
	
	public void Set(int score, int best){
		labelScore.text = score.ToString();
		labelBest.text = best.ToString();
	}
	
	public void Show(){
		// Minigame id 1 gets its own continue label.
		if (EventManager.Instance.currentMinigame.id == 1){
			labelContinue.text = Localization.Get("OneMoreLaunch");
		}else{
			labelContinue.text = Localization.Get("Continue");
		}
		timeToSkip = 5;
		spriteTime.fillAmount = 1;
		labelTime.text = timeToSkip.ToString();
		spriteBackgroundMask.alpha = 0;
		content.SetLocalPositionY(600);
		gameObject.SetActive(true);
		AnimateOpen();
	}
	
	public void Hide(){
		AnimateHide();	
	}
	
	public void Back(){
		if (ScreenManager.Instance.Animating){
			return;
		}
		ButtonNoThanks();
	}
	
	void EndShow(){
		ScreenManager.Instance.Animating = false;
		// Over timeToSkip seconds (5) the fill tweens from 1 to 0 while Countdown ticks 5, 4 and
		// so on down to 0, where it calls ButtonNoThanks.
		Invoke("Countdown", 1);
		DOTween.To(() => spriteTime.fillAmount, x=> spriteTime.fillAmount = x, 0, timeToSkip).SetEase(Ease.Linear).SetId("Time");
	}
	
	void Countdown(){
		timeToSkip--;
		labelTime.text = timeToSkip.ToString();		
		if (timeToSkip == 0){
			ButtonNoThanks();
		}else{
			Invoke("Countdown", 1);
		}
	}
	
	void EndHide(){
		ScreenManager.Instance.Animating = false;
		gameObject.SetActive(false);
	}
	
	public void ButtonContinueVideo(){
		CancelInvoke("Countdown");
		DOTween.Kill("Time");
		// The timer is cancelled before the check, so with no video it stays stopped, showing a
		// full fill and 0, until another choice is made.
		if (AdsManager.Instance.HasRewardedVideo()){
			AdsManager.Instance.rewardType = Rewards.RewardType.Continue;
			AdsManager.Instance.ShowRewardedVideo();
		}else{
			spriteTime.fillAmount = 1;
			labelTime.text = "0" ;		
			PopupDalrimex.Instance.ShowPopupOk("NoVideosAvailable");
			AdsManager.Instance.LoadRewardedVideo();
		}
	}
	
	public void ButtonContinueCoins(){
		CancelInvoke("Countdown");
		DOTween.Kill("Time");
		// fadeOutBackground is set true only on this paid path; ButtonNoThanks sets it false.
		if (SaveManager.Instance.Money >= 100){
			SoundManager.PlaySFX("money");
			SaveManager.Instance.Money-=100;
			EventManager.Instance.currentMinigame.Continue();
			fadeOutBackground = true;
			ScreenManager.Instance.Hide(this);		
		}else{
			spriteTime.fillAmount = 1;
			labelTime.text = "0" ;		
			PopupBankManager.Instance.ShowPopupNoEnoughCoins(100);
		}
	}
	
	public void ButtonNoThanks(){
		CancelInvoke("Countdown");
		DOTween.Kill("Time");
		fadeOutBackground = false;
		ScreenManager.Instance.Hide(this);		
		ScreenManager.Instance.ShowUpon(ScreenManager.Instance.screenMinigameComplete);
	}
}
